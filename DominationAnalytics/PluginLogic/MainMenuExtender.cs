/*
 * Puts two entries under Проект\Аналитика in the main menu: one opens the visitor-count report
 * dialog, the other the analytics servers dialog. Init must run first, since it stores the
 * configuration and server lookup function and resolves the host services that both click handlers
 * use. Dispose detaches the handlers and clears the menu item fields, so a second call does
 * nothing.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonControls.Dialogs;
using DominationAnalytics.AnalyticsServer;
using DominationAnalytics.Report;
using DominationAnalytics.Utils;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.UI;
namespace DominationAnalytics.PluginLogic
{
    class MainMenuExtender : IDisposable
    {
        private IMainMenu _mainMenu;
        private MenuItem _menuItem;
        private MenuItem _analyticServersMenuItem;
        private IДиалогManager _dialogManager;
        private IServersManager _serversManager;
        private IConfiguration _config;
        private ILogSystem _logSystem;
        /// <summary>
        /// Async lookup of a server description from connection data. PluginLogic passes
        /// AnalyticsServersManager.GetAnalyticsServerDescriptionAsync, and here it is only
        /// forwarded to AnalyticsServersDialog.
        /// </summary>
        private Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> _getServerFunc;
        private IXmlStorage _xmlStorage;

        public void Init(
                    IServiceProvider serviceProvider,
                    IConfiguration config,
                    Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> getServerFunc)
        {
            _config = config;
            _getServerFunc = getServerFunc;

            // Every required service is checked before any menu item is added, so a missing one
            // throws with the menu left unchanged.
            _mainMenu = serviceProvider.GetService(typeof(IMainMenu)) as IMainMenu;
            if (_mainMenu == null)
                throw new Exception("IMainMenu service couldn't be found");
            _dialogManager = serviceProvider.GetService(typeof(IДиалогManager)) as IДиалогManager;
            if (_dialogManager == null)
                throw new Exception("IДиалогManager service couldn't be found");
            _serversManager = serviceProvider.GetService(typeof(IServersManager)) as IServersManager;
            if (_serversManager == null)
                throw new Exception("IServersManager service couldn't be found");
            _xmlStorage = serviceProvider.GetService(typeof(IXmlStorage)) as IXmlStorage;
            if (_xmlStorage == null)
                throw new Exception("IXmlStorage service couldn't be found");

            // The returned MenuItem is kept so Dispose can detach its handler later.
            _menuItem = _mainMenu.Add(@"Проект\Аналитика\Подсчёт посетителей");
            _menuItem.Click += MenuItemOnClick;
            _analyticServersMenuItem = _mainMenu.Add(@"Проект\Аналитика\Серверы аналитики");
            _analyticServersMenuItem.Click += MenuItemServersAnalitycsOnClick;

            // This service is resolved by the concrete LogSystem type and is not checked, so
            // _logSystem can be null and is passed to the dialog as is.
            _logSystem = serviceProvider.GetService(typeof(LogSystem)) as LogSystem;
        }

        private void MenuItemServersAnalitycsOnClick(object sender, EventArgs eventArgs)
        {
            // The callback closes the dialog by calling закрытьДиалог on its second argument.
            _dialogManager.показатьДиалог(
                    new AnalyticsServersDialog(_config, _getServerFunc, _logSystem),
                    (d, m) => m.закрытьДиалог());
        }

        private void MenuItemOnClick(object sender, EventArgs eventArgs)
        {
            // Settings are only available when the storage service is an XMLProject; otherwise
            // ReportDialog receives null settings.
            var project = _xmlStorage as XMLProject;
            var settings = project?.Settings;
            _dialogManager.показатьДиалог(
                new ReportDialog(_serversManager, settings, _config),
                (d, m) => m.закрытьДиалог());
        }

        public void Dispose()
        {
            if (_menuItem != null)
            {
                // Any exception while detaching or removing, for example from an item with no
                // Parent, is swallowed, and the field is still cleared below.
                try
                {
                    if (_menuItem != null)
                    {
                        _menuItem.Click -= MenuItemOnClick;
                        _menuItem.Parent.MenuItems.Remove(_menuItem);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
                _menuItem = null;
            }
            if (_analyticServersMenuItem != null)
            {
                try
                {
                    if (_analyticServersMenuItem != null)
                    {
                        // Detaching the handler stops the menu item from calling into this
                        // instance.
                        _analyticServersMenuItem.Click -= MenuItemServersAnalitycsOnClick;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
                _analyticServersMenuItem = null;
            }
        }
    }
}
