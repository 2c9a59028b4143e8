/*
 * Checks a mail server by logging in over POP3, IMAP or SMTP, and reports either the elapsed time
 * or the number of messages. After the base resolves the address, OnAddressResolved starts an
 * asynchronous connect and the stopwatch. ConnectCallBack may wrap the stream in an SslStream and
 * authenticate asynchronously, after which Process runs the whole protocol dialogue synchronously
 * and reports through OnSucceeded or OnError. The callbacks, Close and Tick all take locker. Close
 * nulls the shared fields, so a late callback sees null and returns, and Tick reports a timeout
 * once the stopwatch passes TimeoutSec.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Mail
{
    public class MailScanner : DnsScanner
    {
        /// <summary>
        /// Scanner-specific codes passed to OnError beside the base codes such as
        /// InvalidPortNumberError and TimeoutError.
        /// </summary>
        private const int SSLAuthenticationError = 50001;
        private const int UnableToGetNumberOfMessagesError = 50002;

        /// <summary>
        /// Shared by the callback threads and Tick; a null tcpClient or stream means Close has
        /// already run.
        /// </summary>
        private volatile TcpClient tcpClient;
        private volatile NetworkStream networkStream;
        /// <summary>
        /// Either networkStream or an SslStream over it; all protocol reads and writes go through
        /// this field.
        /// </summary>
        private volatile Stream stream;
        private readonly Account account;
        private readonly MailOptions options;
        private readonly object locker = new object();

        /// <summary>
        /// Times the connect and the whole dialogue, including logout; Tick reads it for the
        /// timeout.
        /// </summary>
        private volatile Stopwatch stopwatch;

        public MailScanner(string address, Account account, MailOptions options, ScanCompletedCallback callback, object userObject)
            : base(address, options, callback, userObject)
        {
            this.account = account;
            this.options = options;
        }

        protected override void OnAddressResolved(IPAddress[] ipAddresses)
        {
            lock (locker)
            {
                try
                {
                    // Don't use using statement here, or you will loose async connection
                    // Stream will be closed later
                    tcpClient = new TcpClient();
                    stopwatch = new Stopwatch();
                    // This method holds locker, so ConnectCallBack cannot run Process until the
                    // stopwatch has been started.
                    tcpClient.BeginConnect(ipAddresses, options.Port, ConnectCallBack, null);
                    stopwatch.Start();
                }
                catch (ArgumentOutOfRangeException)
                {
                    // BeginConnect throws ArgumentOutOfRangeException when the port is outside the
                    // valid range.
                    OnError (InvalidPortNumberError, "");
                    Close();
                }
                catch (SocketException sockEx)
                {
                    int code = GetSocketErrorCode(sockEx.SocketErrorCode);
                    OnError (code, sockEx);
                    Close();
                }
                catch (Exception ex)
                {
                    OnError (UnknownError, ex);
                    Close();
                }
            }
        }

        private void ConnectCallBack(IAsyncResult res)
        {
            lock (locker)
            {
                // Close already ran after a timeout or error, so this late callback is abandoned.
                if (tcpClient == null)
                    return;

                try
                {
                    tcpClient.EndConnect(res);
                    networkStream = tcpClient.GetStream();
                    stream = networkStream;

                    if (options.UseSSL)
                    {
                        var sslStream = new SslStream(stream, false, ValidateCertificate);
                        stream = sslStream;
                        sslStream.BeginAuthenticateAsClient(Host, BeginAuthenticateAsClientCallback, null);
                        // Returns without Close so the connection stays open for the
                        // authentication callback, which closes it.
                        return;
                    }
                    else
                    {
                        Process();
                    }
                }
                catch (SocketException sockEx)
                {
                    int code = GetSocketErrorCode(sockEx.SocketErrorCode);
                    OnError(code, sockEx);
                }
                catch (Exception ex)
                {
                    OnError(UnknownError, ex);
                }

                // Reached after Process finishes or after any failure, so the connection is closed
                // either way.
                Close();
            }
        }

        private bool ValidateCertificate (Object sender, X509Certificate certificate, X509Chain chain,
                                          SslPolicyErrors sslPolicyErrors)
        {
            // Any policy error makes authentication fail with AuthenticationException, which is
            // reported as SSLAuthenticationError.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private void BeginAuthenticateAsClientCallback(IAsyncResult res)
        {
            lock (locker)
            {
                // A null stream means Close ran while the handshake was pending.
                if (stream == null)
                    return;

                try
                {
                    var sslStream = (SslStream) stream;
                    sslStream.EndAuthenticateAsClient(res);
                    Process();
                }
                catch (AuthenticationException authEx)
                {
                    OnError(SSLAuthenticationError, authEx);
                }
                catch (Exception ex)
                {
                    OnError(UnknownError, ex);
                }

                Close();
            }
        }

        private void Process()
        {
            // -1 means no count was obtained. SMTP never sets it, so a Pieces measure with SMTP
            // reports UnableToGetNumberOfMessagesError.
            int messageCount = -1;

            string msg;
            // Any exception thrown by the dialogue reaches the calling callback; an
            // ApplicationException from a non-OK reply becomes UnknownError there.
            if (options.Protocol == MailProtocol.IMAP)
                msg = ProcessIMAP(out messageCount);
            else if (options.Protocol == MailProtocol.SMTP)
                msg = ProcessSMTP();
            else
                msg = ProcessPOP3(out messageCount);

            // Stopped after the whole dialogue, so response time covers connect, TLS, login and
            // logout.
            stopwatch.Stop();

            // For example, POP3 with Pieces and a STAT of "+OK 3 1200" reports 3, while MSec
            // reports elapsed milliseconds.
            if (options.Unit == MeasurementUnit.Pieces)
            {
                if (messageCount >= 0)
                    OnSucceeded(messageCount, msg);
                else
                    OnError(UnableToGetNumberOfMessagesError, msg);
            }
            else
            {
                OnSucceeded(stopwatch.ElapsedMilliseconds, msg);
            }
        }

        private string ProcessIMAP(out int messageCount)
        {
            // Reads the untagged greeting, which starts with "*"; commands are then tagged a1 to
            // a4 so each reply can be matched to its command.
            ReadResponseIMAP("*", stream);
            string user = account.GetFinalUser(Address);
            string pass = ScannerUtils.SecureStringToString(account.Password);
            SendCommandIMAP("a1", "LOGIN " + QuoteIMAP(user) + " " + QuoteIMAP(pass));
            SendCommandIMAP("a2", "select INBOX");
            string response = SendCommandIMAP("a3", "STATUS INBOX (MESSAGES)");
            // A reply line such as "* STATUS INBOX (MESSAGES 12)" yields 12, and the message text
            // is then replaced by a summary.
            messageCount = GetMessageCountIMAP(response);
            if (messageCount >= 0)
                response = string.Format("Number of incoming messages: {0}", messageCount);
            SendCommandIMAP("a4", "LOGOUT");

            return response;
        }

        private int GetMessageCountIMAP(string response)
        {
            const string statusMessageCountStart = "(MESSAGES ";
            // Takes the text between "(MESSAGES " and the next ')': for "(MESSAGES 12)" the
            // substring is "12"; a missing marker, bracket or number gives -1.
            int start = response.IndexOf(statusMessageCountStart, StringComparison.OrdinalIgnoreCase);
            if (start >= 0)
            {
                int end = response.IndexOf(')', start);
                if (end > 0)
                {
                    string strNum = response.Substring(start + statusMessageCountStart.Length,
                                                       end - start - statusMessageCountStart.Length);
                    int num;
                    if (Int32.TryParse(strNum, out num))
                        return num;
                }
            }

            return -1;
        }

        private string ProcessSMTP()
        {
            // Reads the 220 greeting; a reply code outside the accepted set throws, and the
            // dialogue stops there.
            ReadResponseSMTP(stream);
            try
            {
                // An unaccepted EHLO reply throws ApplicationException, which triggers the HELO
                // retry below.
                SendCommandSMTP("EHLO " + Host);
            }
            catch (ApplicationException)
            {
                // Try HELO command if EHLO failed
                SendCommandSMTP("HELO " + Host);
            }

            // AUTH LOGIN takes base64 of the ASCII bytes, so "ab" is sent as "YWI=".
            string user = Convert.ToBase64String(Encoding.ASCII.GetBytes(account.GetFinalUser(Address)));
            string pass = Convert.ToBase64String(Encoding.ASCII.GetBytes(ScannerUtils.SecureStringToString(account.Password)));

            SendCommandSMTP("AUTH LOGIN");
            SendCommandSMTP(user);
            // The reply to the password must be an accepted code such as 235 and becomes the
            // result unless a delivery check replaces it.
            string result = SendCommandSMTP(pass);
            if (options.SendEMail)
            {
                var fromEmail = new MailAddress (options.FromEMail, options.FromName);
                var toEmail = new MailAddress (options.DestEMail, options.DestName);
                SendCommandSMTP ("MAIL From: <" + fromEmail.Address + ">");
                SendCommandSMTP("RCPT To: <" + toEmail.Address + ">");
                SendCommandSMTP("DATA");
                // SendCommand appends CRLF, so the final "." ends the message on a line of its
                // own.
                SendCommandSMTP("Subject: Test message from Sysavik PelroTec\r\n" +
                                "Test message from Sysavik PelroTec.\r\n" +
                                ".");    
            }
            SendCommandSMTP("QUIT");

            if (options.SendEMail && options.CheckDelivery)
            {
                // Releases the SMTP connection; the delivery check then runs synchronously on a
                // new connection stored in the same fields.
                Close();
                tcpClient = new TcpClient();
                tcpClient.Connect (options.DestHost, options.DestPort);
                stream = tcpClient.GetStream();
                if (options.DestUseSSL)
                {
                    var sslStream = new SslStream(stream, false);
                    stream = sslStream;
                    sslStream.AuthenticateAsClient(options.DestHost);
                }
                AuthPOP3 (options.DestUser, options.DestPassword);

                // The last data line of LIST, "<number> <size>", names the newest message.
                string[] list = SendCommandPOP3Multiline("LIST").Trim().Split('\n');
                // For LIST lines "1 120" and "2 340", Trim removes the trailing CR and LF, the
                // last entry gives "2", and "TOP 2 0" fetches only that message's headers as the
                // result.
                result = SendCommandPOP3Multiline("TOP " + list[list.Length - 1].Split(' ')[0] + " 0");
                SendCommandPOP3("QUIT");
            }

            return result;
        }

        private string ProcessPOP3(out int messageCount)
        {
            string user = account.GetFinalUser(Address);
            string pass = ScannerUtils.SecureStringToString(account.Password);
            // Reads the greeting and logs in; any reply not starting with "+" throws.
            AuthPOP3(user, pass);

            string response = SendCommandPOP3 ("STAT");
            messageCount = GetMessageCountPOP3(response);
            if (messageCount >= 0)
                response = string.Format("Number of incoming messages: {0}", messageCount);
            SendCommandPOP3 ("QUIT");

            return response;
        }

        private void AuthPOP3(string user, string pass)
        {
            string response;

            // The greeting is read here, so callers must not read it first.
            response = ReadResponsePOP3(stream);
            // A greeting such as "+OK ready <abc>" yields "<abc>"; without one, USER/PASS is used.
            string apopStamp = GetApopTimeStamp(response);

            if (!String.IsNullOrEmpty(apopStamp))
            {
                // Try APOP authentication
                // This DOES NOT convert to clear text passwords, since APOP is a hashing based approach to authentication
                // credentials are secure.
                SendCommandPOP3("APOP " + user + " " + APOP_ComputeDigest(pass, apopStamp));
            }
            else
            {
                // Try USER/PASS authentication
                SendCommandPOP3("USER " + user);
                SendCommandPOP3("PASS " + pass);
            }
        }

        private int GetMessageCountPOP3(string response)
        {
            int start = response.IndexOf(' ');
            // Takes the text between the first two spaces: "+OK 3 1200" gives "3". Without a
            // second space before the last character, the result is -1.
            if (start > 0 && start < response.Length - 1)
            {
                int end = response.IndexOf(' ', start + 1);
                if (end > 0 && end < response.Length - 1)
                {
                    string strNum = response.Substring(start + 1, end - start - 1);
                    int num;
                    if (Int32.TryParse(strNum, out num))
                        return num;
                }
            }

            return -1;
        }

        private string GetApopTimeStamp(string response)
        {
            // look for APOP time stamp.
            int start = response.IndexOf('<');
            if (start >= 0 && start < response.Length - 1)
            {
                int end = response.IndexOf('>', start + 1);
                // Requires at least one character between the brackets, so "<>" gives an empty
                // result; the brackets are included in what is returned.
                if (end > start + 1)
                {
                    return response.Substring(start, end - start + 1);
                }
            }

            return "";
        }

        private string SendCommandPOP3(string command)
        {
            SendCommand(command);
            return ReadResponsePOP3(stream);
        }

        private string SendCommandPOP3Multiline(string command)
        {
            // The status line is kept at the start of the result, followed by each data line.
            var responseBuilder = new StringBuilder(SendCommandPOP3(command));
            responseBuilder.Append('\n');

            // A multi-line reply such as LIST or TOP runs after its "+OK" line to a line holding
            // only "."; end of stream also ends it.
            string line;
            while ((line = ReadLineASCII(stream)).Length > 0 && line.TrimEnd('\r') != ".")
            {
                responseBuilder.Append(line);
                responseBuilder.Append('\n');
            }

            return responseBuilder.ToString();
        }

        private string SendCommandSMTP(string command)
        {
            SendCommand(command);
            return ReadResponseSMTP(stream);
        }

        private string SendCommandIMAP(string prefix, string command)
        {
            SendCommand(prefix + ' ' + command);
            return ReadResponseIMAP(prefix, stream);
        }

        private void SendCommand(string command)
        {
            // Each command is ASCII with CRLF appended and flushed at once, since every caller
            // reads the reply straight after.
            byte[] bytes = Encoding.ASCII.GetBytes(command + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private string ReadResponsePOP3(Stream stream)
        {
            string line = ReadLineASCII(stream);
            // Only the leading "+" is checked, so any "+OK" line passes and "-ERR" throws.
            if (line.StartsWith("+", StringComparison.OrdinalIgnoreCase))
                return line;
            throw new ApplicationException("POP3 server did not respond with OK response. The response was:\n" + line);
        }

        private string ReadResponseSMTP(Stream stream)
        {
            var responseBuilder = new StringBuilder();

            string line;
            int numResponse = 0;
            // Multiline SMTP replies use "250-" on continuation lines. Only a line with a
            // three-digit code of at least 100 followed by a space ends the reply, so short or
            // malformed lines keep the loop reading; end of stream ends it with no code.
            do
            {
                line = ReadLineASCII(stream);
                responseBuilder.Append(line);
                responseBuilder.Append('\n');
            } while (line.Length > 0 && (line.Length <= 3 ||
                     line[3] != ' ' ||
                     !Int32.TryParse(line.Substring(0, 3), out numResponse) ||
                     numResponse < 100));

            string response = responseBuilder.ToString();
            
            // 220 greeting, 221 closing, 235 authenticated, 250 done, 334 auth prompt, 354 start
            // of data. On end of stream numResponse stays 0, so this throws.
            switch (numResponse)
            {
                case 220:
                case 221:
                case 235:
                case 250:
                case 354:
                case 334:
                    return response;
            }

            throw new ApplicationException("SMTP server did not respond with OK response. The response was:\n" +
                                           response);    
        }

        private string ReadResponseIMAP(string prefix, Stream stream)
        {
            var responseBuilder = new StringBuilder();

            string line;
            do
            {
                line = ReadLineASCII(stream);
                responseBuilder.Append(line);
                responseBuilder.Append('\n');
            } while (line.Length > 0 && !line.StartsWith(prefix + ' '));

            string response = responseBuilder.ToString();
            // A tagged NO or BAD, or end of stream, throws, so a failed LOGIN stops the dialogue.
            if (line.StartsWith(prefix + " OK "))
                return response;

            throw new ApplicationException("IMAP server did not respond with OK response. The response was:\n" + response);
        }

        /// <summary>
        /// An IMAP quoted string, so a space or quote in the value stays one argument.
        /// </summary>
        private static string QuoteIMAP(string s)
        {
            // Backslash is escaped before the quote, so a"b\c becomes "a\"b\\c" and the added
            // backslashes are not doubled again.
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private string ReadLineASCII(Stream stream)
        {
            // Set on every read; after TimeoutSec seconds with no data, Read throws, which the
            // callbacks report as UnknownError.
            stream.ReadTimeout = options.TimeoutSec*1000;

            var inBytes = new byte[1];
            using (var ms = new MemoryStream())
            {
                while (true)
                {
                    // Reads one byte at a time so nothing past the line is consumed from the
                    // stream.
                    int bytesRead = stream.Read(inBytes, 0, inBytes.Length);
                    byte inByte = inBytes[0];
                    // LF is dropped but a preceding CR stays in the line; at end of stream the
                    // bytes so far are returned, and an empty string tells the callers to stop.
                    if (bytesRead != 1 || inByte == '\n')
                    {
                        return Encoding.ASCII.GetString(ms.ToArray());
                    }

                    ms.WriteByte(inByte);
                }
            }
        }

        private string ReadAsASCII(Stream stream)
        {
            byte[] inBytes;
            string text;

            if (stream.CanRead)
            {
                // Buffer sized from tcpClient's receive buffer; reads go through stream, so SSL
                // data is decrypted.
                inBytes = new byte[tcpClient.ReceiveBufferSize];

                using (var ms = new MemoryStream())
                {
                    // Loops only while networkStream reports data already received.
                    while (networkStream.DataAvailable)
                    {
                        int bytesRead = stream.Read(inBytes, 0, inBytes.Length);

                        if (bytesRead <= 0)
                            break;

                        ms.Write(inBytes, 0, bytesRead);
                    }

                    text = Encoding.ASCII.GetString(ms.ToArray());
                }
            }
            else
            {
                return "";
            }

            return text;
        }

        private static string APOP_ComputeDigest(string password, string serverTimestamp)
        {
            if (password == null)
                throw new ArgumentNullException("password");
            if (serverTimestamp == null)
                throw new ArgumentNullException("serverTimestamp");

            // APOP hashes the greeting stamp, brackets included, followed by the password.
            var bytes = Encoding.ASCII.GetBytes(serverTimestamp + password);

            // Create a new instance of the MD5CryptoServiceProvider object.
            using (MD5 md5 = new MD5CryptoServiceProvider())
            {
                // Create the hash value from the array of bytes.
                var hashBytes = md5.ComputeHash(bytes);

                // Casting toLower since most POP3 servers are using lowercase for MD5.            
                return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
            }
        }

        private void Close()
        {
            lock (locker)
            {
                // Fields are nulled before closing, so a concurrent callback or Tick sees the
                // connection as gone; close errors are ignored.
                var oldStream = stream;
                stream = null;
                if (oldStream != null)
                    try { oldStream.Close(); } catch {}

                var tcp = tcpClient;
                tcpClient = null;
                if (tcp != null)
                    try { tcp.Close(); } catch { }
            }
        }

        public override void Tick()
        {
            lock (locker)
            {
                // Process runs under locker inside the callbacks, so Tick waits while a dialogue
                // is in progress; a blocking read there is bounded by ReadTimeout instead. With
                // TimeoutSec 10, the timeout fires after 10000 ms.
                if (tcpClient != null && stopwatch != null && stopwatch.ElapsedMilliseconds > Options.TimeoutSec * 1000)
                {
                    OnError (TimeoutError, "");
                    // Close nulls tcpClient, so later ticks do not report the same timeout again.
                    Close();
                }
            }
        }
    }
}
