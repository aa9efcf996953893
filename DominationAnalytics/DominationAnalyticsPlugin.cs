using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Domination.Plugins;

namespace DominationAnalytics
{
    /// <summary>
    /// The plug-in as the client's PluginsManager finds it in the Plugins folder: Version is the client version it
    /// needs at least; the assembly's own version is checked against Plugins\plugins.txt. Init hands the client's
    /// services to PluginLogic, which puts the plug-in's menus, context-menu commands and events panel into the
    /// client itself, so the plug-in has no control of its own to give.
    /// </summary>
    [Export(typeof(IClientPlugin))]
    [ExportMetadata("Name", "DominationAnalytics")]
    [ExportMetadata("Description", "Серверы аналитики, события аналитики в реальном времени и в архиве, отчёт о посещаемости")]
    [ExportMetadata("Version", "1.0")]
    public class DominationAnalyticsPlugin : IClientPlugin
    {
        private readonly PluginLogic.PluginLogic pluginLogic = new PluginLogic.PluginLogic();

        public void Init(IServiceProvider serviceProvider)
        {
            pluginLogic.Init(serviceProvider);
        }

        public Control GetUI()
        {
            return null;
        }

        public void Dispose()
        {
            pluginLogic.Dispose();
        }
    }
}
