/*
 * Receives a scanner's result together with the caller-supplied user object.
 */
namespace Sysavik.PelroTec.Plugins.API {
    public delegate void ScanCompletedCallback(Scanner scanner, ScanResult result, object userObject);
}
