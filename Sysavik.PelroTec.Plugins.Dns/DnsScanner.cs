/*
 * Measures how long a DNS lookup of the scanner's host takes and reports either success or an
 * error. BeginScan starts an asynchronous reverse lookup when the host is an IP address, and a
 * forward lookup otherwise. One of two callbacks then stops the clock and reports. Tick, called
 * from outside, reports a timeout once the limit passes. All three share the stopwatch under one
 * lock, and setting it to null marks the scan finished so later callbacks or ticks report nothing.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Dns
{
	public class DnsScanner : Scanner
	{
		/// <summary>
		/// Non-null only while a lookup is pending, so it serves as both the timer and the finished
		/// flag.
		/// </summary>
		private volatile Stopwatch stopwatch;
		private readonly object locker = new object();

		public DnsScanner(string address, ResponseTimeOptions options, ScanCompletedCallback callback, object userObject)
			: base(address, options, callback, userObject)
		{
		}

		public new ResponseTimeOptions Options
		{
			get { return (ResponseTimeOptions)base.Options; }
		}

		public override void BeginScan()
		{
			if (string.IsNullOrEmpty(Address))
			{
				OnError(EmptyAddressError, "");
				return;
			}

			if (string.IsNullOrEmpty(Host))
			{
				OnError(InvalidAddressError, "");
				return;
			}

			// Holding the lock until Start runs keeps a callback that fires quickly from reading a
			// stopwatch that has not started yet.
			lock (locker)
			{
				try
				{
					stopwatch = new Stopwatch();

					// If it is an ip address then asynchronous GetHostEntry() is called
					IPAddress ipAddress;
					if (IPAddress.TryParse(Host, out ipAddress))
						System.Net.Dns.BeginGetHostEntry(ipAddress, new AsyncCallback(GetHostEntryCallback), null);
					else
						DnsCache.BeginGetHostAddresses(Host, new AsyncCallback(GetHostAddressesCallback), null);

					stopwatch.Start();
				}
				catch (SocketException ex)
				{
					int errorCode = GetSocketErrorCode(ex.SocketErrorCode);
					OnError(errorCode, ex);
				}
				catch (Exception ex)
				{
					OnError(InvalidAddressError, ex);
				}
			}
		}

		private void GetHostEntryCallback(IAsyncResult res)
		{
			lock (locker)
			{
				// If stopwatch == null then we already stopped.
				if (stopwatch == null)
					return;

				try
				{
					stopwatch.Stop();
					long elapsed = stopwatch.ElapsedMilliseconds;

					IPHostEntry entry = System.Net.Dns.EndGetHostEntry(res);
					var sb = new System.Text.StringBuilder();

					sb.Append(string.Format("Address resolved in {0} ms", elapsed));

					string hostName = entry.HostName;
					if (!string.IsNullOrEmpty(hostName))
					{
						sb.AppendLine();
						sb.Append("Host: ");
						sb.Append(hostName);
					}

					// A single address is not listed; two or more are all printed, each on its own
					// indented line.
					if (entry.AddressList.Length > 1)
					{
						sb.AppendLine();
						sb.Append("Addresses: ");
						for (int i = 0; i < entry.AddressList.Length; ++i)
						{
							sb.AppendLine();
							sb.Append("  ");
							sb.Append(entry.AddressList[i]);
						}
					}

					if (entry.Aliases.Length > 0)
					{
						if (entry.Aliases.Length == 1)
						{
							sb.AppendLine();
							sb.Append("Alias: ");
							sb.Append(entry.Aliases[0]);
						}
						else
						{
							sb.AppendLine();
							sb.Append("Aliases: ");
							for (int i = 0; i < entry.Aliases.Length; ++i)
							{
								sb.AppendLine();
								sb.Append("  ");
								sb.Append(entry.Aliases[i]);
							}
						}
					}

					string reply = sb.ToString();
					OnSucceeded(elapsed, reply);
				}
				catch (SocketException ex)
				{
					int errorCode = GetSocketErrorCode(ex.SocketErrorCode);
					OnError(errorCode, ex);
				}
				catch (Exception ex)
				{
					OnError(InvalidAddressError, ex);
				}
				// Runs after success and error alike, so a later Tick cannot also report a
				// timeout.
				stopwatch = null;
			}
		}

		private void GetHostAddressesCallback(IAsyncResult res)
		{
			lock (locker)
			{
				// If stopwatch == null then we already stopped.
				if (stopwatch == null)
					return;

				try
				{
					stopwatch.Stop();
					long elapsed = stopwatch.ElapsedMilliseconds;

					// The returned addresses are not used; the call is made so that a lookup
					// failure surfaces as an exception and becomes an error.
					DnsCache.EndGetHostAddresses(Host, res);
					string reply = string.Format("Address resolved in {0} ms", elapsed);

					OnSucceeded(elapsed, reply);
				}
				catch (SocketException ex)
				{
					int errorCode = GetSocketErrorCode(ex.SocketErrorCode);
					OnError(errorCode, ex);
				}
				catch (Exception ex)
				{
					OnError(InvalidAddressError, ex);
				}
				stopwatch = null;
			}
		}

		public override void Tick()
		{
			lock (locker)
			{
				// With TimeoutSec of 5, the scan times out once more than 5000 ms have passed
				// since Start.
				if (stopwatch != null && stopwatch.ElapsedMilliseconds > Options.TimeoutSec * 1000)
				{
					OnError(TimeoutError, "");
					stopwatch = null;
				}
			}
		}
	}
}
