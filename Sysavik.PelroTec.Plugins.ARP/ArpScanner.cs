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
    private const int IPV4AddressNotFoundError = 50001;

    [DllImport("iphlpapi.dll", ExactSpelling=true)]
    public static extern int SendARP(int DestIP, int SrcIP, byte[] pMacAddr, ref uint PhyAddrLen);

    public ArpScanner(string address, ResponseTimeOptions options, ScanCompletedCallback callback, object userObject)
      : base(address, (ScannerOptions)options, callback, userObject)
    {
    }

    protected override void OnAddressResolved(IPAddress[] ipAddresses)
    {
      try
      {
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.BeginPing), (object)ipAddresses);
      }
      catch (Exception ex)
      {
        this.OnError(0, ex);
      }
    }

    private void BeginPing(object obj)
    {
      try
      {
        IPAddress[] ipAddressArray = (IPAddress[])obj;
        foreach (IPAddress ipAddress in ipAddressArray)
        {
          if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
          {
            // SendARP reads the buffer size in and writes the returned hardware address length
            // back; six bytes fit an Ethernet address.
            uint PhyAddrLen = 6;
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            var MacAddr = new byte[6];
            // GetAddressBytes returns network order; reading them with BitConverter keeps that
            // byte layout in the int SendARP expects.
            var Ip = BitConverter.ToInt32(ipAddress.GetAddressBytes(), 0);
            // A zero source address lets the system choose the sending interface; only a zero
            // return counts as a reply.
            var reply = SendARP(Ip, 0, MacAddr, ref PhyAddrLen) == 0;
            stopwatch.Stop();
            long elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
            if (reply)
            {
              string mac = BitConverter.ToString(MacAddr);
              this.OnSucceeded(elapsedMilliseconds, "MAC: " + mac);
            }
            else
            {
              this.OnError(20, "");
            }
            // Only the first IPv4 address is tried; later addresses are ignored.
            return;
          }
        }
        // Reached only when no resolved address is IPv4.
        this.OnError(50001, "");
      }
      catch (Exception ex)
      {
        this.OnError(0, ex);
      }
    }
  }
}
