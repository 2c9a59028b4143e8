/*
 * Shows the external-program scanner settings: Init copies an ExternalOptions into the controls,
 * and Apply copies them back, trimming the text fields. UpdateState enables the exit-code boxes
 * from the checkbox, and enables the prefix, the encoding and the sibling ValuePluginEditor from
 * the measure choice. Choosing a measure also rewrites that sibling's unit and multiplier. Init
 * must run after the panel is placed in a parent that holds a ValuePluginEditor, because
 * UpdateState reaches it through Parent.Controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;
using Sysavik.PelroTec.Plugins.Ext.Properties;

namespace Sysavik.PelroTec.Plugins.Ext
{
    /// <summary>
    /// Settings panel for ExternalOptions. It also switches the sibling ValuePluginEditor between
    /// duration and value mode.
    /// </summary>
    public class ExternalPluginEditor : UserControl, IPluginEditor
    {
        public ExternalPluginEditor()
        {
            InitializeComponent();
        }

        #region IPluginEditor Members

        public void Init(ScannerOptions options)
        {
            // The cast throws InvalidCastException for any other ScannerOptions type.
            ExternalOptions opt = (ExternalOptions) options;
            edFile.Text = opt.File;
            edArguments.Text = opt.Arguments;

            // Setting Checked to true fires cbInactiveByExitCode_CheckedChanged, which already
            // calls UpdateState at this point.
            cbInactiveByExitCode.Checked = opt.InactiveByExitCode;
            // A NumericUpDown starts with a range of 0..100, and setting Value outside the range
            // throws ArgumentOutOfRangeException. The range is therefore widened before Value is
            // set, so negative or large exit codes can load.
            edInactiveMinExitCode.Minimum = int.MinValue;
            edInactiveMinExitCode.Maximum = int.MaxValue;
            edInactiveMinExitCode.Value = opt.InactiveMinExitCode;
            edInactiveMaxExitCode.Minimum = int.MinValue;
            edInactiveMaxExitCode.Maximum = int.MaxValue;
            edInactiveMaxExitCode.Value = opt.InactiveMaxExitCode;

            // edMeasure starts with no selection (index -1), so this if/else sets one of its two
            // indices.
            if (opt.ExtractValue)
                edMeasure.SelectedIndex = 1;
            else
                edMeasure.SelectedIndex = 0;

            edValuePrefix.Text = opt.ValuePrefix;
            edEncoding.Text = opt.Encoding;

            // The handler is attached only after SelectedIndex is set from the options. Otherwise
            // loading would reset the ValuePluginEditor's unit and multiplier.
            edMeasure.SelectedIndexChanged += edMeasure_SelectedIndexChanged;
            UpdateState();
        }

        public void Apply(ScannerOptions options)
        {
            ExternalOptions opt = (ExternalOptions) options;
            // Trimming turns a whitespace-only path into an empty string, which Save then leaves
            // unwritten.
            opt.File = edFile.Text.Trim();
            opt.Arguments = edArguments.Text.Trim();

            opt.InactiveByExitCode = cbInactiveByExitCode.Checked;
            // After Init both boxes are bounded by the int range, so the cast cannot overflow.
            opt.InactiveMinExitCode = (int) edInactiveMinExitCode.Value;
            opt.InactiveMaxExitCode = (int) edInactiveMaxExitCode.Value;
            // Index 0 is "Execution duration" and index 1 is "Value from console text".
            opt.ExtractValue = edMeasure.SelectedIndex == 1;
            opt.ValuePrefix = edValuePrefix.Text.Trim();
            // edEncoding is an editable combo box, so a typed name outside its list is stored as
            // entered.
            opt.Encoding = edEncoding.Text.Trim();
        }

        #endregion

        private void btFile_Click(object sender, EventArgs e)
        {
            string file = edFile.Text;
            // Paths inside the application folder are kept relative to it.
            string baseDir = Path.GetDirectoryName(Application.ExecutablePath);

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // CheckFileExists keeps the dialog open until an existing file is picked.
                dialog.CheckFileExists = true;
                dialog.Filter = "Executable Files (*.exe; *.bat; *.cmd)|*.exe;*.bat;*.cmd|All Files (*.*)|*.*";
                dialog.Multiselect = false;
                dialog.Title = "Choose File";
                dialog.RestoreDirectory = true;
                dialog.DefaultExt = "exe";

                if (!string.IsNullOrEmpty(file))
                {
                    // A stored name may be relative or hold environment variables, so it is
                    // resolved against baseDir before it seeds the dialog.
                    string fileName = ExternalPluginUtils.GetFullFileName(baseDir, file);
                    // The dialog opens in the folder of the resolved full path, not of the stored
                    // relative name.
                    dialog.InitialDirectory = Path.GetDirectoryName(fileName);
                    dialog.FileName = fileName;
                }
                else if (!string.IsNullOrEmpty(baseDir))
                {
                    dialog.InitialDirectory = baseDir;
                }

                // Cancel leaves edFile unchanged.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // A file under baseDir is stored relative to it, and any other file keeps its
                    // full path.
                    file = ExternalPluginUtils.GetRelationFileName(baseDir, dialog.FileName);
                    edFile.Text = file;
                }
            }
        }

        private void cbInactiveByExitCode_CheckedChanged(object sender, EventArgs e)
        {
            UpdateState();
            // UpdateState has just made Enabled equal Checked, so focus moves to the lower bound
            // only when the box is ticked.
            if (edInactiveMinExitCode.Enabled && edInactiveMinExitCode.Visible)
                edInactiveMinExitCode.Focus();
        }

        /// <summary>
        /// Changing the measure resets the value editor's unit to match and its multiplier to 1.
        /// </summary>
        private void edMeasure_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (edMeasure.SelectedIndex == 0)
            {
                // Duration mode uses milliseconds, the same unit as ExternalOptions.DefaultUnit.
                ValuePluginEditor.Unit = MeasurementUnit.MSec;
            }
            else
            {
                ValuePluginEditor.Unit = MeasurementUnit.None;
            }
            // The multiplier goes back to 1, so a factor chosen in one mode is not carried into
            // the other.
            ValuePluginEditor.Multiplier = 1;

            UpdateState();
        }

        private void UpdateState()
        {
            // The checkbox itself labels the lower bound, so only the upper bound's label is
            // toggled.
            edInactiveMinExitCode.Enabled = cbInactiveByExitCode.Checked;

            lbInactiveMaxExitCode.Enabled = cbInactiveByExitCode.Checked;
            edInactiveMaxExitCode.Enabled = cbInactiveByExitCode.Checked;

            bool extractValue = edMeasure.SelectedIndex == 1;
            lbValuePrefix.Enabled = extractValue;
            edValuePrefix.Enabled = extractValue;
            lbEncoding.Enabled = extractValue;
            edEncoding.Enabled = extractValue;
            // In duration mode the sibling value editor is disabled, since no console value is
            // parsed.
            ValuePluginEditor.Enabled = extractValue;
        }

        /// <summary>
        /// Returns the first ValuePluginEditor among the parent's controls, or null if there is
        /// none. Parent must already be set.
        /// </summary>
        private ValuePluginEditor ValuePluginEditor
        {
            get
            {
                foreach (Control control in Parent.Controls)
                {
                    ValuePluginEditor ed = control as ValuePluginEditor;
                    if (ed != null)
                        return ed;
                }
                return null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Child controls are disposed by base.Dispose; components holds only designer
            // components that are not controls, and it stays null when none were created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// edMeasure is a DropDownList, so its SelectedIndex can only be -1, 0 or 1, which Apply
        /// and UpdateState rely on.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbFile = new System.Windows.Forms.Label();
            this.edFile = new System.Windows.Forms.TextBox();
            this.edArguments = new System.Windows.Forms.TextBox();
            this.lbArguments = new System.Windows.Forms.Label();
            this.cbInactiveByExitCode = new System.Windows.Forms.CheckBox();
            this.edInactiveMinExitCode = new System.Windows.Forms.NumericUpDown();
            this.lbInactiveMaxExitCode = new System.Windows.Forms.Label();
            this.edInactiveMaxExitCode = new System.Windows.Forms.NumericUpDown();
            this.lbValuePrefix = new System.Windows.Forms.Label();
            this.edValuePrefix = new System.Windows.Forms.TextBox();
            this.btFile = new System.Windows.Forms.Button();
            this.lbEncoding = new System.Windows.Forms.Label();
            this.edEncoding = new System.Windows.Forms.ComboBox();
            this.edMeasure = new System.Windows.Forms.ComboBox();
            this.lbMeasure = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.edInactiveMinExitCode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edInactiveMaxExitCode)).BeginInit();
            this.SuspendLayout();
            // 
            // lbFile
            // 
            this.lbFile.AutoSize = true;
            this.lbFile.Location = new System.Drawing.Point(0, 6);
            this.lbFile.Name = "lbFile";
            this.lbFile.Size = new System.Drawing.Size(26, 13);
            this.lbFile.TabIndex = 0;
            this.lbFile.Text = "File:";
            // 
            // edFile
            // 
            this.edFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edFile.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.edFile.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.edFile.Location = new System.Drawing.Point(118, 3);
            this.edFile.Name = "edFile";
            this.edFile.Size = new System.Drawing.Size(287, 20);
            this.edFile.TabIndex = 1;
            // 
            // edArguments
            // 
            this.edArguments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edArguments.Location = new System.Drawing.Point(118, 31);
            this.edArguments.Name = "edArguments";
            this.edArguments.Size = new System.Drawing.Size(320, 20);
            this.edArguments.TabIndex = 4;
            // 
            // lbArguments
            // 
            this.lbArguments.AutoSize = true;
            this.lbArguments.Location = new System.Drawing.Point(0, 34);
            this.lbArguments.Name = "lbArguments";
            this.lbArguments.Size = new System.Drawing.Size(60, 13);
            this.lbArguments.TabIndex = 3;
            this.lbArguments.Text = "Arguments:";
            // 
            // cbInactiveByExitCode
            // 
            this.cbInactiveByExitCode.AutoSize = true;
            this.cbInactiveByExitCode.Location = new System.Drawing.Point(3, 61);
            this.cbInactiveByExitCode.Name = "cbInactiveByExitCode";
            this.cbInactiveByExitCode.Size = new System.Drawing.Size(147, 17);
            this.cbInactiveByExitCode.TabIndex = 5;
            this.cbInactiveByExitCode.Text = "Inactive, if exit code from:";
            this.cbInactiveByExitCode.UseVisualStyleBackColor = true;
            this.cbInactiveByExitCode.CheckedChanged += new System.EventHandler(this.cbInactiveByExitCode_CheckedChanged);
            // 
            // edInactiveMinExitCode
            // 
            this.edInactiveMinExitCode.Location = new System.Drawing.Point(118, 82);
            this.edInactiveMinExitCode.Name = "edInactiveMinExitCode";
            this.edInactiveMinExitCode.Size = new System.Drawing.Size(110, 20);
            this.edInactiveMinExitCode.TabIndex = 6;
            // 
            // lbInactiveMaxExitCode
            // 
            this.lbInactiveMaxExitCode.AutoSize = true;
            this.lbInactiveMaxExitCode.Location = new System.Drawing.Point(240, 84);
            this.lbInactiveMaxExitCode.Name = "lbInactiveMaxExitCode";
            this.lbInactiveMaxExitCode.Size = new System.Drawing.Size(19, 13);
            this.lbInactiveMaxExitCode.TabIndex = 7;
            this.lbInactiveMaxExitCode.Text = "to:";
            // 
            // edInactiveMaxExitCode
            // 
            this.edInactiveMaxExitCode.Location = new System.Drawing.Point(265, 82);
            this.edInactiveMaxExitCode.Maximum = new decimal(new int[] {
            -727379968,
            232,
            0,
            0});
            this.edInactiveMaxExitCode.Minimum = new decimal(new int[] {
            -727379968,
            232,
            0,
            -2147483648});
            this.edInactiveMaxExitCode.Name = "edInactiveMaxExitCode";
            this.edInactiveMaxExitCode.Size = new System.Drawing.Size(110, 20);
            this.edInactiveMaxExitCode.TabIndex = 8;
            // 
            // lbValuePrefix
            // 
            this.lbValuePrefix.AutoSize = true;
            this.lbValuePrefix.Location = new System.Drawing.Point(0, 142);
            this.lbValuePrefix.Name = "lbValuePrefix";
            this.lbValuePrefix.Size = new System.Drawing.Size(59, 13);
            this.lbValuePrefix.TabIndex = 11;
            this.lbValuePrefix.Text = "Text prefix:";
            // 
            // edValuePrefix
            // 
            this.edValuePrefix.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edValuePrefix.Location = new System.Drawing.Point(118, 139);
            this.edValuePrefix.Name = "edValuePrefix";
            this.edValuePrefix.Size = new System.Drawing.Size(320, 20);
            this.edValuePrefix.TabIndex = 12;
            // 
            // btFile
            // 
            this.btFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btFile.Image = global::Sysavik.PelroTec.Plugins.Ext.Properties.Resources.open;
            this.btFile.Location = new System.Drawing.Point(411, 1);
            this.btFile.Name = "btFile";
            this.btFile.Size = new System.Drawing.Size(27, 24);
            this.btFile.TabIndex = 2;
            this.btFile.UseVisualStyleBackColor = true;
            this.btFile.Click += new System.EventHandler(this.btFile_Click);
            // 
            // lbEncoding
            // 
            this.lbEncoding.AutoSize = true;
            this.lbEncoding.Location = new System.Drawing.Point(0, 170);
            this.lbEncoding.Name = "lbEncoding";
            this.lbEncoding.Size = new System.Drawing.Size(55, 13);
            this.lbEncoding.TabIndex = 13;
            this.lbEncoding.Text = "Encoding:";
            // 
            // edEncoding
            // 
            this.edEncoding.FormattingEnabled = true;
            this.edEncoding.Items.AddRange(new object[] {
            "CP866",
            "Windows-1251",
            "ASCII",
            "UTF-7",
            "UTF-8",
            "UTF-16",
            "UTF-32"});
            this.edEncoding.Location = new System.Drawing.Point(118, 167);
            this.edEncoding.Name = "edEncoding";
            this.edEncoding.Size = new System.Drawing.Size(110, 21);
            this.edEncoding.TabIndex = 14;
            // 
            // edMeasure
            // 
            this.edMeasure.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edMeasure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.edMeasure.FormattingEnabled = true;
            this.edMeasure.Items.AddRange(new object[] {
            "Execution duration",
            "Value from console text"});
            this.edMeasure.Location = new System.Drawing.Point(118, 110);
            this.edMeasure.Name = "edMeasure";
            this.edMeasure.Size = new System.Drawing.Size(320, 21);
            this.edMeasure.TabIndex = 10;
            // 
            // lbMeasure
            // 
            this.lbMeasure.AutoSize = true;
            this.lbMeasure.Location = new System.Drawing.Point(0, 113);
            this.lbMeasure.Name = "lbMeasure";
            this.lbMeasure.Size = new System.Drawing.Size(51, 13);
            this.lbMeasure.TabIndex = 9;
            this.lbMeasure.Text = "&Measure:";
            // 
            // ExternalPluginEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.edMeasure);
            this.Controls.Add(this.lbMeasure);
            this.Controls.Add(this.edEncoding);
            this.Controls.Add(this.lbEncoding);
            this.Controls.Add(this.btFile);
            this.Controls.Add(this.edValuePrefix);
            this.Controls.Add(this.lbValuePrefix);
            this.Controls.Add(this.edInactiveMaxExitCode);
            this.Controls.Add(this.lbInactiveMaxExitCode);
            this.Controls.Add(this.edInactiveMinExitCode);
            this.Controls.Add(this.cbInactiveByExitCode);
            this.Controls.Add(this.edArguments);
            this.Controls.Add(this.lbArguments);
            this.Controls.Add(this.edFile);
            this.Controls.Add(this.lbFile);
            this.Name = "ExternalPluginEditor";
            this.Size = new System.Drawing.Size(441, 191);
            ((System.ComponentModel.ISupportInitialize)(this.edInactiveMinExitCode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edInactiveMaxExitCode)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private Label lbFile;
        private TextBox edFile;
        private TextBox edArguments;
        private Label lbArguments;
        private CheckBox cbInactiveByExitCode;
        private NumericUpDown edInactiveMinExitCode;
        private Label lbInactiveMaxExitCode;
        private NumericUpDown edInactiveMaxExitCode;
        private Label lbValuePrefix;
        private TextBox edValuePrefix;
        private Button btFile;
        private Label lbEncoding;
        private ComboBox edEncoding;
        /// <summary>
        /// Its SelectedIndex alone decides value or duration mode in Apply, in UpdateState and in
        /// the unit reset.
        /// </summary>
        private ComboBox edMeasure;
        private Label lbMeasure;
    }
}
