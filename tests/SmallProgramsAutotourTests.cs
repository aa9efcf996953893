/*
 * Tests the autotour feature end to end. The INI reader is called through reflection,
 * AutotourLogic runs against fake Camera servers on free loopback ports, and the built AxisService
 * executable is started under mono so its WCF switch can be driven. The camera helper makes a
 * Camera with one preset per hold time and starts it, and gotos reduces that camera's recorded
 * commands to preset moves, which are what the assertions compare. Tests poll with
 * SmallProgramsTests.WaitFor instead of fixed waits and stop the logic and the cameras in finally,
 * so no listener outlives a failing test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using AxisCamera;
using AxisCommon;
using AxisService;
using Xunit;

namespace Tests
{
    public class AutotourTests
    {
        [Fact]
        public void AutotourIniSkipsCommentsAndBadLines()
        {
            // The lines cover a commented-out camera, a line with no '=', a host with a port and a
            // bare host; only the last two must come back, in file order.
            var ini = Path.GetTempFileName();
            File.WriteAllLines(ini, new[] { "# 10.0.0.1=root@pass", "no camera here", "127.0.0.1:8081=root@pass", "cam2=admin@secret" });
            // readIniFile is a private static method of a nested type, so it is found by name and
            // invoked with a null target; renaming it breaks this test only at run time.
            var read = typeof(AutotourSettings).Assembly.GetType("AxisService.Program+ProgramApplicationContext")
                .GetMethod("readIniFile", BindingFlags.NonPublic | BindingFlags.Static);
            var settings = (AutotourSettings)read.Invoke(null, new object[] { ini });
            // The file is deleted right after reading, before any assertion can fail.
            File.Delete(ini);
            // The right side is split at '@', so "cam2=admin@secret" gives Username admin and
            // Password secret, as the next two checks show.
            Assert.Equal(new[] { "127.0.0.1:8081", "cam2" }, settings.Select(c => c.CamHost));
            Assert.Equal("admin", settings[1].Username);
            Assert.Equal("secret", settings[1].Password);
        }

        [Fact]
        public void UnreachableCameraIsLogged()
        {
            var errors = new List<string>();
            // Nothing listens on a port from FreePort, so every request to this camera fails.
            var logic = new AutotourLogic(new AutotourSettings { new CamSetting("127.0.0.1:" + SmallProgramsTests.FreePort(), "root", "pass") });
            // The handler and the polling lambda share the list, so both take its lock.
            logic.Error += m => { lock (errors) errors.Add(m); };
            logic.Run();
            try
            {
                Assert.True(SmallProgramsTests.WaitFor(() => { lock (errors) return errors.Count > 0; }, 10000));
                Assert.StartsWith("Ошибка получения информации с камеры", errors[0]);
            }
            finally
            {
                logic.Dispose();
            }
        }

        [Fact]
        public void LogicRunsWithoutSettings()
        {
            // Run and Dispose must both cope with null settings; the test passes if neither
            // throws.
            var logic = new AutotourLogic(null);
            logic.Run();
            logic.Dispose();
        }

        /// <summary>
        /// Preset numbers are 1-based and follow the hold times, so camera(p, false, 1, 0, 1) gives
        /// P1 held 1, P2 held 0 and P3 held 1. Start opens the port before the logic connects.
        /// </summary>
        static Camera camera(int port, bool random, params int[] holdTimes)
        {
            var c = new Camera(port, "root", "pass") { RandomEnabled = random };
            for (int i = 0; i < holdTimes.Length; i++)
                c.Presets.Add(new Preset { Number = i + 1, Name = "P" + (i + 1), Time = holdTimes[i] });
            c.Start();
            return c;
        }

        /// <summary>
        /// Only commands starting with "goto" count as tour moves; others, such as "drop root", are
        /// left out.
        /// </summary>
        static string[] gotos(Camera c)
        {
            return c.Commands.Where(s => s.StartsWith("goto")).ToArray();
        }

        [Fact]
        public void TourSkipsPresetsWithoutHoldTimeInOrderOrAtRandom()
        {
            int p1 = SmallProgramsTests.FreePort(), p2 = SmallProgramsTests.FreePort();
            // The ordered camera has presets 1 and 3 with a hold time and preset 2 without; the
            // random camera has five presets, and only preset 2 has no hold time.
            var ordered = camera(p1, false, 1, 0, 1);
            var random = camera(p2, true, 1, 0, 1, 1, 1);
            var logic = new AutotourLogic(new AutotourSettings
            {
                new CamSetting("127.0.0.1:" + p1, "root", "pass"),
                new CamSetting("127.0.0.1:" + p2, "root", "pass")
            });
            logic.Run();
            try
            {
                // Waits up to 15 s for the four and six moves that the assertions below take.
                Assert.True(SmallProgramsTests.WaitFor(() => gotos(ordered).Length >= 4 && gotos(random).Length >= 6, 15000));
            }
            finally
            {
                // The logic is stopped before the cameras, and the assertions below read the
                // commands recorded up to then.
                logic.Dispose();
                ordered.Stop();
                random.Stop();
            }
            // in order: from the first preset on, the one without hold time is skipped, then it wraps
            Assert.Equal(new[] { "goto 3", "goto 1", "goto 3", "goto 1" }, gotos(ordered).Take(4));
            var picked = gotos(random).Take(6).ToArray();
            // Preset 2 has a zero hold time, so random picks must never include it.
            Assert.DoesNotContain("goto 2", picked);
            // This is what an in-order tour over presets 1, 3, 4 and 5 gives from preset 1 on (3,
            // 4, 5, 1, 3, 4); getting exactly it would mean random mode had no effect.
            Assert.NotEqual(new[] { "goto 3", "goto 4", "goto 5", "goto 1", "goto 3", "goto 4" }, picked);
        }

        [Fact]
        public void AFailedControlRequestIsMadeAgainAndTheTourGoesOn()
        {
            int port = SmallProgramsTests.FreePort();
            // QueueFailures = 1 makes the camera fail the first control-queue request, so the test
            // needs both the reported error and a later move.
            var cam = new Camera(port, "root", "pass") { QueueFailures = 1 };
            cam.Presets.Add(new Preset { Number = 1, Name = "P1", Time = 1 });
            cam.Presets.Add(new Preset { Number = 2, Name = "P2", Time = 1 });
            cam.Start();
            var errors = new List<string>();
            var logic = new AutotourLogic(new AutotourSettings { new CamSetting("127.0.0.1:" + port, "root", "pass") });
            logic.Error += m => { lock (errors) errors.Add(m); };
            logic.Run();
            try
            {
                // A move after the failure shows the tour went on after the failed request.
                Assert.True(SmallProgramsTests.WaitFor(() => gotos(cam).Length > 0, 15000), "the tour did not start after the failed request");
                lock (errors)
                    Assert.Contains(errors, e => e.StartsWith("Ошибка добавления в очередь на управление"));
            }
            finally
            {
                logic.Dispose();
                cam.Stop();
            }
        }

        [Fact]
        public void AxisServiceToursTheCameraAndItsWcfSwitchStopsAndRestartsIt()
        {
            int port = SmallProgramsTests.FreePort();
            string host = "127.0.0.1:" + port;
            // Two presets, each held 2 s.
            var cam = camera(port, false, 2, 2);
            // The folder named after the camera's port is handed to the process as its config
            // home, and Autotour.ini is written into the nested folder created under it.
            var home = Path.Combine(Path.GetTempPath(), "autotour" + port);
            Directory.CreateDirectory(Path.Combine(home, "Torlarex", "Domination"));
            File.WriteAllLines(Path.Combine(home, "Torlarex", "Domination", "Autotour.ini"), new[] { "# cameras", host + "=root@pass" });
            // the program as built, with its WCF endpoint on a free port (other runs on this machine may hold 8733)
            string wcf = "http://127.0.0.1:" + SmallProgramsTests.FreePort() + "/AxisService/Autotour", exe = Path.Combine(home, "AxisService.exe");
            // The executable and its .config are copied next to each other so the endpoint can be
            // rewritten without touching the files in Bin.
            File.Copy(Path.Combine(SmallProgramsTests.Bin, "AxisService.exe"), exe);
            File.WriteAllText(exe + ".config", File.ReadAllText(Path.Combine(SmallProgramsTests.Bin, "AxisService.exe.config"))
                .Replace("http://127.0.0.1:8733/AxisService/Autotour", wcf));
            // Path.Combine(Bin, exe) in Start gives back exe unchanged because it is absolute, so
            // the copy is what runs, with Bin as its working directory.
            var program = SmallProgramsTests.Start(exe, "", home);
            try
            {
                Assert.True(SmallProgramsTests.WaitFor(() => gotos(cam).Length > 0, 15000), "the tour did not move the camera");

                var factory = new ChannelFactory<IAutotour>(new BasicHttpBinding(), wcf);
                var autotour = factory.CreateChannel();
                // The host is passed exactly as written in the INI.
                autotour.DisableAutotour(host);
                // The fake camera records "drop root" when control is given back; the message
                // lists every recorded command in case it never comes.
                Assert.True(SmallProgramsTests.WaitFor(() => cam.Commands.Contains("drop root"), 15000), "control was not given back: " + string.Join(", ", cam.Commands));
                int moves = gotos(cam).Length;
                // 2.5 s is longer than a 2 s hold time, so a running tour would have moved again
                // in this time.
                Thread.Sleep(2500);
                Assert.Equal(moves, gotos(cam).Length);

                // The credentials are passed again with the host.
                autotour.EnableAutotour(host, "root", "pass");
                Assert.True(SmallProgramsTests.WaitFor(() => gotos(cam).Length > moves, 10000), "the tour did not start again");
                factory.Close();
            }
            finally
            {
                // Kill is skipped if the process has already exited, since it throws then.
                if (!program.HasExited)
                    program.Kill();
                cam.Stop();
                // The recursive delete removes the copied executable, its config and the INI.
                Directory.Delete(home, true);
            }
        }
    }
}
