using System;
using Domination.Utils;

namespace commonUtils
{
    /// <summary>
    /// Holds an inclusive range of versions in which a null bound means that side is open; unset
    /// version components act as wildcards when versions are compared.
    /// </summary>
    public class VersionsRange
    {
        /// <summary>
        /// Both bounds are null, so Contains accepts every version.
        /// </summary>
        public static readonly VersionsRange Any = new VersionsRange(null, null);

        public VersionsRange(Version minVersion, Version maxVersion)
        {
            this.MinVersion = minVersion;
            this.MaxVersion = maxVersion;
        }
        public Version MinVersion { get; }

        public Version MaxVersion { get; }

        public bool IsAny { get { return MinVersion == null && MaxVersion == null; } }

        /// <summary>
        /// True when both bounds are set and the minimum sorts above the maximum, so Contains can
        /// match nothing, for example 2.0-1.5.
        /// </summary>
        public bool IsNone { get { return MinVersion != null && MaxVersion != null && CompareTo(MinVersion, MaxVersion) == 1; } }

        /// <summary>
        /// Uses Version equality, which also compares unset components, so 1.2 and 1.2.0 are
        /// unequal here even though CompareTo treats them as matching.
        /// </summary>
        protected bool Equals(VersionsRange other)
        {
            return Equals(MinVersion, other.MinVersion) && Equals(MaxVersion, other.MaxVersion);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((VersionsRange) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((MinVersion != null ? MinVersion.GetHashCode() : 0)*397) ^ (MaxVersion != null ? MaxVersion.GetHashCode() : 0);
            }
        }

        public static bool operator ==(VersionsRange left, VersionsRange right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(VersionsRange left, VersionsRange right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            if (IsAny)
                return "*";
            // The Version == operator compares values, so a range made from one parsed version
            // prints as that single version.
            if (MinVersion == MaxVersion)
                return MinVersion.ToString();
            return (MinVersion?.ToString() ?? "*") + "-" + (MaxVersion?.ToString() ?? "*");
        }

        /// <summary>
        /// Accepts "*", an empty string, a single version, or two bounds joined by ':' or '-',
        /// where either bound may be empty or "*" to stay open.
        /// </summary>
        public static VersionsRange Parse(string s)
        {
            if (string.IsNullOrEmpty(s) || s == "*")
                return new VersionsRange(null, null);
            // With no separator, the range is exactly that version, for example "1.2" gives [1.2,
            // 1.2].
            if (s.IndexOfAny(new []{':', '-'}) < 0)
            {
                var ver = Version_Parse(s);
                return new VersionsRange(ver, ver);
            }
            // Each bound may contain only digits, dots and '*', so "1.2-1.5" yields minver "1.2"
            // and maxver "1.5", and "-2.0" leaves minver empty.
            var regex = new System.Text.RegularExpressions.Regex(@"(?<minver>(\d|\.|\*)*)[\:\-](?<maxver>(\d|\.|\*)*)");
            var match = regex.Match(s);
            if (!match.Success)
                throw new FormatException("Неверный формат записи диапазона версий в строке \"" + s + "\"");
            var minVerStr = match.Groups["minver"].Value;
            var minVer = string.IsNullOrEmpty(minVerStr) || minVerStr == "*" ? null : Version_Parse(minVerStr);
            var maxVerStr = match.Groups["maxver"].Value;
            var maxVer = string.IsNullOrEmpty(maxVerStr) || maxVerStr == "*" ? null : Version_Parse(maxVerStr);
            return new VersionsRange(minVer, maxVer);
        }

        /// <summary>
        /// Reads up to four dot-separated parts, where "*" or an empty part counts as missing. For
        /// example, "1.2.*" gives Version(1, 2). A part that is not a number makes int.Parse throw.
        /// </summary>
        private static Version Version_Parse(string s)
        {
            StringTokenizer tokenizer = new StringTokenizer(s);
            var token1 = tokenizer.GetTokenOrReminder(new[] { '.' });
            var token2 = tokenizer.GetTokenOrReminder(new[] { '.' });
            var token3 = tokenizer.GetTokenOrReminder(new[] { '.' });
            var token4 = tokenizer.GetTokenOrReminder(new[] { '.' });
            Func<string, int?> parseInt = arg => string.IsNullOrEmpty(arg) || arg == "*" ? (int?)null : int.Parse(arg);
            int? major = parseInt(token1);
            int? minor = parseInt(token2);
            int? build = parseInt(token3);
            int? revision = parseInt(token4);
            // Major and minor are required, and a revision is only allowed when build is also
            // given. This matches the Version constructors used below.
            if (!major.HasValue || !minor.HasValue)
                throw new FormatException("Неверный формат записи версии в строке \"" + s + "\": major и minor должны быть заданы.");
            if (revision.HasValue)
            {
                if (!build.HasValue)
                    throw new FormatException("Неверный формат записи версии в строке \"" + s + "\": build должен быть задан.");
                return new Version(major.Value, minor.Value, build.Value, revision.Value);
            }
            if (build.HasValue)
                return new Version(major.Value, minor.Value, build.Value);
            return new Version(major.Value, minor.Value);
        }

        /// <summary>
        /// Both bounds are inclusive. Range [1.2, 1.2] contains 1.2.5, because 1.2 has no build, so
        /// that component and the revision are skipped and the comparison gives 0.
        /// </summary>
        public bool Contains(Version version)
        {
            if (IsAny)
                return true;
            if (MinVersion != null && CompareTo(version, MinVersion) == -1)
                return false;
            if (MaxVersion != null && CompareTo(version, MaxVersion) == 1)
                return false;
            return true;
        }

        /// <summary>
        /// Compares component by component and the first component that differs decides the result.
        /// Returns 0 when every pair is equal or skipped.
        /// </summary>
        private static int CompareTo(Version version1, Version version2)
        {
            int? result;
            return (result = Compare(version1.Major, version2.Major)).HasValue ? result.Value
                : (result = Compare(version1.Minor, version2.Minor)).HasValue ? result.Value
                : (result = Compare(version1.Build, version2.Build)).HasValue ? result.Value
                : (result = Compare(version1.Revision, version2.Revision)).HasValue ? result.Value
                : 0;
        }

        private static int? Compare(int value1, int value2)
        {
            // System.Version reports an unset build or revision as -1, so that pair is skipped
            // instead of sorting below 0.
            if (value1 == -1 || value2 == -1)
                return null;
            return value1 == value2 ? (int?)null : (value1 > value2 ? 1 : -1);
        }
    }
}
