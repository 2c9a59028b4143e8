/*
 * Extends the shared socket options with a local port and a message text, both read with defaults
 * and saved only when they differ from them.
 */
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.UDP
{
    public class UdpOptions : SocketOptions
    {
        private const string DefaultMessage = "UDP request by Sysavik PelroTec";

        public UdpOptions(IOptionsLoader loader)
            : base(loader)
        {
            LocalPort = loader.GetIntDef("LocalPort", 0);
            Message = loader.GetStringDef("Message", DefaultMessage);
        }

        public override void Save(IOptionsWriter writer)
        {
            base.Save(writer);
            // Only values that differ from the defaults are written, so a missing key loads back
            // as 0 or the default message.
            if (LocalPort != 0) {
                writer.SetInt("LocalPort", LocalPort);
            }
            if (Message != DefaultMessage) {
                writer.SetString("Message", Message);
            }
        }

        public int LocalPort { get; set; }

        public string Message { get; set; }
    }
}
