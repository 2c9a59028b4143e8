/*
 * Reads ACPI thermal zone temperatures from the remote root\WMI namespace, with query execution
 * and the Maximum reduction left to AbstractWmiScanner. The DecodeValue override turns each raw
 * tenths-of-Kelvin reading into the unit held in TemperatureOptions. GetDetails calls that same
 * override, so the per-sensor text shows converted values. The inactive-by-value check is turned
 * off.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Sysavik.PelroTec.Plugins.API;
using System.Text;

namespace Sysavik.PelroTec.Plugins.WMI
{
    public class TemperatureScanner : AbstractWmiScanner
    {
        public TemperatureScanner(string address, Account account, TemperatureOptions options, ScanCompletedCallback callback, object userObject)
            : base(address, account, options, callback, userObject)
        {
        }
        protected override string Namespace
        {
            get { return "root\\WMI"; }
        }

        protected override string Query
        {
            get { return "SELECT CurrentTemperature FROM MSAcpi_ThermalZoneTemperature"; }
        }

        protected override WmiOperation Operation
        {
            get { return WmiOperation.Maximum; }
        }

        protected override string GetDetails(List<PropertyData> props)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < props.Count; i++)
            {
                long val;
                string strVal;
                // Calls the override below, so each listed value is already in the configured
                // unit, and undecodable sensors are skipped.
                if (DecodeValue(props[i], out val, out strVal))
                {
                    if (sb.Length > 0) sb.Append('\n');
                    sb.Append("Sensor");
                    // Numbers follow the property index, so a reading that fails to decode leaves
                    // a gap, such as Sensor1 followed by Sensor3.
                    sb.Append(i + 1);
                    sb.Append(": ");
                    sb.Append(val);
                    // The degree sign is appended whatever the unit, with no unit letter.
                    sb.Append('°');
                }
            }
            return sb.ToString();
        }

        protected override bool DecodeValue(PropertyData prop, out long value, out string stringValue)
        {
            if (!base.DecodeValue(prop, out value, out stringValue))
            {
                // On failure the string output is reset to null and the value is left as the base
                // produced it.
                stringValue = null;
                return false;
            }

            switch (Options.Unit)
            {
                // Example: raw 3032 gives 303.2 − 273.15 = 30.05, which Math.Round turns into 30.
                case MeasurementUnit.Celsius:
                    // deci Kelvin
                    value = (long)Math.Round(value / 10.0 - 273.15);
                    break;

                // Example: raw 3032 gives 30.05 °C, then 30.05 × 9 / 5 + 32 = 86.09, which rounds
                // to 86.
                case MeasurementUnit.Fahrenheit:
                    // deci Kelvin
                    value = (long)Math.Round(((value / 10.0 - 273.15) * 9.0 / 5.0) + 32.0);
                    break;

                default:
                    // Kelvin and any other unit use integer division, which truncates: 3009 gives
                    // 300.
                    value /= 10;
                    break;
            }

            return true;
        }

        protected override bool IsInactiveByValue
        {
            // With this false, a reading is never treated as inactive because of its value, so the
            // zero bounds below have no effect on that check.
            get { return false; }
        }

        protected override long InactiveMinValue
        {
            get { return 0; }
        }

        protected override long InactiveMaxValue
        {
            get { return 0; }
        }
    }
}
