/*
 * Checks a host by sending it an ARP request after the base class resolves the address to IP
 * addresses. The request runs on a thread-pool thread for the first IPv4 address only. It reports
 * the MAC address and the elapsed milliseconds on a reply, a timeout on failure, or an error if no
 * IPv4 address exists.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.ARP
{
  public class ArpScanner : DnsScanner
  {
    /// <summary>
    /// Error code reported when none of the resolved addresses is IPv4.
    /// </summary>
    private const int IPV4AddressNotFoundError = 50001;

    [DllImport("iphlpapi.dll", ExactSpelling=true)]
    public static extern int SendARP(int DestIP, int SrcIP, byte[] pMacAddr, ref uint PhyAddrLen);

    public ArpScanner(string address, ResponseTimeOptions options, ScanCompletedCallback callback, object userObject)
      : base(address, options, callback, userObject)
    {
    }

    protected override void OnAddressResolved(IPAddress[] ipAddresses)
    {
      try
      {
        // Queues the blocking ARP call so it runs off the calling thread.
        ThreadPool.QueueUserWorkItem(this.QueryMacAddress, ipAddresses);
      }
      catch (Exception ex)
      {
        this.OnError(UnknownError, ex);
      }
    }

    private void QueryMacAddress(object obj)
    {
      try
      {
        IPAddress[] ipAddressArray = (IPAddress[])obj;
        foreach (IPAddress ipAddress in ipAddressArray)
        {
          // Only the first IPv4 address is tried, because the return below ends the loop. IPv6
          // entries are skipped.
          if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
          {
            uint macAddressLength = 6;
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            var macAddress = new byte[6];
            var destIp = BitConverter.ToInt32(ipAddress.GetAddressBytes(), 0);
            // A source of 0 leaves the choice of interface to the system, and a return value of 0
            // means a reply arrived.
            var reply = SendARP(destIp, 0, macAddress, ref macAddressLength) == 0;
            stopwatch.Stop();
            long elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
            if (reply)
            {
              // Gives hyphen-separated hex pairs, such as 00-1A-2B-3C-4D-5E.
              string mac = BitConverter.ToString(macAddress);
              this.OnSucceeded(elapsedMilliseconds, "MAC: " + mac);
            }
            else
            {
              // Any nonzero result from SendARP is reported as a timeout.
              this.OnError(TimeoutError, "");
            }
            return;
          }
        }
        this.OnError(IPV4AddressNotFoundError, "");
      }
      catch (Exception ex)
      {
        this.OnError(UnknownError, ex);
      }
    }
  }
}
