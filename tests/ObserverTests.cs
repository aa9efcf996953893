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
                    lock (actions) actions.Add("Login " + user.Name);
                };
                observer.OnLogout += user => { lock (actions) actions.Add("Logout " + user.Name); };
                return observer.Start();
            }

            public string WaitLogin(out uint seconds)
            {
                received.WaitOne(10000);
                seconds = interval;
                return login;
            }

            /// <summary>The logins and logouts received, once there are that many (or after 10 s).</summary>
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
            File.WriteAllText(config,
                "<?xml version=\"1.0\"?><configuration><system.serviceModel>" +
                "<behaviors><serviceBehaviors><behavior name=\"observer\"/></serviceBehaviors></behaviors><services>" +
                "<service name=\"UsersActionsObserver.DominationUsersActionsObserver\" behaviorConfiguration=\"observer\">" +
                "<endpoint address=\"" + address + "\" binding=\"basicHttpBinding\" contract=\"UsersActionsObserver.IUsersActionsObserver\"/>" +
                "</service></services></system.serviceModel></configuration>");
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
    }
}
