/*
 * Lets the user limit the scan to listed drives with a check box that enables a text box holding
 * the drive list. Init copies the stored list into the controls, and Apply writes it back, storing
 * an empty string when the box is unchecked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.WMI
{
    public class DriveFreeSpacePluginEditor : UserControl, IPluginEditor
    {
        private IContainer components;
        private CheckBox cbDrives;
        private TextBox edDrives;

        public DriveFreeSpacePluginEditor()
        {
            InitializeComponent();
        }

        public void Init(ScannerOptions options)
        {
            var opt = (DriveFreeSpaceOptions) options;

            // When the stored filter is empty, the text box keeps its designer text "C: D:", so
            // checking the box later offers that list.
            cbDrives.Checked = !string.IsNullOrEmpty(opt.Drives);
            if (!string.IsNullOrEmpty(opt.Drives))
            {
                edDrives.Text = opt.Drives;
            }

            UpdateState();
        }

        public void Apply(ScannerOptions options)
        {
            var opt = (DriveFreeSpaceOptions) options;

            if (cbDrives.Checked)
            {
                opt.Drives = edDrives.Text;
            }
            else
            {
                opt.Drives = "";
            }
        }

        private void UpdateState()
        {
            edDrives.Enabled = cbDrives.Checked;
        }

        private void cbDrives_CheckedChanged(object sender, EventArgs e)
        {
            UpdateState();
            // Focus moves only when the box becomes usable, so ticking the check box puts the
            // cursor in the list.
            if (edDrives.Visible && edDrives.Enabled)
            {
                edDrives.Focus();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cbDrives = new System.Windows.Forms.CheckBox();
            this.edDrives = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // cbDrives
            // 
            this.cbDrives.AutoSize = true;
            this.cbDrives.Location = new System.Drawing.Point(3, 3);
            this.cbDrives.Name = "cbDrives";
            this.cbDrives.Size = new System.Drawing.Size(253, 17);
            this.cbDrives.TabIndex = 0;
            this.cbDrives.Text = "Gather information only from the following drives:";
            this.cbDrives.UseVisualStyleBackColor = true;
            this.cbDrives.CheckedChanged += new System.EventHandler(this.cbDrives_CheckedChanged);
            // 
            // edDrives
            // 
            this.edDrives.Enabled = false;
            this.edDrives.Location = new System.Drawing.Point(118, 26);
            this.edDrives.Name = "edDrives";
            this.edDrives.Size = new System.Drawing.Size(320, 20);
            this.edDrives.TabIndex = 1;
            this.edDrives.Text = "C: D:";
            // 
            // DriveFreeSpacePluginEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.edDrives);
            this.Controls.Add(this.cbDrives);
            this.Name = "DriveFreeSpacePluginEditor";
            this.Size = new System.Drawing.Size(441, 49);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
