/*
 * Immutable outcome of one scan: a state, a numeric value, a string value or an error code, and
 * details text. Success factories make active results and error factories make inactive ones; the
 * getters hide fields that do not apply to the state.
 */
using System;
using System.Text;

namespace Sysavik.PelroTec.Plugins.API {
    public enum ResultState {
        Unknown = -1,

        Inactive = 0,

        Active = 1
    }

    public class ScanResult {
		public static ScanResult Unknown = new ScanResult(ResultState.Unknown, 0, null, "");

        private readonly ResultState state;
        /// <summary>
        /// Holds the value for active results and the error code for inactive ones; LongValue and
        /// ErrorCode each yield 0 outside their own state.
        /// </summary>
        private readonly long valueOrCode;
        private readonly string stringValue;
        private readonly string details;

        private ScanResult(ResultState state, long valueOrCode, String stringValue, string details) {
            this.state = state;
            this.valueOrCode = valueOrCode;
            this.details = details ?? "";
			this.stringValue = stringValue;
		}

        public ResultState State { get { return state; } }

        public long LongValue { get { return state == ResultState.Inactive ? 0L : valueOrCode; } }
		
		public string StringValue { get { return state == ResultState.Inactive ? null : stringValue; } }

        public int ErrorCode { get { return state != ResultState.Inactive ? 0 : (int)valueOrCode; } }

        public string Details { get { return details; } }

        public static ScanResult Succeeded(long value, string details) {
            return new ScanResult(ResultState.Active, value, null, details);
        }
		
		public static ScanResult Succeeded(String value, String details) {
			// Values over 255 characters are cut to the first 252 plus three dots, so a
			// 300-character value ends up exactly 255 long.
			if (value != null && value.Length > 0xFF)
				value = value.Substring(0, 0xFC) + "...";
			
			return new ScanResult(ResultState.Active, 0, value, details);
		}

        public static ScanResult Error(int errorCode, String details) {
            return new ScanResult(ResultState.Inactive, errorCode, null, details);
        }

        public static ScanResult Error(int errorCode, Exception ex) {
            StringBuilder details = new StringBuilder();
            // Walks the inner-exception chain outermost first, joining the messages with a Cause
            // separator.
            for (; ex != null; ex = ex.InnerException) {
                if (details.Length > 0) details.Append("\n Cause: ");
                details.Append(ex.Message);
            }
            return new ScanResult(ResultState.Inactive, errorCode, null, details.ToString());
        }
    }
}
