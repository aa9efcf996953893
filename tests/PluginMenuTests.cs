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
    /// <summary>
    /// The analytics plug-in's main-menu entries in the client. (Under Mono MEF cannot read the plug-in's
    /// assembly at all: its types derive from WPF classes, so PluginsManager's catalog fails; the events panel
    /// and its view model hold WPF pictures.)
    /// </summary>
    [Collection("packetConsts")]
    public class PluginMenuTests
    {
        [Fact]
        public void TheAnalyticsMenuEntriesAppearInTheClientsProjectMenu()
        {
            var управляемаяФорма = new УправляемаяФорма();
            var форма = new КлиентскаяФорма(управляемаяФорма, false, null, null) { Dock = DockStyle.Fill };
            управляемаяФорма.Controls.Add(форма);
            управляемаяФорма.CreateControl();
            IDisposable extender = null;
            try
            {
                форма.start("menu" + Guid.NewGuid().ToString("N"), "");
                var services = форма.создатьСервисы();
                Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> getServer = AnalyticsServersManager.GetAnalyticsServerDescriptionAsync;
                var plugin = typeof(IConfiguration).Assembly;
                var config = plugin.GetType("DominationAnalytics.Utils.Configuration")
                    .GetMethod("InitNew", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { services, getServer });
                // as PluginLogic.Init starts it, with the services the client hands the plug-ins
                extender = (IDisposable)Activator.CreateInstance(plugin.GetType("DominationAnalytics.PluginLogic.MainMenuExtender"), true);
                extender.GetType().GetMethod("Init").Invoke(extender, new[] { services, config, getServer });

                var menu = (MainMenu)typeof(главнаяФорма).GetField("mainMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(форма);
                var аналитика = menu.MenuItems.Cast<MenuItem>().Single(i => i.Text == "Проект").MenuItems.Cast<MenuItem>().Single(i => i.Text == "Аналитика");
                Assert.Equal(new[] { "Подсчёт посетителей", "Серверы аналитики" }, аналитика.MenuItems.Cast<MenuItem>().Select(i => i.Text));
                ((IDisposable)config).Dispose();
            }
            finally
            {
                extender?.Dispose();
                форма.stop();
                управляемаяФорма.Dispose();
            }
        }
    }
}
