namespace Sysavik.PelroTec.Plugins.Web {
	partial class UriPluginEditor {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.lbAuthorization = new System.Windows.Forms.Label();
			this.edAuthorization = new System.Windows.Forms.ComboBox();
			this.edValuePrefix = new System.Windows.Forms.TextBox();
			this.lbValuePrefix = new System.Windows.Forms.Label();
			this.lbMeasure = new System.Windows.Forms.Label();
			this.edMeasure = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// lbAuthorization
			// 
			this.lbAuthorization.AutoSize = true;
			this.lbAuthorization.Location = new System.Drawing.Point(0, 5);
			this.lbAuthorization.Name = "lbAuthorization";
			this.lbAuthorization.Size = new System.Drawing.Size(71, 13);
			this.lbAuthorization.TabIndex = 0;
			this.lbAuthorization.Text = "&Authorization:";
			// 
			// edAuthorization
			// 
			this.edAuthorization.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edAuthorization.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.edAuthorization.FormattingEnabled = true;
			this.edAuthorization.Items.AddRange(new object[] {
				"None",
				"Basic",
				"By password",
				"Use default credentials (Kerberos)"});
			this.edAuthorization.Location = new System.Drawing.Point(118, 3);
			this.edAuthorization.Name = "edAuthorization";
			this.edAuthorization.Size = new System.Drawing.Size(264, 21);
			this.edAuthorization.TabIndex = 1;
			// 
			// edValuePrefix
			// 
			this.edValuePrefix.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edValuePrefix.Location = new System.Drawing.Point(118, 61);
			this.edValuePrefix.Name = "edValuePrefix";
			this.edValuePrefix.Size = new System.Drawing.Size(264, 20);
			this.edValuePrefix.TabIndex = 5;
			// 
			// lbValuePrefix
			// 
			this.lbValuePrefix.AutoSize = true;
			this.lbValuePrefix.Location = new System.Drawing.Point(0, 64);
			this.lbValuePrefix.Name = "lbValuePrefix";
			this.lbValuePrefix.Size = new System.Drawing.Size(59, 13);
			this.lbValuePrefix.TabIndex = 4;
			this.lbValuePrefix.Text = "&Text prefix:";
			// 
			// lbMeasure
			// 
			this.lbMeasure.AutoSize = true;
			this.lbMeasure.Location = new System.Drawing.Point(0, 35);
			this.lbMeasure.Name = "lbMeasure";
			this.lbMeasure.Size = new System.Drawing.Size(51, 13);
			this.lbMeasure.TabIndex = 2;
			this.lbMeasure.Text = "&Measure:";
			// 
			// edMeasure
			// 
			this.edMeasure.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edMeasure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.edMeasure.FormattingEnabled = true;
			this.edMeasure.Items.AddRange(new object[] {
				"Connection time",
				"Status code",
				"Content length",
				"Value from content"});
			this.edMeasure.Location = new System.Drawing.Point(118, 32);
			this.edMeasure.Name = "edMeasure";
			this.edMeasure.Size = new System.Drawing.Size(264, 21);
			this.edMeasure.TabIndex = 3;
			// 
			// UriPluginEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.edMeasure);
			this.Controls.Add(this.lbMeasure);
			this.Controls.Add(this.edValuePrefix);
			this.Controls.Add(this.lbValuePrefix);
			this.Controls.Add(this.edAuthorization);
			this.Controls.Add(this.lbAuthorization);
			this.Name = "UriPluginEditor";
			this.Size = new System.Drawing.Size(385, 85);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label lbAuthorization;
		private System.Windows.Forms.ComboBox edAuthorization;
		private System.Windows.Forms.TextBox edValuePrefix;
		private System.Windows.Forms.Label lbValuePrefix;
		private System.Windows.Forms.Label lbMeasure;
		private System.Windows.Forms.ComboBox edMeasure;
	}
}
