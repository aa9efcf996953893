/*
 * Runs preset tours on pan-tilt-zoom cameras. Each host from the settings or from EnableAutotour
 * gets an asynchronous info request, and cameras that can both go to presets and report preset
 * settings join a shared list. A one-second timer polls each listed camera for PTZ control. While
 * control is held, it counts down the current preset's hold time and then moves to the next
 * preset. When no preset qualifies, or the camera reports no preset sequence, the camera's own
 * guard tour is started instead. The list is only touched under cams_SyncRoot, and Dispose expects
 * Run to have created the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using NLog;
using vi;
using System.ServiceModel;
using AxisCommon;

namespace AxisService
{
    /// <summary>
    /// A single instance serves every WCF call, so the camera list and the timer are shared by all
    /// callers.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AutotourLogic : IAutotour
    {
        AutotourSettings settings;
        Random random = new Random();
        NamedObject cams_SyncRoot = new NamedObject("cams_SyncRoot");
        /// <summary>
        /// Cameras that passed the info checks, at most one per host; the timer, enable, disable
        /// and info callbacks all use it under cams_SyncRoot.
        /// </summary>
        List<Camera> cams = new List<Camera>();
        /// <summary>
        /// Created by Run with a one-second period; WaitSeconds and PollTime count in these ticks.
        /// </summary>
        Timer timer;

        public delegate void ErrorMessageHandler(string message);
        public event ErrorMessageHandler Error;//глобальная ошибка

        public event ErrorMessageHandler Debug;//куча сообщений
        public event ErrorMessageHandler Info;//информация о состоянии автотура (запущен, остановлен)

        class Camera
        {
            AxisCameraConnection axisCam;
            AxisCameraInfo camInfo;


            public Camera(AxisCameraConnection axisCam, AxisCameraInfo camInfo)
            {
                this.axisCam = axisCam;
                this.camInfo = camInfo;
            }

            /// <summary>
            /// In sequential mode this indexes Info.Presets; in random mode it indexes the filtered
            /// candidate list instead.
            /// </summary>
            public int CurrentPresetIndex { get; set; }
            /// <summary>
            /// Starts at 0, so the first tick with control gives -1 and picks a preset at once.
            /// </summary>
            public int WaitSeconds { get; set; }
            public bool CapturedControl { get; set; }
            /// <summary>
            /// Set only from command callbacks after HTTP 200; while true, OnTimer skips the camera
            /// entirely.
            /// </summary>
            public bool GuardStarted { get; private set; }
            public AxisCameraConnection Connection { get { return axisCam; } }
            public AxisCameraInfo Info { get { return camInfo; } }

            /// <summary>
            /// Ticks left until the next PTZ query. It is a field so Interlocked can take it by
            /// ref. It starts at 1, so the first tick sends a query.
            /// </summary>
            public int PollTime = 1;

            /// <summary>
            /// GuardStarted turns true only on HTTP 200; any failure leaves it false, so OnTimer
            /// keeps trying presets or guard again.
            /// </summary>
            public void StartGuard(Action<string> logError)
            {
                axisCam.BeginGuardCommand(GuardCommand.Start, ar =>
                {
                    HttpStatusCode statusCode;
                    try
                    {
                        statusCode = axisCam.EndGuardCommand(ar);
                    }
                    catch (Exception e)
                    {
                        logError("Ошибка запуска автотура камеры \"" + axisCam + "\" : " + e.Message);
                        return;
                    }
                    if (statusCode == HttpStatusCode.OK)
                    {
                        this.GuardStarted = true;
                    }
                    else
                        logError("Ошибка запуска автотура камеры \"" + axisCam + "\" : statusCode = " + statusCode);
                }, null);
            }


            /// <summary>
            /// nextAction runs in finally, so it runs after success, after a non-OK status and
            /// after an exception alike.
            /// </summary>
            public void StopGuard(Action<string> logError, Action nextAction)
            {
                axisCam.BeginGuardCommand(GuardCommand.Stop, ar =>
                {
                    try
                    {
                        var statusCode = axisCam.EndGuardCommand(ar);
                        if (statusCode == HttpStatusCode.OK)
                        {
                            this.GuardStarted = false;
                        }
                        else
                            logError("Ошибка остановки автотура камеры \"" + axisCam + "\" : statusCode = " + statusCode);
                    }
                    catch (Exception e)
                    {
                        logError("Ошибка остановки автотура камеры \"" + axisCam + "\" : " + e.Message);
                    }
                    finally
                    {
                        if (nextAction != null)
                            nextAction();
                    }
                }, null);
            }
        }


        /// <summary>
        /// Without settings (the settings file could not be read) no camera is toured until one is
        /// enabled over WCF.
        /// </summary>
        public AutotourLogic(AutotourSettings settings)
        {
            this.settings = settings ?? new AutotourSettings();
        }

        public void Dispose()
        {
            timer.Dispose();
            using (TimedLock.Lock(cams_SyncRoot))
            {
                foreach (var cam in cams)
                {
                    if (cam.CapturedControl)
                    {
                        cam.Connection.ReleasePTZ();
                    }
                }
            }
        }

        static readonly Logger nlog = LogManager.GetCurrentClassLogger();

        public void Run()
        {
            // The timer starts before any camera is added; ticks over an empty list do nothing.
            timer = new Timer(OnTimer, null, 1000, 1000);
            foreach (var cam in settings)
            {
                logDebug("INI: Новое соединение с камерой " + cam.CamHost);
                // Duplicate hosts still get a connection here; they are rejected later in the info
                // callback.
                var axisCam = AxisCameraConnection.Create(cam.CamHost, cam.Username, cam.Password);
                startAutotour(axisCam);
            }
        }

        /// <summary>
        /// The camera joins the list only inside the info callback, after all checks pass; failures
        /// are just reported through Error.
        /// </summary>
        private void startAutotour(AxisCameraConnection axisCam)
        {
            axisCam.BeginGetInfo(ar =>
            {
                AxisCameraInfo camInfo = null;
                try
                {
                    camInfo = axisCam.EndGetInfo(ar);

                }
                catch (Exception e)
                {
                    logError("Ошибка получения информации с камеры \"" + axisCam + "\" : " + e.Message);
                    return;
                }
                if (!camInfo.AllowGoToPreset)
                {
                    logError("Камера \"" + axisCam + "\" не является поворотной.");
                    return;
                }

                if (!camInfo.AllowPresetInfo)
                {
                    logError("Камера \"" + axisCam + "\" не позволяет получить настройки предпозиций.");
                    return;
                }
                //Тут начинается критическая секция
                using (TimedLock.Lock(cams_SyncRoot))
                {
                    // EnableAutotour's own check can pass twice before either callback runs, so
                    // this check under the lock is what keeps hosts unique.
                    if (cams.Find(_cam => _cam.Connection.Host == axisCam.Host) != null)
                    {
                        logError("Камера \"" + axisCam + "\" добавлена в файле конфигурации более одного раза.");
                        return;
                    }
                    logInfo("Запущен автотур для " + axisCam);
                    var _cam = new Camera(axisCam, camInfo);
                    cams.Add(_cam);

                    // Such cameras start guard immediately, but the timer still polls them until
                    // the start callback sets GuardStarted.
                    if (camInfo.NoPresetsSequence)
                    {
                        logDebug("startAutotour (" + axisCam + ") camInfo.NoPresetsSequence == true, try StartGuard");
                        _cam.StartGuard(logError);
                    }
                } //критическая секция завершена
            }, null);

        }

        private void OnTimer(object state)
        {
            using (TimedLock.Lock(cams_SyncRoot))
            {
                foreach (var cam in cams)
                {
                    if (!cam.GuardStarted)
                    {
                        sendPTZQuery(cam);
                        if (cam.CapturedControl)
                        {
                            // Example: a preset with HoldTimeSec 10 sets WaitSeconds to 10. The
                            // next ticks bring it to 9 … 0, so the tenth tick picks the following
                            // preset.
                            if (--cam.WaitSeconds <= 0)
                            {
                                var preset = getNextPreset(cam);
                                if (preset == null)
                                {
                                    logDebug("OnTimer (" + cam.Connection + ") getNextPreset() == null, try StartGuard");
                                    // WaitSeconds stays at or below 0, so this repeats every tick
                                    // until a start succeeds.
                                    cam.StartGuard(logError);
                                }
                                else
                                {
                                    cam.WaitSeconds = preset.HoldTimeSec;
                                    logDebug("OnTimer: переход камеры " + cam.Connection + " на предрозицию " + preset);
                                    gotoPreset(cam.Connection, preset);
                                }
                            }
                        }
                    }
                }
            }
        }

        void sendPTZQuery(Camera cam)
        {
            // Only an exact 0 sends a query. While a request is in flight, later ticks push the
            // counter below 0, so no second request goes out until the callback resets it.
            if (Interlocked.Decrement(ref cam.PollTime) != 0)
                return;
            nlog.Trace("begin requestPTZ(" + cam.Connection + ")");
            cam.Connection.BeginRequestPTZ(ar =>
            {

                PTZQueryResult result = null;
                try
                {
                    result = cam.Connection.EndRequestPTZ(ar);
                }
                catch (Exception e)
                {
                    // Cameras without control queuing answer with this error; they are treated as
                    // holding control. With int.MaxValue seconds, the next poll is 1073741823
                    // ticks away.
                    if (e.Message.StartsWith("Control queuing is not enabled"))
                    {
                        result = new PTZQueryResult()
                        {
                            Seconds = int.MaxValue,
                            QueuePosition = 1,
                            QueryPeriod = int.MaxValue
                        };
                    }
                    else
                    {
                        logError("Ошибка добавления в очередь на управление : " + e.Message);
                        // Any other failure resets the counter to 1, so the next tick retries.
                        Interlocked.Exchange(ref cam.PollTime, 1);
                        return;
                    }
                }

                nlog.Trace("response requestPTZ(" + cam.Connection + ") : " + result);
                logDebug("response requestPTZ(" + cam.Connection + ") : " + result);

                cam.CapturedControl = result.QueuePosition == 1;
                if (cam.CapturedControl)
                    Interlocked.Exchange(ref cam.PollTime, result.Seconds / 2);
                else
                    Interlocked.Exchange(ref cam.PollTime, result.QueryPeriod);
            }, null);
        }

        /// <summary>
        /// Only presets with HoldTimeSec above 0 qualify; it returns null when none do, including
        /// an empty list.
        /// </summary>
        AxisCameraPreset getNextPreset(Camera cam)
        {
            var presets = cam.Info.Presets;
            if (cam.Info.RandomPresets)
            {
                var candidates = new List<AxisCameraPreset>();
                foreach (var p in presets)
                {
                    if (p.HoldTimeSec > 0)
                        candidates.Add(p);
                }

                if (candidates.Count == 0)
                {
                    nlog.Trace("getNextPreset(" + cam.Connection + ") : RandomPresets = true, candidates.Count = 0");
                    return null;
                }
                // Picks are independent, so the same preset can come twice in a row.
                cam.CurrentPresetIndex = random.Next(0, candidates.Count);
                var result = candidates[cam.CurrentPresetIndex];
                nlog.Trace("getNextPreset(" + cam.Connection + ") : RandomPresets = true, result = " + result);
                return result;
            }

            // Advances before reading, so at most one full cycle is checked. Example: holds
            // [5,0,7] from index 0 skip index 1, return index 2, and on the next call return index
            // 0.
            for (int i = 0; i < presets.Count; ++i)
            {
                if (++cam.CurrentPresetIndex >= presets.Count)
                    cam.CurrentPresetIndex = 0;

                var preset = cam.Info.Presets[cam.CurrentPresetIndex];
                if (preset.HoldTimeSec > 0)
                {
                    nlog.Trace("getNextPreset(" + cam.Connection + ") : RandomPresets = false, result = " + preset);
                    return preset;
                }
            }

            nlog.Trace("getNextPreset(" + cam.Connection + ") : RandomPresets = false, result = null");
            return null;
        }


        /// <summary>
        /// Fire-and-forget: WaitSeconds is already set, so a failed move is only reported and the
        /// tour goes on.
        /// </summary>
        void gotoPreset(AxisCameraConnection axisCameraConnection, AxisCameraPreset preset)
        {
            nlog.Trace("gotoPreset(" + axisCameraConnection + ", " + preset + ")");
            axisCameraConnection.BeginGotoPreset(preset.Index, _ar =>
            {
                try
                {
                    axisCameraConnection.EndNoResultOperation(_ar);
                }
                catch (Exception e)
                {
                    logError("Ошибка на камере \"" + axisCameraConnection + "\" при переходе на предпозицию \"" + preset.Name + "\" : " + e.Message);
                }


            }, null);
        }

        /// <summary>
        /// Events may have no subscribers, hence the null checks here and in the two helpers below.
        /// </summary>
        void logError(string msg)
        {
            if (Error != null)
            {
                Error(msg);
            }
        }

        void logDebug(string msg)
        {
            if (Debug != null)
                Debug(msg);
        }

        void logInfo(string msg)
        {
            if (Info != null)
                Info(msg);
        }

        /// <summary>
        /// A host already in the list is ignored. Otherwise it is added only if its info callback
        /// later passes the checks.
        /// </summary>
        public void EnableAutotour(string host, string username, string password)
        {
            using (TimedLock.Lock(cams_SyncRoot))
            {
                if (cams.Find(cam => cam.Connection.Host == host) == null)
                {
                    logDebug("HTTP: Новое соединение с камерой " + host);
                    var axisCam = AxisCameraConnection.Create(host, username, password);
                    startAutotour(axisCam);
                }
            }
        }

        /// <summary>
        /// Unknown hosts are ignored. With guard running, PTZ is released only after the stop
        /// completes; otherwise it is released at once.
        /// </summary>
        public void DisableAutotour(string host)
        {
            using (TimedLock.Lock(cams_SyncRoot))
            {
                var cam = cams.Find(_cam => _cam.Connection.Host == host);
                if (cam != null)
                {
                    logInfo("Остановлен автотур для " + cam.Connection);
                    if (cam.GuardStarted)
                        cam.StopGuard(logError, cam.Connection.ReleasePTZ);
                    else
                        cam.Connection.ReleasePTZ();
                    // Removed before the stop callback runs; that callback keeps its own reference
                    // to the camera.
                    cams.Remove(cam);
                }
            }
        }
    }
}
