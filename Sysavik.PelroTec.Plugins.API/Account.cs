/*
 * Holds a named login: a user that may contain address macros, and an optional password made
 * read-only once stored.
 */
using System.Security;

namespace Sysavik.PelroTec.Plugins.API {
	public class Account {
		public readonly string Name;
		public readonly string User;
		public readonly SecureString Password;

		public Account(string name, string user, SecureString password = null) {
			Name = name;
			User = user;
			Password = password;
			if (password != null)
				password.MakeReadOnly();
		}

		public string GetFinalUser(string address) {
			// Expands %ADDRESS%, %HOST% and %IP% against address.
			return ScannerUtils.ReplaceMacros(User, address);
		}

		public static readonly Account Empty = new Account("", "", null);
	}
}
