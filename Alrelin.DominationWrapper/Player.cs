using Domination;

using NLog;

namespace Alrelin.DominationWrapper
{
    /// <summary>
    /// Raised on an automatic stop; disconnected is true only when the stop came from a camera
    /// disconnect, not from reaching the stop time.
    /// </summary>
    public delegate void PlayStopedHandler(System.DateTime time, bool disconnected);
    /// <summary>
    /// Receives the player time already converted from UTC file time.
    /// </summary>
    public delegate void TimeChangedHandler(System.DateTime time);
    /// <summary>
    /// Carries the earliest and latest value of a received list; for an empty list these are
    /// DateTime.MaxValue and DateTime.MinValue.
    /// </summary>
    public delegate void PlayerDaysListRecievedHandler(HOST host, System.DateTime minTime, System.DateTime maxTime);

    public interface IPlayer
    {
        void AddCam(HOST host, int camIndex, int speed);
        void RefuseCam(HOST host, int camIndex);
        void StartPlay(int speed, System.DateTime startTime, System.DateTime stopTime);
        void Play();
        void StopPlay();
        event PlayStopedHandler AutomaticStop;
        System.DateTime PlayerTime { get; set; }
        event TimeChangedHandler PlayTimeChanged;
        void GetDaysList(HOST host);
        void GetTimeList(HOST host, System.DateTime time);
        event PlayerDaysListRecievedHandler DaysListRecieved;
        event PlayerDaysListRecievedHandler TimeListReceived;
    }

    /// <summary>
    /// Drives the control's player so that it plays from a start time up to a stop time, moving
    /// across day boundaries and stopping on its own at the stop time or when a camera disconnects.
    /// </summary>
    public class Player : IPlayer
    {
        private const bool BOOL_REALTIME = false;
        /// <summary>
        /// Width of the window after midnight, in minutes, in which a stop is treated as being at
        /// the start of its own day and not the end of the previous one.
        /// </summary>
        private const int INT_CRITICAL_MINUTES = 5;
        /// <summary>
        /// Домеиновый плеер
        /// </summary>
        private IPlayController4 _player;
        /// <summary>
        /// Подписка на камеры
        /// </summary>
        private ISubscriber _subscr;
        /// <summary>
        /// Скорость воспроизведения плеера, которая была до начала воспроизведения, выставленная таймингорм.
        /// </summary>
        private int _prevPlaySpeed;
        /// <summary>
        /// "Таймер остановки" плеера. Ключ события TimeChangedHandler. Может накапливаться хлам. Использовать в 
        /// связке с _needPlayStop.
        /// </summary>
        private long _stopTime;  // Накапливает хлам.
        /// <summary>
        /// Время предыдущей автоматической остановки плеера.
        /// </summary>
        private System.DateTime _previousStopTime;
        /// <summary>
        /// Время, на которое плеер был переведён при последнем переходе на другой день.
        /// </summary>
        private System.DateTime _previousJumpTime;
        /// <summary>
        /// Признак того что нужно остановить плеер. Остаётся true, начиная с того момента как событие TimeChangedHandler
        /// определило необходимость остановки, и до вызова метода StartPlay(...).
        /// </summary>
        private bool _needPlayStop;
        /// <summary>
        /// Признак того что в результате отказа от камер остановка плеера была вызвана в связи с тем, что
        /// не осталось камер. Остаётся true только в случае если плеер был остановлен в результате отказа от камер, 
        /// а не потому что не осталось дней для воспроизведения
        /// </summary>
        private bool _connectionLost;
        /// <summary>
        /// Блокиратор моделей для всех методов класса, кроме обработчиков событий плеера.
        /// </summary>
        private Alrelin.AppFramework.Core.Lock.NamedObject _syncRoot;
        
        /// <summary>
        /// Событие автоматической остановки плеера по достижении отсечки.
        /// </summary>
        public event PlayStopedHandler AutomaticStop;
        /// <summary>
        /// Событие генерируемое плеером постоянно в процессе воспроизведения.
        /// </summary>
        public event TimeChangedHandler PlayTimeChanged;
        /// <summary>
        /// Событие генерируемое плеером после вызова GetDaysList.
        /// </summary>
        public event PlayerDaysListRecievedHandler DaysListRecieved;
        ///<summary>
        ///Событие генерируемое плеером после вызова GetTimeList
        ///</summary>
        public event PlayerDaysListRecievedHandler TimeListReceived;

        /// <summary>
        /// Для логгирования.
        /// </summary>
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Subscribes to the player and subscriber events at once, so handlers may run before the
        /// first StartPlay; _stopTime starts at the maximum so no automatic stop fires until then.
        /// </summary>
        public Player(ISubscriber subscriber, IPlayController4 player)
        {
            _syncRoot = new Alrelin.AppFramework.Core.Lock.NamedObject("Синхронизация плеера");
            // DateTime.MaxValue as UTC file time is the "no stop time" value; every time the
            // player reports is below it.
            _stopTime = System.DateTime.MaxValue.ToFileTimeUtc();
            
            _player = player;
            _player.PlayTimeChaged += _player_PlayTimeChaged;
            _player.PlayModeChaged += _player_PlayModeChaged;
            _player.DaysListRecieved += _player_DaysListRecieved;
            _player.DayRecordsListRecieved += _player_DayRecordsListRecieved;

            _subscr = subscriber;
            _subscr.CameraDisconnected += _imageSubscr_CameraDisconnected;
        }

        /// <summary>
        /// Pairs a host with a camera index.
        /// </summary>
        private struct Camera
        {
            public HOST host;
            public int cam;

            public Camera(HOST host, int cam)
            {
                this.host = host;
                this.cam = cam;
            }
        }

        /// <summary>
        /// Добавить камеру на панели плеера.
        /// </summary>
        /// <param name="host">хост пользователя</param>
        /// <param name="camIndex">номер камеры (индекс)</param>
        /// <param name="speed">скорость видеопотока</param>
        public void AddCam(HOST host, int camIndex, int speed)
        {
            using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
            {
                _subscr.AddCam(host, camIndex, speed);
            }
        }

        /// <summary>
        /// Отказаться от камеры.
        /// </summary>
        /// <param name="host">Хост камеры</param>
        /// <param name="camIndex">Номер камеры</param>
        public void RefuseCam(HOST host, int camIndex)
        {
            using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
            {
                _subscr.RefuseCam(host, camIndex);
            }
        }

        /// <summary>
        /// Начать воспроизведение плеера.
        /// </summary>
        /// <param name="speed">скорость воспроизведения</param>
        /// <param name="startTime">время начала поспроизведения</param>
        /// <param name="stopTime">время окончания периода воспроизведения</param>
        public void StartPlay(int speed, System.DateTime startTime, System.DateTime stopTime)
        {
            using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
            {
                // All stop state is reset before the player is moved and started, so the events
                // raised by setting PlayerTime and calling play() see the new period and not the
                // previous one.
                _stopTime = stopTime.ToFileTimeUtc();
                // MinValue never matches a real stop time, so the first stop in the new period
                // cannot count as a repeated one.
                _previousStopTime = System.DateTime.MinValue;
                _previousJumpTime = System.DateTime.MinValue;
                _needPlayStop = false;
                _connectionLost = false;
                PlayerTime = startTime;

                // The current speed is saved so StopPlayInternal can put it back when playback
                // ends.
                _prevPlaySpeed = _player.PlaySpeed;
                _player.PlaySpeed = speed;
                _player.play();
            }
        }

        /// <summary>
        /// Возобновить воспроизведение, если оно стоит на паузе.
        /// </summary>
        public void Play()
        {
            // No lock is taken and no stop state is reset, so after an automatic stop the old
            // period stays finished until StartPlay is called.
            _player.play();
        }

        /// <summary>
        /// Остановить воспроизведение. Время воспроизведения не сбрасывается.
        /// </summary>
        public void StopPlay()
        {
            StopPlayInternal(true);
        }

        /// <summary>
        /// Остановить воспроизведение.
        /// </summary>
        /// <param name="needStopPlayer">true если нужно вызвать stop(), иначе false</param>
        private void StopPlayInternal(bool needStopPlayer)
        {
            using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
            {
                // Stays true until the next StartPlay; it keeps the stop handlers from restarting
                // playback or reporting the stop twice.
                _needPlayStop = true;
                if (needStopPlayer)
                {
                    _player.stop();
                }
                // Восстановит скорость воспроизведения.
                _player.PlaySpeed = _prevPlaySpeed;

                // Clears the stop time so that later time ticks cannot fire another automatic
                // stop.
                _stopTime = System.DateTime.MaxValue.ToFileTimeUtc();
            }
        }

        /// <summary>
        /// Вернуть или установить текущее время плеера.
        /// </summary>
        public System.DateTime PlayerTime
        {
            // Converts on every read; FromFileTimeUtc can throw ArgumentOutOfRangeException when
            // the value is out of range, which the play-mode handler catches.
            get
            {
                return System.DateTime.FromFileTimeUtc(_player.PlayTime);
            }
            set
            {
                using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
                {
                    _player.PlayTime = value.ToFileTimeUtc();
                }
            }
        }

        /// <summary>
        /// Обработчик отказа от камеры. Может отработать в момент автоматической остановки плеера. 
        /// </summary>
        /// <param name="camHost">хост отключённой камеры</param>
        /// <param name="camIndex">номер отключённой камеры</param>
        private void _imageSubscr_CameraDisconnected(HOST camHost, int camIndex)
        {
            // Takes the same lock as StopPlayInternal and PlayerTime; the lock is entered again on
            // the same thread in those calls, so it must allow re-entry.
            using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
            {
                // A disconnect that arrives after a stop is already in progress is ignored, so
                // AutomaticStop is raised once per period.
                if (!_needPlayStop)
                {
                    _connectionLost = true;
                    StopPlayInternal(true);
                    OnAutomaticStop(PlayerTime);
                }
            }
        }

        /// <summary>
        /// Реакция на измение времени плеера.
        /// </summary>
        /// <param name="time">Текущее время плеера.</param>
        private void _player_PlayTimeChaged(long time)
        {
            // PlayTimeChanged handlers run while the lock is held.
            using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
            {
                System.DateTime dt = System.DateTime.FromFileTimeUtc(time);
                
                if (PlayTimeChanged != null)
                {
                    PlayTimeChanged(dt);
                }

                // Both values are UTC file times, so they are compared as plain longs; after a
                // stop _stopTime is at the maximum, so this stays false until the next StartPlay.
                if (_stopTime <= time)
                {
                    StopPlayInternal(true);
                    OnAutomaticStop(dt);
                }
            }
        }

        /// <summary>
        /// Обработка автоматической остановки плеера.
        /// </summary>
        /// <param name="time"></param>
        private void OnAutomaticStop(System.DateTime time)
        {
            if (AutomaticStop != null)
            {
                AutomaticStop(time, _connectionLost);
            }
        }

        /// <summary>
        /// Вызывается после каждой автоматической остановки плеера. В случае если плеер 
        /// дошел до конца дня запаускает его. Однако если день еще есть, но камера уже не доютступна (подключена к другому 
        /// просмотрщику какому-то) таймер остановки не сработает - а его отмена предусмотрена в StopPlayInternal.
        /// Также страховка от случаев когда запись для дня на диске есть но день в таблице записей не помечен.
        /// </summary>
        /// <param name="playMode"></param>
        private void _player_PlayModeChaged(Domination.PlayMode playMode)
        {
            // The player stops on its own at the end of each recorded day; this handler moves it
            // to the next day and starts it again until the stop time is reached.
            using (Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncRoot))
            {
                System.DateTime nowTime;
                try
                {
                    nowTime = PlayerTime;
                }
                catch (System.ArgumentOutOfRangeException e)
                {
                    Logger.Error(e, "Перехвачено неожиданное исключение при изменении состояния плеера");
                    return;
                }

                // Only stop transitions are handled; other modes are ignored.
                if (playMode == Domination.PlayMode.Stop)
                {
                    // The same stop reported twice means the jump to the next day did not advance,
                    // so playback is ended here and not restarted in a loop.
                    if (_previousStopTime == nowTime) // Если два раза подряд обработчику переданы одни и те же данные.
                    {
                        StopPlayInternal(false);
                        OnAutomaticStop(nowTime);
                        return;
                    }

                    // Runs after the repeat check, so a repeated stop is still reported even after
                    // a stop was requested.
                    if (_needPlayStop)
                    {
                        return;
                    }

                    System.DateTime newTime;
                    System.DateTime criticalTime = nowTime.Date.AddMinutes(INT_CRITICAL_MINUTES);
                    // A stop within the first minutes of a day counts as belonging to that day.
                    // For example, a stop at 00:03 gives day 00:00 and a stop at 14:20 gives the
                    // next day's 00:00.
                    if (nowTime <= criticalTime) // (По ошибке в домене отсечка смещается на INT_CRITICAL_MINUTES минут влево.)
                    {
                        // If the last jump already landed on this midnight and the player stopped
                        // there again, it moves to the next day so it does not stay stuck.
                        if (_previousJumpTime == nowTime.Date)
                        {
                            newTime = nowTime.Date.AddDays(1);
                        }
                        else
                        {
                            newTime = nowTime.Date;
                            // The target is earlier than the previous stop, so playback would go
                            // back in time; AutomaticStop is raised here and playback ends.
                            if (newTime < _previousStopTime)
                            {
                                StopPlayInternal(false);
                                OnAutomaticStop(_previousStopTime);
                                return;
                            }
                        }
                    }
                    else
                    {
                        newTime = nowTime.Date.AddDays(1);
                    }

                    // The next day is started only if it begins before the stop time; otherwise
                    // the period ends on the day boundary.
                    if (newTime.ToFileTimeUtc() < _stopTime)
                    {
                        PlayerTime = newTime;
                        _player.play();
                        // The time the player stopped at is saved, not newTime, so the checks
                        // above can spot a repeated stop at the same point.
                        _previousStopTime = nowTime;
                        _previousJumpTime = newTime;
                    }
                    else
                    {
                        StopPlayInternal(false);
                        OnAutomaticStop(newTime);
                    }
                }
            }
        }

        /// <summary>
        /// <para>
        /// Запросить интервал доступных для воспроизведения дней архива на указанном видеорегистраторе.
        /// </para>
        /// <para>
        /// Возвращает результат работы функции асинхронно с помощью события DaysListRecieved.
        /// </para>
        /// </summary>
        /// <param name="host">Хост видеорегистратора</param>
        public void GetDaysList (HOST host)
        {
            _player.GetDaysList(host);
        }


        /// <summary>
        /// The answer comes back later through TimeListReceived and holds only the earliest and
        /// latest record time of that day.
        /// </summary>
        public void GetTimeList(HOST host, System.DateTime time)
        {
            _player.GetDayRecordsList(host, time.ToFileTimeUtc());
        }

        /// <summary>
        /// Обработчик результатов вызова GetDaysList.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="daysList"></param>
        private void _player_DaysListRecieved(HOST host, long[] daysList)
        {
            if (daysList != null)
            {
                System.DateTime min = System.DateTime.MaxValue;
                System.DateTime max = System.DateTime.MinValue;
                foreach (long v in daysList)
                {
                    // FromFileTimeUtc can throw on out-of-range values; nothing catches it here.
                    System.DateTime dt = System.DateTime.FromFileTimeUtc(v);
                    if (dt > max)
                    {
                        max = dt;
                    }

                    if (dt < min)
                    {
                        min = dt;
                    }
                }
                if (DaysListRecieved != null) 
                {
                    DaysListRecieved(host, min, max);
                }
            }
        }

        private void _player_DayRecordsListRecieved(HOST host, long[] dayRecordsList)
        {
            if (dayRecordsList != null)
            {
                System.DateTime min = System.DateTime.MaxValue;
                System.DateTime max = System.DateTime.MinValue;
                foreach (long v in dayRecordsList)
                {
                    System.DateTime dt = System.DateTime.FromFileTimeUtc(v);
                    if (dt > max)
                    {
                        max = dt;
                    }

                    if (dt < min)
                    {
                        min = dt;
                    }
                }

                // Unlike the days list, an empty record list raises no event, because min stays
                // MaxValue.
                if (TimeListReceived != null && min != System.DateTime.MaxValue)
                    TimeListReceived(host, min, max);
            }
        }
    }
}
