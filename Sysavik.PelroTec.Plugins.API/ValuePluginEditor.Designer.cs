namespace Sysavik.PelroTec.Plugins.API {
	partial class ValuePluginEditor {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.lbMeasurementUnit = new System.Windows.Forms.Label();
			this.edMeasurementUnit = new System.Windows.Forms.ComboBox();
			this.edMultiplier = new System.Windows.Forms.NumericUpDown();
			this.lbMultiplier = new System.Windows.Forms.Label();
			this.edRegEx = new System.Windows.Forms.TextBox();
			this.lbRegEx = new System.Windows.Forms.Label();
			this.edInactiveMax = new System.Windows.Forms.NumericUpDown();
			this.lbInactiveMax = new System.Windows.Forms.Label();
			this.edInactiveMin = new System.Windows.Forms.NumericUpDown();
			this.cbInactive = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.edMultiplier)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edInactiveMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edInactiveMin)).BeginInit();
			this.SuspendLayout();
			// 
			// lbMeasurementUnit
			// 
			this.lbMeasurementUnit.AutoSize = true;
			this.lbMeasurementUnit.Location = new System.Drawing.Point(0, 34);
			this.lbMeasurementUnit.Name = "lbMeasurementUnit";
			this.lbMeasurementUnit.Size = new System.Drawing.Size(94, 13);
			this.lbMeasurementUnit.TabIndex = 2;
			this.lbMeasurementUnit.Text = "Measurement unit:";
			// 
			// edMeasurementUnit
			// 
			this.edMeasurementUnit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.edMeasurementUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.edMeasurementUnit.FormattingEnabled = true;
			this.edMeasurementUnit.Items.AddRange(new object[] {
            "<None>",
            "Pieces (ps)",
            "Bits (b)",
            "KBits (Kb)",
            "MBits (Mb)",
            "GBits (Gb)",
            "Bytes (B)",
            "KBytes (KB)",
            "MBytes (MB)",
            "GBytes (GB)",
            "Bits per second (bps)",
            "KBits per second (Kbps)",
            "MBits per second (Mbps) ",
            "GBits per second (Gbps)",
            "Bytes per second (Bps)",
            "KBytes per second (KBps)",
            "MBytes per second (MBps)",
            "GBytes per second (GBps)",
            "Hertz (Hz)",
            "KHertz (KHz)",
            "MHertz (MHz)",
            "GHertz (GHz)",
            "Celsius degree (°C)",
            "1/10 Celsius degree (°C)",
            "Fahrenheit degree (°F)",
            "1/10 Fahrenheit degree (°F)",
            "Nanometers (nm)",
            "Micrometers (mkm)",
            "Millimeters (mm)",
            "Centimeters (sm)",
            "Decimeters (dm)",
            "Meters (m)",
            "Kilometres (Km)",
            "mAmpers (mA)",
            "Ampers (A)",
            "mVolts (mV)",
            "Volts (V)",
            "Wats (W)",
            "KWatts (KW)",
            "MWatts (MW)",
            "GWatts (GW)",
            "Nanoseconds (ns)",
            "Microseconds (mks)",
            "Milliseconds (ms)",
            "1/100 seconds (ms)",
            "Seconds (sec)",
            "Minutes (min)",
            "Hours (h)",
            "Days (d)",
            "Months (mo)",
            "Years (y)",
            "DeciBit"});
			this.edMeasurementUnit.Location = new System.Drawing.Point(118, 31);
			this.edMeasurementUnit.Name = "edMeasurementUnit";
			this.edMeasurementUnit.Size = new System.Drawing.Size(320, 21);
			this.edMeasurementUnit.TabIndex = 3;
			// 
			// edMultiplier
			// 
			this.edMultiplier.DecimalPlaces = 2;
			this.edMultiplier.Location = new System.Drawing.Point(118, 60);
			this.edMultiplier.Name = "edMultiplier";
			this.edMultiplier.Size = new System.Drawing.Size(110, 20);
			this.edMultiplier.TabIndex = 5;
			// 
			// lbMultiplier
			// 
			this.lbMultiplier.AutoSize = true;
			this.lbMultiplier.Location = new System.Drawing.Point(0, 62);
			this.lbMultiplier.Name = "lbMultiplier";
			this.lbMultiplier.Size = new System.Drawing.Size(51, 13);
			this.lbMultiplier.TabIndex = 4;
			this.lbMultiplier.Text = "Multiplier:";
			// 
			// edRegEx
			// 
			this.edRegEx.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.edRegEx.Location = new System.Drawing.Point(118, 3);
			this.edRegEx.Name = "edRegEx";
			this.edRegEx.Size = new System.Drawing.Size(320, 20);
			this.edRegEx.TabIndex = 1;
			// 
			// lbRegEx
			// 
			this.lbRegEx.AutoSize = true;
			this.lbRegEx.Location = new System.Drawing.Point(0, 6);
			this.lbRegEx.Name = "lbRegEx";
			this.lbRegEx.Size = new System.Drawing.Size(42, 13);
			this.lbRegEx.TabIndex = 0;
			this.lbRegEx.Text = "RegEx:";
			// 
			// edInactiveMax
			// 
			this.edInactiveMax.Location = new System.Drawing.Point(263, 106);
			this.edInactiveMax.Maximum = new decimal(new int[] {
            -727379968,
            232,
            0,
            0});
			this.edInactiveMax.Minimum = new decimal(new int[] {
            -727379968,
            232,
            0,
            -2147483648});
			this.edInactiveMax.Name = "edInactiveMax";
			this.edInactiveMax.Size = new System.Drawing.Size(110, 20);
			this.edInactiveMax.TabIndex = 9;
			// 
			// lbInactiveMax
			// 
			this.lbInactiveMax.AutoSize = true;
			this.lbInactiveMax.Location = new System.Drawing.Point(238, 108);
			this.lbInactiveMax.Name = "lbInactiveMax";
			this.lbInactiveMax.Size = new System.Drawing.Size(19, 13);
			this.lbInactiveMax.TabIndex = 8;
			this.lbInactiveMax.Text = "to:";
			// 
			// edInactiveMin
			// 
			this.edInactiveMin.Location = new System.Drawing.Point(118, 106);
			this.edInactiveMin.Name = "edInactiveMin";
			this.edInactiveMin.Size = new System.Drawing.Size(110, 20);
			this.edInactiveMin.TabIndex = 7;
			// 
			// cbInactive
			// 
			this.cbInactive.AutoSize = true;
			this.cbInactive.Location = new System.Drawing.Point(3, 87);
			this.cbInactive.Name = "cbInactive";
			this.cbInactive.Size = new System.Drawing.Size(130, 17);
			this.cbInactive.TabIndex = 6;
			this.cbInactive.Text = "Inactive, if value from:";
			this.cbInactive.UseVisualStyleBackColor = true;
			// 
			// ValuePluginEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.edRegEx);
			this.Controls.Add(this.lbRegEx);
			this.Controls.Add(this.edInactiveMax);
			this.Controls.Add(this.lbInactiveMax);
			this.Controls.Add(this.edInactiveMin);
			this.Controls.Add(this.cbInactive);
			this.Controls.Add(this.edMultiplier);
			this.Controls.Add(this.lbMultiplier);
			this.Controls.Add(this.edMeasurementUnit);
			this.Controls.Add(this.lbMeasurementUnit);
			this.Name = "ValuePluginEditor";
			this.Size = new System.Drawing.Size(441, 130);
			((System.ComponentModel.ISupportInitialize)(this.edMultiplier)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edInactiveMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edInactiveMin)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		public System.Windows.Forms.Label lbMeasurementUnit;
		private System.Windows.Forms.ComboBox edMeasurementUnit;
		public System.Windows.Forms.NumericUpDown edMultiplier;
		public System.Windows.Forms.Label lbMultiplier;
		private System.Windows.Forms.TextBox edRegEx;
		private System.Windows.Forms.Label lbRegEx;
		private System.Windows.Forms.NumericUpDown edInactiveMax;
		private System.Windows.Forms.Label lbInactiveMax;
		private System.Windows.Forms.NumericUpDown edInactiveMin;
		private System.Windows.Forms.CheckBox cbInactive;
	}
}
