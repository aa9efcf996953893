using System;
using System.Windows.Forms;
using Clients;
using Connections;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>
    /// The pseudo-server: the client started as its program starts it (demo licence) serves its video panel to
    /// another client, which connects with the library's own TServer as a remote client would.
    /// </summary>
    [Collection("packetConsts")]
    public class PseudoServerTests
    {
        /// <summary>The packet constants as the client program hands them on before start.</summary>
        static readonly byte[] Константы = {
            0x56, 0x49, 0x50, 0x41, 0x4b, 0x53, 0x52, 0x55, 0x10, 0x00, 0x00, 0x00, 0x0c, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x10, 0x00, 0xc0, 0x00, 0x00, 0x00, 0x80, 0x00, 0x00, 0x00 };

        class Журнал : ILogSystem
        {
            public void log_добавитьСобытие(Событие событие) { }
            public void logException(Exception e, string actionDescription) { }
        }

        /// <summary>Starts the client (admin/secret) with its pseudo-server, connects a TServer to it, runs the job.</summary>
        static void СПсевдосервером(string пароль, Action<TServer> работа, Action<TServer> доПодключения = null)
        {
            packetParser.packetConsts.Deserialize(Константы);
            var слушатель = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            слушатель.Start();
            int порт = ((System.Net.IPEndPoint)слушатель.LocalEndpoint).Port;
            слушатель.Stop();
            StartupSettings.Instance.PseudoServerPort = порт;
            ClientStartTests.СФормой(форма =>
            {
                var журнал = new Журнал();
                var клиенты = new TTCPClientList(журнал, false);
                var серверы = new TServerList(журнал);
                try
                {
                    var сервер = new TServer(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, порт), null, клиенты,
                        журнал, new MemoryWatcher(), null, "admin", пароль, false);
                    доПодключения?.Invoke(сервер); // events handled before AddServer opens the link, as the client's Соединение does
                    серверы.AddServer(сервер);
                    работа(сервер);
                    серверы.RemoveServer(сервер);
                }
                finally
                {
                    StartupSettings.Instance.PseudoServerPort = 0;
                    серверы.Abort();
                    клиенты.Abort();
                }
            });
        }

        [Fact]
        public void AnotherClientLogsInAsTheClientsUserAndSeesItsMultiView()
        {
            СПсевдосервером("secret", сервер =>
            {
                Assert.True(ClientStartTests.ЖдатьПока(() => сервер.IsReady), "the pseudo-server gave no settings after login");
                Assert.Equal("128", сервер.GetStrValue("video.inputs"));
                Assert.Equal("1", сервер.GetStrValue("video.input.[0].enabled"));
                Assert.Equal("10", сервер.GetStrValue("video.input.[0].access.read"));
            });
        }

        [Fact]
        public void AnotherPasswordThanTheClientsIsRefused()
        {
            bool отказ = false;
            СПсевдосервером("other", сервер =>
            {
                Assert.True(ClientStartTests.ЖдатьПока(() => отказ || сервер.IsReady), "the pseudo-server did not answer the login");
                Assert.False(сервер.IsReady);
                Assert.False(сервер.LoggedIn);
            }, сервер => сервер.OnLoginDeniedCallback += c => отказ = true);
        }
    }
}
