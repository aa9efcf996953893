using System;
using System.IO;
using System.Reflection;

namespace ВидеоКлиент.installers
{
    /// <summary>
    /// What the installers of the EXT2/3 disk drivers need to know: the folder the setup packages
    /// sit in (beside this assembly) and the Windows version.
    /// </summary>
    public class ДроваExt3Installer
    {
        public static string AssemblyDirectory
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        /// <summary>
        /// Windows XP is NT 5.1.
        /// </summary>
        public static bool isXPOrHigher(Version версияОС)
        {
            return версияОС >= new Version(5, 1);
        }

        /// <summary>
        /// Windows Vista is NT 6.0.
        /// </summary>
        public static bool isVistaOrHigher(Version версияОС)
        {
            return версияОС.Major >= 6;
        }
    }
}
