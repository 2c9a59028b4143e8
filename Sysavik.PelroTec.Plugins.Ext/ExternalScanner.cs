/*
 * Runs a configured program once per scan and reports the outcome through OnSucceeded or OnError.
 * BeginScan either queues the run at once or, when the arguments use %IP% or %HOST%, goes through
 * base.BeginScan; OnAddressResolved then queues it with the first address. ExecuteProcess runs on
 * a pool thread. It builds the command line, runs the program under a timeout, and either reports
 * the elapsed time or passes the output to AnalyzeContent, which pulls out a number or a regex
 * match.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Ext
{
    public class ExternalScanner : DnsScanner
    {
        #region Macros

        public const string MACROS_ADDRESS = "%ADDRESS%";
        public const string MACROS_IP = "%IP%";
        public const string MACROS_HOST = "%HOST%";

        #endregion

        /// <summary>
        /// These are this plugin's own error codes, passed to OnError alongside base codes such as
        /// TimeoutError and ValueNotFoundError.
        /// </summary>
        private const int ErroneousExitCodeError = 50001;
        private const int TextPrefixNotFoundError = 50002;
        private const int UnableToExecuteError = 50004;

        private readonly ExternalOptions options;

        public ExternalScanner(string address, ExternalOptions options,
                               ScanCompletedCallback callback, object userObject)
            : base(address, options, callback, userObject)
        {
            this.options = options;
        }

        public override void BeginScan()
        {
            // don't resolve address
            if (options.Arguments.Contains(MACROS_IP) ||
                options.Arguments.Contains(MACROS_HOST))
            {
                base.BeginScan();
                return;
            }

            QueueProcess(null);
        }

        protected override void OnAddressResolved(IPAddress[] ipAddresses)
        {
            // Only the first resolved address is used to fill in %IP%.
            QueueProcess(ipAddresses[0]);
        }

        private void QueueProcess(IPAddress ipAddress)
        {
            try
            {
                // The state argument carries the resolved address into ExecuteProcess. It is null
                // when BeginScan skipped resolution.
                ThreadPool.QueueUserWorkItem(ExecuteProcess, ipAddress);
            }
            catch (Exception e)
            {
                OnError(UnknownError, e);
            }
        }

        private void ExecuteProcess(object state)
        {
            try
            {
                string file = ExternalPluginUtils.ExpandEnvironmentVariables(options.File);
                // Macros are replaced before environment expansion. Otherwise an environment
                // variable named HOST or IP would overwrite the macro. %IP% takes the address
                // resolved for this scan.
                string args = options.Arguments;
                // State is null only when the arguments contain neither %IP% nor %HOST%, so
                // skipping the %IP% replacement loses nothing.
                if (state != null)
                    args = args.Replace(MACROS_IP, state.ToString());
                args = ScannerUtils.ReplaceMacros(args, Address);
                args = ExternalPluginUtils.ExpandEnvironmentVariables(args);

                using (Process process = new Process())
                {
                    process.StartInfo.FileName = file;
                    process.StartInfo.Arguments = args;
                    process.StartInfo.ErrorDialog = false;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.CreateNoWindow = true;
                    // UseShellExecute must be false for the stream redirection below to work. The
                    // other settings stop the program from showing a window or an error dialog.
                    process.StartInfo.UseShellExecute = false;

                    if (options.ExtractValue)
                    {
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.RedirectStandardError = true;
                        // An unknown encoding name throws here, and the outer catch reports it as
                        // UnableToExecuteError.
                        Encoding encoding = Encoding.GetEncoding(options.Encoding);
                        process.StartInfo.StandardOutputEncoding = encoding;
                        process.StartInfo.StandardErrorEncoding = encoding;
                    }

                    // The stopwatch starts before Process.Start, so the reported duration includes
                    // the program's start-up time.
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    process.Start();
                    // Both pipes are read while the program runs, so output larger than a pipe's
                    // buffer cannot block it.
                    Task<string> output = null, error = null;
                    if (options.ExtractValue)
                    {
                        output = process.StandardOutput.ReadToEndAsync();
                        error = process.StandardError.ReadToEndAsync();
                    }

                    // TimeoutSec is in seconds, so 5 means a 5000 ms wait. On timeout the program
                    // is killed, any failure from Kill (such as the program having just exited) is
                    // ignored, and only TimeoutError is reported.
                    if (!process.WaitForExit(options.TimeoutSec * 1000))
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch
                        {
                            // ignore error
                        }
                        OnError(TimeoutError, "");
                        return;
                    }

                    stopwatch.Stop();
                    long duration = stopwatch.ElapsedMilliseconds;
                    int exitCode = process.ExitCode;
                    string content;
                    string details;
                    if (options.ExtractValue)
                    {
                        // Result blocks until each stream reaches its end. Stderr is appended on a
                        // new line: stdout "12 ms" and stderr "warn" give details "12 ms\nwarn",
                        // while content stays "12 ms".
                        content = output.Result.Trim();
                        details = content;
                        string errorString = error.Result.Trim();
                        if (!string.IsNullOrEmpty(errorString))
                        {
                            if (!string.IsNullOrEmpty(details))
                                details = details + "\n";
                            details = details + errorString;
                        }
                    }
                    else
                    {
                        content = "";
                        details = string.Format("Command completed in {0} ms, exit code: {1}", duration, exitCode);
                    }

                    // The exit-code check runs before value extraction, so an exit code in the
                    // inactive range fails the scan even when the output holds a valid value.
                    if (options.InactiveByExitCode &&
                        ScannerUtils.Between(exitCode, options.InactiveMinExitCode, options.InactiveMaxExitCode))
                    {
                        OnError(ErroneousExitCodeError, details);
                        return;
                    }

                    if (options.ExtractValue)
                    {
                        AnalyzeContent(content, details);
                    }
                    else
                    {
                        // Without extraction, the reported value is the elapsed milliseconds,
                        // which matches the MSec default unit of ExternalOptions.
                        OnSucceeded(duration, details);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the steps above, such as Process.Start failing to find the file,
                // is reported as UnableToExecuteError along with the exception.
                OnError(UnableToExecuteError, e);
            }
        }

        /// <summary>
        /// Narrows the output to the text after ValuePrefix, then to the first number when no regex
        /// is set, and finally parses it with the options' regex and multiplier.
        /// </summary>
        private void AnalyzeContent(string content, string details)
        {
            if (!string.IsNullOrEmpty(options.ValuePrefix))
            {
                string prefix = ScannerUtils.ReplaceMacros(options.ValuePrefix, Address);
                int index = content.IndexOf(prefix, StringComparison.CurrentCulture);
                if (index < 0)
                {
                    OnError(TextPrefixNotFoundError, details);
                    return;
                }
                // This moves past the prefix. With prefix "time=" and content "ping time=23ms",
                // index 5 becomes 10 and content becomes "23ms"; a prefix at the very end leaves
                // an empty string.
                index += prefix.Length;
                content = index >= content.Length ? "" : content.Substring(index);
            }

            if (string.IsNullOrEmpty(options.Regex))
            {
                // Without a regex, parsing starts at the first number in the text, and text with
                // no number gives ValueNotFoundError.
                int index = ScannerUtils.FindFirstNumber(content);
                if (index < 0)
                {
                    OnError(ValueNotFoundError, details);
                    return;
                }
                content = content.Substring(index);
            }

            long value;
            string strValue;
            // A successful numeric parse takes priority. If parsing fails but a regex is set and
            // produced text, that text is reported as a string value instead.
            if (ScannerUtils.TryParseLong(content, options.Regex, options.Multiplier, out value, out strValue))
            {
                // A number within the InactiveMinValue to InactiveMaxValue range fails the scan
                // with ValueOutOfRangeError instead of succeeding.
                if (options.InactiveByValue &&
                    ScannerUtils.Between(value, options.InactiveMinValue, options.InactiveMaxValue))
                {
                    OnError(ValueOutOfRangeError, details);
                    return;
                }

                OnSucceeded(value, details);
            }
            else if (!string.IsNullOrEmpty(options.Regex) &&
                     !string.IsNullOrEmpty(strValue))
            {
                OnSucceeded(strValue, details);
            }
            else
            {
                OnError(ValueNotFoundError, details);
            }
        }
    }
}
