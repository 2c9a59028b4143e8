/*
 * Resolves a scanner's host to IP addresses and hands them to a subclass through
 * OnAddressResolved. BeginScan reports an empty address or an address with no host as an error,
 * and skips lookup for a host that parses as an IP address. Otherwise it starts an asynchronous
 * DnsCache lookup, which is collected either here or in the callback, depending on how it
 * completed.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Sysavik.PelroTec.Plugins.API {
    public abstract class DnsScanner : Scanner {
        public DnsScanner(string address, ScannerOptions options, 
                          ScanCompletedCallback callback, object userObject) 
            : base(address, options, callback, userObject) {
        }

        public override void BeginScan() {
            if (String.IsNullOrEmpty(Address)) { OnError(EmptyAddressError, ""); return; }
            if (String.IsNullOrEmpty(Host)) { OnError(InvalidAddressError, ""); return; }
            IPAddress ip;
            // A host that already parses as an IP address is passed on without any lookup.
            if (IPAddress.TryParse(Host, out ip)) {
                OnAddressResolved(new IPAddress[] { ip });
                return;
            }
            try
            {
                IAsyncResult res = DnsCache.BeginGetHostAddresses(Host, GetHostAddressesCallback, null);
                // Synchronous completions are collected here and ignored by the callback, so each
                // lookup is ended once.
                if (res.CompletedSynchronously) OnDnsCompleted(res);
            }
            catch (SocketException e)
            {
                // Socket failures map through GetSocketErrorCode; other exceptions, including ones
                // from OnAddressResolved, become InvalidAddressError.
                int errorCode = GetSocketErrorCode(e.SocketErrorCode);
                OnError(errorCode, e);
            }
            catch (Exception ex)
            {
                OnError(InvalidAddressError, ex);
            }
        }

        private void GetHostAddressesCallback(IAsyncResult res)
        {
            try
            {
                if (!res.CompletedSynchronously) OnDnsCompleted(res);
            }
            catch (SocketException e)
            {
                int errorCode = GetSocketErrorCode(e.SocketErrorCode);
                OnError(errorCode, e);
            }
            catch (Exception ex)
            {
                OnError(InvalidAddressError, ex);
            }
        }

        private void OnDnsCompleted(IAsyncResult res)
        {
            IPAddress[] ipAddresses = DnsCache.EndGetHostAddresses(Host, res);
            OnAddressResolved(ipAddresses);
        }

        /// <summary>
        /// Subclasses implement this to receive either the parsed literal or the lookup result.
        /// </summary>
        protected abstract void OnAddressResolved(IPAddress[] ipAddresses);
    }
}
