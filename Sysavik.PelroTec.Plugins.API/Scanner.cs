/*
 * Base for one asynchronous check of an address: a subclass starts work in BeginScan and reports
 * through OnSucceeded or OnError. These wrap the outcome in a ScanResult and pass it, with the
 * scanner and the user object given at construction, to the completion callback. Host is derived
 * from the address on each read. Static helpers map socket, ping and web failure statuses into one
 * error-code space alongside the fixed codes declared here.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Sysavik.PelroTec.Plugins.API {
    public abstract class Scanner {
        public const int UnknownError = 0;
        public const int UnknownScanningMethodError = 10;
        public const int UnknownPluginError = 11;
        public const int TimeoutError = 20;
        public const int EmptyAddressError = 21;
        public const int InvalidAddressError = 22;
        public const int InvalidPortNumberError = 23;
        public const int UnknownUriSchemeError = 24;
        public const int AccessDeniedError = 25;
        public const int InvalidUriError = 26;
        public const int ValueOutOfRangeError = 30;
        public const int ValueNotFoundError = 31;
        public const int ReservedCodeRange = 40000;

        private readonly String address;
        private readonly ScannerOptions options;
        private readonly ScanCompletedCallback callback;
        private readonly Object userObject;

        public abstract void BeginScan();

        protected Scanner(String address, ScannerOptions options,
            ScanCompletedCallback callback, Object userObject) {
            this.address = address;
            this.options = options;
            this.callback = callback;
            this.userObject = userObject;
        }

        public String Address { get { return address; } }
        /// <summary>
        /// Recomputed from the address on every read.
        /// </summary>
        public String Host { get { return ScannerUtils.GetHostFromAddress(address); } }
        public ScannerOptions Options { get { return options; } }

		protected void OnCompleted(ScanResult scanResult)
		{
			// Runs the callback on the thread that reports the result, passing this scanner and
			// the stored user object.
			callback(this, scanResult, userObject);
		}
		
		protected void OnSucceeded(long longValue, String details)
		{
            OnCompleted(ScanResult.Succeeded(longValue, details));
		}
		
		protected void OnSucceeded(String stringValue, String details)
		{
			OnCompleted(ScanResult.Succeeded(stringValue, details));
		}

        [Obsolete("OnWarning is deprecated, please use OnSucceeded instead.")]
        protected void OnWarning(long value, String details) {
            OnSucceeded(value, details);
        }

        protected void OnError(int errorCode, String details) {
            OnCompleted(ScanResult.Error(errorCode, details));
        }

        protected void OnError(int errorCode, Exception ex) {
            OnCompleted(ScanResult.Error(errorCode, ex));
        }

        public virtual void Tick() {
        }

		public static int GetSocketErrorCode(SocketError socketError) {
            // A timeout from any of the three sources collapses to TimeoutError (20).
            if (socketError == SocketError.TimedOut) return TimeoutError;
            // SocketError.Success is mapped to UnknownError because an error result is being built.
            if (socketError == SocketError.SocketError || socketError == SocketError.Success) return UnknownError;
            if (socketError == SocketError.OperationAborted || socketError == SocketError.IOPending) {
                // Aborted and pending operations have small enum values (995 and 997), so they get
                // a larger offset: OperationAborted becomes 12995 rather than 2995.
                return (int) socketError + 12000;
            }
            // Winsock codes sit in the 10000s, so ConnectionRefused (10061), for example, becomes
            // 12061.
            return (int) socketError + 2000;
        }

        public static int GetIPStatusErrorCode(IPStatus ipStatus) {
            if (ipStatus == IPStatus.TimedOut) return TimeoutError;
            if (ipStatus == IPStatus.Unknown || ipStatus == IPStatus.Success) return UnknownError;
            // IPStatus values pass through unchanged; DestinationHostUnreachable (11003), for
            // example, stays 11003.
            return (int) ipStatus;
        }

        public static int GetWebExceptionStatusErrorCode(WebExceptionStatus webExceptionStatus) {
            if (webExceptionStatus == WebExceptionStatus.Timeout) return TimeoutError;
            if (webExceptionStatus == WebExceptionStatus.Success) return UnknownError;
            // Web statuses are small enum values shifted into the 10000s; ConnectFailure (2), for
            // example, becomes 10002.
            return (int) webExceptionStatus + 10000;
        }
    }
}
