using System;
using System.Reflection;
using Microsoft.Win32;
using ВидеоКлиент.Imp;

namespace Alrelin.AppFramework
{
    /// <summary>
    /// State of the video client's ActiveX control (DominationControl) on this machine, as the
    /// installers of the suite report it. OldVersion/NotInstalled are the server installer's names.
    /// </summary>
    public enum ActiveXInstallState
    {
        Installed,
        DominationOutdated,
        DominationNotExist,
        OldVersion = DominationOutdated,
        NotInstalled = DominationNotExist
    }

    /// <summary>
    /// Looks at the registered DominationControl and at the video client's settings of a program.
    /// </summary>
    public abstract class DominationWatcher
    {
        /// <summary>COM class of DominationControl (its Guid attribute in the control's assembly).</summary>
        private const string ControlClsid = "{8B23655B-719E-428a-B76C-E1715B14A1BC}";

        /// <summary>
        /// Not registered, or its file is gone: DominationNotExist; built before
        /// App.DominationControlBuildDate (the build number counts days from 1 January 2000):
        /// DominationOutdated.
        /// </summary>
        public static ActiveXInstallState DominationInstalledState
        {
            get
            {
                string codeBase;
                using (RegistryKey k = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + ControlClsid + @"\InprocServer32"))
                    codeBase = k == null ? null : k.GetValue("CodeBase") as string;
                if (codeBase == null)
                    return ActiveXInstallState.DominationNotExist;
                Version version;
                try
                {
                    version = AssemblyName.GetAssemblyName(new Uri(codeBase).LocalPath).Version;
                }
                catch (Exception)
                {
                    return ActiveXInstallState.DominationNotExist;
                }
                DateTime built = new DateTime(2000, 1, 1).AddDays(version.Build);
                return built < App.DominationControlBuildDate ? ActiveXInstallState.DominationOutdated : ActiveXInstallState.Installed;
            }
        }

        /// <summary>The video client logs in by itself for this program (its last password is kept).</summary>
        public static bool IsAutoEnterWasSetted(string programName)
        {
            Настройки settings = new Настройки(programName);
            try
            {
                return settings.ПоследнийПароль != null;
            }
            finally
            {
                settings.Dispose();
            }
        }
    }
}
