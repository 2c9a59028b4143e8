/*
 * Edits MultiPingOptions in four numeric fields. Init copies the stored values into the fields and
 * Apply writes them back. The request-count field's ValueChanged handler caps the
 * sufficient-responses field through UpdateState.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.ICMP
{
    public class MultiPingPluginEditor : UserControl, IPluginEditor
    {
        public MultiPingPluginEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting edCount first lets its ValueChanged handler lower edResponse.Maximum before
        /// edResponse gets its value. An unchanged count fires no event, hence the explicit
        /// UpdateState.
        /// </summary>
        public void Init(ScannerOptions options)
        {
            // Only options built by MultiPingPlugin.LoadOptions pass this cast.
            MultiPingOptions opt = (MultiPingOptions)options;
            // NumericUpDown throws ArgumentOutOfRangeException for a value outside its range: a
            // stored RequestCount of 0 fails against edCount's minimum of 1, and a ResponseCount
            // above RequestCount fails against edResponse's lowered maximum.
            edTimeout.Value = opt.TimeoutSec;
            edCount.Value = opt.RequestCount;
            edResponse.Value = opt.ResponseCount;
            edDelay.Value = opt.RequestDelayMs;

            UpdateState();
        }

        public void Apply(ScannerOptions options)
        {
            MultiPingOptions opt = (MultiPingOptions)options;
            // The decimal field values are cast straight to int.
            opt.TimeoutSec = (int)edTimeout.Value;
            opt.RequestCount = (int)edCount.Value;
            opt.ResponseCount = (int)edResponse.Value;
            opt.RequestDelayMs = (int)edDelay.Value;
        }

        private void edCount_ValueChanged(object sender, EventArgs e)
        {
            UpdateState();
        }

        /// <summary>
        /// Keeps sufficient responses at or below the request count: lowering the count from 5 to 2
        /// drops a response value of 4 to 2.
        /// </summary>
        private void UpdateState()
        {
            edResponse.Value = Math.Min(edResponse.Value, edCount.Value);
            edResponse.Maximum = edCount.Value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// edCount and edResponse start at 1 with a minimum of 1, and edDelay allows up to 30000.
        /// The other bounds are the NumericUpDown defaults of 0 to 100.
        /// </summary>
        private void InitializeComponent()
        {
            this.edDelay = new System.Windows.Forms.NumericUpDown();
            this.lbDelay = new System.Windows.Forms.Label();
            this.edCount = new System.Windows.Forms.NumericUpDown();
            this.lbCount = new System.Windows.Forms.Label();
            this.edTimeout = new System.Windows.Forms.NumericUpDown();
            this.lbTimeout = new System.Windows.Forms.Label();
            this.lbResponse = new System.Windows.Forms.Label();
            this.edResponse = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.edDelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edResponse)).BeginInit();
            this.SuspendLayout();
            // 
            // edDelay
            // 
            this.edDelay.Location = new System.Drawing.Point(118, 133);
            this.edDelay.Maximum = new decimal(new int[] {
            30000,
            0,
            0,
            0});
            this.edDelay.Name = "edDelay";
            this.edDelay.Size = new System.Drawing.Size(110, 20);
            this.edDelay.TabIndex = 7;
            // 
            // lbDelay
            // 
            this.lbDelay.AutoSize = true;
            this.lbDelay.Location = new System.Drawing.Point(0, 117);
            this.lbDelay.Name = "lbDelay";
            this.lbDelay.Size = new System.Drawing.Size(146, 13);
            this.lbDelay.TabIndex = 6;
            this.lbDelay.Text = "Delay between requests (ms):";
            // 
            // edCount
            // 
            this.edCount.Location = new System.Drawing.Point(118, 47);
            this.edCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edCount.Name = "edCount";
            this.edCount.Size = new System.Drawing.Size(110, 20);
            this.edCount.TabIndex = 3;
            this.edCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edCount.ValueChanged += new System.EventHandler(this.edCount_ValueChanged);
            // 
            // lbCount
            // 
            this.lbCount.AutoSize = true;
            this.lbCount.Location = new System.Drawing.Point(0, 31);
            this.lbCount.Name = "lbCount";
            this.lbCount.Size = new System.Drawing.Size(102, 13);
            this.lbCount.TabIndex = 2;
            this.lbCount.Text = "Number of requests:";
            // 
            // edTimeout
            // 
            this.edTimeout.Location = new System.Drawing.Point(118, 3);
            this.edTimeout.Name = "edTimeout";
            this.edTimeout.Size = new System.Drawing.Size(110, 20);
            this.edTimeout.TabIndex = 1;
            // 
            // lbTimeout
            // 
            this.lbTimeout.AutoSize = true;
            this.lbTimeout.Location = new System.Drawing.Point(0, 5);
            this.lbTimeout.Name = "lbTimeout";
            this.lbTimeout.Size = new System.Drawing.Size(94, 13);
            this.lbTimeout.TabIndex = 0;
            this.lbTimeout.Text = "Ping timeout (sec):";
            // 
            // lbResponse
            // 
            this.lbResponse.AutoSize = true;
            this.lbResponse.Location = new System.Drawing.Point(0, 74);
            this.lbResponse.Name = "lbResponse";
            this.lbResponse.Size = new System.Drawing.Size(155, 13);
            this.lbResponse.TabIndex = 4;
            this.lbResponse.Text = "Sufficient number of responses:";
            // 
            // edResponse
            // 
            this.edResponse.Location = new System.Drawing.Point(118, 90);
            this.edResponse.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edResponse.Name = "edResponse";
            this.edResponse.Size = new System.Drawing.Size(110, 20);
            this.edResponse.TabIndex = 5;
            this.edResponse.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // MultiPingPluginEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.edDelay);
            this.Controls.Add(this.lbDelay);
            this.Controls.Add(this.edResponse);
            this.Controls.Add(this.lbResponse);
            this.Controls.Add(this.edCount);
            this.Controls.Add(this.lbCount);
            this.Controls.Add(this.edTimeout);
            this.Controls.Add(this.lbTimeout);
            this.Name = "MultiPingPluginEditor";
            this.Size = new System.Drawing.Size(441, 156);
            ((System.ComponentModel.ISupportInitialize)(this.edDelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edResponse)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        IContainer components;
        NumericUpDown edDelay;
        Label lbDelay;
        NumericUpDown edCount;
        Label lbCount;
        NumericUpDown edTimeout;
        Label lbTimeout;
        Label lbResponse;
        NumericUpDown edResponse;
    }

}
