/*
 * Queries WMI for the free space of volumes that have a drive letter, optionally limited to the
 * letters in the drive filter, and reports it in megabytes. Query turns the filter into a WQL
 * statement. DecodeValue converts FreeSpace bytes to rounded megabytes, and GetDetails uses that
 * conversion to build one line per drive. Inactivity by value is switched off.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using Sysavik.PelroTec.Plugins.API;

namespace Sysavik.PelroTec.Plugins.WMI
{
    public class DriveFreeSpaceScanner : AbstractWmiScanner
    {
        private readonly DriveFreeSpaceOptions options;

        public DriveFreeSpaceScanner(string address, Account account, DriveFreeSpaceOptions options, ScanCompletedCallback callback, object userObject)
            : base(address, account, options, callback, userObject)
        {
            this.options = options;
        }

        protected override string Namespace
        {
            get { return @"root\cimv2"; }
        }

        protected override string Query
        {
            get
            {
                // Every letter a–z in the filter counts, whatever separates the letters; case is
                // ignored and duplicates collapse, so "C: d, c" yields {c, d}.
                var letters = new HashSet<char>();
                string drives = options.Drives.ToLowerInvariant();
                for (int i = 0; i < drives.Length; ++i)
                {
                    char ch = drives[i];
                    if (ch >= 'a' && ch <= 'z')
                    {
                        letters.Add(ch);
                    }
                }

                // When no letters are found, all volumes with DriveType 3 that have a drive letter
                // are queried.
                if (letters.Count == 0)
                {
                    return "SELECT DriveLetter, FreeSpace FROM Win32_Volume WHERE DriveType=3 and DriveLetter IS NOT NULL";
                }
                else
                {
                    var sortedLetters = new List<char>(letters);
                    // Sorting gives the same query text for the same set of letters.
                    sortedLetters.Sort();
                    var sb = new StringBuilder();
                    // For example, {d, c} gives "... WHERE DriveLetter='c:' or DriveLetter='d:'";
                    // this branch adds no DriveType condition.
                    foreach(char ch in sortedLetters)
                    {
                        if (sb.Length == 0)
                        {
                            sb.Append("SELECT DriveLetter, FreeSpace FROM Win32_Volume WHERE ");
                        }
                        else
                        {
                            sb.Append(" or ");
                        }
                        sb.Append("DriveLetter='");
                        sb.Append(ch);
                        sb.Append(":'");
                    }
                    return sb.ToString();
                }
            }
        }

        protected override WmiOperation Operation
        {
            get { return WmiOperation.Minimum; }
        }

        protected override string GetDetails(List<PropertyData> props)
        {
            var sb = new StringBuilder();
            foreach (var prop in props)
            {
                if (prop.Name == "DriveLetter")
                {
                    // Each DriveLetter starts a new line, and the FreeSpace value that follows is
                    // appended to it, giving text such as "C: 5 Mb" per drive.
                    if (sb.Length > 0)
                    {
                        sb.Append('\n');
                    }
                    sb.Append(prop.Value);
                    sb.Append(' ');
                }
                else
                {
                    long longValue;
                    string stringValue;
                    // Properties that DecodeValue rejects add nothing to the text.
                    if (DecodeValue(prop, out longValue, out stringValue))
                    {
                        sb.Append(longValue);
                        sb.Append(" Mb");
                    }
                }
            }
            return sb.ToString();
        }

        protected override bool DecodeValue(PropertyData prop, out long longValue, out string stringValue)
        {
            if (prop.Name == "FreeSpace")
            {
                if (base.DecodeValue(prop, out longValue, out stringValue))
                {
                    // Bytes become rounded megabytes: 5,000,000 / 1,048,576 ≈ 4.77, which rounds
                    // to 5.
                    longValue = (long) Math.Round(longValue/1024.0/1024.0);
                    return true;
                }
            }

            // Any property other than FreeSpace, or a FreeSpace value the base cannot decode,
            // returns false with zeroed outputs.
            longValue = 0;
            stringValue = null;
            return false;
        }

        protected override bool IsInactiveByValue
        {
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
