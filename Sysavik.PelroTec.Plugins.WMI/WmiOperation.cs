/*
 * Ways ProcessValues reduces decoded values; Summary adds them, Average rounds their mean.
 */
namespace Sysavik.PelroTec.Plugins.WMI
{
    public enum WmiOperation
    {
        Minimum,
        Maximum,
        Summary,
        Average
    }
}
