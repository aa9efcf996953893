/*
 * Supplies the help file's folder and name constants and builds the help path relative to the
 * current working directory.
 */
using System.Windows.Forms;
using Alrelin.AppFramework.WinApi;

namespace Alrelin.AppFramework.Installation
{
    public abstract class GuideInstaller
    {
        public const string DocumentsFolder = "Документация";
        public const string HelpName = "Domination АВТО Help.chm";

        public static string InternalHelpName
        {
            get { return @".\" + DocumentsFolder + "\\" + HelpName; }
        }

        protected GuideInstaller()
        {
        }
    }
}
