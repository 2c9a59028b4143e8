namespace Sysavik.PelroTec.Plugins.Files
{
    partial class FilesPluginEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.edMask = new System.Windows.Forms.TextBox();
            this.lbMask = new System.Windows.Forms.Label();
            this.lbMeasure = new System.Windows.Forms.Label();
            this.edMeasure = new System.Windows.Forms.ComboBox();
            this.cbNotOlder = new System.Windows.Forms.CheckBox();
            this.edNotOlder = new System.Windows.Forms.NumericUpDown();
            this.lbDays = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.edNotOlder)).BeginInit();
            this.SuspendLayout();
            // 
            // edMask
            // 
            this.edMask.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.edMask.Location = new System.Drawing.Point(118, 32);
            this.edMask.Name = "edMask";
            this.edMask.Size = new System.Drawing.Size(264, 20);
            this.edMask.TabIndex = 5;
            // 
            // lbMask
            // 
            this.lbMask.AutoSize = true;
            this.lbMask.Location = new System.Drawing.Point(0, 35);
            this.lbMask.Name = "lbMask";
            this.lbMask.Size = new System.Drawing.Size(36, 13);
            this.lbMask.TabIndex = 4;
            this.lbMask.Text = "M&ask:";
            // 
            // lbMeasure
            // 
            this.lbMeasure.AutoSize = true;
            this.lbMeasure.Location = new System.Drawing.Point(0, 6);
            this.lbMeasure.Name = "lbMeasure";
            this.lbMeasure.Size = new System.Drawing.Size(51, 13);
            this.lbMeasure.TabIndex = 2;
            this.lbMeasure.Text = "&Measure:";
            // 
            // edMeasure
            // 
            this.edMeasure.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.edMeasure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.edMeasure.FormattingEnabled = true;
            this.edMeasure.Items.AddRange(new object[] {
            "File count",
            "Total size",
            "Read speed"});
            this.edMeasure.Location = new System.Drawing.Point(118, 3);
            this.edMeasure.Name = "edMeasure";
            this.edMeasure.Size = new System.Drawing.Size(264, 21);
            this.edMeasure.TabIndex = 3;
            // 
            // cbNotOlder
            // 
            this.cbNotOlder.AutoSize = true;
            this.cbNotOlder.Location = new System.Drawing.Point(3, 61);
            this.cbNotOlder.Name = "cbNotOlder";
            this.cbNotOlder.Size = new System.Drawing.Size(72, 17);
            this.cbNotOlder.TabIndex = 6;
            this.cbNotOlder.Text = "Not older:";
            this.cbNotOlder.UseVisualStyleBackColor = true;
            // 
            // edNotOlder
            // 
            this.edNotOlder.Location = new System.Drawing.Point(118, 60);
            this.edNotOlder.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edNotOlder.Name = "edNotOlder";
            this.edNotOlder.Size = new System.Drawing.Size(110, 20);
            this.edNotOlder.TabIndex = 7;
            this.edNotOlder.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lbDays
            // 
            this.lbDays.AutoSize = true;
            this.lbDays.Location = new System.Drawing.Point(234, 62);
            this.lbDays.Name = "lbDays";
            this.lbDays.Size = new System.Drawing.Size(29, 13);
            this.lbDays.TabIndex = 8;
            this.lbDays.Text = "days";
            // 
            // FilesPluginEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbDays);
            this.Controls.Add(this.edNotOlder);
            this.Controls.Add(this.cbNotOlder);
            this.Controls.Add(this.edMeasure);
            this.Controls.Add(this.lbMeasure);
            this.Controls.Add(this.edMask);
            this.Controls.Add(this.lbMask);
            this.Name = "FilesPluginEditor";
            this.Size = new System.Drawing.Size(385, 84);
            ((System.ComponentModel.ISupportInitialize)(this.edNotOlder)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox edMask;
        private System.Windows.Forms.Label lbMask;
        private System.Windows.Forms.Label lbMeasure;
        private System.Windows.Forms.ComboBox edMeasure;
        private System.Windows.Forms.CheckBox cbNotOlder;
        private System.Windows.Forms.NumericUpDown edNotOlder;
        private System.Windows.Forms.Label lbDays;
    }
}
