/*
 * Sends one login through UsersActionsObserverLogger and checks that the observer hosted by
 * ObserverTests receives it as "user@machine". The logger reads a copy of the client's shipped
 * endpoint file pointed at a fresh port.
 */
using System;
using System.IO;
using Xunit;
using ВидеоКлиент.Логика;

namespace Tests
{
    public class ObserverLoggerTests
    {
        [Fact]
        public void ClientsLoginReachesTheObserver()
        {
            var address = "http://127.0.0.1:" + ObserverTests.FreePort() + "/UsersActionsObserver";
            var host = ObserverTests.StartObserver(address, out _);
            try
            {
                // the client's endpoint file as it ships, pointed at this run's port
                var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UsersActionsObserverLogger.ConfigFileName);
                var config = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N") + ".config");
                File.WriteAllText(config, File.ReadAllText(shipped).Replace("http://127.0.0.1:8734/UsersActionsObserver", address));
                // The using block disposes the logger right after the login. WaitLogin then waits
                // up to 10 s for the login to arrive.
                using (var logger = new UsersActionsObserverLogger(config))
                    logger.Login("оператор");

                Assert.Equal("оператор@" + Environment.MachineName, host.WaitLogin(out _));
            }
            finally { host.Stop(); }
        }
    }
}
