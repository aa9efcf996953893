/*
 * Describes a device by vendor and device ids and matches it against text patterns.
 * VideoDeviceInfo stores both ids as "0x"-prefixed hex strings, and ToPattern turns one into an
 * exact-match pattern. VideoDeviceInfoPattern reads a single pattern with a regular expression.
 * ParseList reads a list of patterns, and the static ToString writes a list back out. Match checks
 * a device against one pattern, where '*' matches any id and '<' or '>' compare device ids as hex
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace vi
{
    using Nlog=NLog.Logger;

    public class VideoDeviceInfo
    {
        public string VendorId { get; set; }

        public string DeviceId { get; set; }

        public VideoDeviceInfo(uint vendorId, uint deviceId)
        {
            // The hex form has no zero padding and uses uppercase letters, so 255 becomes "0xFF"
            // and 10 becomes "0xA". Patterns compared with '=' or '!' must use this exact
            // spelling.
            VendorId = "0x" + vendorId.ToString("X");
            DeviceId = "0x" + deviceId.ToString("X");
        }

        public override string ToString()
        {
            return "VendorId = " + VendorId + " DeviceId = " + DeviceId;
        }

        public VideoDeviceInfoPattern ToPattern()
        {
            return new VideoDeviceInfoPattern(VendorId, DeviceId, '=');
        }
    }

    public class VideoDeviceInfoPattern
    {
        public string VendorId { get; set; }

        public string DeviceId { get; set; }

        public char Operator { get; set; }

        public VideoDeviceInfoPattern(string vendorId, string deviceId, char _operator)
        {
            VendorId = vendorId;
            DeviceId = deviceId;
            Operator = _operator;
        }

        public override string ToString()
        {
            return "VendorId = " + VendorId + " DeviceId " + Operator + " " + DeviceId;
        }

        public static VideoDeviceInfoPattern Parse(string s)
        {
            // Both keywords match case-insensitively, and each value is captured with .+. The
            // operator is one character from = ! < >. For example, "VendorId = 0xFF DeviceId >
            // 0x10" gives VendorId "0xFF", operator '>' and DeviceId "0x10". Text that does not
            // match throws a FormatException.
            var regex = new Regex(@" *VendorId ?= ?(?<VendorId>.+) DeviceId ?(?<operator>[=!<>]) ?(?<DeviceId>.+) *", RegexOptions.IgnoreCase);
            var match = regex.Match(s);
            if (!match.Success)
            {
                throw new FormatException("Invalid format. string must be: VendorId = string DeviceId = string");
            }

            // The operator group always captures exactly one character, so Value[0] is that
            // operator.
            return new VideoDeviceInfoPattern(match.Groups["VendorId"].Value,
                                              match.Groups["DeviceId"].Value,
                                              match.Groups["operator"].Value[0]);
        }

        /// <summary>
        /// Преобразует список паттернов в строку. Записывает разделитель ';' между паттернами.
        /// </summary>
        public static string ToString(ICollection<VideoDeviceInfoPattern> list)
        {
            string result = string.Empty;
            foreach (var pattern in list)
            {
                // Each pattern is written with its instance ToString, which produces the form
                // Parse accepts, so the result can be read back with ParseList.
                result += pattern + ";";
            }
            // TrimEnd drops the final separator. An empty collection gives an empty string.
            return result.TrimEnd(';');
        }

        /// <summary>
        /// Парсит список паттернов
        /// </summary>
        public static List<VideoDeviceInfoPattern> ParseList(string list, Action<string, Exception> errorHandler)
        {
            var result = new List<VideoDeviceInfoPattern>();
            // Newlines are turned into ';' first, so a multi-line text and a ';' list split the
            // same way. Empty entries from consecutive separators are skipped below.
            list = list.Replace(Environment.NewLine, ";");
            var patterns = list.Split(new[] { ';' });
            foreach (var s in patterns)
            {
                try
                {
                    // Entries starting with '#' are skipped as comments; a '#' after a leading
                    // space is not recognised and goes to Parse.
                    if (!string.IsNullOrEmpty(s) && !s.StartsWith("#"))
                    {
                        result.Add(Parse(s));
                    }
                }
                catch (Exception ex)
                {
                    // A bad entry is passed with its text and exception to errorHandler when one
                    // is given, and parsing continues with the next entry. Without a handler, the
                    // bad entry is simply left out.
                    if (errorHandler != null)
                        errorHandler(s, ex);
                }
            }
            return result;
        }

        private static readonly Nlog nlog = NLog.LogManager.GetCurrentClassLogger();
        public bool Match(VideoDeviceInfo deviceInfo)
        {
            // VendorId is compared by exact, case-sensitive string equality unless the pattern
            // holds "*", so a pattern "0xff" does not match a device "0xFF".
            if (VendorId == "*" || deviceInfo.VendorId.ToString() == VendorId)
            {
                if (DeviceId == "*")
                    return true;
                try
                {
                    switch (Operator)
                    {
                        case '=':
                            return deviceInfo.DeviceId.ToString() == DeviceId;
                        case '!':
                            return deviceInfo.DeviceId.ToString() != DeviceId;
                        case '<':
                            // Convert.ToUInt32 with base 16 accepts the "0x" prefix. For example,
                            // device "0x1A" < pattern "0x20" compares 26 < 32 and returns true.
                            // Ids that cannot be parsed throw, the catch swallows the exception,
                            // and the method returns false.
                            return Convert.ToUInt32(deviceInfo.DeviceId, 16) < Convert.ToUInt32(DeviceId, 16);
                        case '>':
                            return Convert.ToUInt32(deviceInfo.DeviceId, 16) > Convert.ToUInt32(DeviceId, 16);
                    }
                }
                catch { }
            }
            // Reached when the vendor differs, the operator is not one of the four handled, or a
            // hex conversion failed.
            return false;
        }
    }
}
