using System.Collections.Generic;
using Sysavik.PelroTec.Plugins.API;
using Sysavik.PelroTec.Plugins.SQL.Properties;

namespace Sysavik.PelroTec.Plugins.SQL
{
	/// <summary>
	/// Плагин для определения времени отклика сервера по протоколу SQL.
	/// </summary>
	public class SqlPlugin : Plugin
	{
		#region Properties

		/// <summary>
		/// Наименование плагина.
		/// </summary>
		public override string Name
		{
			get { return "SQL"; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// CreateScanner and SqlPluginEditor cast the options to SqlOptions, so the options passed
		/// to them must come from here.
		/// </summary>
		public override ScannerOptions LoadOptions(IOptionsLoader loader)
		{
			return new SqlOptions(loader);
		}

		/// <summary>
		/// Создаёт сканер для данного плагина.
		/// </summary>
		public override Scanner CreateScanner(string address, Account account,
			ScannerOptions options, ScanCompletedCallback callback, object userObject)
		{
			return new SqlScanner(address, account, (SqlOptions)options, callback, userObject);
		}

		/// <summary>
		/// Создаёт элементы управления для редактирования параметров плагина.
		/// </summary>
		public override IEnumerable<IPluginEditor> GetEditors()
		{
			// The SQL page is listed before the general page.
			yield return new SqlPluginEditor();
			yield return new GeneralPluginEditor();
		}

		public override bool IsLoginRequired
		{
			// This plugin always requires an account for its checks.
			get { return true; }
		}

		#endregion
	}
}
