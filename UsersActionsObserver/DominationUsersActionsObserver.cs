/*
 * Exposes one object both as a single-instance WCF service and as a COM component that raises
 * events. Each incoming service call, such as a login, a camera add or a player export, raises the
 * matching event with its arguments forwarded unchanged. Start opens the service host around this
 * instance and Stop closes it. Dispose and the finalizer both route through Stop. The serviceHost
 * field is the only state, and it is null whenever no host is open.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace UsersActionsObserver
{
    using Guid = System.Runtime.InteropServices.GuidAttribute;

    /// <summary>
    /// Single mode is needed because Start hands this existing object to ServiceHost. Every client
    /// call then runs on this one instance, and WCF's default concurrency mode lets only one call
    /// in at a time.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [GuidAttribute("F21542DB-5352-453F-9F00-F07C19DA8756")]
    [ComVisible(true)]
    [ProgId("Domination.UsersActionsObserver")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDominationUsersActionsObserverEventsV1))]
    public class DominationUsersActionsObserver : IUsersActionsObserver, IDominationUsersActionsObserver, IDisposable
    {
        /// <summary>
        /// Null before Start, after a failed Start and after Stop.
        /// </summary>
        private ServiceHost serviceHost;

        /// <summary>
        /// Each event stays null until a handler is attached; the service methods check for null
        /// before raising.
        /// </summary>
        public event KeepAliveSignalHandler OnKeepAliveSignal;
        public event LoginHandler OnLogin;
        public event LogoutHandler OnLogout;
        public event AddCamHandler OnAddCam;
        public event RemoveCamHandler OnRemoveCam;
        public event AddSoundHandler OnAddSound;
        public event RemoveSoundHandler OnRemoveSound;
        public event OpenViewHandler OnOpenView;
        public event CloseViewHandler OnCloseView;
        public event PlayerStartHandler OnPlayerStart;
        public event PlayerStopHandler OnPlayerStop;
        public event PlayerExportHandler OnPlayerExport;

        public bool Start()
        {
            // Passing this instance makes the object itself the service implementation rather than
            // letting WCF create one per call.
            serviceHost = new ServiceHost(this);

            try
            {
                serviceHost.Open();
            }
            catch (Exception error)
            {
                string source = "Domination Usersactions Observer";
                string logName = "Application";
                string message = "Ошибка запуска службы WCF: " + error.Message;

                // The source is registered in the Application log on first failure; registering
                // one needs administrative rights, and without them the entry is not written.
                try
                {
                    if (!System.Diagnostics.EventLog.SourceExists(source))
                    {
                        System.Diagnostics.EventLog.CreateEventSource(source, logName);
                    }

                    System.Diagnostics.EventLog.WriteEntry(source, message, System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception)
                {
                }

                // Clearing the field turns a later Stop or Dispose into a no-op; the caller learns
                // of the failure only through the false result.
                serviceHost = null;

                return false;
            }

            return true;
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread and closes any host still open through the
        /// same path as Dispose.
        /// </summary>
        ~DominationUsersActionsObserver()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            Stop();
        }

        public void Stop()
        {
            // The null check lets Stop run before Start, after a failed Start, or twice. A faulted
            // host cannot be closed, only aborted.
            if (serviceHost != null)
            {
                // Close shuts the host down gracefully, while Abort tears it down at once.
                if (serviceHost.State == CommunicationState.Faulted)
                    serviceHost.Abort();
                else
                    serviceHost.Close();
                // Once the field is cleared, Start can open a new host again.
                serviceHost = null;
            }
        }

        public void KeepAliveSignal(UserInfo user)
        {
            // The event is raised only with subscribers attached, because invoking a null delegate
            // would throw NullReferenceException back to the calling client.
            if (OnKeepAliveSignal != null)
                OnKeepAliveSignal(user);
        }

        /// <summary>
        /// The keep-alive interval passes straight to handlers; nothing here validates it or tracks
        /// it.
        /// </summary>
        public void Login(UserInfo user, uint keepAliveSignalIntervalSeconds)
        {
            if (OnLogin != null)
                OnLogin(user, keepAliveSignalIntervalSeconds);
        }

        public void Logout(UserInfo user)
        {
            if (OnLogout != null)
                OnLogout(user);
        }

        public void AddCam(UserInfo user, CamInfo cam)
        {
            if (OnAddCam != null)
                OnAddCam(user, cam);
        }

        public void RemoveCam(UserInfo user, CamInfo cam)
        {
            if (OnRemoveCam != null)
                OnRemoveCam(user, cam);
        }

        public void AddSound(UserInfo user, SoundInfo sound)
        {
            if (OnAddSound != null)
                OnAddSound(user, sound);
        }

        public void RemoveSound(UserInfo user, SoundInfo sound)
        {
            if (OnRemoveSound != null)
                OnRemoveSound(user, sound);
        }

        public void OpenView(UserInfo user, ViewInfo view)
        {
            if (OnOpenView != null)
                OnOpenView(user, view);
        }

        public void CloseView(UserInfo user, ViewInfo view)
        {
            if (OnCloseView != null)
                OnCloseView(user, view);
        }

        /// <summary>
        /// The start time and direction are forwarded unchanged; nothing here interprets the
        /// direction.
        /// </summary>
        public void PlayerStart(UserInfo user, ViewInfo view, DateTime startTime, PlayerDirection direction)
        {
            if (OnPlayerStart != null)
                OnPlayerStart(user, view, startTime, direction);
        }

        public void PlayerStop(UserInfo user, ViewInfo view, DateTime stopTime)
        {
            if (OnPlayerStop != null)
                OnPlayerStop(user, view, stopTime);
        }

        /// <summary>
        /// The arrays are handed over as received, so handlers see the same references, including
        /// any null or empty arrays.
        /// </summary>
        public void PlayerExport(UserInfo user, CamInfo[] cams, SoundInfo[] sounds, DateTime begin, DateTime end, string[] destinations)
        {
            if (OnPlayerExport != null)
                OnPlayerExport(user, cams, sounds, begin, end, destinations);
        }
    }
}
