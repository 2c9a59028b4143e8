/*
 * Pings one resolved address several times on a thread-pool thread and folds the answers into a
 * single scan result. DnsScanner resolves the name and calls OnAddressResolved, which queues
 * BeginPing. BeginPing clamps the request count to 1..10 and the delay to 0..30000 ms, then sends
 * echo requests with a shared payload and stores one ScanResult per request. OnCompleted reports
 * the average round-trip time when enough requests succeeded, and otherwise reports the first
 * error. Exceptions go through OnException, which looks for a socket error code.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.ICMP
{

    public class MultiPingScanner : DnsScanner
    {
        public MultiPingScanner(
            string address,
            MultiPingOptions options,
            ScanCompletedCallback callback,
            object userObject)
            : base(address, options, callback, userObject)
        {
        }

        protected override void OnAddressResolved(IPAddress[] ipAddresses)
        {
            try
            {
                // Only the first resolved address is pinged; queuing the work keeps the blocking
                // sends and sleeps off the calling thread.
                ThreadPool.QueueUserWorkItem(BeginPing, ipAddresses[0]);
            }
            catch (Exception ex)
            {
                // A failure here, such as an empty address array, is reported as the scan's error.
                OnException(ex);
            }
        }

        void BeginPing(object obj)
        {
            Ping ping = null;
            try
            {
                IPAddress ipAddress = (IPAddress)obj;
                MultiPingOptions options = (MultiPingOptions)Options;

                int requestCount = options.RequestCount;
                requestCount = Math.Max(1, requestCount);
                // For example, a RequestCount of 0 becomes 1 and a RequestCount of 25 becomes 10.
                requestCount = Math.Min(10, requestCount);

                int requestDelayMs = options.RequestDelayMs;
                requestDelayMs = Math.Max(0, requestDelayMs);
                // A negative delay becomes 0, which skips the sleep entirely.
                requestDelayMs = Math.Min(30000, requestDelayMs);

                ping = new Ping();

                ScanResult[] scanResults = new ScanResult[requestCount];
                for (int i = 0; i < requestCount; i++)
                {
                    try
                    {
                        // The timeout is converted from seconds to milliseconds; for example,
                        // TimeoutSec 2 becomes 2000.
                        PingReply reply = ping.Send(
                            ipAddress, Options.TimeoutSec * 1000, Buffer);
                        if (reply != null)
                        {
                            if (reply.Status == IPStatus.Success)
                            {
                                long roundTripTime = reply.RoundtripTime;
                                string details = string.Format(
                                    "Reply from {0}: bytes={1}, time={2}, TTL={3}",
                                    reply.Address,
                                    reply.Buffer != null ? reply.Buffer.Length : 0,
                                    roundTripTime,
                                    reply.Options != null ? reply.Options.Ttl : 0);
                                // The round-trip time becomes the result's value, and OnCompleted
                                // averages these values.
                                scanResults[i] = ScanResult.Succeeded(roundTripTime, details);
                            }
                            else
                            {
                                // A status other than success, such as a timeout, is mapped to the
                                // scanner's error code and kept as this request's result.
                                int errorCode = Scanner.GetIPStatusErrorCode(reply.Status);
                                string message;
                                if (reply.Address != null)
                                {
                                    message = string.Format(
                                        "Reply from {0}: {1}", reply.Address, reply.Status);
                                }
                                else
                                {
                                    message = reply.Status.ToString();
                                }
                                scanResults[i] = ScanResult.Error(errorCode, message);
                            }
                        }
                        else
                        {
                            scanResults[i] = ScanResult.Error(UnknownError, "");
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception fails only this request; the loop goes on to the next one.
                        int errorCode = GetErrorCode(ex);
                        scanResults[i] = ScanResult.Error(errorCode, ex);
                    }

                    if (requestDelayMs > 0)
                    {
                        // The sleep also runs after the last request, so a run lasts about
                        // requestCount × delay plus the reply times.
                        Thread.Sleep(requestDelayMs);
                    }
                }

                OnCompleted(scanResults);
            }
            catch (Exception ex)
            {
                // This catches failures outside the per-request handler, such as building the
                // Ping.
                OnException(ex);
            }

            // The Ping is disposed after the result has been reported, and any error during
            // disposal is ignored.
            if (ping != null)
            {
                try
                {
                    ((IDisposable)ping).Dispose();
                    ping.Dispose();
                }
                catch
                {
                }
            }
        }

        void OnCompleted(ScanResult[] scanResults)
        {
            // Counts active results, sums their times, keeps the first error and joins every
            // result's details line by line.
            int count = 0;
            long totalTime = 0;
            ScanResult firstError = null;
            StringBuilder sb = new StringBuilder();

            MultiPingOptions options = (MultiPingOptions)Options;
            int responseCount = options.ResponseCount;
            responseCount = Math.Max(1, responseCount);
            // At least 1 and no more than the requests sent (RequestCount clamped to 1..10).
            responseCount = Math.Min(scanResults.Length, responseCount);

            for (int i = 0; i < scanResults.Length; i++)
            {
                ScanResult scanResult = scanResults[i];
                if (scanResult != null)
                {
                    // Only Active results count toward the required responses.
                    if (scanResult.State == ResultState.Active)
                    {
                        count++;
                        totalTime += scanResult.LongValue;
                    }
                    else if (firstError == null)
                    {
                        firstError = scanResult;
                    }

                    if (!string.IsNullOrEmpty(scanResult.Details))
                    {
                        sb.AppendLine(scanResult.Details);
                    }
                }
            }

            string details = sb.ToString().TrimEnd();

            // For example, with 3 requests, ResponseCount 2 and replies of 10 and 20 ms plus one
            // timeout, count is 2, which meets 2, so 15 ms is reported. Because responseCount is
            // at least 1, count is never zero at this point.
            if (count >= responseCount)
            {
                OnSucceeded(totalTime / count, details);
            }
            else if (firstError != null)
            {
                // With too few successes, the first failed result becomes the outcome, and the
                // collected details are not used.
                OnCompleted(firstError);
            }
            else
            {
                // Reached only when too few successes came back and no error result was recorded,
                // which means some slots were null.
                OnError(UnknownError, details);
            }
        }

        /// <summary>
        /// Ping.Send wraps socket failures in a PingException, so the inner chain is searched for
        /// the first SocketException; UnknownError when none is found.
        /// </summary>
        int GetErrorCode(Exception ex)
        {
            while (ex != null)
            {
                SocketException socketException = ex as SocketException;
                if (socketException != null)
                {
                    return Scanner.GetSocketErrorCode(socketException.SocketErrorCode);
                }
                ex = ex.InnerException;
            }
            return UnknownError;
        }

        void OnException(Exception ex)
        {
            // The exception is passed on with a socket error code when one is found, and with
            // UnknownError otherwise.
            int errorCode = GetErrorCode(ex);
            OnError(errorCode, ex);
        }

        /// <summary>
        /// One static payload is sent with every echo request; when the reply echoes it back, its
        /// length is the bytes= figure.
        /// </summary>
        static readonly byte[] Buffer = Encoding.UTF8.GetBytes(
            "ICMP echo by Sysavik PelroTec");
    }

}
