namespace Sysavik.PelroTec.Plugins.UDP
{
    partial class UdpPluginEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbMessage = new System.Windows.Forms.Label();
            this.edMessage = new System.Windows.Forms.TextBox();
            this.edPort = new System.Windows.Forms.NumericUpDown();
            this.lbPort = new System.Windows.Forms.Label();
            this.edLocalPort = new System.Windows.Forms.NumericUpDown();
            this.lbLocalPort = new System.Windows.Forms.Label();
            this.edPort.BeginInit();
            this.edLocalPort.BeginInit();
            this.SuspendLayout();
            // 
            // lbMessage
            // 
            this.lbMessage.AutoSize = true;
            this.lbMessage.Location = new System.Drawing.Point(0, 62);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(53, 13);
            this.lbMessage.TabIndex = 4;
            this.lbMessage.Text = "Message:";
            // 
            // edMessage
            // 
            this.edMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.edMessage.Location = new System.Drawing.Point(118, 59);
            this.edMessage.Name = "edMessage";
            this.edMessage.Size = new System.Drawing.Size(222, 20);
            this.edMessage.TabIndex = 5;
            // 
            // edPort
            // 
            this.edPort.Location = new System.Drawing.Point(118, 3);
            this.edPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.edPort.Name = "edPort";
            this.edPort.Size = new System.Drawing.Size(110, 20);
            this.edPort.TabIndex = 1;
            // 
            // lbPort
            // 
            this.lbPort.AutoSize = true;
            this.lbPort.Location = new System.Drawing.Point(0, 5);
            this.lbPort.Name = "lbPort";
            this.lbPort.Size = new System.Drawing.Size(29, 13);
            this.lbPort.TabIndex = 0;
            this.lbPort.Text = "Port:";
            // 
            // edLocalPort
            // 
            this.edLocalPort.Location = new System.Drawing.Point(118, 31);
            this.edLocalPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.edLocalPort.Name = "edLocalPort";
            this.edLocalPort.Size = new System.Drawing.Size(110, 20);
            this.edLocalPort.TabIndex = 3;
            // 
            // lbLocalPort
            // 
            this.lbLocalPort.AutoSize = true;
            this.lbLocalPort.Location = new System.Drawing.Point(0, 33);
            this.lbLocalPort.Name = "lbLocalPort";
            this.lbLocalPort.Size = new System.Drawing.Size(57, 13);
            this.lbLocalPort.TabIndex = 2;
            this.lbLocalPort.Text = "Local port:";
            // 
            // UdpPluginEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.edLocalPort);
            this.Controls.Add(this.lbLocalPort);
            this.Controls.Add(this.edPort);
            this.Controls.Add(this.lbPort);
            this.Controls.Add(this.edMessage);
            this.Controls.Add(this.lbMessage);
            this.Name = "UdpPluginEditor";
            this.Size = new System.Drawing.Size(343, 82);
            this.edPort.EndInit();
            this.edLocalPort.EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lbMessage;
        private System.Windows.Forms.TextBox edMessage;
        private System.Windows.Forms.NumericUpDown edPort;
        private System.Windows.Forms.Label lbPort;
        private System.Windows.Forms.NumericUpDown edLocalPort;
        private System.Windows.Forms.Label lbLocalPort;
    }
}
