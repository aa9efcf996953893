using System;
using Microsoft.Win32;
using Alrelin.Extentions.Loging;

namespace Alrelin.AppFramework
{
    /// <summary>
    /// Состояние установленного элемента Domination (ActiveX)
    /// </summary>
    public enum ActiveXInstallState
    {
        Installed,
        NotInstalled,
        OldVersion,
        DominationNotExist = NotInstalled,
        DominationOutdated = OldVersion,
    }

    /// <summary>
    /// Сведения об установленном (зарегистрированном как COM-класс) элементе Domination
    /// </summary>
    public static class DominationWatcher
    {
        /// <summary>
        /// CLSID класса Domination.DominationControl
        /// </summary>
        private const string ControlClsidKey = @"CLSID\{8B23655B-719E-428a-B76C-E1715B14A1BC}\InprocServer32";

        /// <summary>
        /// Сборка зарегистрированного элемента не ранее App.DominationControlBuildDate - Installed
        /// </summary>
        public static ActiveXInstallState DominationInstalledState
        {
            get
            {
                Version version = GetInstalledVersion();
                if (version == null)
                    return ActiveXInstallState.NotInstalled;
                DateTime buildDate = new DateTime(2000, 1, 1).AddDays(version.Build);
                return buildDate < App.DominationControlBuildDate ? ActiveXInstallState.OldVersion : ActiveXInstallState.Installed;
            }
        }

        /// <summary>
        /// Версия из имени сборки, записанного при регистрации ("VideoClient, Version=1.0.6000.1, ...")
        /// </summary>
        private static Version GetInstalledVersion()
        {
            try
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(ControlClsidKey))
                {
                    string assembly = key == null ? null : key.GetValue("Assembly") as string;
                    if (assembly == null)
                        return null;
                    foreach (string part in assembly.Split(','))
                    {
                        string p = part.Trim();
                        if (p.StartsWith("Version=", StringComparison.OrdinalIgnoreCase))
                            return new Version(p.Substring("Version=".Length));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            return null;
        }
    }
}
