using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Tests
{
    public class SmallProgramsTests
    {
        internal static readonly string Bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "bin"));

        internal static Process Start(string exe, string args, string configHome = null)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, exe) + "\" " + args) { UseShellExecute = false, WorkingDirectory = Bin };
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
    }
}
