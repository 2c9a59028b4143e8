/*
 * Registers a mail monitor with the plugin host. LoadOptions builds the MailOptions that
 * CreateScanner later casts back and hands to a MailScanner, GetEditors supplies the settings
 * pages, and GetSucceedKey turns the chosen unit and measure into the key a result is reported
 * under.
 */
using System;
using System.Collections.Generic;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.Mail
{
    public class MailPlugin : Plugin
    {
        public override string Name
        {
            get { return "Mail"; }
        }

        public override ScannerOptions LoadOptions(IOptionsLoader loader)
        {
            return new MailOptions(loader);
        }

        public override Scanner CreateScanner(string address, Account account, ScannerOptions options,
                                              ScanCompletedCallback callback, object userObject)
        {
            // The options must be the MailOptions made by LoadOptions; any other ScannerOptions
            // type makes this cast throw InvalidCastException.
            return new MailScanner(address, account, (MailOptions) options, callback, userObject);
        }

        public override IEnumerable<IPluginEditor> GetEditors()
        {
            // The mail-specific editor is yielded before the general one.
            yield return new MailPluginEditor();
            yield return new GeneralPluginEditor();
        }

        public override string GetSucceedKey(ScannerOptions options)
        {
            // Only the Pieces unit looks at Measure and picks a message-count key. Every other unit
            // reports under ResponseTime.
            if (options.Unit == MeasurementUnit.Pieces)
            {
                // For example, Pieces with Current gives "NumberOfMessages", while MSec with any
                // measure gives "ResponseTime".
                switch (options.Measure)
                {
                    case MeasureType.NumberOfNewMessages:
                        return "NumberOfNewMessages";
                    default:
                        return "NumberOfMessages";
                }
            }
            else
            {
                return "ResponseTime";
            }
        }

        /// <summary>
        /// Scanners read the user and password from the Account, so a login is always demanded.
        /// </summary>
        public override bool IsLoginRequired
        {
            get { return true; }
        }
    }
}
