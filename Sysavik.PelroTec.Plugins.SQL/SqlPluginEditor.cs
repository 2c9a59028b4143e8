/*
 * Edits the SQL check settings. Init casts the options to SqlOptions, fills the type combo, loads
 * each field, decides the port checkbox state, then hooks the change handlers and runs UpdateState
 * once. UpdateState shows only the rows that apply to the selected type, stacks them upward and
 * shrinks the control to fit. Apply reads the trimmed control values back into the same
 * SqlOptions. For ODBC, the connection combo lists registry DSNs as "DSN=name" entries, and the
 * button next to it starts the ODBC administrator.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.SQL
{
	/// <summary>
	/// Editor page for SqlOptions. Init fills the controls from the options and Apply writes them
	/// back.
	/// </summary>
	public class SqlPluginEditor : UserControl, IPluginEditor
	{
		#region Controls

		/// <summary>
		/// Designer container. InitializeComponent never assigns it, so Dispose skips it while it
		/// stays null.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.NumericUpDown edPort;
		private System.Windows.Forms.Label lbDbType;
		private System.Windows.Forms.ComboBox edDBType;
		private System.Windows.Forms.Label lbDatabase;
		private System.Windows.Forms.TextBox edDatabase;
		private System.Windows.Forms.CheckBox cbPort;
		private System.Windows.Forms.Label lbDataSource;
		private System.Windows.Forms.TextBox edDataSource;
		private System.Windows.Forms.Label lbAdditionalConnectionString;
		private System.Windows.Forms.TextBox edAdditionalConnectionString;
		private System.Windows.Forms.Label lbQuery;
		private System.Windows.Forms.TextBox edQuery;
		private System.Windows.Forms.Label lbServiceName;
		private System.Windows.Forms.TextBox edServiceName;
		private System.Windows.Forms.Label lbConnectionString;
		private System.Windows.Forms.ComboBox edConnectionString;
		private System.Windows.Forms.Button btCfgConnections;

		#endregion

		#region Constructor

		public SqlPluginEditor()
		{
			// Creates the controls with their design-time positions. edDBType starts with no items
			// until Init adds them.
			InitializeComponent();
		}

		#endregion

		#region Interface IPluginEditor

		public void Init(ScannerOptions options)
		{
			// The cast throws InvalidCastException if the host passes options of any other type.
			SqlOptions opt = (SqlOptions)options;

			// The item order must match the index mapping in DBType. Reordering these items
			// changes which type is saved.
			edDBType.Items.Add("MS-SQL");
			edDBType.Items.Add("Oracle");
			edDBType.Items.Add("MySQL");
			edDBType.Items.Add("PostgreSQL");
			edDBType.Items.Add("ODBC");

			// DBType must be set before ConnectionString, because the ConnectionString setter
			// picks its target box from the selected type. In the other order, an ODBC string
			// would land in the additional connection string box.
			DBType = opt.DBType;
			Database = opt.Database;
			DataSource = opt.DataSource;
			ServiceName = opt.ServiceName;
			ConnectionString = opt.ConnectionString;
			Query = opt.Query;
			int port = opt.Port;
			int defPort;
			// The port box is ticked only when the stored port is positive and differs from the
			// type default. For example, MySQL with a stored 0 or 3306 shows unticked with 3306.
			if (SqlOptions.GetDefaultPort(DBType, out defPort))
			{
				if ((port > 0) && (port != defPort))
				{
					cbPort.Checked = true;
					Port = port;
				}
				else
				{
					cbPort.Checked = false;
					Port = defPort;
				}
			}
			else
			{
				// For types without a default port, edPort keeps its current value and stays
				// hidden. Apply still copies it, but Save writes no Port for these types.
				cbPort.Checked = false;
			}

			// Handlers are attached after the values are loaded, so setting DBType above does not
			// run UpdateState before the port state is settled. UpdateState then runs once
			// explicitly.
			edDBType.SelectedIndexChanged += OnChanged;
			cbPort.CheckedChanged += OnChanged;

			// UpdateState resets an unticked port to the type default, sets visibility and lays
			// out the rows.
			UpdateState();
		}

		public void Apply(ScannerOptions options)
		{
			// Same cast as in Init. Values are taken from the controls as they stand, whether or
			// not they are visible.
			SqlOptions opt = (SqlOptions)options;

			opt.DBType = DBType;
			opt.Database = Database;
			// When the box is unticked, Port holds the type default, and Save leaves it out.
			opt.Port = Port;
			opt.DataSource = DataSource;
			opt.ServiceName = ServiceName;
			// Reads only the box that matches the current type, so text left in the hidden box is
			// dropped. For example, a MySQL extra string typed before switching to ODBC is not
			// saved.
			opt.ConnectionString = ConnectionString;
			opt.Query = Query;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Translates between the enum and the combo index using the item order added in Init.
		/// </summary>
		private DatabaseType DBType
		{
			get
			{
				// Any other index, including -1 for no selection, maps to ODBC.
				switch (edDBType.SelectedIndex)
				{
					case 0:
						return DatabaseType.MSSQL;
					case 1:
						return DatabaseType.Oracle;
					case 2:
						return DatabaseType.MySQL;
					case 3:
						return DatabaseType.PostgreSQL;
					default:
						return DatabaseType.ODBC;
				}
			}
			set
			{
				switch (value)
				{
					case DatabaseType.MSSQL:
						edDBType.SelectedIndex = 0;
						break;
					case DatabaseType.Oracle:
						edDBType.SelectedIndex = 1;
						break;
					case DatabaseType.MySQL:
						edDBType.SelectedIndex = 2;
						break;
					case DatabaseType.PostgreSQL:
						edDBType.SelectedIndex = 3;
						break;
					default:
						edDBType.SelectedIndex = 4;
						break;
				}
			}
		}

		/// <summary>
		/// The getters trim the text, so Apply stores values without surrounding whitespace.
		/// </summary>
		private string Database
		{
			get { return edDatabase.Text.Trim(); }
			set { edDatabase.Text = value; }
		}

		private int Port
		{
			// Converts the decimal to int. The designer range of 0 to 65535 keeps the value within
			// int range.
			get { return (int)edPort.Value; }
			// edPort only accepts 0 to 65535, so a value outside that range throws.
			set { edPort.Value = value; }
		}

	    public string DataSource
	    {
            get { return edDataSource.Text.Trim(); }
            set { edDataSource.Text = value; }
	    }

	    public string ServiceName
	    {
            get { return edServiceName.Text.Trim(); }
            set { edServiceName.Text = value; }
	    }

	    /// <summary>
	    /// Backed by the ODBC combo for ODBC and by the additional connection string box for the
	    /// other types.
	    /// </summary>
	    public string ConnectionString
	    {
            get { return ConnectionStringBox.Text.Trim(); }
            set { ConnectionStringBox.Text = value; }
	    }

	    private Control ConnectionStringBox
	    {
            // The Control cast gives both branches a common type, so Text works on either the
            // combo or the text box.
            get { return DBType == DatabaseType.ODBC ? (Control)edConnectionString : edAdditionalConnectionString; }
	    }

	    public string Query
	    {
            get { return edQuery.Text.Trim(); }
            set { edQuery.Text = value; }
	    }

		#endregion

		#region Handlers

		/// <summary>
		/// Shared by the type combo and the port checkbox, so both a type switch and a tick change
		/// relabel and relayout the page.
		/// </summary>
		private void OnChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		/// <summary>
		/// Обновляет состояние элементов управления.
		/// </summary>
		private void UpdateState()
		{
			int defPort;
			bool defPortFlag = SqlOptions.GetDefaultPort(DBType, out defPort);
			if (defPortFlag)
			{
				// An unticked port follows the default of the selected type, so switching type
				// resets it. A ticked port keeps the user's value.
				if (!cbPort.Checked)
				{
					Port = defPort;
				}
			}
			cbPort.Visible = defPortFlag;
			edPort.Visible = defPortFlag;
			// The field is editable only while the box is ticked. This is set even when both are
			// hidden.
			edPort.Enabled = cbPort.Checked;

			DatabaseType dbType = DBType;
			// Rows per type: MS-SQL shows database and data source, Oracle shows service name,
			// MySQL and PostgreSQL show database, and every non-ODBC type shows the additional
			// string. ODBC shows only the DSN combo and its button.
			bool databaseFlag = dbType == DatabaseType.MSSQL || dbType == DatabaseType.PostgreSQL || dbType == DatabaseType.MySQL;
			lbDatabase.Visible = databaseFlag;
			edDatabase.Visible = databaseFlag;

			bool dataSourceFlag = dbType == DatabaseType.MSSQL;
			lbDataSource.Visible = dataSourceFlag;
			edDataSource.Visible = dataSourceFlag;

			bool serviceNameFlag = dbType == DatabaseType.Oracle;
			lbServiceName.Visible = serviceNameFlag;
			edServiceName.Visible = serviceNameFlag;

		    bool additionalFlag = dbType != DatabaseType.ODBC;
            lbAdditionalConnectionString.Visible = additionalFlag;
            edAdditionalConnectionString.Visible = additionalFlag;

		    bool connectionFlag = dbType == DatabaseType.ODBC;
            lbConnectionString.Visible = connectionFlag;
            edConnectionString.Visible = connectionFlag;
		    btCfgConnections.Visible = connectionFlag;

			// Visible rows are stacked under the type combo with 8 px gaps, and hidden rows keep
			// their position. For example, edDBType ends at 24, so y = 32, the port row moves by
			// 0, and y becomes 60.
			int y = edDBType.Bottom + 8;
			int dy;
			if (defPortFlag)
			{
				// dy is the distance from the current top to the target y. A positive dy moves the
				// row up, a negative one moves it down, and the label moves by the same amount.
				dy = edPort.Top - y;
				edPort.Top -= dy;
				cbPort.Top -= dy;
				y += edPort.Height + 8;
			}
			if (databaseFlag)
			{
				dy = edDatabase.Top - y;
				edDatabase.Top -= dy;
				lbDatabase.Top -= dy;
				y += edDatabase.Height + 8;
			}
			if (dataSourceFlag)
			{
				dy = edDataSource.Top - y;
				edDataSource.Top -= dy;
				lbDataSource.Top -= dy;
				y += edDataSource.Height + 8;
			}
			if (serviceNameFlag)
			{
				dy = edServiceName.Top - y;
				edServiceName.Top -= dy;
				lbServiceName.Top -= dy;
				y += edServiceName.Height + 8;
			}
		    // Groups with the label above the field are measured from the label top to the field
		    // bottom.
		    if (additionalFlag)
		    {
                // This group is aligned by its label, which sits above the text box.
                dy = lbAdditionalConnectionString.Top - y;
                edAdditionalConnectionString.Top -= dy;
                lbAdditionalConnectionString.Top -= dy;
                y += (edAdditionalConnectionString.Bottom - lbAdditionalConnectionString.Top) + 8;
            }
		    // Example for ODBC, where only this group is visible: y is 32, the label moves from
		    // 175 to 32 (dy 143), the combo top goes from 191 to 48 with bottom 69, so y becomes
		    // 32 + 37 + 8 = 77. The button moves by the same dy.
		    if (connectionFlag)
		    {
                dy = lbConnectionString.Top - y;
                edConnectionString.Top -= dy;
                lbConnectionString.Top -= dy;
		        btCfgConnections.Top -= dy;
                y += (edConnectionString.Bottom - lbConnectionString.Top) + 8;
            }

            // The query row is always shown. With y = 77, its label moves from 224 to 77 (dy 147),
            // the query box top goes to 93, and the height becomes 93 + 82 + 8 = 183.
            dy = lbQuery.Top - y;
            lbQuery.Top -= dy;
		    edQuery.Top -= dy;

		    // The control height always ends 8 px below the query box, so it shrinks when rows are
		    // hidden.
		    Height = edQuery.Bottom + 8;
		}

	    #endregion

        /// <summary>
        /// Fires when the ODBC combo opens. Registry read errors are shown in a message box, and
        /// the list then stays empty because it was cleared first.
        /// </summary>
        private void edConnectionString_DropDown(object sender, EventArgs e)
        {
            try
            {
                // The list is rebuilt on every drop-down, so newly added DSNs appear without
                // reopening the editor.
                edConnectionString.Items.Clear();
                List<string> names = DsnUtils.GetAllDataSourceNames();
                for (var i = 0; i < names.Count; i++)
                {
                    // Each item is a ready ODBC connection string of the form "DSN=name".
                    names[i] = "DSN=" + names[i];
                }
                edConnectionString.Items.AddRange(names.ToArray());
            }
            catch (Exception ex)
            {
                MessageBox.Show(FindForm(), ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btCfgConnections_Click(object sender, EventArgs e)
        {
            try
            {
                // The process handle is released at once without waiting, and the ODBC manager
                // keeps running on its own.
                using (var p = System.Diagnostics.Process.Start("odbcad32.exe"))
                {
                }
            }
            catch (Exception ex)
            {
                // A failure to start the program, such as a missing executable, is reported in a
                // message box instead of propagating.
                MessageBox.Show(FindForm(), ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

		#region Component Designer generated code

		/// <summary>
		/// Disposes the designer container when it exists. Child controls are released by the base
		/// UserControl.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The positions set here are only starting points, because UpdateState moves the rows and
		/// replaces the 322 px height. edPort is limited to 0 to 65535.
		/// </summary>
		private void InitializeComponent()
		{
			this.edPort = new System.Windows.Forms.NumericUpDown();
			this.lbDbType = new System.Windows.Forms.Label();
			this.edDBType = new System.Windows.Forms.ComboBox();
			this.lbDatabase = new System.Windows.Forms.Label();
			this.edDatabase = new System.Windows.Forms.TextBox();
			this.cbPort = new System.Windows.Forms.CheckBox();
			this.lbDataSource = new System.Windows.Forms.Label();
			this.edDataSource = new System.Windows.Forms.TextBox();
			this.lbAdditionalConnectionString = new System.Windows.Forms.Label();
			this.edAdditionalConnectionString = new System.Windows.Forms.TextBox();
			this.lbQuery = new System.Windows.Forms.Label();
			this.edQuery = new System.Windows.Forms.TextBox();
			this.lbServiceName = new System.Windows.Forms.Label();
			this.edServiceName = new System.Windows.Forms.TextBox();
			this.lbConnectionString = new System.Windows.Forms.Label();
			this.edConnectionString = new System.Windows.Forms.ComboBox();
			this.btCfgConnections = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.edPort)).BeginInit();
			this.SuspendLayout();
			// 
			// edPort
			// 
			this.edPort.Location = new System.Drawing.Point(118, 32);
			this.edPort.Maximum = new decimal(new int[] {
			65535,
			0,
			0,
			0});
			this.edPort.Name = "edPort";
			this.edPort.Size = new System.Drawing.Size(110, 20);
			this.edPort.TabIndex = 3;
			// 
			// lbDbType
			// 
			this.lbDbType.AutoSize = true;
			this.lbDbType.Location = new System.Drawing.Point(0, 5);
			this.lbDbType.Name = "lbDbType";
			this.lbDbType.Size = new System.Drawing.Size(56, 13);
			this.lbDbType.TabIndex = 0;
			this.lbDbType.Text = "Database:";
			// 
			// edDBType
			// 
			this.edDBType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.edDBType.FormattingEnabled = true;
			this.edDBType.Location = new System.Drawing.Point(118, 3);
			this.edDBType.Name = "edDBType";
			this.edDBType.Size = new System.Drawing.Size(160, 21);
			this.edDBType.TabIndex = 1;
			// 
			// lbDatabase
			// 
			this.lbDatabase.AutoSize = true;
			this.lbDatabase.Location = new System.Drawing.Point(0, 63);
			this.lbDatabase.Name = "lbDatabase";
			this.lbDatabase.Size = new System.Drawing.Size(85, 13);
			this.lbDatabase.TabIndex = 4;
			this.lbDatabase.Text = "Database name:";
			// 
			// edDatabase
			// 
			this.edDatabase.Location = new System.Drawing.Point(118, 60);
			this.edDatabase.Name = "edDatabase";
			this.edDatabase.Size = new System.Drawing.Size(160, 20);
			this.edDatabase.TabIndex = 5;
			// 
			// cbPort
			// 
			this.cbPort.AutoSize = true;
			this.cbPort.Location = new System.Drawing.Point(3, 33);
			this.cbPort.Name = "cbPort";
			this.cbPort.Size = new System.Drawing.Size(48, 17);
			this.cbPort.TabIndex = 2;
			this.cbPort.Text = "Port:";
			this.cbPort.UseVisualStyleBackColor = true;
			// 
			// lbDataSource
			// 
			this.lbDataSource.AutoSize = true;
			this.lbDataSource.Location = new System.Drawing.Point(0, 89);
			this.lbDataSource.Name = "lbDataSource";
			this.lbDataSource.Size = new System.Drawing.Size(68, 13);
			this.lbDataSource.TabIndex = 6;
			this.lbDataSource.Text = "Data source:";
			// 
			// edDataSource
			// 
			this.edDataSource.Location = new System.Drawing.Point(118, 86);
			this.edDataSource.Name = "edDataSource";
			this.edDataSource.Size = new System.Drawing.Size(160, 20);
			this.edDataSource.TabIndex = 7;
			// 
			// lbAdditionalConnectionString
			// 
			this.lbAdditionalConnectionString.AutoSize = true;
			this.lbAdditionalConnectionString.Location = new System.Drawing.Point(0, 135);
			this.lbAdditionalConnectionString.Name = "lbAdditionalConnectionString";
			this.lbAdditionalConnectionString.Size = new System.Drawing.Size(140, 13);
			this.lbAdditionalConnectionString.TabIndex = 10;
			this.lbAdditionalConnectionString.Text = "Additional connection string:";
			// 
			// edAdditionalConnectionString
			// 
			this.edAdditionalConnectionString.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.edAdditionalConnectionString.Location = new System.Drawing.Point(3, 151);
			this.edAdditionalConnectionString.Name = "edAdditionalConnectionString";
			this.edAdditionalConnectionString.Size = new System.Drawing.Size(337, 20);
			this.edAdditionalConnectionString.TabIndex = 11;
			// 
			// lbQuery
			// 
			this.lbQuery.AutoSize = true;
			this.lbQuery.Location = new System.Drawing.Point(0, 224);
			this.lbQuery.Name = "lbQuery";
			this.lbQuery.Size = new System.Drawing.Size(38, 13);
			this.lbQuery.TabIndex = 15;
			this.lbQuery.Text = "Query:";
			// 
			// edQuery
			// 
			this.edQuery.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.edQuery.Location = new System.Drawing.Point(3, 240);
			this.edQuery.Multiline = true;
			this.edQuery.Name = "edQuery";
			this.edQuery.Size = new System.Drawing.Size(337, 82);
			this.edQuery.TabIndex = 16;
			// 
			// lbServiceName
			// 
			this.lbServiceName.AutoSize = true;
			this.lbServiceName.Location = new System.Drawing.Point(0, 115);
			this.lbServiceName.Name = "lbServiceName";
			this.lbServiceName.Size = new System.Drawing.Size(75, 13);
			this.lbServiceName.TabIndex = 8;
			this.lbServiceName.Text = "Service name:";
			// 
			// edServiceName
			// 
			this.edServiceName.Location = new System.Drawing.Point(118, 112);
			this.edServiceName.Name = "edServiceName";
			this.edServiceName.Size = new System.Drawing.Size(160, 20);
			this.edServiceName.TabIndex = 9;
			// 
			// lbConnectionString
			// 
			this.lbConnectionString.AutoSize = true;
			this.lbConnectionString.Location = new System.Drawing.Point(0, 175);
			this.lbConnectionString.Name = "lbConnectionString";
			this.lbConnectionString.Size = new System.Drawing.Size(92, 13);
			this.lbConnectionString.TabIndex = 12;
			this.lbConnectionString.Text = "Connection string:";
			// 
			// edConnectionString
			// 
			this.edConnectionString.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
			this.edConnectionString.FormattingEnabled = true;
			this.edConnectionString.Location = new System.Drawing.Point(3, 191);
			this.edConnectionString.Name = "edConnectionString";
			this.edConnectionString.Size = new System.Drawing.Size(304, 21);
			this.edConnectionString.TabIndex = 13;
			this.edConnectionString.DropDown += new System.EventHandler(this.edConnectionString_DropDown);
			// 
			// btCfgConnections
			// 
			this.btCfgConnections.Image = global::Sysavik.PelroTec.Plugins.SQL.Properties.Resources.options;
			this.btCfgConnections.Location = new System.Drawing.Point(313, 189);
			this.btCfgConnections.Name = "btCfgConnections";
			this.btCfgConnections.Size = new System.Drawing.Size(27, 25);
			this.btCfgConnections.TabIndex = 14;
			this.btCfgConnections.UseVisualStyleBackColor = true;
			this.btCfgConnections.Click += new System.EventHandler(this.btCfgConnections_Click);
			// 
			// SqlPluginEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btCfgConnections);
			this.Controls.Add(this.edConnectionString);
			this.Controls.Add(this.cbPort);
			this.Controls.Add(this.edQuery);
			this.Controls.Add(this.lbQuery);
			this.Controls.Add(this.edAdditionalConnectionString);
			this.Controls.Add(this.lbConnectionString);
			this.Controls.Add(this.lbAdditionalConnectionString);
			this.Controls.Add(this.edServiceName);
			this.Controls.Add(this.lbServiceName);
			this.Controls.Add(this.edDataSource);
			this.Controls.Add(this.lbDataSource);
			this.Controls.Add(this.edDatabase);
			this.Controls.Add(this.lbDatabase);
			this.Controls.Add(this.edDBType);
			this.Controls.Add(this.lbDbType);
			this.Controls.Add(this.edPort);
			this.Name = "SqlPluginEditor";
			this.Size = new System.Drawing.Size(343, 322);
			((System.ComponentModel.ISupportInitialize)(this.edPort)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
    }
}
