/*
 * Entry point that checks the arguments for a REGISTERONLY flag in any letter case, applies a
 * configured title if one is set, then runs uninstall with that flag.
 */
using System;
using ВидеоКлиент.installers;

namespace Installer
{
    public class Uninstaller
    {
        [STAThread]
        static void Main(string[] args)
        {
            bool registerOnly = false;

            for (int i = 0; i < args.Length; i++) 
                if (args[i].ToUpper() == "REGISTERONLY") { registerOnly = true; break; }

            string title = ВидеоКлиент.Imp.Настройки.Title;
            // An empty configured title leaves DominationTitle unchanged.
            if (title != string.Empty) {
                ВидеоКлиент.StringConsts.DominationTitle = title;
            }

            InstallUnistallProcess iup = new InstallUnistallProcess();
            iup.uninstall(registerOnly);
        }
    }
}
