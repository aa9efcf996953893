using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DominationAnalytics;
using DominationAnalytics.Utils;
using NetVideo.Analytics.SDK;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>The plug-in's analytics servers are kept in the client's project and read again after a relogin.</summary>
    [Collection("packetConsts")]
    public class PluginConfigurationTests
    {
        [Fact]
        public void AnalyticsServersAreSavedInTheProjectAndReadAgainAfterARelogin()
        {
            using (PluginTests.StartStandIn(out var port))
            {
                var первый = "первый" + Guid.NewGuid().ToString("N");
                var второй = "второй" + Guid.NewGuid().ToString("N");
                var управляемаяФорма = new УправляемаяФорма();
                var форма = new КлиентскаяФорма(управляемаяФорма, false, null, null) { Dock = DockStyle.Fill };
                управляемаяФорма.Controls.Add(форма);
                управляемаяФорма.CreateControl();
                IConfiguration config = null;
                try
                {
                    форма.start(первый, "");
                    // as PluginLogic makes it, with the services the client hands the plug-ins
                    config = (IConfiguration)typeof(IConfiguration).Assembly.GetType("DominationAnalytics.Utils.Configuration")
                        .GetMethod("InitNew", BindingFlags.Static | BindingFlags.NonPublic)
                        .Invoke(null, new object[] { форма.создатьСервисы(),
                            new Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>>(AnalyticsServersManager.GetAnalyticsServerDescriptionAsync) });
                    config.AnalyticsServers.Clear(); // what earlier runs left in the project file
                    config.AnalyticsServers.Add(new AnalyticsServerConnectionInfo("127.0.0.1", port, new ServerUser("admin", "secret")));

                    // the logout empties the list, the new login reads the project's saved list into it once
                    форма.relogin(второй, "");
                    var сервер = Assert.Single(config.AnalyticsServers);
                    Assert.Equal(port, сервер.Port);
                }
                finally
                {
                    config?.Dispose();
                    форма.stop();
                    управляемаяФорма.Dispose();
                }
            }
        }
    }
}
