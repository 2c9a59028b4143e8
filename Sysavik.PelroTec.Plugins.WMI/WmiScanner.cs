/*
 * Concrete WMI scanner that takes its namespace, query and inactive range straight from WmiOptions
 * and always reduces with Maximum, so a scan reports the largest numeric property among all
 * returned objects. GetDetails builds the text sent with each result: the query on the first line,
 * then one "Name: value" line for each property, with an empty value for nulls.
 */
using System.Collections.Generic;
using System.Text;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.WMI
{
    public class WmiScanner : AbstractWmiScanner
    {
        private readonly WmiOptions wmiOptions;

        public WmiScanner(string address, Account account, WmiOptions options,
                          ScanCompletedCallback callback, object userObject)
            : base(address, account, options, callback, userObject)
        {
            wmiOptions = options;
        }

        protected override string Namespace
        {
            get { return wmiOptions.Namespace; }
        }

        protected override string Query
        {
            get { return wmiOptions.Query; }
        }

        protected override bool IsInactiveByValue
        {
            get { return wmiOptions.InactiveByValue; }
        }

        protected override long InactiveMinValue
        {
            get { return wmiOptions.InactiveMinValue; }
        }

        protected override long InactiveMaxValue
        {
            get { return wmiOptions.InactiveMaxValue; }
        }

        protected override WmiOperation Operation
        {
            // With values 3, 7 and 5 the scan succeeds with 7.
            get { return WmiOperation.Maximum; }
        }

        protected override string GetDetails(List<System.Management.PropertyData> props)
        {
            var sb = new StringBuilder();
            sb.AppendLine(Query);
            foreach (var prop in props)
            {
                sb.Append(prop.Name);
                sb.Append(": ");
                sb.AppendLine(prop.Value != null ? prop.Value.ToString() : "");
            }
            return sb.ToString();
        }
    }
}
