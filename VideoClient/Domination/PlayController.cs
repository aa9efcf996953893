/*
 * Drives the main player panel for COM clients through four IPlayController interfaces and
 * forwards player state changes back to them as events. Control calls are moved onto the panel's
 * UI thread with BeginInvoke, so play, stop and the PlayTime setter return before the action runs.
 * The calendar date queries use a blocking Invoke because they return a value. Panel-based members
 * return 0 (PlaySpeed returns 1) or do nothing until the ПанельПроигрывателя property is set. Day
 * and record lists are fetched per server: a one-shot helper subscribes to the server player's
 * callback and requests the list, and on reply the list is converted to file times for
 * DaysListRecieved or DayRecordsListRecieved.
 */
using System;
using ВидеоКлиент.utils;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NLog;
using Clients;
using Domination.PTZ;

namespace Domination {

    /// <summary>
    /// ComSourceInterfaces exposes the public events as COM connection points for all three event
    /// interfaces. Events are matched to interface methods by name, so their names, existing
    /// spellings included, must stay as they are.
    /// </summary>
    [ComSourceInterfaces(typeof(IPlayerEvents), typeof(IPlayerEvents2), typeof(IPlayerEvents3))]
    public class PlayController : IPlayController, IPlayController2, IPlayController3, IPlayController4 {

        protected static readonly Logger log = LogManager.GetCurrentClassLogger();
        private ВидеоКлиент.главнаяФорма главнаяФорма;
        private ВидеоКлиент.ПанельПроигрывателя панельПроигрывателя;

        /// <summary>
        /// Compiled out, argument and all, unless the PLAYERLOG symbol is defined.
        /// </summary>
        [Conditional("PLAYERLOG")]
        protected void log_Debug(string msg) {
            log.Debug(msg);
        }
        /**
         *  Установить панель проигрывателя
         * */
        public ВидеоКлиент.ПанельПроигрывателя ПанельПроигрывателя {
            // Assigning a panel subscribes to its StopForActiveX, which is what raises
            // PlayerStopped; there is no getter, and the panel members check the field for null
            // instead.
            set {
                панельПроигрывателя = value;
                панельПроигрывателя.StopForActiveX += new EventHandler(панельПроигрывателя_StopForActiveX);
            }
        }
        /// <summary>
        /// Конструктор PlayController
        /// </summary>
        public PlayController(ВидеоКлиент.главнаяФорма главнаяФорма) {
            this.главнаяФорма = главнаяФорма;
            // These two subscriptions are how a ЛогикаПлеера's direction, time and ready events
            // reach this class: настройкаПлеера attaches the handlers and расстройкаПлеера removes
            // them.
            главнаяФорма.НастройкаПлеера += new ВидеоКлиент.главнаяФорма.настроитьПлеерHandler(настройкаПлеера);
            главнаяФорма.РасстройкаПлеера += new ВидеоКлиент.главнаяФорма.настроитьПлеерHandler(расстройкаПлеера);
        }

        private void настройкаПлеера(ВидеоКлиент.Логика.ЛогикаПлеера логикаПлеера) {
            логикаПлеера.СменаНаправления += new ВидеоКлиент.Imp.ChangePlayDirectionHandler(логикаПлеера_СменаНаправления);
            логикаПлеера.СменаВремени += new ВидеоКлиент.Логика.ЛогикаПлеера.СменаВремениHandler(логикаПлеера_СменаВремени);
            логикаПлеера.ReadyToPlay += new ВидеоКлиент.Логика.ЛогикаПлеера.ReadyToPlayHandler(логикаПлеера_ReadyToPlay);
        }

        private void расстройкаПлеера(ВидеоКлиент.Логика.ЛогикаПлеера логикаПлеера) {
            // Removing new delegate instances detaches the handlers added in настройкаПлеера,
            // since delegates compare by target and method.
            логикаПлеера.СменаВремени -= new ВидеоКлиент.Логика.ЛогикаПлеера.СменаВремениHandler(логикаПлеера_СменаВремени);
            логикаПлеера.СменаНаправления -= new ВидеоКлиент.Imp.ChangePlayDirectionHandler(логикаПлеера_СменаНаправления);
            логикаПлеера.ReadyToPlay -= new ВидеоКлиент.Логика.ЛогикаПлеера.ReadyToPlayHandler(логикаПлеера_ReadyToPlay);
        }

        private void логикаПлеера_СменаНаправления(int direction) {
            if (PlayModeChaged != null) {
                // The direction is shifted by 3 to map onto PlayMode, so a direction of 0 is
                // reported as PlayMode value 3 and 1 as 4.
                PlayModeChaged((PlayMode)(direction + 3));
            }
        }

        /// <summary>
        /// Last time seen from СменаВремени; it starts at DateTime.MinValue, so any first time
        /// other than MinValue passes the duplicate check.
        /// </summary>
        private DateTime времяПлеера = DateTime.MinValue;

        private void логикаПлеера_СменаВремени(DateTime time) {
            if (времяПлеера == time)
                return;
            времяПлеера = time;
            if (PlayTimeChaged != null) {
                // Repeats of the same time are dropped above, but the value sent is read from the
                // panel slider's Время, not taken from the time argument.
                PlayTimeChaged(MiscUtils.toFileTimeUtc(панельПроигрывателя.Ползунок.Время));
            }
        }

        private void логикаПлеера_ReadyToPlay(bool ready) {
            if (ReadyToPlay != null) {
                ReadyToPlay(ready);
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController.
         *  */
        long IPlayController.PlayTime {
            // Reads the slider's current time; 0 is returned when no panel is attached.
            get {
                if (панельПроигрывателя != null)
                    return MiscUtils.toFileTimeUtc(панельПроигрывателя.Ползунок.Время);
                else
                    return 0;
            }
            set {
                if (панельПроигрывателя != null) {
                    // value is read as a UTC file time by DateTime.FromFileTimeUtc, which throws
                    // for out-of-range values here, on the caller's thread, before any
                    // marshalling.
                    DateTime time = DateTime.FromFileTimeUtc(value);
                    setPlaytimeInternal(time);
                }
            }
        }

        private delegate void setPlaytimeInternalInvoke(DateTime dateTime);

        /// <summary>
        /// From another thread this re-queues itself with BeginInvoke and returns at once. On the
        /// UI thread it stops playback, clears
        /// главнаяФорма.ВключенМеханизмПереходаКПоследнейЗаписи, then calls установитьДату, in that
        /// order. Being internal, it lets other classes in the assembly seek the same way.
        /// </summary>
        internal void setPlaytimeInternal(DateTime dateTime) {
            //Невозможно в основном потоке вызвать полуось
            if (панельПроигрывателя.InvokeRequired) {
                панельПроигрывателя.BeginInvoke(new setPlaytimeInternalInvoke(setPlaytimeInternal), dateTime);
            } else {
                панельПроигрывателя.stop();
                главнаяФорма.ВключенМеханизмПереходаКПоследнейЗаписи = false;
                панельПроигрывателя.установитьДату(dateTime);
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController.
         *  */
        void IPlayController.play() {
            if (панельПроигрывателя == null)
                return;
            // The queued delegate points at the interface method itself, so on the UI thread the
            // call takes the else branch. The click is simulated only when the panel is not
            // already playing, so repeated play calls have no further effect.
            if (панельПроигрывателя.InvokeRequired) {
                панельПроигрывателя.BeginInvoke(new ВидеоКлиент.Imp.NoArgsHandler((this as IPlayController).play));
            } else {
                if (!панельПроигрывателя.IsPlaying) {
                    панельПроигрывателя.PerformButtonPlayClick();
                }
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController.
         *  */
        void IPlayController.playBack() {
            if (панельПроигрывателя == null)
                return;
            // Same pattern as play, guarded by IsPlayingBack.
            if (панельПроигрывателя.InvokeRequired) {
                панельПроигрывателя.BeginInvoke(new ВидеоКлиент.Imp.NoArgsHandler((this as IPlayController).playBack));
            } else {
                if (!панельПроигрывателя.IsPlayingBack) {
                    панельПроигрывателя.PerformButtonPlayBackClick();
                }
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController.
         *  */
        void IPlayController.stop() {
            if (панельПроигрывателя == null)
                return;
            // Unlike play, this calls the panel's stop directly rather than simulating a button
            // click, and no playing state is checked.
            if (панельПроигрывателя.InvokeRequired) {
                панельПроигрывателя.BeginInvoke(new ВидеоКлиент.Imp.NoArgsHandler((this as IPlayController).stop));
            } else {
                панельПроигрывателя.stop();
            }
        }

        /**
         *  Событие является реализацией одноименного методо интерфейса IPlayController.
         * 
         *  Событие происходит, когда плеер останавливается по окончании записей.
         * */
        public event PlayerStoppedHandler PlayerStopped;

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController.
         *  */
        long IPlayController.BeginTime {
            get {
                if (панельПроигрывателя == null)
                    return 0;
                // Combines the date part of the slider's current time with the НачалоЗаписей
                // offset, so a slider time of 14:30 with an 8-hour offset yields 08:00 on the same
                // day. Any exception is swallowed and reported as 0, the same value as no panel.
                try {
                    DateTime time = панельПроигрывателя.Ползунок.Время;
                    time = time.Date;
                    return MiscUtils.toFileTimeUtc(time.Add(панельПроигрывателя.Ползунок.НачалоЗаписей));
                } catch (Exception) {
                }
                return 0;
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController.
         *  */
        long IPlayController.EndTime {
            get {
                if (панельПроигрывателя == null)
                    return 0;
                // Same construction as BeginTime using КонецЗаписей, so the end is computed
                // relative to the slider's current day.
                try {
                    DateTime time = панельПроигрывателя.Ползунок.Время;
                    time = time.Date;
                    return MiscUtils.toFileTimeUtc(time.Add(панельПроигрывателя.Ползунок.КонецЗаписей));
                } catch (Exception) {
                }
                return 0;
            }
        }

        private delegate long обходДнейКалендаряInvoke(bool поискНачала);

        /// <summary>
        /// Finds the earliest (поискНачала true) or latest date in the calendar's ПравильныеДни and
        /// returns its midnight as a file time. It blocks on Invoke from other threads because a
        /// result is needed. For days {5th, 2nd, 9th} the search for the beginning starts at
        /// DateTime.MaxValue and ends at the 2nd, while the search for the end starts at MinValue
        /// and ends at the 9th. A null or empty list gives 0.
        /// </summary>
        private long обходДнейКалендаря(bool поискНачала) {
            if (панельПроигрывателя == null)
                return 0;
            if (панельПроигрывателя.InvokeRequired) {
                return (long)панельПроигрывателя.Invoke(new обходДнейКалендаряInvoke(обходДнейКалендаря), поискНачала);
            } else {
                DateTime[] dateList = панельПроигрывателя.Календарь.ПравильныеДни;
                if (dateList == null || dateList.Length == 0) {
                    return 0;
                }
                DateTime result = поискНачала ? DateTime.MaxValue : DateTime.MinValue;
                foreach (DateTime item in dateList) {
                    if (поискНачала) {
                        if (item < result)
                            result = item;
                    } else {
                        if (item > result)
                            result = item;
                    }
                }
                return MiscUtils.toFileTimeUtc(result.Date);
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController.
         *  */
        long IPlayController.BeginDate {
            get {
                return обходДнейКалендаря(поискНачала: true);
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController.
         *  */
        long IPlayController.EndDate {
            get {
                return обходДнейКалендаря(поискНачала: false);
            }
        }

        /// <summary>
        /// Sender and event args are dropped, since PlayerStopped carries no arguments.
        /// </summary>
        private void панельПроигрывателя_StopForActiveX(Object sender, EventArgs e) {
            if (PlayerStopped != null) {
                PlayerStopped();
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController2.
         *  */
        long IPlayController2.PlayTime {
            // Each IPlayController2 member that also exists on IPlayController forwards to that
            // implementation through an interface cast, so both interfaces share one behaviour.
            get {
                return (this as IPlayController).PlayTime;
            }
            set {
                (this as IPlayController).PlayTime = value;
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController2.
         *  */
        void IPlayController2.play() {
            (this as IPlayController).play();
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController2.
         *  */
        void IPlayController2.playBack() {
            (this as IPlayController).playBack();
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController2.
         *  */
        void IPlayController2.stop() {
            (this as IPlayController).stop();
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController2.
         *  */
        long IPlayController2.BeginTime {
            get {
                return (this as IPlayController).BeginTime;
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController2.
         *  */
        long IPlayController2.EndTime {
            get {
                return (this as IPlayController).EndTime;
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController2.
         *  */
        long IPlayController2.BeginDate {
            get {
                return (this as IPlayController).BeginDate;
            }
        }

        /**
         *  Свойство является реализацией одноименного методо интерфейса IPlayController2.
         *  */
        long IPlayController2.EndDate {
            get {
                return (this as IPlayController).EndDate;
            }
        }

        /**
         *  Событие происходит при изменении режим воспроизведения записей
         * */
        public event PlayModeChagedHandler PlayModeChaged;

        /**
         *  Событие происходит при изменении текущее время на текущие моменты записи
         * */
        public event PlayTimeChagedHandler PlayTimeChaged;

        /**
         *  Событие происходит при получении списка дней с записями с сервера 
         * */
        public event DaysListRecievedHandler DaysListRecieved;

        /**
         *  Событие происходит при получении списка записей определенного дня с сервера 
         * */
        public event DayRecordsListRecievedHandler DayRecordsListRecieved;

        /// <summary>
        /// Forwarded unchanged from ЛогикаПлеера.ReadyToPlay while a player logic is attached.
        /// </summary>
        public event ReadyToPlayHandler ReadyToPlay;

        /// <summary>
        /// A non-NetAddress or unknown host gives InvalidHost, and a server known only as Offline
        /// gives ServerDisconnect. An online server whose player is not created yet gives
        /// InvalidCommand. Success means only that the request went out; the list arrives later
        /// through DaysListRecieved.
        /// </summary>
        ErrorCodes IPlayController2.GetDaysList(HOST host) {
            var serverAddress = DominationControlInternal.ToHost(host);
            if (serverAddress == null || !(serverAddress is Domination.Net.NetAddress))
                return ErrorCodes.InvalidHost;
            var server = главнаяФорма.ДиспетчерСерверов.найти((Domination.Net.NetAddress)serverAddress, ВидеоКлиент.Imp.СостоянияСерверов.Online) as ВидеоКлиент.Imp.Сервер;
            if (server == null) {
                // The Offline lookup runs only after the Online one fails, to tell a disconnected
                // server from an unknown host.
                var serverOffline = главнаяФорма.ДиспетчерСерверов.найти((Domination.Net.NetAddress)serverAddress, ВидеоКлиент.Imp.СостоянияСерверов.Offline);
                if (serverOffline == null) {
                    return ErrorCodes.InvalidHost;
                } else {
                    return ErrorCodes.ServerDisconnect;
                }
            }
            if (!server.ПлеерСоздан)
                return ErrorCodes.InvalidCommand;
            // A new receiver is made per request and not stored here; it holds its own server
            // reference and removes its handler once the reply comes.
            ПолучательDaysList получательDaysList = new ПолучательDaysList(this, server);
            получательDaysList.GetDaysList();
            return ErrorCodes.Success;
        }

        ErrorCodes IPlayController2.GetDayRecordsList(HOST host, Int64 day) {
            var serverAddress = DominationControlInternal.ToHost(host);
            if (serverAddress == null || !(serverAddress is Domination.Net.NetAddress))
                return ErrorCodes.InvalidHost;
            var server = главнаяФорма.ДиспетчерСерверов.найти((Domination.Net.NetAddress)serverAddress, ВидеоКлиент.Imp.СостоянияСерверов.Online) as ВидеоКлиент.Imp.Сервер;
            if (server == null) {
                var serverOffline = главнаяФорма.ДиспетчерСерверов.найти((Domination.Net.NetAddress)serverAddress, ВидеоКлиент.Imp.СостоянияСерверов.Offline);
                if (serverOffline == null) {
                    return ErrorCodes.InvalidHost;
                } else {
                    return ErrorCodes.ServerDisconnect;
                }
            }
            if (!server.ПлеерСоздан) 
                return ErrorCodes.InvalidCommand;
            // day is a UTC file time; it becomes a DateTime and then, via date2dayIndex, the index
            // that IPlayer.GetDayList takes.
            int dayIndex = ВидеоКлиент.utils.Convertors.ВремяConverter.date2dayIndex(DateTime.FromFileTimeUtc(day));
            ПолучательDayList получательDayList = new ПолучательDayList(this, server);
            получательDayList.GetDayList(dayIndex);
            return ErrorCodes.Success;
        }

        /// <summary>
        /// Receiver for one days-list request. GetDaysList subscribes before sending, so a reply
        /// cannot arrive unobserved, and the callback unsubscribes itself before notifying the
        /// controller, so only the first reply is handled.
        /// </summary>
        private class ПолучательDaysList {
            private ВидеоКлиент.Imp.Сервер сервер;
            private PlayController playController;

            public ПолучательDaysList(PlayController playController, ВидеоКлиент.Imp.Сервер сервер) {
                this.playController = playController;
                this.сервер = сервер;
            }

            public void GetDaysList() {
                (сервер.Плеер as ВидеоКлиент.Imp.IСерверПлеера).ПолучениеСпискаДнейСЗаписями += new OnDaysListCallback(Плеер_ПолучениеСпискаДнейСЗаписями);
                (сервер.Плеер as IPlayer).GetDaysList();
            }

            private void Плеер_ПолучениеСпискаДнейСЗаписями(IPlayer player) {
                (сервер.Плеер as ВидеоКлиент.Imp.IСерверПлеера).ПолучениеСпискаДнейСЗаписями -= new OnDaysListCallback(Плеер_ПолучениеСпискаДнейСЗаписями);
                playController.OnDaysListInvoke(player);
            }
        }

        /// <summary>
        /// Same one-shot pattern as ПолучательDaysList, for the records of a single day given by a
        /// day index.
        /// </summary>
        private class ПолучательDayList {
            private ВидеоКлиент.Imp.Сервер сервер;
            private PlayController playController;

            public ПолучательDayList(PlayController playController, ВидеоКлиент.Imp.Сервер сервер) {
                this.playController = playController;
                this.сервер = сервер;
            }

            public void GetDayList(int dayIndex) {
                (сервер.Плеер as ВидеоКлиент.Imp.IСерверПлеера).ПолучениеСпискаЗаписейДня += new OnDayListCallback(Плеер_ПолучениеСпискаЗаписейДня);
                (сервер.Плеер as IPlayer).GetDayList(dayIndex);
            }

            private void Плеер_ПолучениеСпискаЗаписейДня(IPlayer player) {
                (сервер.Плеер as ВидеоКлиент.Imp.IСерверПлеера).ПолучениеСпискаЗаписейДня -= new OnDayListCallback(Плеер_ПолучениеСпискаЗаписейДня);
                playController.OnDayListInvoke(player);
            }
        }

        /// <summary>
        /// Returns before touching the player when nobody listens. Otherwise it copies the days
        /// under the collection's read lock, so Count and the enumeration see the same contents and
        /// the array is filled exactly. Each record's Index is turned into a date by dayIndex2Date
        /// and then into a file time. The event is raised after the lock is released, with the host
        /// taken from the player's string form.
        /// </summary>
        private void OnDaysListInvoke(Clients.IPlayer player) {
            if (DaysListRecieved == null)
                return;
            Int64[] filetimes = null;
            packetParser.StorageItemRecordCollection daysList = player.DaysList;
            using (vi.ReadLock dataLock = vi.ReadLock.Lock(daysList.Lock)) {
                {
                    int i = 0;
                    filetimes = new Int64[daysList.Count];
                    foreach (packetParser.StorageItemRecord index in daysList) {
                        filetimes[i++] = MiscUtils.toFileTimeUtc(ВидеоКлиент.utils.Convertors.ВремяConverter.dayIndex2Date(index.Index));
                    }
                }
            }
            HOST remoteHost = new HOST((player.Host).ToString());
            DaysListRecieved(remoteHost, filetimes);
        }

        /// <summary>
        /// Same as OnDaysListInvoke, except each Index is a time index converted with
        /// timeIndex2time, giving one file time per record of the requested day.
        /// </summary>
        private void OnDayListInvoke(Clients.IPlayer player) {
            if (DayRecordsListRecieved == null)
                return;
            Int64[] filetimes = null;
            packetParser.StorageItemRecordCollection dayList = player.DayList;
            using (vi.ReadLock dataLock = vi.ReadLock.Lock(dayList.Lock)) {
                {
                    int i = 0;
                    filetimes = new Int64[dayList.Count];
                    foreach (packetParser.StorageItemRecord index in dayList) {
                        filetimes[i++] = MiscUtils.toFileTimeUtc(ВидеоКлиент.utils.Convertors.ВремяConverter.timeIndex2time(index.Index));
                    }
                }
            }
            HOST remoteHost = new HOST((player.Host).ToString());
            DayRecordsListRecieved(remoteHost, filetimes);
        }

        /// <summary>
        /// These public members let callers holding the class itself reach the explicit interface
        /// implementations; each forwards through a cast to IPlayController or IPlayController2.
        /// </summary>
        public long PlayTime {
            get {
                return (this as IPlayController).PlayTime;
            }
            set {
                (this as IPlayController).PlayTime = value;
            }
        }

        public void play() {
            (this as IPlayController).play();
        }

        public void playBack() {
            (this as IPlayController).playBack();
        }

        public void stop() {
            (this as IPlayController).stop();
        }

        public long BeginTime {
            get {
                return (this as IPlayController).BeginTime;
            }
        }

        public long EndTime {
            get {
                return (this as IPlayController).EndTime;
            }
        }

        public long BeginDate {
            get {
                return (this as IPlayController).BeginDate;
            }
        }

        public long EndDate {
            get {
                return (this as IPlayController).EndDate;
            }
        }

        public ErrorCodes GetDaysList(HOST host) {
            return (this as IPlayController2).GetDaysList(host);
        }

        public ErrorCodes GetDayRecordsList(HOST host, Int64 day) {
            return (this as IPlayController2).GetDayRecordsList(host, day);
        }

        public void setSkipFrame(int skipFrames) {
        }

        /// <summary>
        /// The step size goes to the panel's setSkipSec; with no panel the value is discarded
        /// rather than kept for later.
        /// </summary>
        public void setSkipTime(int skipTime) {
            if (панельПроигрывателя != null) {
                панельПроигрывателя.setSkipSec(skipTime);
            }
        }

        /// <summary>
        /// These four step methods simulate the panel's button clicks on the caller's thread,
        /// without the InvokeRequired check used by play and stop.
        /// </summary>
        public void playFrameForward() {
            if (панельПроигрывателя != null) {
                панельПроигрывателя.PerformButtonFrameForwardClick();
            }
        }

        public void playFrameBackward() {
            if (панельПроигрывателя != null) {
                панельПроигрывателя.PerformButtonFrameBackClick();
            }
        }

        public void playTimeForward() {
            if (панельПроигрывателя != null) {
                панельПроигрывателя.PerformButtonSecForwardClick();
            }
        }

        public void playTimeBackward() {
            if (панельПроигрывателя != null) {
                панельПроигрывателя.PerformButtonSecBackClick();
            }
        }

        /// <summary>
        /// Reads 1 when no panel is attached; writes are dropped in that case and otherwise go to
        /// the panel on the caller's thread.
        /// </summary>
        public int PlaySpeed {
            get {
                if (панельПроигрывателя != null)
                    return панельПроигрывателя.СкоростьПроигрывателя;
                else
                    return 1;
            }
            set {
                if (панельПроигрывателя != null) {
                    панельПроигрывателя.СкоростьПроигрывателя = value;
                }
            }
        }
    }
}
