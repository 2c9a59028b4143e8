namespace Sysavik.PelroTec.Plugins.API {
	partial class MeasurementUnitPluginEditor {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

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
			this.edMeasurementUnit = new System.Windows.Forms.ComboBox();
			this.lbMeasurementUnit = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// edMeasurementUnit
			// 
			this.edMeasurementUnit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.edMeasurementUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.edMeasurementUnit.FormattingEnabled = true;
			this.edMeasurementUnit.Items.AddRange(System.Enum.GetNames(typeof(MeasurementUnit)));
			this.edMeasurementUnit.Location = new System.Drawing.Point(118, 3);
			this.edMeasurementUnit.Name = "edMeasurementUnit";
			this.edMeasurementUnit.Size = new System.Drawing.Size(320, 21);
			this.edMeasurementUnit.TabIndex = 1;
			// 
			// lbMeasurementUnit
			// 
			this.lbMeasurementUnit.AutoSize = true;
			this.lbMeasurementUnit.Location = new System.Drawing.Point(0, 6);
			this.lbMeasurementUnit.Name = "lbMeasurementUnit";
			this.lbMeasurementUnit.Size = new System.Drawing.Size(94, 13);
			this.lbMeasurementUnit.TabIndex = 0;
			this.lbMeasurementUnit.Text = "Measurement unit:";
			// 
			// MeasurementUnitPluginEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.edMeasurementUnit);
			this.Controls.Add(this.lbMeasurementUnit);
			this.Name = "MeasurementUnitPluginEditor";
			this.Size = new System.Drawing.Size(441, 27);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		public System.Windows.Forms.Label lbMeasurementUnit;

		#region Windows Form Designer generated code

		private System.Windows.Forms.ComboBox edMeasurementUnit;

		#endregion
	}
}
