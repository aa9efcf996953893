using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class SmallProgramsTests
    {
        internal static readonly string Bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "bin"));

        internal static Process Start(string exe, string args, string configHome = null)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, exe) + "\" " + args) { UseShellExecute = false, WorkingDirectory = Bin };
            info.EnvironmentVariables["MONO_PATH"] = Bin;
            if (configHome != null)
                info.EnvironmentVariables["XDG_CONFIG_HOME"] = configHome;
            return Process.Start(info);
        }

        static int Run(string exe, string args)
        {
            using (var p = Start(exe, args))
            {
                Assert.True(p.WaitForExit(30000), exe + " did not end");
                return p.ExitCode;
            }
        }

        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        internal static bool WaitFor(Func<bool> condition, int ms)
        {
            for (var sw = Stopwatch.StartNew(); sw.ElapsedMilliseconds < ms; Thread.Sleep(100))
                if (condition())
                    return true;
            return condition();
        }

        [Fact]
        public void ScStartStartsAKnownServiceAndFailsForAnUnknownOrNone()
        {
            Assert.Equal(0, Run("sc_start.exe", "Ext2Fsd"));
            Assert.Equal(1, Run("sc_start.exe", "NoSuchService"));
            Assert.Equal(1, Run("sc_start.exe", ""));
        }

        [Fact]
        public void UnmountUnmountsAKnownDriveAndFailsForAnUnknownOrNone()
        {
            Assert.Equal(0, Run("unmount.exe", "E:"));
            Assert.Equal(1, Run("unmount.exe", "Q:"));
            Assert.Equal(1, Run("unmount.exe", ""));
        }

        [Fact]
        public void UninstallerUndoesTheRegistrationAndWithoutRegisterOnlyTheLockPassword()
        {
            const string key = @"Software\Torlarex\Domination\Locks\password";
            ВидеоКлиент.installers.ПарольБлокировок.ПарольБлокировокInstaller.Install("secret");
            Assert.Equal("ActiveX", uninstaller("registeronly"));
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(key));
            Assert.Equal("ActiveX", uninstaller());
            Assert.Null(Registry.LocalMachine.OpenSubKey(key));
        }

        /// <summary>
        /// Runs the Uninstaller program (its Main, in this process); the ActiveX unregistration has
        /// no COM host here and reports its error in a message box, which is closed. Gives
        /// "ActiveX" if that box came.
        /// </summary>
        static string uninstaller(params string[] args)
        {
            var main = typeof(Installer.Uninstaller).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            Exception error = null;
            var thread = new Thread(() => { try { main.Invoke(null, new object[] { args }); } catch (Exception e) { error = e; } });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            string result = null;
            if (WaitFor(() => Application.OpenForms.Count > 0, 10000))
            {
                var box = Application.OpenForms[0];
                result = box.Text.Contains("ActiveX") ? "ActiveX" : box.Text;
                box.Invoke(new Action(box.Close));
            }
            Assert.True(thread.Join(10000), "the uninstaller did not end");
            Assert.Null(error);
            return result;
        }
    }
}
