/*
 * Starts playback of a recorded archive interval for one camera on a given server. ShowArchive
 * parses the address and stores the camera index and the start and stop times. If the server is
 * already connected it goes straight to the second step; otherwise it subscribes to the connected
 * event of a server that is connecting, or of one started through the injected connect delegate.
 * The second step opens a one-panel, non-realtime virtual view, adds the camera, and waits for the
 * play controller's ready signal. When ready it seeks to the start time and plays, then stops once
 * reported play time reaches the stop time. Handlers are detached on stop, on finish, or when a
 * new request starts.
 */
using System;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using Domination.Net;
using Domination.VideoOutput;
using vi;
using packetParser;

namespace Domination.Imp
{
    public class OneSHelper : IOneSHelper
    {
        /// <summary>
        /// Invoked on each request rather than cached, so the dispatcher current at that moment is
        /// used.
        /// </summary>
        private Func<ДиспетчерСерверов> f_диспетчерСерверов;
        private ВидеоКлиент.IViewManager менеджерВидов;
        private PlayController playController;
        private Func<NetAddress, Сервер> подключитьСервер;

        public OneSHelper(Func<ДиспетчерСерверов> диспетчерСерверов, ВидеоКлиент.IViewManager менеджерВидов, PlayController playController, Func<NetAddress, Сервер> подключитьСервер)
        {
            f_диспетчерСерверов = диспетчерСерверов;
            this.менеджерВидов = менеджерВидов;
            this.playController = playController;
            this.подключитьСервер = подключитьСервер;
        }

        public ErrorCodes ShowArchive(string ip, int port, int camIndex, DateTime time, int playSeconds)
        {
            // Detaches the playback handlers and any pending connect subscription left by an
            // earlier request, so that request's events cannot start or stop playback for this
            // one.
            unsubscribe();
            if (ожидающийСервер != null)
            {
                ожидающийСервер.СерверПодключён -= new IСерверПлеераHandler(сервер_СерверПодключён);
                ожидающийСервер = null;
            }
            host = Host.TryParse(ip + ":" + port) as NetAddress;
            if (host == null)
            {
                return ErrorCodes.InvalidHost;
            }
            this.camIndex = camIndex;
            startTime = time;
            // Example: a time of 10:00:00 with playSeconds 30 gives a stopTime of 10:00:30.
            stopTime = time.AddSeconds(playSeconds);

            ДиспетчерСерверов диспетчер = f_диспетчерСерверов.Invoke();
            // Both lookups, the connect call and the subscription all run under one lock on the
            // dispatcher's SyncRoot.
            using (TimedLock.Lock(диспетчер.SyncRoot))
            {
                Сервер сервер = диспетчер.найти(host, СостоянияСерверов.Подключён) as Сервер;
                if (сервер != null)
                {
                    return шаг2(сервер);
                }

                сервер = диспетчер.найти(host, СостоянияСерверов.ВПроцессеПодключения) as Сервер;
                if (сервер == null)
                {
                    сервер = подключитьСервер(host);
                    if (сервер == null)
                    {
                        return ErrorCodes.InvalidHost;
                    }
                }
                сервер.СерверПодключён += new IСерверПлеераHandler(сервер_СерверПодключён);
                ожидающийСервер = сервер;
            }
            // Success here only means the request is waiting; the view opens later, when the
            // server reports it is connected, and an error from that step does not reach this
            // caller.
            return ErrorCodes.Success;
        }

        private void сервер_СерверПодключён(IСерверПлеера sender)
        {
            sender.СерверПодключён -= new IСерверПлеераHandler(сервер_СерверПодключён);
            ожидающийСервер = null;
            шаг2(sender as Сервер);
        }
        private ErrorCodes шаг2(Сервер сервер)
        {
            if (host == null)
            {
                return ErrorCodes.InvalidHost;
            }
            
            ВидType view = new ВидType(string.Empty)
            {
                Panels = new PanelConfiguration[] { PanelConfiguration.OneToOne },
                вРеальномВремени = false
            };

            playController.ReadyToPlay += playController_ReadyToPlay;

            менеджерВидов.открытьВиртуальныйВид(view);

            return (ErrorCodes)менеджерВидов.добавитьКамеруВВид(host, camIndex, null, true, result => { });
        }

        private DateTime startTime;
        private DateTime stopTime;

        private void playController_ReadyToPlay(bool ready)
        {
            playController.ReadyToPlay -= playController_ReadyToPlay;

            playController.setPlaytimeInternal(startTime);
            playController.play();
            playController.PlayerStopped += playController_PlayerStopped;
            playController.PlayTimeChaged += playController_PlayTimeChaged;
        }

        private void playController_PlayTimeChaged(long time)
        {
            if (DateTime.FromFileTimeUtc(time) >= stopTime)
            {
                playController.stop();
                unsubscribe();
            }
        }

        private void playController_PlayerStopped()
        {
            unsubscribe();
        }

        private void unsubscribe()
        {
            playController.ReadyToPlay -= playController_ReadyToPlay;
            playController.PlayerStopped -= playController_PlayerStopped;
            playController.PlayTimeChaged -= playController_PlayTimeChaged;
        }

        private NetAddress host;
        private int camIndex;
        private Сервер ожидающийСервер;
    }
}
