/*
 * Lists ODBC data source names from the registry. The value names under
 * Software\ODBC\ODBC.INI\ODBC Data Sources are read from both the local-machine and current-user
 * hives, then merged into one sorted list.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace Sysavik.PelroTec.Plugins.SQL
{
	public static class DsnUtils
	{
		#region Private methods

		private static void Fill(RegistryKey reg, ICollection<string> collection)
		{
			// Descends one level per step. Each intermediate key is disposed once its child is
			// opened, and a missing level returns without adding any names.
			reg = reg.OpenSubKey("Software");
			if (reg == null)
				return;
			using (var parent = reg) reg = parent.OpenSubKey("ODBC");
			if (reg == null)
				return;
			using (var parent = reg) reg = parent.OpenSubKey("ODBC.INI");
			if (reg == null)
				return;
			using (var parent = reg) reg = parent.OpenSubKey("ODBC Data Sources");
			if (reg != null)
			{
				foreach (string s in reg.GetValueNames())
				{
					collection.Add(s);
				}
			}
			try
			{
				reg.Close();
			}
			catch
			{
			}
		}

		private static HashSet<string> GetSystemDataSourceNames()
		{
			HashSet<string> res = new HashSet<string>();

			Fill(Registry.LocalMachine, res);
			return res;
		}

		private static HashSet<string> GetUserDataSourceNames()
		{
			HashSet<string> res = new HashSet<string>();

			Fill(Registry.CurrentUser, res);
			return res;
		}

		#endregion

		#region Public methods

		public static List<string> GetAllDataSourceNames()
		{
			HashSet<string> systemNames = GetSystemDataSourceNames();
			HashSet<string> userNames = GetUserDataSourceNames();

			List<string> res = new List<string>(systemNames);
			foreach (string s in userNames)
			{
				// A name defined in both hives is listed only once; matching uses the set's
				// default, case-sensitive comparer.
				if (!systemNames.Contains(s))
				{
					res.Add(s);
				}
			}
			res.Sort();
			return res;
		}

		#endregion
	}
}
