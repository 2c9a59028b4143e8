namespace Sysavik.PelroTec.Plugins.API
{
    partial class GeneralPluginEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.lbTimeout = new System.Windows.Forms.Label();
            this.edTimeout = new System.Windows.Forms.NumericUpDown();
            this.lbCheckCount = new System.Windows.Forms.Label();
            this.edCheckCount = new System.Windows.Forms.NumericUpDown();
            this.lbCheckDelay = new System.Windows.Forms.Label();
            this.edCheckDelay = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.edTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edCheckCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edCheckDelay)).BeginInit();
            this.SuspendLayout();
            // 
            // lbTimeout
            // 
            this.lbTimeout.AutoSize = true;
            this.lbTimeout.Location = new System.Drawing.Point(0, 5);
            this.lbTimeout.Name = "lbTimeout";
            this.lbTimeout.Size = new System.Drawing.Size(74, 13);
            this.lbTimeout.TabIndex = 0;
            this.lbTimeout.Text = "Timeout (sec):";
            // 
            // edTimeout
            // 
            this.edTimeout.Location = new System.Drawing.Point(118, 3);
            this.edTimeout.Name = "edTimeout";
            this.edTimeout.Size = new System.Drawing.Size(110, 20);
            this.edTimeout.TabIndex = 1;
            // 
            // lbCheckCount
            // 
            this.lbCheckCount.AutoSize = true;
            this.lbCheckCount.Location = new System.Drawing.Point(0, 31);
            this.lbCheckCount.Name = "lbCheckCount";
            this.lbCheckCount.Size = new System.Drawing.Size(281, 13);
            this.lbCheckCount.TabIndex = 2;
            this.lbCheckCount.Text = "Number of check runs before state is changed to inactive:";
            // 
            // edCheckCount
            // 
            this.edCheckCount.Location = new System.Drawing.Point(118, 47);
            this.edCheckCount.Name = "edCheckCount";
            this.edCheckCount.Size = new System.Drawing.Size(110, 20);
            this.edCheckCount.TabIndex = 3;
            // 
            // lbCheckDelay
            // 
            this.lbCheckDelay.AutoSize = true;
            this.lbCheckDelay.Location = new System.Drawing.Point(0, 74);
            this.lbCheckDelay.Name = "lbCheckDelay";
            this.lbCheckDelay.Size = new System.Drawing.Size(141, 13);
            this.lbCheckDelay.TabIndex = 4;
            this.lbCheckDelay.Text = "Delay between checks (ms):";
            // 
            // edCheckDelay
            // 
            this.edCheckDelay.Location = new System.Drawing.Point(118, 90);
            this.edCheckDelay.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.edCheckDelay.Name = "edCheckDelay";
            this.edCheckDelay.Size = new System.Drawing.Size(110, 20);
            this.edCheckDelay.TabIndex = 5;
            // 
            // GeneralPluginEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.edCheckDelay);
            this.Controls.Add(this.lbCheckDelay);
            this.Controls.Add(this.edCheckCount);
            this.Controls.Add(this.lbCheckCount);
            this.Controls.Add(this.edTimeout);
            this.Controls.Add(this.lbTimeout);
            this.Name = "GeneralPluginEditor";
            this.Size = new System.Drawing.Size(441, 112);
            ((System.ComponentModel.ISupportInitialize)(this.edTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edCheckCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edCheckDelay)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        public System.Windows.Forms.Label lbTimeout;
        public System.Windows.Forms.NumericUpDown edTimeout;
        public System.Windows.Forms.Label lbCheckCount;
        public System.Windows.Forms.NumericUpDown edCheckCount;
        public System.Windows.Forms.Label lbCheckDelay;
        public System.Windows.Forms.NumericUpDown edCheckDelay;
    }
}
