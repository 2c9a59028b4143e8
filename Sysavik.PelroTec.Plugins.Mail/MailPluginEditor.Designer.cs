using System;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Mail
{
    partial class MailPluginEditor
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
            this.edPort = new System.Windows.Forms.NumericUpDown();
            this.lbPort = new System.Windows.Forms.Label();
            this.lbProtocol = new System.Windows.Forms.Label();
            this.edProtocol = new System.Windows.Forms.ComboBox();
            this.cbUseSSL = new System.Windows.Forms.CheckBox();
            this.lbMeasure = new System.Windows.Forms.Label();
            this.edMeasure = new System.Windows.Forms.ComboBox();
            this.btResetPort = new System.Windows.Forms.Button();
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
            // lbPort
            // 
            this.lbPort.AutoSize = true;
            this.lbPort.Location = new System.Drawing.Point(0, 34);
            this.lbPort.Name = "lbPort";
            this.lbPort.Size = new System.Drawing.Size(29, 13);
            this.lbPort.TabIndex = 2;
            this.lbPort.Text = "Port:";
            // 
            // lbProtocol
            // 
            this.lbProtocol.AutoSize = true;
            this.lbProtocol.Location = new System.Drawing.Point(0, 5);
            this.lbProtocol.Name = "lbProtocol";
            this.lbProtocol.Size = new System.Drawing.Size(49, 13);
            this.lbProtocol.TabIndex = 0;
            this.lbProtocol.Text = "Protocol:";
            // 
            // edProtocol
            // 
            this.edProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.edProtocol.FormattingEnabled = true;
            this.edProtocol.Items.AddRange(new object[] {
            "POP3",
            "IMAP",
            "SMTP"});
            this.edProtocol.Location = new System.Drawing.Point(118, 3);
            this.edProtocol.Name = "edProtocol";
            this.edProtocol.Size = new System.Drawing.Size(110, 21);
            this.edProtocol.TabIndex = 1;
            // 
            // cbUseSSL
            // 
            this.cbUseSSL.AutoSize = true;
            this.cbUseSSL.Location = new System.Drawing.Point(269, 35);
            this.cbUseSSL.Name = "cbUseSSL";
            this.cbUseSSL.Size = new System.Drawing.Size(68, 17);
            this.cbUseSSL.TabIndex = 5;
            this.cbUseSSL.Text = "Use SSL";
            this.cbUseSSL.UseVisualStyleBackColor = true;
            // 
            // lbMeasure
            // 
            this.lbMeasure.AutoSize = true;
            this.lbMeasure.Location = new System.Drawing.Point(0, 63);
            this.lbMeasure.Name = "lbMeasure";
            this.lbMeasure.Size = new System.Drawing.Size(51, 13);
            this.lbMeasure.TabIndex = 6;
            this.lbMeasure.Text = "Measure:";
            // 
            // edMeasure
            // 
            this.edMeasure.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.edMeasure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.edMeasure.FormattingEnabled = true;
            this.edMeasure.Items.AddRange(new object[] {
            "Response time (ms)",
            "Number of messages",
            "Number of new messages"});
            this.edMeasure.Location = new System.Drawing.Point(118, 60);
            this.edMeasure.Name = "edMeasure";
            this.edMeasure.Size = new System.Drawing.Size(222, 21);
            this.edMeasure.TabIndex = 7;
            // 
            // btResetPort
            // 
            this.btResetPort.Image = global::Sysavik.PelroTec.Plugins.Mail.Properties.Resources.reset;
            this.btResetPort.Location = new System.Drawing.Point(234, 30);
            this.btResetPort.Name = "btResetPort";
            this.btResetPort.Size = new System.Drawing.Size(27, 24);
            this.btResetPort.TabIndex = 4;
            this.btResetPort.UseVisualStyleBackColor = true;
            this.btResetPort.Click += new System.EventHandler(this.btResetPort_Click);
            // 
            // MailPluginEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btResetPort);
            this.Controls.Add(this.cbUseSSL);
            this.Controls.Add(this.edMeasure);
            this.Controls.Add(this.lbMeasure);
            this.Controls.Add(this.edProtocol);
            this.Controls.Add(this.lbProtocol);
            this.Controls.Add(this.edPort);
            this.Controls.Add(this.lbPort);
            this.Name = "MailPluginEditor";
            this.Size = new System.Drawing.Size(343, 83);
            ((System.ComponentModel.ISupportInitialize)(this.edPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private NumericUpDown edPort;
        private Label lbPort;
        private Label lbProtocol;
        private ComboBox edProtocol;
        private CheckBox cbUseSSL;
        private Label lbMeasure;
        private ComboBox edMeasure;
        private Button btResetPort;
    }
}
