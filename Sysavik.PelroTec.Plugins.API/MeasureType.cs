/*
 * Names what kind of quantity a measured value represents.
 */
namespace Sysavik.PelroTec.Plugins.API {
    public enum MeasureType { Current, Delta, Speed, NumberOfNewMessages }
}
