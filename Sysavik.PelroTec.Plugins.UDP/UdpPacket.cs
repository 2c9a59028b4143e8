/*
 * Handle for one pending request, letting the caller cancel it.
 */
namespace Sysavik.PelroTec.Plugins.UDP
{
    public abstract class UdpPacket
    {
        public abstract void Cancel();
    }
}
