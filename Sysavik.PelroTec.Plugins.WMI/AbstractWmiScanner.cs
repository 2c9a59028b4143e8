/*
 * Runs one WMI SELECT query against a remote host on a pool thread and turns its result into a
 * single scan outcome. BeginScan only queues ExecuteQuery, which connects with the account's
 * credentials, gathers every property of every returned object and asks the subclass for a details
 * text. In wizard mode it stops there with a success of 0. Otherwise the properties that
 * DecodeValue converts to numbers are reduced by ProcessValues using the subclass's Operation and
 * inactive range, and the outcome goes to OnSucceeded or OnError.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Threading;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.WMI
{
    /// <summary>
    /// Subclasses supply the namespace, query, inactive range, aggregation and details text; this
    /// class owns the connection, enumeration and reduction.
    /// </summary>
    public abstract class AbstractWmiScanner : Scanner
    {
        private const int ErroneousValueError = 50001;
        private const int ValueNotFoundError = 50003;
        private const int UnableToExecuteError = 50004;

        /// <summary>
        /// Credentials for ExecuteQuery; an empty user or password leaves that part of
        /// ConnectionOptions unset.
        /// </summary>
        private readonly Account account;

        public AbstractWmiScanner(string address, Account account, ScannerOptions options,
                                  ScanCompletedCallback callback, object userObject)
            : base(address, options, callback, userObject)
        {
            this.account = account;
        }

        protected abstract string Namespace { get; }
        protected abstract string Query { get; }
        /// <summary>
        /// When false, ProcessValues counts every decoded value as active and ignores
        /// InactiveMinValue and InactiveMaxValue.
        /// </summary>
        protected abstract bool IsInactiveByValue { get; }
        protected abstract long InactiveMinValue { get; }
        protected abstract long InactiveMaxValue { get; }
        /// <summary>
        /// Anything other than Minimum or Maximum sums the values, and Average then divides the sum
        /// by the count.
        /// </summary>
        protected abstract WmiOperation Operation { get; }
        protected abstract string GetDetails(List<PropertyData> props);

        public override void BeginScan()
        {
            try
            {
                // Returns at once, so the result callbacks run later on a pool thread; this catch
                // only sees a failure to queue.
                ThreadPool.QueueUserWorkItem(ExecuteQuery);
            }
            catch (Exception ex)
            {
                OnError(UnknownError, ex);
            }
        }

        /// <summary>
        /// Null values, and values that Convert.ToInt64 rejects such as non-numeric strings or
        /// arrays, give false with value 0; a double 3.7 becomes 4 and true becomes 1.
        /// </summary>
        protected virtual bool DecodeValue(PropertyData prop, out long value, out string stringValue)
        {
            stringValue = prop.Value != null ? prop.Value.ToString() : null;
            if (prop.Value != null)
            {
                try
                {
                    value = Convert.ToInt64(prop.Value);
                    return true;
                }
                catch
                {
                }
            }
            value = 0;
            return false;
        }

        private void ExecuteQuery(object state)
        {
            try
            {
                var wmiConnectionOptions = new ConnectionOptions();
                if (!string.IsNullOrEmpty(account.User))
                    wmiConnectionOptions.Username = account.User;
                if (account.Password != null && account.Password.Length > 0)
                    wmiConnectionOptions.SecurePassword = account.Password;
                // The same TimeoutSec bounds both the connection and the enumeration.
                wmiConnectionOptions.Timeout = TimeSpan.FromSeconds(Options.TimeoutSec);
                // Gives a path such as \\srv1\root\WMI from the host and configured namespace.
                var wmiScope = new ManagementScope(
                    "\\\\" + Host + "\\" + Namespace, wmiConnectionOptions);
                var wmiEnumerationOptions = new EnumerationOptions();
                wmiEnumerationOptions.Timeout = TimeSpan.FromSeconds(Options.TimeoutSec);
                // Get blocks until results arrive, the collection can be walked once, and
                // instances of subclasses are included.
                wmiEnumerationOptions.ReturnImmediately = false;
                wmiEnumerationOptions.Rewindable = false;
                wmiEnumerationOptions.EnumerateDeep = true;
                ObjectQuery query = new SelectQuery(Query);
                using (var objectSearcher = new ManagementObjectSearcher(
                    wmiScope, query, wmiEnumerationOptions)
                    )
                {
                    var props = new List<PropertyData>();
                    var objects = new List<ManagementBaseObject>();
                    // Properties of every returned object are collected into one flat list; the
                    // objects are disposed only after their values have been read.
                    foreach (var obj in objectSearcher.Get())
                    {
                        objects.Add(obj);
                        foreach (var prop in obj.Properties)
                            props.Add(prop);
                    }
                    try
                    {
                        var details = GetDetails(props);
                        // Success with 0 here shows what the query returns without any reduction
                        // or inactive check.
                        if (Options.IsWizard)
                        {
                            OnSucceeded(0, details);
                            return;
                        }

                        var values = new List<long>();
                        foreach (var prop in props)
                        {
                            long value;
                            string stringValue;
                            // Unconvertible properties are left out, so they do not count toward
                            // an Average.
                            if (DecodeValue(prop, out value, out stringValue))
                                values.Add(value);
                        }
 
                        ProcessValues(values, details);
                    }
                    finally
                    {
                        foreach (var obj in objects)
                            obj.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection, enumeration, details and reduction failures all end here.
                OnError(UnableToExecuteError, ex);
            }
        }

        /// <summary>
        /// Any value inside the inactive range reports ErroneousValueError even when other values are
        /// active; no values at all reports ValueNotFoundError.
        /// </summary>
        private void ProcessValues(List<long> values, string details)
        {
            var hasInactive = false;
            var hasActive = false;
            long summary = 0;
            var countValues = values.Count;
            for (var i = 0; i < countValues; i++)
            {
                var value = values[i];
                if (IsInactiveByValue && ScannerUtils.Between(value, InactiveMinValue, InactiveMaxValue))
                    hasInactive = true;
                else
                    hasActive = true;
                // The first value seeds the summary so Minimum is not compared against the initial
                // 0: values 5, 2, 9 give 5, then 2, then 2.
                if (i > 0)
                    switch (Operation)
                    {
                        case WmiOperation.Minimum:
                            summary = Math.Min(summary, value);
                            break;

                        case WmiOperation.Maximum:
                            summary = Math.Max(summary, value);
                            break;

                        default:
                            summary += value;
                            break;
                    }
                else
                    summary = value;
            }
            // Example: 1, 2, 2 sum to 5, and 5/3 ≈ 1.67 rounds to 2; a mean of 2.5 rounds to 2,
            // since Math.Round rounds half to even.
            if (Operation == WmiOperation.Average)
                summary = (long) Math.Round((1.0*summary)/countValues);

            // The inactive check wins over active values, and an empty list falls through to
            // ValueNotFoundError.
            if (hasInactive)
            {
                OnError(ErroneousValueError, details);
                return;
            }
            if (hasActive)
            {
                OnSucceeded(summary, details);
                return;
            }

            OnError(ValueNotFoundError, details);
        }
    }
}
