using Microsoft.Win32;

namespace ВидеоКлиент.installers
{
    /// <summary>
    /// Undoes what the installation set up: the ActiveX registration (Registrator) and, unless only
    /// the registration is undone, the lock password that ПарольБлокировокInstaller wrote.
    /// </summary>
    public class InstallUnistallProcess
    {
        private const string ключПароляБлокировок = "Software\\Torlarex\\Domination\\Locks\\password";

        public void uninstall(bool registerOnly)
        {
            Registrator.Uninstall();
            if (registerOnly)
                return;
            Registry.LocalMachine.DeleteSubKeyTree(ключПароляБлокировок, false);
        }
    }
}
