using System.Linq;
using Xunit;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// The LAN search over the wire: the client as its program starts it sends "servers" (TUDPClient, UDP 7002) to
    /// the address of its setting ServersSearchAddress, here this machine's loopback broadcast; the video server stand-in
    /// answers, and the client's own search logic (AutoSearchServersLogic) puts the server into the found list.
    /// </summary>
    [Collection("packetConsts")]
    public class LanSearchTests
    {
        /// <summary>Every client of this test host searches this machine only (the setting's default, 255.255.255.255, leaves it).</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void ПоискНаЭтойМашине() => StartupSettings.Instance.ServersSearchAddress = "127.255.255.255";

        [Fact]
        public void TheClientFindsAServerOnTheLanAtStart()
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 7002, "admin", "secret", 1);
            стенд.Запустить();
            try
            {
                СФормой(форма =>
                {
                    var адрес = new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
                    Assert.True(ЖдатьПока(() => форма.ДиспетчерСерверов.Найденные.Any(н => н.Host.Equals(адрес) && н.INN == "000000000001")),
                        "the server on the LAN was not found");
                });
            }
            finally
            {
                стенд.Остановить();
            }
        }

        [Fact]
        public void AUdpClientLetsItsPortGoWhenDisposed()
        {
            // the sockets bound on the search's port (7002, "1B5A" in the kernel's table)
            System.Func<int> насПорту = () => System.IO.File.ReadAllLines("/proc/net/udp").Skip(1)
                .Count(l => l.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)[1].EndsWith(":1B5A"));
            int было = насПорту();
            var udp = new Clients.TUDPClient(System.Net.IPAddress.Loopback, "255.0.0.0", new Clients.TICMP(), null);
            Assert.Equal(было + 1, насПорту());
            udp.Dispose();
            Assert.Equal(было, насПорту());
            System.GC.KeepAlive(udp);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>The compiler's module initializer mark (net48 does not hold it).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
