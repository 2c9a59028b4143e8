/*
 * Supplies response-time scanner options and a process-wide DNS cache. Each DnsCache lookup stores
 * the resolved addresses under the name passed in, or removes that entry and rethrows on failure.
 * GetIPAddresses only reads that cache and never resolves, so it returns null until a lookup for
 * that exact name has succeeded.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;

namespace Sysavik.PelroTec.Plugins.API {
	public class ResponseTimeOptions : ScannerOptions {
		public ResponseTimeOptions(IOptionsLoader loader) : base(loader) {
		}

		/// <summary>
		/// The base constructor and Save call this override, so a missing or unparsable Unit loads
		/// as MSec and MSec is not written.
		/// </summary>
		public override MeasurementUnit DefaultUnit { get { return MeasurementUnit.MSec; } }
	}

	public static class DnsCache {
		private static readonly ConcurrentDictionary<string, IPAddress[]> host2addresses = new ConcurrentDictionary<string, IPAddress[]>();

		public static IPAddress[] GetHostAddresses(string address) {
			try {
				IPAddress[] addrs = Dns.GetHostAddresses(address);
				Register(address, addrs);
				return addrs;
			} catch(Exception) {
				Unregister(address);
				throw;
			}
		}

		public static IAsyncResult BeginGetHostAddresses(string address, AsyncCallback callback, object userObj) {
			try {
				var mapping = new IdnMapping();
				string asciiName = mapping.GetAscii(address);
				// DNS receives the ASCII form, but the cache key stays the original name, which
				// EndGetHostAddresses must be given again.
				return Dns.BeginGetHostAddresses(asciiName, callback, userObj);
			} catch(Exception) {
				Unregister(address);
				throw;
			}
		}

		public static IPAddress[] EndGetHostAddresses(string address, IAsyncResult res) {
			try {
				IPAddress[] addrs = Dns.EndGetHostAddresses(res);
				Register(address, addrs);
				return addrs;
			} catch(Exception) {
				Unregister(address);
				throw;
			}
		}

		private static void Register(string address, IPAddress[] addresses) {
			host2addresses[address] = addresses;
		}

		private static void Unregister(string address) {
			IPAddress[] val;
			host2addresses.TryRemove(address, out val);
		}

		public static IPAddress[] GetIPAddresses(string address) {
			IPAddress addr;
			if(address.IndexOf('.') > 0 && IPAddress.TryParse(address, out addr)) {
				// это точно IP адрес, его не нужно резолвить
				return new[] {addr};
			}
			
			IPAddress[] val;
			if(host2addresses.TryGetValue(address, out val))
				return val;
			return null;
		}
	}
}
