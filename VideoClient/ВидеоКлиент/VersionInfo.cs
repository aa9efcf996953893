using System;
using System.IO;
using System.Reflection;

namespace ВидеоКлиент
{
    /// <summary>
    /// The client's version: the version of this assembly, and in its long form also the build
    /// date of the file. It stands wherever a System.Version is wanted (the project files record it).
    /// </summary>
    public sealed class VersionInfo
    {
        public static readonly VersionInfo Instance = new VersionInfo(typeof(VersionInfo).Assembly);

        private readonly Version version;
        private readonly DateTime buildDate;

        private VersionInfo(Assembly assembly)
        {
            version = assembly.GetName().Version;
            string location = assembly.Location;
            buildDate = string.IsNullOrEmpty(location) ? DateTime.MinValue : File.GetLastWriteTime(location);
        }

        public Version Version
        {
            get { return version; }
        }

        public static implicit operator Version(VersionInfo info)
        {
            return info.version;
        }

        /// <summary>
        /// Major.minor.build, as written to the registry at install.
        /// </summary>
        public override string ToString()
        {
            return version.ToString(3);
        }

        public string ToLongString()
        {
            return version + (buildDate == DateTime.MinValue ? "" : " от " + buildDate.ToString("dd.MM.yyyy HH:mm"));
        }
    }
}
