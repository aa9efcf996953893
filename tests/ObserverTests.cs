using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using UsersActionsObserver;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The users-actions observer hosted as its host program does: the WCF endpoint comes from the host's config
    /// file (here a fresh domain's), each call arrives as an event.
    /// </summary>
    public class ObserverTests
    {
        public class ObserverHost : MarshalByRefObject
        {
            private DominationUsersActionsObserver observer;
            private readonly ManualResetEvent received = new ManualResetEvent(false);
            private string login;
            private uint interval;
            private readonly System.Collections.Generic.List<string> actions = new System.Collections.Generic.List<string>();

            public bool Start()
            {
                observer = new DominationUsersActionsObserver();
                observer.OnLogin += (user, seconds) =>
                {
                    login = user.Name + "@" + user.Host;
                    interval = seconds;
                    received.Set();
                    Add("Login " + user.Name);
                };
                observer.OnLogout += user => Add("Logout " + user.Name);
                observer.OnKeepAliveSignal += user => Add("KeepAlive " + user.Name);
                observer.OnAddSound += (user, sound) => Add("AddSound " + sound.Name);
                observer.OnRemoveSound += (user, sound) => Add("RemoveSound " + sound.Name);
                observer.OnPlayerExport += (user, cams, sounds, begin, end, destinations) =>
                    Add("Export " + string.Join(",", Array.ConvertAll(cams, c => c.Name)) + " " + (end - begin).TotalSeconds + " s to " + string.Join(",", destinations));
                return observer.Start();
            }

            void Add(string action)
            {
                lock (actions)
                {
                    actions.Add(action);
                    Monitor.PulseAll(actions);
                }
            }

            public string WaitLogin(out uint seconds)
            {
                received.WaitOne(10000);
                seconds = interval;
                return login;
            }

            /// <summary>The first action received that starts so (waits up to 10 s), else null.</summary>
            public string WaitFor(string start)
            {
                for (var i = 0; i < 500; i++)
                    lock (actions)
                    {
                        var found = actions.Find(a => a.StartsWith(start, StringComparison.Ordinal));
                        if (found != null)
                            return found;
                        Monitor.Wait(actions, 20);
                    }
                return null;
            }

            /// <summary>The actions received (logins, logouts, keep-alives, sounds, exports), once there are that many (or after 10 s).</summary>
            public string[] Actions(int count)
            {
                for (var i = 0; i < 500; i++)
                    lock (actions)
                        if (actions.Count >= count)
                            break;
                        else
                            Monitor.Wait(actions, 20);
                lock (actions) return actions.ToArray();
            }

            public void Stop() => observer.Stop();
        }

        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        internal static ObserverHost StartObserver(string address, out AppDomain domain)
        {
            var config = Path.Combine(Path.GetTempPath(), "observer-" + Guid.NewGuid().ToString("N") + ".config");
            // the observer's service configuration as it ships (UsersActionsObserver.dll.config), pointed at this run's port
            var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UsersActionsObserver.dll.config");
            File.WriteAllText(config, File.ReadAllText(shipped).Replace("http://127.0.0.1:8734/UsersActionsObserver", address));
            domain = AppDomain.CreateDomain("observer", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = config
            });
            var host = (ObserverHost)domain.CreateInstanceAndUnwrap(typeof(ObserverHost).Assembly.FullName, typeof(ObserverHost).FullName);
            Assert.True(host.Start());
            return host;
        }

        [Fact]
        public void ObserverRaisesTheLoginThatArrivesOverWcf()
        {
            var address = "http://127.0.0.1:" + FreePort() + "/UsersActionsObserver";
            var host = StartObserver(address, out var domain);
            try
            {
                var factory = new ChannelFactory<IUsersActionsObserver>(new BasicHttpBinding(), address);
                var channel = factory.CreateChannel();
                channel.Login(new UserInfo { Name = "оператор", Host = "pc1" }, 30);
                ((IClientChannel)channel).Close();
                factory.Close();

                Assert.Equal("оператор@pc1", host.WaitLogin(out var seconds));
                Assert.Equal(30u, seconds);
            }
            finally
            {
                // the domain stays until the run ends: Mono may crash unloading a domain that ran WCF
                host.Stop();
            }
        }

        [Fact]
        public void AStartThatFailsReturnsFalseWhenTheEventLogCannotBeWritten()
        {
            // no endpoint is configured in this domain, so the host does not open; the event log is one the process
            // may not write to (Mono's log kept in a folder that cannot be made)
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:/proc/eventlog");
            try
            {
                var observer = new DominationUsersActionsObserver();
                Assert.False(observer.Start());
                observer.Dispose();
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }
    }
}
