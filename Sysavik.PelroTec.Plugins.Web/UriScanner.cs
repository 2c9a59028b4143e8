/*
 * Performs one web request per scan and reports a number chosen by the configured measure: elapsed
 * milliseconds, HTTP status code, content length, or a value parsed from the body. After the base
 * class resolves the address, OnAddressResolved builds the request, applies credentials and starts
 * it asynchronously. GetResponseCallback then finishes the request and reports through OnSucceeded
 * or OnError, while Tick aborts a request that outlives the timeout. The request field doubles as
 * the in-progress flag: each finishing path clears it under the shared lock, so whichever of the
 * callback and Tick runs first does the reporting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Web {
	public class UriScanner : DnsScanner {
		/// <summary>
		/// Scanner-specific error codes, passed to OnError alongside the base class's codes.
		/// </summary>
		private const int
			NoStatusCodeError = 50001,
			TextPrefixNotFoundError = 50002;

		private readonly object locker = new object();
		/// <summary>
		/// Non-null only while a request is outstanding; Close and Tick clear it.
		/// </summary>
		private volatile WebRequest request;
		private volatile Stopwatch stopwatch;
		private readonly Account account;
		private readonly UriOptions options;

		public UriScanner(string address, Account account, UriOptions options, ScanCompletedCallback callback, object userObject)
			: base(address, options, callback, userObject) {
			this.account = account;
			this.options = options;
		}

		protected override void OnAddressResolved(IPAddress[] ipAddresses) {
			lock (locker) {
				try {
					request = ScannerUtils.CreateRequest(Address);
					// TimeoutSec is in seconds, so 10 gives 10000 ms, the same limit Tick compares
					// against the stopwatch.
					request.Timeout = Options.TimeoutSec * 1000;

					HttpWebRequest http = request as HttpWebRequest;
					if (http != null)
						http.UserAgent = "SysavikPelroTec/" + Application.ProductVersion;

					if (options.Authorization == AuthorizationType.UseDefaultCredentials) {
						request.UseDefaultCredentials = true;
					}
					#region Use own credentials
					// With Proxy set to null, the request goes straight to the host.
					request.Proxy = null;
					// Explicit credentials are added only when the account has a user name; for
					// None and UseDefaultCredentials the switch adds nothing.
					if (!string.IsNullOrEmpty(account.User)) {
						string user = account.GetFinalUser(Address);
						switch (options.Authorization) {
							case AuthorizationType.Basic:
								// Builds the header by hand: user "u" and password "p" become
								// "u:p", encoded as UTF-8 and then Base64, and the header is sent
								// with the first request.
								string encodedLogin = Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" +
									ScannerUtils.SecureStringToString(account.Password)));
								request.Headers.Add("Authorization", "Basic " + encodedLogin);
								break;
							case AuthorizationType.ByPassword:
								// The same credential is registered for both Basic and Digest on
								// the request URI, so the framework can answer whichever of the
								// two the server asks for.
								NetworkCredential credential = new NetworkCredential(user, account.Password);
								CredentialCache credentialCache = new CredentialCache();
								credentialCache.Add(request.RequestUri, "Basic", credential);
								credentialCache.Add(request.RequestUri, "Digest", credential);
								request.PreAuthenticate = true;
								request.Credentials = credentialCache;
								break;
						}
					}
					#endregion
					// Timing starts once the request has been issued, so the time spent setting it
					// up is not counted.
					stopwatch = new Stopwatch();
					request.BeginGetResponse(new AsyncCallback(GetResponseCallback), null);
					stopwatch.Start();
				} catch (WebException e) {
					// Each failure path reports once and clears the request, so Tick does not also
					// report a timeout.
					int code = GetWebExceptionStatusErrorCode(e.Status);
					OnError(code, e);
					Close();
				} catch (NotSupportedException e) {
					OnError(UnknownUriSchemeError, e);
					Close();
				} catch (System.Security.SecurityException e) {
					OnError(AccessDeniedError, e);
					Close();
				} catch (UriFormatException e) {
					OnError(InvalidUriError, e);
					Close();
				} catch (Exception e) {
					OnError(UnknownError, e);
					Close();
				};
			}
		}

		void GetResponseCallback(IAsyncResult ar) {
			lock (locker) {
				// Tick has already timed out and reported this request, so the late response is
				// ignored.
				if (request == null)
					return;
				try {
					stopwatch.Stop();
					// Elapsed time is read when the callback runs, before the body is read.
					long elapsed = stopwatch.ElapsedMilliseconds;

					WebResponse response = request.EndGetResponse(ar);
					StringBuilder sb = new StringBuilder();
					// The details text collects connection time, status, final URI and content
					// type, and goes with both success and error reports.
					sb.AppendLine(string.Format("Connection established in {0} ms", elapsed));

					HttpWebResponse http = response as HttpWebResponse;
					if (http != null)
						sb.AppendLine("StatusCode: " + http.StatusCode);
					sb.AppendLine("ResponseURI: " + response.ResponseUri);
					sb.AppendLine("ContentType: " + response.ContentType);

					switch (options.Measure) {
						case UriMeasureType.ContentLength:
							// WebResponse reports -1 when no length is given, and that value is
							// passed on as is.
							OnSucceeded(response.ContentLength, sb.ToString());
							break;
						case UriMeasureType.StatusCode:
							if (http != null) {
								OnSucceeded((long)http.StatusCode, sb.ToString());
							} else {
								// A non-HTTP response has no status code.
								OnError(NoStatusCodeError, sb.ToString());
							}
							break;
						case UriMeasureType.ValueFromContent:
							using (Stream s = response.GetResponseStream()) {
								if (s != null) {
									// The body is decoded as UTF-8 whatever content type the
									// response declares.
									using (StreamReader sr = new StreamReader(s, Encoding.UTF8)) {
										string content = sr.ReadToEnd();
										AnalyzeContent(content, sb.ToString());
									}
								}
							}
							break;
						default:
							OnSucceeded(elapsed, sb.ToString());
							break;
					}
					response.Close();
				} catch (WebException e) {
					int code = GetWebExceptionStatusErrorCode(e.Status);
					OnError(code, e);
					// An error status carries its response, which holds the connection until closed.
					if (e.Response != null)
						e.Response.Close();
				} catch (NotSupportedException e) {
					OnError(UnknownUriSchemeError, e);
				} catch (System.Security.SecurityException e) {
					OnError(AccessDeniedError, e);
				} catch (UriFormatException e) {
					OnError(InvalidUriError, e);
				} catch (Exception e) {
					OnError(UnknownError, e);
				}
				// Every outcome, success or error, ends the request so that a later Tick does not
				// fire.
				Close();
			}
		}

		void AnalyzeContent(string content, string details) {
			// After macro expansion, the prefix cuts the content to the text just after its first
			// match; for example, prefix "Temp:" on "Temp: 21" leaves " 21".
			if (!string.IsNullOrEmpty(options.ValuePrefix)) {
				string prefix = ScannerUtils.ReplaceMacros(options.ValuePrefix, Address);
				int index = content.IndexOf(prefix, StringComparison.CurrentCulture);
				if (index < 0) {
					OnError(TextPrefixNotFoundError, details);
					return;
				}
				index += prefix.Length;
				// A prefix at the very end of the content leaves an empty string.
				content = index < content.Length ? content.Substring(index) : "";
			}
			// Without a regex, the text is cut to start at the first number found; with a regex,
			// TryParseLong receives the whole remaining text.
			if (string.IsNullOrEmpty(options.Regex)) {
				int index = ScannerUtils.FindFirstNumber(content);
				if (index < 0) {
					OnError(ValueNotFoundError, details);
					return;
				}
				content = content.Substring(index);
			}
			long value;
			string unparsed;
			if (ScannerUtils.TryParseLong(content, options.Regex, options.Multiplier, out value, out unparsed)) {
				// Values inside the inactive range are reported as ValueOutOfRangeError instead of as a
				// value.
				if (options.InactiveByValue &&
					ScannerUtils.Between(value, options.InactiveMinValue, options.InactiveMaxValue)) {
					OnError(ValueOutOfRangeError, details);
				} else {
					OnSucceeded(value, details);
				}
			} else if (!string.IsNullOrEmpty(options.Regex) && !string.IsNullOrEmpty(unparsed)) {
				OnSucceeded(unparsed, details);
			} else {
				OnError(ValueNotFoundError, details);
			}
		}

		void Close() {
			// Clearing the field is what marks the scan finished for both GetResponseCallback and
			// Tick.
			request = null;
		}

		public override void Tick() {
			lock (locker) {
				// Only a request still pending past the limit is timed out; with TimeoutSec 10, a
				// request at 10001 ms is aborted.
				if (request != null && stopwatch != null &&
					stopwatch.ElapsedMilliseconds > Options.TimeoutSec * 1000) {
					WebRequest pendingRequest = request;
					// The field is cleared before Abort, so the callback that Abort triggers finds
					// no request and returns without reporting a second error.
					request = null;
					try {
						pendingRequest.Abort();
					} catch { }
					OnError(TimeoutError, "");
				}
			};
		}
	}
}
