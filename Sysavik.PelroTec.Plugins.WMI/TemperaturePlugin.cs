/*
 * Adds a temperature scanner type to the plugin framework, with the unit of display as its only
 * setting. The plugin builds options whose default unit is Celsius, creates a TemperatureScanner
 * from the address, account and those options, and offers two editor pages. The editor shows the
 * unit as two radio buttons: Init copies the stored unit into them and Apply writes the choice
 * back. Options passed to CreateScanner, Init or Apply must be TemperatureOptions, or the cast
 * throws InvalidCastException.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.WMI
{
    public class TemperatureOptions : ScannerOptions
    {
        public TemperatureOptions(IOptionsLoader loader)
            : base(loader)
        {
        }

        public override MeasurementUnit DefaultUnit
        {
            get { return MeasurementUnit.Celsius; }
        }
    }

    public class TemperaturePlugin : Plugin
    {
        public override string Name
        {
            get { return "Temperature"; }
        }

        public override ScannerOptions LoadOptions(IOptionsLoader loader)
        {
            return new TemperatureOptions(loader);
        }

        public override Scanner CreateScanner(string address, Account account, ScannerOptions options, ScanCompletedCallback callback, object userObject)
        {
            return new TemperatureScanner(address, account, (TemperatureOptions)options, callback, userObject);
        }

        public override IEnumerable<IPluginEditor> GetEditors()
        {
            yield return new TemperaturePluginEditor();
            // The iterator yields lazily, so the temperature page always comes before the general
            // one and each enumeration builds fresh editor instances.
            yield return new GeneralPluginEditor();
        }

        public override bool IsLoginRequired
        {
            get { return true; }
        }
    }

    public class TemperaturePluginEditor : UserControl, IPluginEditor
    {
        // Required designer variable.
        private System.ComponentModel.IContainer components;
        private Label lbDegrees;
        private RadioButton rbCelsius;
        private RadioButton rbFahrenheit;

        public TemperaturePluginEditor()
        {
            InitializeComponent();
        }

        public void Init(ScannerOptions options)
        {
            TemperatureOptions opt = (TemperatureOptions)options;
            // If the stored unit is neither Celsius nor Fahrenheit, both buttons stay unchecked.
            rbCelsius.Checked = (opt.Unit == MeasurementUnit.Celsius);
            rbFahrenheit.Checked = (opt.Unit == MeasurementUnit.Fahrenheit);
        }

        public void Apply(ScannerOptions options)
        {
            TemperatureOptions opt = (TemperatureOptions)options;
            // Any state other than Celsius checked, including neither button checked, is saved as
            // Fahrenheit.
            opt.Unit = rbCelsius.Checked ? MeasurementUnit.Celsius : MeasurementUnit.Fahrenheit;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose, not from the finalizer path
            // where disposing is false.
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
            this.lbDegrees = new System.Windows.Forms.Label();
            this.rbCelsius = new System.Windows.Forms.RadioButton();
            this.rbFahrenheit = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // lbDegrees
            // 
            this.lbDegrees.AutoSize = true;
            this.lbDegrees.Location = new System.Drawing.Point(0, 5);
            this.lbDegrees.Name = "lbDegrees";
            this.lbDegrees.Size = new System.Drawing.Size(74, 13);
            this.lbDegrees.TabIndex = 0;
            this.lbDegrees.Text = "Show value in";
            // 
            // rbCelsius
            // 
            this.rbCelsius.AutoSize = true;
            this.rbCelsius.Location = new System.Drawing.Point(16, 26);
            this.rbCelsius.Name = "rbCelsius";
            this.rbCelsius.Size = new System.Drawing.Size(58, 17);
            this.rbCelsius.TabIndex = 1;
            this.rbCelsius.TabStop = true;
            this.rbCelsius.Text = "Celsius";
            this.rbCelsius.UseVisualStyleBackColor = true;
            // 
            // rbFahrenheit
            // 
            this.rbFahrenheit.AutoSize = true;
            this.rbFahrenheit.Location = new System.Drawing.Point(123, 26);
            this.rbFahrenheit.Name = "rbFahrenheit";
            this.rbFahrenheit.Size = new System.Drawing.Size(75, 17);
            this.rbFahrenheit.TabIndex = 2;
            this.rbFahrenheit.TabStop = true;
            this.rbFahrenheit.Text = "Fahrenheit";
            this.rbFahrenheit.UseVisualStyleBackColor = true;
            // 
            // TemperaturePluginEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbFahrenheit);
            this.Controls.Add(this.rbCelsius);
            this.Controls.Add(this.lbDegrees);
            this.Name = "TemperaturePluginEditor";
            this.Size = new System.Drawing.Size(441, 48);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
