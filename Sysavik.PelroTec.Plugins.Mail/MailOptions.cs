/*
 * Holds mail plugin settings on top of the socket options: the constructor reads each setting from
 * an options loader with a default, and Save writes them back through a writer after the base
 * settings. Save skips most values equal to the defaults the constructor uses, so a skipped key
 * reloads to the same value; the protocol is always written.
 */
using System;

using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Mail
{
	public enum MailProtocol {POP3, SMTP, IMAP};

	public class MailOptions : SocketOptions
	{
		/// <summary>
		/// Shared default for both Port and DestPort, and the value Save compares DestPort against.
		/// </summary>
		private const int Default_POP3_SSL_Port = 995;
		public MailProtocol Protocol;
		public bool UseSSL = true;
		public bool SendEMail;
		public string FromName = "";
		public string FromEMail = "";
		public string DestName = "";
		public string DestEMail = "";
		public bool CheckDelivery;
		public string DestHost = "";
		public int DestPort = Default_POP3_SSL_Port;
		public string DestUser = "";
		public string DestPassword = "";
		public bool DestUseSSL = true;

		public MailOptions (IOptionsLoader loader) : base (loader)
		{
			Port = loader.GetIntDef("Port", Default_POP3_SSL_Port);
			UseSSL = loader.GetBoolDef("UseSSL", true);
			
			// Comparison is exact and case-sensitive, so "imap", an empty string or any unknown
			// text all select POP3.
			String proto = loader.GetStringDef("Protocol", "");
			if (proto == "IMAP")
				Protocol = MailProtocol.IMAP;
			else if (proto == "SMTP")
				Protocol = MailProtocol.SMTP;
			else
				Protocol = MailProtocol.POP3;
			
			SendEMail = loader.GetBoolDef("SendEMail", false);
			
			FromName = loader.GetStringDef("FromName", "");
			FromEMail = loader.GetStringDef("FromEMail", "");
			DestName = loader.GetStringDef("DestName", "");
			DestEMail = loader.GetStringDef("DestEMail", "");
			CheckDelivery = loader.GetBoolDef("CheckDelivery", false);
			
			DestHost = loader.GetStringDef("DestHost", "");
			DestPort = loader.GetIntDef("DestPort", Default_POP3_SSL_Port);
			DestUser = loader.GetStringDef("DestUser", "");
			// Unlike the other keys, the password is read without a default passed here.
			DestPassword = loader.GetPassword("DestPassword");
			DestUseSSL = loader.GetBoolDef("DestUseSSL", true);
		}
		
		public override void Save(IOptionsWriter writer) {
			// Base settings go first; this method only adds the mail keys.
			base.Save(writer);
			
			if (!UseSSL)
				writer.SetBool("UseSSL", false);
			
			if (Protocol == MailProtocol.IMAP)
				writer.SetString("Protocol", "IMAP");
			else if (Protocol == MailProtocol.SMTP)
				writer.SetString("Protocol", "SMTP");
			else
				writer.SetString("Protocol", "POP3");
				
			if (SendEMail)
				writer.SetBool("SendEMail", true);
				
			if (!String.IsNullOrEmpty(FromName))
				writer.SetString("FromName", FromName);
				
			if (!String.IsNullOrEmpty(FromEMail))
				writer.SetString("FromEMail", FromEMail);
				
			if (!String.IsNullOrEmpty(DestName))
				writer.SetString("DestName", DestName);
				
			if (!String.IsNullOrEmpty(DestEMail))
				writer.SetString("DestEMail", DestEMail);
				
			if (CheckDelivery)
				writer.SetBool("CheckDelivery", true);
				
			if (!String.IsNullOrEmpty(DestHost))
				writer.SetString("DestHost", DestHost);
				
			// Example: DestPort 995 writes nothing and reloads as 995, while 993 is written as
			// DestPort.
			if (DestPort != Default_POP3_SSL_Port)
				writer.SetInt("DestPort", DestPort);
				
			if (!String.IsNullOrEmpty(DestUser))
				writer.SetString("DestUser", DestUser);
				
			if (!String.IsNullOrEmpty(DestPassword))
				writer.SetPassword("DestPassword", DestPassword);
			
			// Only false is stored, because a missing key reloads as true.
			if (!DestUseSSL)
				writer.SetBool("DestUseSSL", false);
		}
	}
}
