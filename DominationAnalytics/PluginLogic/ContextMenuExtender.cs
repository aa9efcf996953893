/*
 * Adds an analytics search command to the context menu of IP cameras shown in a player and reports
 * each use of it through an event. Init registers the instance with the IContextMenuCommander
 * service, which then asks GetCommands for commands per tree object. Dispose ends that
 * registration. PluginLogic passes the instance to RtEventsLogic's constructor.
 */
using System;
using System.Collections.Generic;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.UI;

namespace DominationAnalytics.PluginLogic
{
    public class ContextMenuExtender : IContextMenuExtender, IDisposable
    {
        public event Action<IPКамераВПлеере> OnIPCameraOnPlayerGetAnalytics;
        public event Action<IServerWithRtEvents> OnStartServerGetRtAnalytics;
        public event Action<IServerWithRtEvents> OnStopServerGetRtAnalytics;

        /// <summary>
        /// Handle returned by the registration; it stays null until Init runs, so Dispose before
        /// Init does nothing.
        /// </summary>
        private IDisposable subscribtionForContextMenu;

        public void Init(IServiceProvider serviceProvider)
        {
            var contextMenuCommander = serviceProvider.GetService(typeof(IContextMenuCommander)) as IContextMenuCommander;
            if (contextMenuCommander == null)
                throw new Exception("IContextMenuCommander service couldn't be found");

            subscribtionForContextMenu = contextMenuCommander.SubscribeForContextMenuRequest(this);
        }

        public void Dispose()
        {
            subscribtionForContextMenu?.Dispose();
        }

        public IEnumerable<КоммандаКонтекстногоМеню> GetCommands(IОбъектВДереве obj)
        {
            // Objects that are not player cameras, and player cameras whose real object is not an
            // IPКамера, get an empty array rather than null.
            if (!(obj is IPКамераВПлеере cam))
                return new КоммандаКонтекстногоМеню[] { };

            if (cam.ОбъектВРеале is IPКамера)
            {
                return new[]
                {
                    new КоммандаКонтекстногоМеню("Поиск событий аналитики", (sender, args) =>
                    {
                        // The handler captures cam, so the event receives the camera the menu was
                        // opened on; with no subscribers nothing happens.
                        OnIPCameraOnPlayerGetAnalytics?.Invoke(cam);
                    },
                    6)
                    {
                        // The command is marked as not accepting several selected objects at once.
                        AcceptMultiObjects = false
                    }
                };
            }

            return new КоммандаКонтекстногоМеню[] { };
        }
    }
}
