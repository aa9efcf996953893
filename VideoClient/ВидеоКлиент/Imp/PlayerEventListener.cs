/*
 * Connects a playback panel's buttons and scrollbar to the list of archive players held by the
 * TPlayerList base. Each handler sets a direction through Play: 3 or -3 for playing, 2 or -2 for
 * second steps, 1 or -1 for frame steps, 0 for stop. It also decides whether queued sound is kept,
 * through отброситьЗвук and the sound-clearing callback. Add and Remove hook or unhook a player's
 * position callback and forward its day-list events to this object's events. A player's position
 * report either pushes the frame at that time to the decoders, or, once all players are stopped,
 * announces direction 0 and the final position, and in autoplay first moves on to the next
 * recorded day. Player-list reads use the base's read lock, and Add and Remove also hold this
 * object's syncRoot.
 */
using Clients;
using Connections;
using Decoders;
using packetParser;
using System;
using System.Collections;
using System.Windows.Forms;
using vi;
using Domination.Net;

namespace ВидеоКлиент.Imp
{
    public class PlayerEventListener : TPlayerList, IPlayerListener
    {
        /// <summary>
        /// Raised only through the плеер_ forwarding handlers below, which Add attaches to each
        /// player.
        /// </summary>
        public event OnDayListCallback ПолучениеСпискаЗаписейДня;
        public event OnDaysListCallback ПолучениеСпискаДнейСЗаписями;

        public PlayerEventListener(ПанельПроигрывателя панельПроигрывателя,
            Action<bool> звук_ClearBuffer,
            DecodersManager decodersManager, ILogSystem logSystem)
            : base("PlayerEventListener", decodersManager, logSystem)
        {
            this.панельПроигрывателя = панельПроигрывателя;
            this.звук_ClearBuffer = звук_ClearBuffer;
        }


        /// <summary>
        /// Set by reverse play, the step commands and a stop outside autoplay. Cleared by forward
        /// play and by seeking during playback. Only this class writes it.
        /// </summary>
        public bool отброситьЗвук { get; private set; }

        /// <summary>
        /// Source and packet type of the sound chosen for playback, both 0 until set. After
        /// БудемВоспроизводитьЗвук(-1, ptNone), ВоспроизводимЗвук is true only for that same pair.
        /// </summary>
        int воспроизводимыйЗвук_source;
        EPacketType воспроизводимыйЗвук_packetType;
        public bool ВоспроизводимЗвук(int source, EPacketType packetType)
        {
            return воспроизводимыйЗвук_source == source && воспроизводимыйЗвук_packetType == packetType;
        }
        public void БудемВоспроизводитьЗвук(int source, EPacketType packetType)
        {
            воспроизводимыйЗвук_source = source;
            воспроизводимыйЗвук_packetType = packetType;
        }

        readonly ПанельПроигрывателя панельПроигрывателя;
        readonly Action<bool> звук_ClearBuffer;

        readonly NamedObject syncRoot = new NamedObject("PlayerEventListener.SyncRoot");
        public NamedObject SyncRoot { get { return syncRoot; } }

        public event ChangePlayDirectionHandler ChangePlayDirection;

        /// <summary>
        /// Raises ChangePlayDirection on the calling thread, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected override void OnChangeDirection(int direction)
        {
            if (ChangePlayDirection != null)
                ChangePlayDirection(direction);
        }

        /// <summary>
        /// Speed saved by отключитьКонтрольСкорости. 0 means nothing is saved.
        /// </summary>
        int староеЗначениеСкорости;

        bool откладыватьПосылкуФильров;
        /// <summary>
        /// The stored value is copied to each player Add brings in later. The setter also pushes it
        /// to every current player under a read lock.
        /// </summary>
        public bool ОткладыватьПосылкуФильров
        {
            get
            {
                return откладыватьПосылкуФильров;
            }
            set
            {
                откладыватьПосылкуФильров = value;
                using (ReadLock.Lock(players_SyncRoot))
                    foreach (IPlayer плеер in _players)
                        плеер.ОткладыватьПосылкуФильров = откладыватьПосылкуФильров;
            }
        }

        /// <summary>
        /// True only if every listed player is ready. An empty list counts as ready.
        /// </summary>
        public bool ReadyToPlay
        {
            get
            {
                using (ReadLock.Lock(players_SyncRoot))
                    foreach (IPlayer плеер in _players)
                        if (!плеер.ReadyToPlay)
                            return false;
                return true;
            }
        }

        /// <summary>
        /// How many players are driven (the export panel needs at least one).
        /// </summary>
        public int Count
        {
            get
            {
                using (ReadLock.Lock(players_SyncRoot))
                    return _players.Count;
            }
        }

        /// <summary>
        /// Matches hosts with ==. The first match is cast with "as", so it gives null if that
        /// player is not an IПлеер, just as when there is no match.
        /// </summary>
        public IПлеер найтиПлеер(Host host)
        {
            using (ReadLock.Lock(players_SyncRoot))
                foreach (IPlayer плеер in _players)
                    if (плеер.Host == host)
                        return плеер as IПлеер;

            return null;
        }

        /// <summary>
        /// Base cleanup runs first, then Play(0) goes out while the players are still listed, then
        /// the list is cleared, the client list freed and the base aborted. Clearing the three
        /// events last means no subscriber is called or kept referenced afterwards.
        /// </summary>
        public void Done()
        {
            base.Done();
            Play(0);
            using (WriteLock.Lock(players_SyncRoot))
                _players.Clear();
            FreeClientList();
            Abort();

            ПолучениеСпискаЗаписейДня = null;
            ПолучениеСпискаДнейСЗаписями = null;
            ChangePlayDirection = null;
        }

        /// <summary>
        /// Scrollbar handler. With Direction 0 it only seeks, so the frame at the new point can be
        /// shown. During playback it saves the direction, stops, seeks and resumes. For example,
        /// playing at 3 and dragging to 5000 gives stop, Rewind(5000), then Play(3). The sound
        /// choice is then reset, sound is kept and the buffer cleared, overriding whatever stop
        /// set.
        /// </summary>
        public void перемотка(object sender, ScrollEventArgs e)
        {
            if (Direction == 0)
            { // надо показать картинку и позиционироваться
                Rewind(e.NewValue);
                return;
            }

            sbyte direction = Direction;
            stop(this, false);
            Rewind(e.NewValue);
            Play(direction);
            БудемВоспроизводитьЗвук(-1, EPacketType.ptNone);
            отброситьЗвук = false;
            звук_ClearBuffer(false);
        }
        /// <summary>
        /// Forward play resets the sound choice, keeps sound and clears queued sound, so sound from
        /// before the command is not played.
        /// </summary>
        public void play(object sender, EventArgs e)
        {
            Play(3);
            БудемВоспроизводитьЗвук(-1, EPacketType.ptNone);
            отброситьЗвук = false;
            звук_ClearBuffer(false);
        }

        /// <summary>
        /// Reverse play discards sound, and the buffer is cleared so nothing queued keeps playing.
        /// </summary>
        public void playBack(object sender, EventArgs e)
        {
            Play(-3);
            отброситьЗвук = true;
            звук_ClearBuffer(false);
        }

        /// <summary>
        /// In autoplay the sound state is left as it is. Otherwise sound is discarded and the
        /// buffer cleared.
        /// </summary>
        public void stop(object sender, bool isUserCommand)
        {
            Play(0);
            if (!autoplay)
            {
                отброситьЗвук = true;
                звук_ClearBuffer(false);
            }
        }

        /// <summary>
        /// The step handlers set отброситьЗвук but, unlike play and stop, leave the sound buffer
        /// untouched.
        /// </summary>
        public void СекНазад(object sender, EventArgs e)
        {
            отброситьЗвук = true;
            Play(-2);
        }

        public void СекВперёд(object sender, EventArgs e)
        {
            отброситьЗвук = true;
            Play(2);
        }

        public void КадрНазад(object sender, EventArgs e)
        {
            отброситьЗвук = true;
            Play(-1);
        }

        public void КадрВперёд(object sender, EventArgs e)
        {
            отброситьЗвук = true;
            Play(1);
        }

        /// <summary>
        /// sender must be a ПанельПроигрывателя. Any other sender makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public void измененаСкорость(object sender, EventArgs e)
        {
            Speed = ((ПанельПроигрывателя)sender).СкоростьПроигрывателя;
        }

        /// <summary>
        /// Pairs with включитьКонтрольСкорости, which restores the saved speed only when it is
        /// non-zero and then clears it.
        /// </summary>
        public void отключитьКонтрольСкорости()
        {
            староеЗначениеСкорости = Speed;
            Speed = 0;
        }

        public void включитьКонтрольСкорости()
        {
            if (староеЗначениеСкорости != 0)
            {
                Speed = староеЗначениеСкорости;
                староеЗначениеСкорости = 0;
            }
        }

        public void измененоЧислоСекунд(int skipSecs)
        {
            SetSkipSec(skipSecs);
            SetFilter();
        }


        /// <summary>
        /// Position callback from a player. The client is the player itself when it is a TClient,
        /// or the TClient inside a Плеер. Any other player is ignored.
        /// </summary>
        void player_OnPlayerPosCallback(IPlayer player, int pos)
        {
            TClient tClient = null;
            if (player is TClient)
                tClient = (TClient)player;
            else if (player is Плеер)
                tClient = ((Плеер)player).TClient;

            if (tClient == null)
                return;

            // For a non-zero position with decoding on, the output buffer is captured, its header
            // set to speed 0 and time pos, and LastFrameTime set to pos times 1000. For example,
            // pos 1200 gives LastFrameTime 1200000. If AddClient refuses the client, the capture
            // is released so the buffer is not left held.
            if (pos != 0)
            {
                if (tClient.NeedDecode)
                {
                    tClient.OutBuffer.Capture("PlayerEventListener.player_OnPlayerPosCallback("
                        + player + ", " + pos + ")");
                    tClient.OutBuffer.ImageHeader.speed = 0;
                    tClient.OutBuffer.ImageHeader.time = (uint)pos;
                    tClient.LastFrameTime = pos * 1000L;
                    if (!AddClient(tClient, NullDecoder.Instance))
                        tClient.OutBuffer.Release("PlayerEventListener.player_OnPlayerPosCallback("
                            + player + ", " + pos + ") !AddClient()");
                }
                return;
            }

            // Position 0 outside autoplay clears LastFrameTime.
            if (!autoplay)
                tClient.LastFrameTime = 0;

            if (Math.Abs(Direction) < 3) // это уже проигрывание,
                // а визуализация позиции от работы во время проигрывания игнорируется
                return;

            // Same capture-and-release pairing as above, without changing the header time or
            // speed.
            if (tClient.NeedDecode)
            {
                tClient.OutBuffer.Capture("PlayerEventListener.player_OnPlayerPosCallback("
                    + player + ", " + pos + ")");
                if (!AddClient(tClient, NullDecoder.Instance))
                    tClient.OutBuffer.Release("PlayerEventListener.player_OnPlayerPosCallback("
                        + player + ", " + pos + ") !AddClient()");
            }

            // In autoplay the reporting player is moved to the next day with records, if there is
            // one.
            if (autoplay)
            {
                перейтиНаДругойДень(player);
            }

            // Direction 0 and the position are announced only when no listed player is in a state
            // other than Stop.
            bool stop = true;
            using (ReadLock.Lock(players_SyncRoot))
                foreach (IPlayer 
                    iPlayer in _players)
                    if (iPlayer.СостояниеПлеера != СостояниеПлеераEnum.Stop)
                    {
                        stop = false;
                        break;
                    }
            if (!stop)
                return;

            OnChangeDirection(0);
            OnPosChanged(pos);
        }

        /// <summary>
        /// Scans the player's DaysList, under that list's lock, for the smallest day index above
        /// the current day. For example, current day 10 with days 8, 12 and 15 picks 12. If one is
        /// found, the player seeks to that day's time index and plays. With no later day, nothing
        /// changes and false is returned. The player must implement ITimeService, or the cast
        /// throws.
        /// </summary>
        private bool перейтиНаДругойДень(IPlayer player)
        {
            int курит = ВидеоКлиент.utils.Convertors.ВремяConverter.date2dayIndex(((ITimeService)player).Now.Date);
            int near = Int32.MaxValue;
            bool есть = false;
            using (ReadLock.Lock(player.DaysList.Lock))
                foreach (StorageItemRecord шо in player.DaysList)
                    if (шо.Index > курит && шо.Index < near)
                    {
                        near = шо.Index;
                        есть = true;
                    }
            if (есть)
            {
                int time = ВидеоКлиент.utils.Convertors.ВремяConverter.time2timeIndex(
                    ВидеоКлиент.utils.Convertors.ВремяConverter.dayIndex2Date(near));
                player.Rewind(time);
                player.Play(ProtectedConsts.COMMAND_PLAY, false);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Duplicate adds are ignored. The player must also be an IPlayer, or the cast throws.
        /// Subscriptions are made under syncRoot. Record viewing is switched on and the deferral
        /// flag copied after the lock is released.
        /// </summary>
        public void Add(IПлеер плеер)
        {
            using (TimedLock.Lock(syncRoot))
            {
                if (Contains(плеер))
                    return;
                AddPlayer(плеер);
                ((IPlayer)плеер).OnPlayerPosCallback += new OnPosCallback(player_OnPlayerPosCallback);
                // Forwards to this hub's events as they are when the player reports, so handlers
                // added to them later are reached too.
                плеер.ПолучениеСпискаЗаписейДня += плеер_ПолучениеСпискаЗаписейДня;
                плеер.ПолучениеСпискаДнейСЗаписями += плеер_ПолучениеСпискаДнейСЗаписями;
            }
            плеер.включитьПросмотрЗаписи(false);
            (плеер).ОткладыватьПосылкуФильров = откладыватьПосылкуФильров;
        }

        /// <summary>
        /// Mirrors Add: unknown players are ignored and handlers are removed under the lock.
        /// Unsubscribing with a new OnPosCallback works because delegates for the same method and
        /// target compare equal. Record viewing is switched off outside the lock.
        /// </summary>
        public void Remove(IПлеер плеер)
        {
            using (TimedLock.Lock(syncRoot))
            {
                if (!Contains(плеер))
                    return;
                RemovePlayer(плеер);
                ((IPlayer)плеер).OnPlayerPosCallback -= new OnPosCallback(player_OnPlayerPosCallback);
                плеер.ПолучениеСпискаЗаписейДня -= плеер_ПолучениеСпискаЗаписейДня;
                плеер.ПолучениеСпискаДнейСЗаписями -= плеер_ПолучениеСпискаДнейСЗаписями;
            }
            плеер.выключитьПросмотрЗаписи();
        }

        /// <summary>
        /// The event is copied to a local first, so a handler removed on another thread between the
        /// check and the call cannot lead to a null invocation.
        /// </summary>
        void плеер_ПолучениеСпискаЗаписейДня(IPlayer player)
        {
            var h = ПолучениеСпискаЗаписейДня;
            if (h != null)
                h(player);
        }

        void плеер_ПолучениеСпискаДнейСЗаписями(IPlayer player)
        {
            var h = ПолучениеСпискаДнейСЗаписями;
            if (h != null)
                h(player);
        }

        #region IPlayerListener Members

        /// <summary>
        /// The IPlayerListener members from here on only forward to the base members of the same
        /// name.
        /// </summary>
        ICollection IPlayerListener.Players
        {
            get { return Players; }
        }

        sbyte IPlayerListener.Direction
        {
            get { return Direction; }
        }

        bool IPlayerListener.БылиВоспроизведения
        {
            get
            {
                return БылиВоспроизведения;
            }
        }

        void IPlayerListener.FreeClientList()
        {
            FreeClientList();
        }

        #endregion

        #region IPlayerListener Members


        bool IPlayerListener.IsEmpty
        {
            get { return base.IsEmpty; }
        }

        void IPlayerListener.GetDayList(int dayIndex)
        {
            GetDayList(dayIndex);
        }

        #endregion

        #region IPlayerListener Members


        void IPlayerListener.Rewind(int timepos)
        {
            Rewind(timepos);
        }

        #endregion

        #region IPlayerListener Members


        /// <summary>
        /// Subscriptions go straight to the base TimeChanged event, so a handler must be removed
        /// with the same delegate it was added with.
        /// </summary>
        event Action<uint> IPlayerListener.TimeChanged
        {
            add
            {
                TimeChanged += value;
            }
            remove
            {
                TimeChanged -= value;
            }
        }

        #endregion
    }
}
