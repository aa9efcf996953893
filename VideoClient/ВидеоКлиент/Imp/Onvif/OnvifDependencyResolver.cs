/*
 * A single shared resolver turns the ONVIF interfaces into their concrete classes, so callers such
 * as OnvifCameraDispatcher hold only interfaces. The server interaction manager made here is the
 * base the other parts use: discovery runs over it, and a camera manager takes its packet sender
 * from it. The view methods wrap WPF controls and dialogs. The camera settings view comes inside a
 * ViewWrapper, so a WinForms host can dispose it.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows;
using vi;

namespace ВидеоКлиент.Imp.Onvif
{
    /// <summary>
    /// Builds the ONVIF parts of the client: the request channel of a server, the camera managers
    /// of the ONVIF library and the WPF views that edit them.
    /// </summary>
    public class OnvifDependencyResolver : IOnvifDependencyResolver
    {
        /// <summary>
        /// Created once when the type is initialized; OnvifCameraDispatcher gets every resolver
        /// call through this instance.
        /// </summary>
        public static IOnvifDependencyResolver Instance { get; } = new OnvifDependencyResolver();

        public IOnvifServerInteractionManager GetOnvifServerInteractionManager(Сервер server)
        {
            // Each call builds a new packet sender and a new command object for this server;
            // nothing is cached. The command object is given the version reported by the server's
            // connection.
            var packetSender = new PacketsInteractionManagerFactory(server).GetInteractionManager<ServerOnvifPacketsInteractionManager>();
            return new global::Onvif.Imp.OnvifServerInteractionManager(packetSender, new OnvifCommandsPacketWork(server.соединение.Server.Version));
        }

        public IDiscoverySession StartDiscovery(IOnvifServerInteractionManager interactionManager, TimeSpan awaitingTime, CancellationToken cancellationToken, Action<string, Uri> onNextResponse)
        {
            // Passes straight through to the interaction manager; timing, cancellation and
            // callbacks are handled there, not here.
            return interactionManager.StartDiscovery(awaitingTime, cancellationToken, onNextResponse);
        }

        public UIElement GetOnvifPTZEnableEditor(bool ptzEnabled, IOnvifManager onvifCameraManager, Action<bool> onPTZEnabledChange, Action onOnvifSettingsLoaded, IPTZVelocitySettings ptzVelocitySettings)
        {
            return new WpfCustomControlLibrary.Controls.OnvifPTZEnableEditor(ptzEnabled, onvifCameraManager, onPTZEnabledChange, onOnvifSettingsLoaded, ptzVelocitySettings);
        }

        public IOnvifManager GetOnvifCameraManager(IOnvifServerInteractionManager serverInteractionManager, NetworkCredential account, ILogSystem logSystem, Uri uri, int порядковыйНомер, PTZVelocitySettings ptzVelocitySettings)
        {
            // The cast works only for the concrete manager made by
            // GetOnvifServerInteractionManager. Any other implementation gives a null packet
            // sender, and the camera manager receives that null.
            var packetSender = (serverInteractionManager as global::Onvif.Imp.OnvifServerInteractionManager)?.PacketSender;
            return new global::Onvif.Imp.OnvifCameraManager(serverInteractionManager, account, logSystem, uri, порядковыйНомер, ptzVelocitySettings, packetSender);
        }

        public IOnvifManagerDataCacher GetOnvifManagerDataCacher(IOnvifManager onvifCameraManager, ПередатчикКомманды transmitter, ILogSystem logSystem)
        {
            return new global::Onvif.Imp.OnvifManagerDataCacher(onvifCameraManager, transmitter, logSystem);
        }

        public Window GetOnvifPresetsDialog(IOnvifPTZManager onvifPTZManager, bool ipКамераМожемНастраивать, Action onPresetsChanged)
        {
            return new WpfCustomControlLibrary.Dialogs.OnvifPresetsDialog(onvifPTZManager, ipКамераМожемНастраивать, onPresetsChanged);
        }

        public ViewWrapper GetOnvifCameraSettingsEditorView(IOnvifManager onvifCameraManager, IPКамера camera, ISynchronizeInvoke synchronizeInvoke)
        {
            // Disposing the returned wrapper disposes the view only if the view implements
            // IDisposable.
            return new ViewWrapper(new WpfCustomControlLibrary.Dialogs.OnvifCameraSettingsEditorView(onvifCameraManager, camera, synchronizeInvoke));
        }
    }
}
