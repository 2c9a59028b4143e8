namespace Sysavik.PelroTec.Plugins.API {
	partial class MeasurePluginEditor {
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
			this.edMeasure = new System.Windows.Forms.ComboBox();
			this.lbMeasure = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// edMeasure
			// 
			this.edMeasure.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.edMeasure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.edMeasure.FormattingEnabled = true;
			this.edMeasure.Items.AddRange(new object[] {
            "Current value",
            "Difference between current and previous values",
            "Speed of value increase per secord"});
			this.edMeasure.Location = new System.Drawing.Point(118, 3);
			this.edMeasure.Name = "edMeasure";
			this.edMeasure.Size = new System.Drawing.Size(320, 21);
			this.edMeasure.TabIndex = 1;
			// 
			// lbMeasure
			// 
			this.lbMeasure.AutoSize = true;
			this.lbMeasure.Location = new System.Drawing.Point(0, 6);
			this.lbMeasure.Name = "lbMeasure";
			this.lbMeasure.Size = new System.Drawing.Size(51, 13);
			this.lbMeasure.TabIndex = 0;
			this.lbMeasure.Text = "Measure:";
			// 
			// MeasurePluginEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.edMeasure);
			this.Controls.Add(this.lbMeasure);
			this.Name = "MeasurePluginEditor";
			this.Size = new System.Drawing.Size(441, 27);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		public System.Windows.Forms.Label lbMeasure;

		#region Windows Form Designer generated code

		private System.Windows.Forms.ComboBox edMeasure;

		#endregion
	}
}
