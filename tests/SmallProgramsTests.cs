/*
 * Provides shared helpers for the tests that run built programs, and tests three small programs
 * with them. Start runs an executable under mono from the bin folder, with MONO_PATH set to it
 * and, when given, XDG_CONFIG_HOME pointing at a test folder so the program reads its settings
 * there; Run waits up to 30 s for the exit code. FreePort and WaitFor serve the other test classes
 * for loopback servers and polling. The uninstaller test runs that program's Main in this process
 * and closes its message box with a timer on the same thread.
 */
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
            // The path is quoted so a path with spaces stays one argument; args are appended as
            // they are. UseShellExecute must be false for EnvironmentVariables to take effect.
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
                // The timeout fails the assertion before ExitCode is read, which would throw on a
                // process still running.
                Assert.True(p.WaitForExit(30000), exe + " did not end");
                return p.ExitCode;
            }
        }

        internal static int FreePort()
        {
            // Port 0 lets the system choose a free port; the listener is stopped at once, so the
            // caller can bind the port itself.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        internal static bool WaitFor(Func<bool> condition, int ms)
        {
            // Checks every 100 ms until ms have passed, then once more, so a condition that turns
            // true during the last sleep still counts; ms of 0 gives one check.
            for (var sw = Stopwatch.StartNew(); sw.ElapsedMilliseconds < ms; Thread.Sleep(100))
                if (condition())
                    return true;
            return condition();
        }

        [Fact]
        public void ScStartStartsAKnownServiceAndFailsForAnUnknownOrNone()
        {
            // Exit code 0 for a service the machine knows, 1 for an unknown name or no argument.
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
            // With "registeronly" the ActiveX box appears but the password key stays; without
            // arguments the key is removed as well.
            Assert.Equal("ActiveX", uninstaller("registeronly"));
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(key));
            Assert.Equal("ActiveX", uninstaller());
            Assert.Null(Registry.LocalMachine.OpenSubKey(key));
        }

        /// <summary>
        /// Runs the Uninstaller program (its Main, in this process, on the test's thread); the ActiveX
        /// unregistration has no COM host here and reports its error in a message box, which a timer
        /// of the same thread closes. Gives "ActiveX" if that box came.
        /// </summary>
        static string uninstaller(params string[] args)
        {
            // Main is non-public and static, so it is found by reflection, and the args array is
            // wrapped in an object[] as its single parameter.
            var main = typeof(Installer.Uninstaller).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            string result = null;
            // This timer ticks through the same thread's message loop, which the modal box keeps
            // pumping while Main waits in it, so the tick can close the box.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Visible);
                if (box == null)
                    return;
                // Any other box's text is returned as it is, so the failing assertion shows what
                // appeared.
                result = box.Text.Contains("ActiveX") ? "ActiveX" : box.Text;
                box.Close();
            };
            timer.Start();
            // The timer is stopped and disposed even if Main throws, so no later tick can close a
            // form of another test.
            try { main.Invoke(null, new object[] { args }); }
            finally { timer.Stop(); timer.Dispose(); }
            return result;
        }
    }
}
