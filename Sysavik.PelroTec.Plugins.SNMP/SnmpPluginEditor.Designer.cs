namespace Sysavik.PelroTec.Plugins.SNMP
{
    partial class SnmpPluginEditor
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
            this.lbOid = new System.Windows.Forms.Label();
            this.edOid = new System.Windows.Forms.TextBox();
            this.btMibBrowser = new System.Windows.Forms.Button();
            this.lbVersion = new System.Windows.Forms.Label();
            this.edVersion = new System.Windows.Forms.ComboBox();
            this.lbCommunity = new System.Windows.Forms.Label();
            this.edCommunity = new System.Windows.Forms.TextBox();
            this.lbUserName = new System.Windows.Forms.Label();
            this.edUserName = new System.Windows.Forms.TextBox();
            this.lbAuthentication = new System.Windows.Forms.Label();
            this.edAuthentication = new System.Windows.Forms.ComboBox();
            this.lbAuthPassword = new System.Windows.Forms.Label();
            this.edAuthPassword = new System.Windows.Forms.TextBox();
            this.lbPrivacy = new System.Windows.Forms.Label();
            this.edPrivacy = new System.Windows.Forms.ComboBox();
            this.lbPrivacyPassword = new System.Windows.Forms.Label();
            this.edPrivacyPassword = new System.Windows.Forms.TextBox();
            this.cbInactive = new System.Windows.Forms.CheckBox();
            this.edInactiveMin = new System.Windows.Forms.NumericUpDown();
            this.lbInactiveMax = new System.Windows.Forms.Label();
            this.edInactiveMax = new System.Windows.Forms.NumericUpDown();
            this.edInactiveMin.BeginInit();
            this.edInactiveMax.BeginInit();
            this.SuspendLayout();
            // 
            // lbOid
            // 
            this.lbOid.AutoSize = true;
            this.lbOid.Location = new System.Drawing.Point(0, 6);
            this.lbOid.Name = "lbOid";
            this.lbOid.TabIndex = 0;
            this.lbOid.Text = "OID:";
            // 
            // edOid
            // 
            this.edOid.Location = new System.Drawing.Point(140, 3);
            this.edOid.Name = "edOid";
            this.edOid.Size = new System.Drawing.Size(200, 20);
            this.edOid.TabIndex = 1;
            // 
            // btMibBrowser
            // 
            this.btMibBrowser.Location = new System.Drawing.Point(346, 2);
            this.btMibBrowser.Name = "btMibBrowser";
            this.btMibBrowser.Size = new System.Drawing.Size(27, 23);
            this.btMibBrowser.TabIndex = 2;
            this.btMibBrowser.Text = "...";
            this.btMibBrowser.UseVisualStyleBackColor = true;
            this.btMibBrowser.Click += new System.EventHandler(this.btMibBrowser_Click);
            // 
            // lbVersion
            // 
            this.lbVersion.AutoSize = true;
            this.lbVersion.Location = new System.Drawing.Point(0, 34);
            this.lbVersion.Name = "lbVersion";
            this.lbVersion.TabIndex = 3;
            this.lbVersion.Text = "Version:";
            // 
            // edVersion
            // 
            this.edVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.edVersion.Items.AddRange(new object[] {
            "SNMPv1",
            "SNMPv2c",
            "SNMPv3"});
            this.edVersion.Location = new System.Drawing.Point(140, 31);
            this.edVersion.Name = "edVersion";
            this.edVersion.Size = new System.Drawing.Size(233, 21);
            this.edVersion.TabIndex = 4;
            this.edVersion.SelectedIndexChanged += new System.EventHandler(this.edProtocol_SelectedIndexChanged);
            // 
            // lbCommunity
            // 
            this.lbCommunity.AutoSize = true;
            this.lbCommunity.Location = new System.Drawing.Point(0, 62);
            this.lbCommunity.Name = "lbCommunity";
            this.lbCommunity.TabIndex = 5;
            this.lbCommunity.Text = "Community:";
            // 
            // edCommunity
            // 
            this.edCommunity.Location = new System.Drawing.Point(140, 59);
            this.edCommunity.Name = "edCommunity";
            this.edCommunity.Size = new System.Drawing.Size(233, 20);
            this.edCommunity.TabIndex = 6;
            // 
            // lbUserName
            // 
            this.lbUserName.AutoSize = true;
            this.lbUserName.Location = new System.Drawing.Point(0, 90);
            this.lbUserName.Name = "lbUserName";
            this.lbUserName.TabIndex = 7;
            this.lbUserName.Text = "User name:";
            // 
            // edUserName
            // 
            this.edUserName.Location = new System.Drawing.Point(140, 87);
            this.edUserName.Name = "edUserName";
            this.edUserName.Size = new System.Drawing.Size(233, 20);
            this.edUserName.TabIndex = 8;
            // 
            // lbAuthentication
            // 
            this.lbAuthentication.AutoSize = true;
            this.lbAuthentication.Location = new System.Drawing.Point(0, 118);
            this.lbAuthentication.Name = "lbAuthentication";
            this.lbAuthentication.TabIndex = 9;
            this.lbAuthentication.Text = "Authentication:";
            // 
            // edAuthentication
            // 
            this.edAuthentication.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.edAuthentication.Items.AddRange(new object[] {
            "None",
            "MD5",
            "SHA1"});
            this.edAuthentication.Location = new System.Drawing.Point(140, 115);
            this.edAuthentication.Name = "edAuthentication";
            this.edAuthentication.Size = new System.Drawing.Size(233, 21);
            this.edAuthentication.TabIndex = 10;
            this.edAuthentication.SelectedIndexChanged += new System.EventHandler(this.edProtocol_SelectedIndexChanged);
            // 
            // lbAuthPassword
            // 
            this.lbAuthPassword.AutoSize = true;
            this.lbAuthPassword.Location = new System.Drawing.Point(0, 146);
            this.lbAuthPassword.Name = "lbAuthPassword";
            this.lbAuthPassword.TabIndex = 11;
            this.lbAuthPassword.Text = "Authentication password:";
            // 
            // edAuthPassword
            // 
            this.edAuthPassword.Location = new System.Drawing.Point(140, 143);
            this.edAuthPassword.Name = "edAuthPassword";
            this.edAuthPassword.Size = new System.Drawing.Size(233, 20);
            this.edAuthPassword.TabIndex = 12;
            this.edAuthPassword.UseSystemPasswordChar = true;
            // 
            // lbPrivacy
            // 
            this.lbPrivacy.AutoSize = true;
            this.lbPrivacy.Location = new System.Drawing.Point(0, 174);
            this.lbPrivacy.Name = "lbPrivacy";
            this.lbPrivacy.TabIndex = 13;
            this.lbPrivacy.Text = "Privacy:";
            // 
            // edPrivacy
            // 
            this.edPrivacy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.edPrivacy.Items.AddRange(new object[] {
            "None",
            "DES",
            "AES-128",
            "AES-192",
            "AES-256",
            "3DES"});
            this.edPrivacy.Location = new System.Drawing.Point(140, 171);
            this.edPrivacy.Name = "edPrivacy";
            this.edPrivacy.Size = new System.Drawing.Size(233, 21);
            this.edPrivacy.TabIndex = 14;
            this.edPrivacy.SelectedIndexChanged += new System.EventHandler(this.edProtocol_SelectedIndexChanged);
            // 
            // lbPrivacyPassword
            // 
            this.lbPrivacyPassword.AutoSize = true;
            this.lbPrivacyPassword.Location = new System.Drawing.Point(0, 202);
            this.lbPrivacyPassword.Name = "lbPrivacyPassword";
            this.lbPrivacyPassword.TabIndex = 15;
            this.lbPrivacyPassword.Text = "Privacy password:";
            // 
            // edPrivacyPassword
            // 
            this.edPrivacyPassword.Location = new System.Drawing.Point(140, 199);
            this.edPrivacyPassword.Name = "edPrivacyPassword";
            this.edPrivacyPassword.Size = new System.Drawing.Size(233, 20);
            this.edPrivacyPassword.TabIndex = 16;
            this.edPrivacyPassword.UseSystemPasswordChar = true;
            // 
            // cbInactive
            // 
            this.cbInactive.AutoSize = true;
            this.cbInactive.Location = new System.Drawing.Point(3, 227);
            this.cbInactive.Name = "cbInactive";
            this.cbInactive.Size = new System.Drawing.Size(150, 17);
            this.cbInactive.TabIndex = 17;
            this.cbInactive.Text = "Inactive, if any value from:";
            this.cbInactive.UseVisualStyleBackColor = true;
            this.cbInactive.CheckedChanged += new System.EventHandler(this.cbInactive_CheckedChanged);
            // 
            // edInactiveMin
            // 
            this.edInactiveMin.Location = new System.Drawing.Point(140, 247);
            this.edInactiveMin.Name = "edInactiveMin";
            this.edInactiveMin.Size = new System.Drawing.Size(110, 20);
            this.edInactiveMin.TabIndex = 18;
            // 
            // lbInactiveMax
            // 
            this.lbInactiveMax.AutoSize = true;
            this.lbInactiveMax.Location = new System.Drawing.Point(256, 249);
            this.lbInactiveMax.Name = "lbInactiveMax";
            this.lbInactiveMax.TabIndex = 19;
            this.lbInactiveMax.Text = "to:";
            // 
            // edInactiveMax
            // 
            this.edInactiveMax.Location = new System.Drawing.Point(281, 247);
            this.edInactiveMax.Name = "edInactiveMax";
            this.edInactiveMax.Size = new System.Drawing.Size(110, 20);
            this.edInactiveMax.TabIndex = 20;
            // 
            // SnmpPluginEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbOid);
            this.Controls.Add(this.edOid);
            this.Controls.Add(this.btMibBrowser);
            this.Controls.Add(this.lbVersion);
            this.Controls.Add(this.edVersion);
            this.Controls.Add(this.lbCommunity);
            this.Controls.Add(this.edCommunity);
            this.Controls.Add(this.lbUserName);
            this.Controls.Add(this.edUserName);
            this.Controls.Add(this.lbAuthentication);
            this.Controls.Add(this.edAuthentication);
            this.Controls.Add(this.lbAuthPassword);
            this.Controls.Add(this.edAuthPassword);
            this.Controls.Add(this.lbPrivacy);
            this.Controls.Add(this.edPrivacy);
            this.Controls.Add(this.lbPrivacyPassword);
            this.Controls.Add(this.edPrivacyPassword);
            this.Controls.Add(this.cbInactive);
            this.Controls.Add(this.edInactiveMin);
            this.Controls.Add(this.lbInactiveMax);
            this.Controls.Add(this.edInactiveMax);
            this.Name = "SnmpPluginEditor";
            this.Size = new System.Drawing.Size(394, 273);
            this.edInactiveMin.EndInit();
            this.edInactiveMax.EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lbOid;
        private System.Windows.Forms.TextBox edOid;
        private System.Windows.Forms.Button btMibBrowser;
        private System.Windows.Forms.Label lbVersion;
        private System.Windows.Forms.ComboBox edVersion;
        private System.Windows.Forms.Label lbCommunity;
        private System.Windows.Forms.TextBox edCommunity;
        private System.Windows.Forms.Label lbUserName;
        private System.Windows.Forms.TextBox edUserName;
        private System.Windows.Forms.Label lbAuthentication;
        private System.Windows.Forms.ComboBox edAuthentication;
        private System.Windows.Forms.Label lbAuthPassword;
        private System.Windows.Forms.TextBox edAuthPassword;
        private System.Windows.Forms.Label lbPrivacy;
        private System.Windows.Forms.ComboBox edPrivacy;
        private System.Windows.Forms.Label lbPrivacyPassword;
        private System.Windows.Forms.TextBox edPrivacyPassword;
        private System.Windows.Forms.CheckBox cbInactive;
        private System.Windows.Forms.NumericUpDown edInactiveMin;
        private System.Windows.Forms.Label lbInactiveMax;
        private System.Windows.Forms.NumericUpDown edInactiveMax;
    }
}
