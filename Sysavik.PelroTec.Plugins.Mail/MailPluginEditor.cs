/*
 * Edits the protocol, port, SSL flag and measure of a MailOptions in a user control. Init copies
 * the options into the controls and only then hooks the change events, and Apply writes the
 * controls back, turning the measure choice into a unit and measure pair. The isDefPort field
 * records whether the port equalled the default for the protocol and SSL setting at the last
 * UpdateState. Changing protocol or SSL then moves a default port to the new default but leaves a
 * custom port alone. SMTP always forces the response-time measure.
 */
using System;
using System.Windows.Forms;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Mail
{
    public partial class MailPluginEditor : UserControl, IPluginEditor
    {
        /// <summary>
        /// Written only by UpdateState and read by OnChanged before it calls UpdateState again.
        /// </summary>
        private bool isDefPort;

        public MailPluginEditor()
        {
            InitializeComponent();
        }

        public void Init(ScannerOptions options)
        {
            var mailOptions = (MailOptions) options;
            Protocol = mailOptions.Protocol;
            Port = mailOptions.Port;
            UseSSL = mailOptions.UseSSL;

            // Index 0 is response time; SMTP gets it whatever unit is stored, since the scanner
            // reads no message count over SMTP.
            if (mailOptions.Unit == MeasurementUnit.MSec || mailOptions.Protocol == MailProtocol.SMTP)
            {
                edMeasure.SelectedIndex = 0;
            }
            else
            {
                if (mailOptions.Measure == MeasureType.NumberOfNewMessages)
                {
                    edMeasure.SelectedIndex = 2;    
                }
                else
                {
                    edMeasure.SelectedIndex = 1;
                }
            }

            // Hooked after the values are set, so the assignments above do not run OnChanged and
            // rewrite a loaded custom port.
            edProtocol.SelectedIndexChanged += OnChanged;
            edPort.TextChanged += OnPortChanged;
            cbUseSSL.CheckedChanged += OnChanged;
            // Sets the reset button, the measure box and isDefPort for the loaded values.
            UpdateState();
        }

        public void Apply(ScannerOptions options)
        {
            var mailOptions = (MailOptions) options;
            mailOptions.Protocol = Protocol;
            mailOptions.UseSSL = UseSSL;
            mailOptions.Port = Port;

            // Index 0 or SMTP gives MSec/Current, index 2 gives Pieces/NumberOfNewMessages, and
            // index 1 gives Pieces/Current, which MailPlugin reports as "NumberOfMessages".
            if (edMeasure.SelectedIndex == 0 || mailOptions.Protocol == MailProtocol.SMTP)
            {
                mailOptions.Unit = MeasurementUnit.MSec;
                mailOptions.Measure = MeasureType.Current;
            }
            else
            {
                if (edMeasure.SelectedIndex == 2)
                {
                    mailOptions.Unit = MeasurementUnit.Pieces;
                    mailOptions.Measure = MeasureType.NumberOfNewMessages;
                }
                else
                {
                    mailOptions.Unit = MeasurementUnit.Pieces;
                    mailOptions.Measure = MeasureType.Current;
                }
            }
        }

        private MailProtocol Protocol
        {
            get
            {
                // Follows the item order POP3, IMAP, SMTP; index 0 or no selection (-1) gives
                // POP3.
                if (edProtocol.SelectedIndex == 1)
                    return MailProtocol.IMAP;
                else if (edProtocol.SelectedIndex == 2)
                    return MailProtocol.SMTP;
                else
                    return MailProtocol.POP3;
            }
            set
            {
                if (value == MailProtocol.IMAP)
                    edProtocol.SelectedIndex = 1;
                else if (value == MailProtocol.SMTP)
                    edProtocol.SelectedIndex = 2;
                else
                    edProtocol.SelectedIndex = 0;
            }
        }

        private bool UseSSL
        {
            get { return cbUseSSL.Checked; }
            set { cbUseSSL.Checked = value; }
        }

        private int Port
        {
            // The box allows 0 to 65535, so the cast cannot overflow; setting a value outside that
            // range makes NumericUpDown throw ArgumentOutOfRangeException.
            get { return (int) edPort.Value; }
            set { edPort.Value = value; }
        }
        
        /// <summary>
        /// Depends on both the protocol box and the SSL box: IMAP gives 993 or 143, SMTP 465 or
        /// 587, and POP3 995 or 110 (SSL first).
        /// </summary>
        private int DefaultPort
        {
            get
            {
                if (Protocol == MailProtocol.IMAP)
                {
                    return (cbUseSSL.Checked) ? 993 : 143;
                }
                else if (Protocol == MailProtocol.SMTP)
                {
                    return (cbUseSSL.Checked) ? 465 : 587;
                }
                else
                {
                    return (cbUseSSL.Checked) ? 995 : 110;
                }
            }
        }

        private void OnChanged(object sender, EventArgs e)
        {
            // Read before UpdateState, which recomputes isDefPort against the new default. For
            // example, POP3 on port 110 with SSL then ticked: isDef is true, UpdateState sees 110
            // != 995, and the port is then set to 995.
            bool isDef = isDefPort;
            UpdateState();
            if (isDef)
            {
                Port = DefaultPort;    
            }
        }

        private void OnPortChanged(object sender, EventArgs e)
        {
            UpdateState();
        }

        private void UpdateState()
        {
            // The reset button is enabled only while the port differs from the default.
            btResetPort.Enabled = (Port != DefaultPort);

            if (Protocol == MailProtocol.SMTP)
            {
                edMeasure.Enabled = false;
                lbMeasure.Enabled = false;
                // SMTP has no message count, so the measure box is locked to response time.
                edMeasure.SelectedIndex = 0;
            }
            else
            {
                edMeasure.Enabled = true;
                lbMeasure.Enabled = true;    
            }

            isDefPort = (Port == DefaultPort);
        }

        private void btResetPort_Click(object sender, EventArgs e)
        {
            // Sets the default port for the current protocol and SSL setting.
            edPort.Value = DefaultPort;
        }
    }
}
