/*
 * DNS-resolving scanner bound to a port, which is read from the address through ScannerUtils with
 * the options' port as the default; Options is retyped to SocketOptions.
 */
namespace Sysavik.PelroTec.Plugins.API {
    public abstract class SocketScanner : DnsScanner {
        private readonly int port;

        public SocketScanner(string address, SocketOptions options, ScanCompletedCallback callback, object userObject)
            : base(address, options, callback, userObject) {
            port = ScannerUtils.GetPortFromAddressDef(address, options.Port);
        }

        public SocketOptions Options { get { return (SocketOptions) base.Options; } }

        public int Port { get { return port; } }
    }
}
