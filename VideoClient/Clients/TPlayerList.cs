/*
 * Paces playback from several recording players so their frames come out in timestamp order and at
 * the chosen speed. Stream clients queue frames through AddClient or AddClientAsync. A dedicated
 * output thread running CheckOutput waits until every stopped player has a frame queued, picks the
 * earliest frame (forward) or latest (backward), and delays it by CalcPlayDelay against a
 * wall-clock anchor. It then hands the frame to OnImageOutputCallback or to the HW and log
 * handlers. Play(0) starts a timed flush on a WinForms timer during which frames are dropped; a
 * rewind or direction requested meanwhile is applied when it ends. The shared play time is
 * recomputed from output frames and published through TimeChanged and OnPos.
 */
namespace Clients
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using System.Threading;
	using System.Windows.Forms;
	using System.Diagnostics;

	using commonUtils;
	using vi;
	using Decoders;
	using Connections;
	using Utils;
	using packetParser;


	using NLog;
	public class TPlayerList : IOutputManager
	{
		#region Logging

		protected static readonly Logger log = LogManager.GetCurrentClassLogger();

		[Conditional("PLAYERSLOG")]
		internal static void log_Debug(string msg)
		{
			log.Debug( msg );
		}

		#endregion Logging

		public event Action<IDecoder, IStreamClient> OnImageOutputCallback;

		/// <summary>
		/// One entry per stream client, pairing it with the decoder of its frame; guarded by
		/// ClientList_SyncRoot, and a client can be queued again only after its previous entry is
		/// removed.
		/// </summary>
		ClientWithDecoderCollection	ClientList = new ClientWithDecoderCollection();
		protected List<IPlayer>		_players = new List<IPlayer>();

		private TrackedThread OutputThread;

		protected NamedObject			ClientList_SyncRoot;
		/// <summary>
		/// Read lock for walking _players, write lock for adding or removing; where both locks are
		/// held at once, this one is taken first.
		/// </summary>
		protected NamedReaderWriterLock	players_SyncRoot;

		/// <summary>
		/// Wakes the output thread early: set on new clients, play and autoplay changes and Abort,
		/// and it also ends a pacing wait so a newly queued earlier frame is reconsidered.
		/// </summary>
		AutoResetEvent NewClientEvent;

		private int FSpeed;
		public int Speed
		{
			get
			{
				return FSpeed;
			}
			// Lowering a positive speed, e.g. 4 to 2, is deferred: players get a frame-down
			// counter and FSpeed changes only once the _check method finds no stopped player still
			// counting. Raising it, or any change from zero or below, applies at once and cancels
			// a pending deferral. Players get the new PlaySpeed immediately either way, and the
			// pacing anchor is reset.
			set
			{
				if ((FSpeed > 0) && (FSpeed > value))
				{
					отложеннаяУстановкаСкоростиВоспроизведения( value );
				}
				else
				{
					отложеннаяУстановкаСкоростиВоспроизведения_active = false;
					FSpeed = value;
				}

				using (ReadLock.Lock( players_SyncRoot ))
				{
					foreach (IPlayer player in _players)
					{
						player.PlaySpeed = value;
					}
				}

				syncOutputTimeNeeded = true;
			}
		}

		/// <summary>
		/// Longest pacing wait in ms; a longer computed gap is replaced by TimagapForJerk (divided
		/// by speed when above 1).
		/// </summary>
		public const int WaitOutputLimitMsDefault = 4000;

		public const int TimagapForJerk = 1000;
		private int waitOutputLimitMs = WaitOutputLimitMsDefault;

		protected System.Windows.Forms.Timer таймерВыкачиванияМусора = new System.Windows.Forms.Timer();

		public event Action<bool> SetWaitCursor;
		protected bool autoplay = false;

		public bool Autoplay
		{
			set
			{
				autoplay = value;
				// With autoplay, gaps up to 300000 ms are waited out in full; the event wakes the
				// output thread so it recomputes its delay with the new limit.
				waitOutputLimitMs = value ? 300000 : WaitOutputLimitMsDefault;
				NewClientEvent.Set();
			}
		}

		int skipsec = 0,
			skipframes = 0,
			new_timepos = -1;

		sbyte FDirection = 0,
			new_play_direction = 0,
			prevDirection = 0;
			
		public int SkipSec { get { return skipsec; } }
		public int SkipFrames { get { return skipframes; } }
		public sbyte Direction { get { return FDirection; } }

		/// <summary>
		/// Flush timeouts in timer ticks; at the 100 ms interval set in the constructor, 20 ticks
		/// is 2 s and 50 ticks is 5 s, the longer one used when any player has sound selected.
		/// </summary>
		public const int таймАутВыкачиванияМусораБезЗвука = 20;
		public const int таймАутВыкачиванияМусораСоЗвуком = 50;

		public bool ProcessDecodedClients
		{
			get;
			set;
		}
		/// <summary>
		/// True while a SkipFrameRequest handler is attached; Output then only updates the play
		/// time and drops the frames the handler asks to skip.
		/// </summary>
		public bool ПрогоняемНедекодированные
		{
			get
			{
				return SkipFrameRequest != null;
			}
		}

		public bool Enabled;

		private IDecodersManager decodersManager;
		protected ILogSystem logSystem;

		public TPlayerList( string name, IDecodersManager decodersManager, ILogSystem logSystem )
		{
			ClientList_SyncRoot = new NamedObject( name + ".ClientList_SyncRoot" );
			players_SyncRoot = new NamedReaderWriterLock( name + ".players_SyncRoot", false );

			this.decodersManager = decodersManager;
			this.logSystem = logSystem;

			Enabled = true;
			NewClientEvent = new AutoResetEvent( false );
			// The thread runs CheckOutput until Abort clears Enabled.
			OutputThread = new TrackedThread( CheckOutput, name, ThreadPriority.Highest );
			OutputThread.Start();

			таймерВыкачиванияМусора.Enabled = false;
			таймерВыкачиванияМусора.Interval = 100;
			таймерВыкачиванияМусора.Tick += 
				new EventHandler(таймерВыкачиванияМусора_Tick);
			ProcessDecodedClients = true;
		}

		public void Done()
		{
			TimeChanged = null;
			if (SetWaitCursor != null)
			{
				SetWaitCursor( false );
				SetWaitCursor = null;
			}
		}

		/// <summary>
		/// Arms the deferred speed change; the stored value is committed by the _check method on
		/// the output thread.
		/// </summary>
		private void отложеннаяУстановкаСкоростиВоспроизведения( int speed )
		{
			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					player.SetFrameDownCounter();
				}
			}

			отложеннаяУстановкаСкоростиВоспроизведения_value = speed;
			отложеннаяУстановкаСкоростиВоспроизведения_active = true;
		}

		private int отложеннаяУстановкаСкоростиВоспроизведения_value = 0;
		private bool отложеннаяУстановкаСкоростиВоспроизведения_active = false;

		private void отложеннаяУстановкаСкоростиВоспроизведения_check()
		{
			if (!отложеннаяУстановкаСкоростиВоспроизведения_active)
			{
				return;
			}

			// Stays true unless some stopped player still counts frames down; only then is the
			// stored speed committed, with a new pacing anchor.
			bool всеПлеерыЗаморожены = true;
			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					if ((player.СостояниеПлеера == СостояниеПлеераEnum.Stop) && (player.FrameDownCounter > 0))
					{
						всеПлеерыЗаморожены = false;
						break;
					}
				}
			}

			if (всеПлеерыЗаморожены)
			{
				syncOutputTimeNeeded = true;
				FSpeed = отложеннаяУстановкаСкоростиВоспроизведения_value;
				отложеннаяУстановкаСкоростиВоспроизведения_active = false;
			}
		}

		/// <summary>
		/// A player joins with the list's current skip seconds and speed and a cleared time
		/// context, so its first frame counts as a new time.
		/// </summary>
		public void AddPlayer( IPlayer player )
		{
			using (WriteLock.Lock( players_SyncRoot ))
			{
				player.OutputManager = this;
				player.SetSkipSec( skipsec );
				player.PlaySpeed = Speed;
				player.PlayerListContext.Reset();
				_players.Add( player );
			}			
		}

		/// <summary>
		/// After detaching, frames queued by clients of the same host are dropped: for clients
		/// holding a frame, the OutBuffer is released only for synchronized decoders and the
		/// decoded buffer is marked read, and every entry of that host is removed. A clone is
		/// walked so entries can be removed inside the loop.
		/// </summary>
		public void RemovePlayer( IPlayer player )
		{
			using (WriteLock.Lock( players_SyncRoot ))
			{
				if (!Contains( player ))
				{
					return;
				}
				_players.Remove( player );
				player.OutputManager = player;
			}

			using (TimedLock.Lock( ClientList_SyncRoot ))
			{
				foreach (ClientWithDecoderCollection.ClientWithDecoder pair in 
					ClientList.Clone()
				)
				{
					IStreamClient client = pair.client;

					if (client.Host != player.Host)
					{
						continue;
					}

					if (client.LastFrameTime > 0)
					{
						if (pair.decoder.IsSynchronized)
						{
							client.OutBuffer_Release( 
								"PlayerList.RemovePlayer(" + player + ")"
							);
						}
						client.OutDecodedBuffer.setReaded( "PlayerList.RemovePlayer(" + player + ")" );
					}

					ClientList.Remove( client );
				}
			}
		}

		public bool Contains(IPlayer player)
		{
			return _players.Contains( player );
		}

		/// <summary>
		/// Returns a copy, so callers can enumerate it while players are added or removed.
		/// </summary>
		public ICollection Players
		{
			get
			{
				return new List<IPlayer>( _players );
			}
		}

		public bool IsEmpty
		{
			get
			{
				return (_players.Count == 0);
			}
		}

		/// <summary>
		/// Empties the queue of clients holding a frame (LastFrameTime above 0); entries without
		/// one stay. While clients are accepted and an image callback exists, pending frames are
		/// still delivered, with position packets moving the time. Otherwise each player's position
		/// is set to its frame time and the buffers are released as in отбросить.
		/// </summary>
		public void FreeClientList()
		{
			using (TimedLock.Lock( ClientList_SyncRoot ))
			{
				foreach (ClientWithDecoderCollection.ClientWithDecoder clientWithDecoder in
					ClientList.Clone()
				)
				{
					IStreamClient client = clientWithDecoder.client;

					// For a ClientDataMemento the player is its OriginalClient; otherwise the
					// client itself may be the player.
					var player = 
						client is ClientDataMemento 
							?
						((ClientDataMemento) client).OriginalClient as IPlayer
							:
						client as IPlayer;

					if (client.LastFrameTime > 0)
					{
						EPacketType	packetType = client.OutBuffer_PacketType;

						var imageHeader = client.OutBuffer_ImageHeaderCopy;

						if (!IgnoreClients && (OnImageOutputCallback != null))
						{
							if (packetType == EPacketType.ptPlayerPos)
							{
								OnPlayerListPos( client, imageHeader.time );
							}
							else
							{
								рассчитатьСобственноеВремя( client, imageHeader.time );
								OnImageOutputCallback( clientWithDecoder.decoder, client );
							}
						}
						else
						{
							if (player != null)
							{
								player.ПозицияПлеера = imageHeader.time;
							}

							if (clientWithDecoder.decoder.IsSynchronized)
							{
								client.OutBuffer_Release( "PlayerList.FreeClientList()" );
							}
							client.OutDecodedBuffer.setReaded( "PlayerList.FreeClientList" );
						}

						ClientList.Remove( client );
					}
				}
			}
		}

		/// <summary>
		/// Stored so players added later get the same value.
		/// </summary>
		public void SetSkipSec( int skipsec )
		{
			this.skipsec = skipsec;
			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					player.SetSkipSec( skipsec );
				}
			}
		}
		public void SetFilter()
		{
			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					player.SetFilter();
				}
			}
		}

		protected int таймАутВыкачиванияМусора = таймАутВыкачиванияМусораБезЗвука;
		/// <summary>
		/// Playing players switch to ВыкачиваемМусор, IgnoreClients makes arriving and queued
		/// frames be dropped, a pending rewind and direction are cleared, and the timer finishes
		/// the flush in таймерВыкачиванияМусора_Tick.
		/// </summary>
		private void запуститьПроцедуруВыкачиванияМусора()
		{
			if (SetWaitCursor != null)
			{
				SetWaitCursor( true );
			}

			bool всеПлеерыБезЗвука = true;
			using (ReadLock.Lock( players_SyncRoot ))
			{
				// a playing player's server sends on until the flush's end rewinds it: what comes meanwhile is dropped, and not
				// acknowledged (the server would send on as fast as it is dropped)
				foreach (IPlayer player in _players)
					if (player.СостояниеПлеера == СостояниеПлеераEnum.Play)
						player.СостояниеПлеера = СостояниеПлеераEnum.ВыкачиваемМусор;
				foreach (IPlayer player in _players)
				{
					// Channels 0 to 129 are scanned, those from 128 up flagged by the second
					// AudioChannel argument; one selected channel on any player picks the longer
					// timeout.
					for (int channel = 0; channel < 130; channel++)
					{
						if (player.SoundSelected( new AudioChannel( channel, channel >= 128 ) ))
						{
							всеПлеерыБезЗвука = false;
							break;
						}
					}
					if (!всеПлеерыБезЗвука)
					{
						break;
					}
				}
			}

			таймАутВыкачиванияМусора = всеПлеерыБезЗвука ? таймАутВыкачиванияМусораБезЗвука : таймАутВыкачиванияМусораСоЗвуком;

			IgnoreClients = true;
			new_play_direction = 0;
			new_timepos        = -1;
			tick_counter       = 0;
			таймерВыкачиванияМусора.Start();
		}

		private void очиститьДекодеры()
		{
			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					if (player.Decoders != null)
					{
						player.Decoders.PlayerDecoders_Clear();
					}
				}
			}
		}

		/// <summary>
		/// A zero on either side means no time is known yet, and that player is left where it is.
		/// </summary>
		public void синхронизироватьПлеера()
		{
			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					if ((player.ПозицияПлеера > 0) &&
						(PlayTime              > 0) &&
						(player.ПозицияПлеера != PlayTime)
						)
					{
						player.Rewind( (int) PlayTime );
					}
				}
			}
		}

		public event Action<uint> TimeChanged;

		/// <summary>
		/// TimeChanged fires only when the value actually changes.
		/// </summary>
		private void установитьСобственноеВремя( uint time )
		{
			if (_собственноеВремя != time)
			{
				_собственноеВремя = time;
				if (TimeChanged != null) TimeChanged( _собственноеВремя );
			}
		}

		/// <summary>
		/// While the frame's own player is stopped too (a step, a stop), the shared play time
		/// follows the stopped players. The first nonzero time is taken, then the latest one going
		/// forward or the earliest going backward. A frame of a playing player, or no stopped
		/// player giving a time, uses the client's last frame time divided by 1000: a player that
		/// stopped during play (at its record's end, or with nothing after the time set) holds no
		/// time for the others.
		/// </summary>
		private void рассчитатьСобственноеВремя( IStreamClient client, uint time )
		{
			IPlayer currentPlayer = 
				client is ClientDataMemento 
					?
				((ClientDataMemento) client).OriginalClient as IPlayer
					:
				client as IPlayer;

			if (currentPlayer == null)
			{
				return;
			}

			// A repeat of the time this player last reported changes nothing.
			if (currentPlayer.PlayerListContext.time == time)
			{
				return;
			}

			currentPlayer.PlayerListContext.time = time;

			uint? new_собственноеВремя = null;
			// Going forward with stopped players at 5000, 7000 and 6000 the result is 7000; going
			// backward it is 5000, with zero times skipped. With the direction now 0, the previous
			// one decides.
			if (currentPlayer.СостояниеПлеера == СостояниеПлеераEnum.Stop)
			using(ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					if (player.СостояниеПлеера == СостояниеПлеераEnum.Stop)
					{
						if (new_собственноеВремя == null && 
							player.PlayerListContext.time != 0
							)
						{
							new_собственноеВремя = player.PlayerListContext.time;
						}
						else
						{
							int playDirection = Direction;
							if (playDirection == 0)
								playDirection = prevDirection;
							if (playDirection > 0)
							{
								new_собственноеВремя = Math.Max( new_собственноеВремя ?? 0, player.PlayerListContext.time );
							}
							else if (playDirection < 0 && player.PlayerListContext.time != 0)
							{
								new_собственноеВремя = Math.Min( new_собственноеВремя ?? uint.MaxValue, player.PlayerListContext.time );
							}
						}
					}
				}
			}

			if (new_собственноеВремя == null)
			{
				new_собственноеВремя = (uint) (client.LastFrameTime / 1000L);
			}
			установитьСобственноеВремя( new_собственноеВремя.Value );
		}

		private uint _собственноеВремя;
		public uint PlayTime
		{
			get
			{
				return _собственноеВремя;
			}
		}

		public event EventHandler PlayCallback;
		private void OnPlayCallback()
		{
			if (PlayCallback != null)
			{
				PlayCallback( this, EventArgs.Empty );
			}
		}

		private bool былиВоспроизведения;
		public bool БылиВоспроизведения
		{
			get
			{
				return былиВоспроизведения;
			}
		}

		/// <summary>
		/// Direction 0 stops, a non-zero magnitude below 3 steps and 3 plays, the sign giving the
		/// way. During a flush the request is only stored, and the tick handler replays it only for
		/// a magnitude of 3 or more.
		/// </summary>
		public void Play( sbyte direction )
		{
			if (таймерВыкачиванияМусора.Enabled)
			{
				new_play_direction = direction;
				return;
			}

			new_play_direction = 0;

			if (direction != 0)
			{
				былиВоспроизведения = true;
				OnPlayCallback();
			}

			if (direction == 0)
			{
				if (!autoplay)
				{
					запуститьПроцедуруВыкачиванияМусора();
					decodersManager.IgnoreClients = true;
					очиститьДекодеры();
				}
			}
			else
			{
				// A step while playing goes from the time shown, as play after a stop does (the players have got ahead of it).
				if (Math.Abs( direction ) < 3 && Math.Abs( FDirection ) == 3)
					синхронизироватьПлеера();
				IgnoreClients = false;
				decodersManager.IgnoreClients = false;
			}

			// Outside autoplay every change drops the pacing anchor and flushes queued frames, so
			// the new direction starts from fresh frames.
			if (!autoplay)
			{
				syncPoint_FrameTime = 0;
				FreeClientList();
			}
			NewClientEvent.Set();

			using (TimedLock.Lock( ClientList_SyncRoot ))
			{
				// prevDirection keeps the direction before the change, used by
				// рассчитатьСобственноеВремя once stopped.
				if (FDirection != direction)
				{
					prevDirection = FDirection;
					FDirection = direction;
				}
			}

			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					player.Play( direction, false );

					if (player.Decoders != null && !autoplay )
					{
						player.Decoders.PlayerDecoders_Clear();
					}
				}
			}

			OnChangeDirection( direction );
		}

		public void NewClientEvent_Set()
		{
			NewClientEvent.Set();
		}

		/// <summary>
		/// Only players whose direction differs are touched; each is first rewound to PlayTime when
		/// both positions are known and differ, so it resumes level with the others.
		/// </summary>
		public void ReplayPlayers( sbyte direction )
		{
			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					if (player.Direction != direction)
					{
						if ((player.ПозицияПлеера > 0) &&
							(PlayTime              > 0) &&
							(player.ПозицияПлеера != PlayTime)
							)
						{
							player.Rewind((int)PlayTime);
						}
						player.Play( direction, false );					
					}
				}
			}
		}

		protected virtual void OnChangeDirection( int direction )
		{
		}

		public void GetDaysList()
		{
			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					player.GetDaysList();
				}
			}
		}

		public void GetDayList( int day_index )
		{
			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					player.GetDayList( day_index );
				}
			}
		}

		/// <summary>
		/// During a flush the position is kept for the tick handler, which applies it only when
		/// above 0. Otherwise every player seeks with its time context reset, queued frames are
		/// flushed, and PlayTime is set at once instead of waiting for a frame.
		/// </summary>
		public void Rewind(int timepos)
		{
			if (таймерВыкачиванияМусора.Enabled)
			{
				new_timepos = timepos;
				return;
			}

			OnPlayCallback();
			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					player.Rewind( timepos );
					player.PlayerListContext.Reset();
				}
			}
			FreeClientList();
			установитьСобственноеВремя( (uint) timepos );
		}

		/// <summary>
		/// Polls every 1 ms until the client's previous frame has left the queue, then queues the
		/// new one. Returns false while clients are ignored, leaving the buffers to the caller.
		/// </summary>
		public bool AddClient(IStreamClient client, IDecoder decoder)
		{
			while (true)
			{
				if (IgnoreClients)
				{
					return false;
				}

				using (TimedLock.Lock( ClientList_SyncRoot ))
				{
					if (!ClientList.Contains( client ))
					{
						ClientList.Add( client, decoder );
						NewClientEvent.Set();
						return true;
					}
				}
				Thread.Sleep( 1 );
			}
		}

		/// <summary>
		/// Never waits: while clients are ignored it drops the frame itself and reports true; if
		/// the client still has a frame queued, it returns false without touching the buffers.
		/// </summary>
		public bool AddClientAsync(IStreamClient client, IDecoder decoder)
		{
			if (IgnoreClients)
			{
				if (decoder.IsSynchronized)
				{
					client.OutBuffer_Release( "PlayerList.AddClientAsync IgnoreClients = true" );
				}
				client.OutDecodedBuffer.setReaded( "PlayerList.AddClientAsync IgnoreClients = true" );
				return true;
			}

			using (TimedLock.Lock( ClientList_SyncRoot ))
			{
				if (!ClientList.Contains( client ))
				{
					prevLastFrameTime = client.LastFrameTime;
					ClientList.Add( client, decoder );
					NewClientEvent.Set();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The output loop tests Enabled at its top, so setting the event lets it leave without
		/// waiting out its timeout.
		/// </summary>
		public void Abort()
		{
			OnPos = null;
			Enabled = false;
			NewClientEvent.Set();
		}

		public event ScrollEventHandler OnPos;
		protected void OnPosChanged(int pos)
		{
			if (OnPos != null)
				OnPos( this, new ScrollEventArgs( ScrollEventType.EndScroll, pos ) );
		}

		protected bool IgnoreClients;

		/// <summary>
		/// A position packet carries no image: it moves the play time, frees its OutBuffer and
		/// reports PlayTime to OnPos subscribers.
		/// </summary>
		protected void OnPlayerListPos(IStreamClient client, UInt32 time)
		{
			рассчитатьСобственноеВремя( client, time );

			client.OutBuffer_Release( 
				"PlayerList.OnPlayerListPos(" + client + ")"
			);

			OnPosChanged( (int) PlayTime );
		}

		/// <summary>
		/// Takes a frame already removed from the queue. HW and log packets update the time and go
		/// to the client's own handlers, releasing the OutBuffer for synchronized decoders. Other
		/// packets go to OnPlayerListPos, or to OnImageOutputCallback after the time update.
		/// </summary>
		private void Output(ClientWithDecoderCollection.ClientWithDecoder clientWithDecoder, int play_delay)
		{
			if (IgnoreClients)
			{
				отбросить( clientWithDecoder );
				return;
			}

			IStreamClient client = clientWithDecoder.client;

			var imageHeader = client.OutBuffer_ImageHeaderCopy;

			if (SkipFrameRequest != null)
			{
				рассчитатьСобственноеВремя( client, imageHeader.time );

				if (SkipFrameRequest( clientWithDecoder.client ))
				{
					отбросить( clientWithDecoder );
				}
				return;
			}

			IDecoder decoder = clientWithDecoder.decoder;

			EPacketType	packetType = client.OutBuffer_PacketType;
			switch (packetType)
			{
				case EPacketType.ptHW:
				{
					рассчитатьСобственноеВремя( client, imageHeader.time );

					((IOutputManager) client).OnHWevent( client );
					if (decoder.IsSynchronized)
					{
						client.OutBuffer_Release( 
							"PlayerList.Output("+ client + ", packetType == EPacketType.ptHW)"
						);
					}
				} break;

				case EPacketType.ptLog:
				{
					рассчитатьСобственноеВремя( client, imageHeader.time );

					((IOutputManager) client).OnLogEvent( client );
					if (decoder.IsSynchronized)
					{
						client.OutBuffer_Release( 
							"PlayerList.Output(" + client + ", packetType == EPacketType.ptLog)"
						);
					}
				} break;

				default:
				{
					if (OnImageOutputCallback != null)
					{
						if (packetType == EPacketType.ptPlayerPos)
						{
							OnPlayerListPos( client, imageHeader.time );
							break;
						}
						else
						{
							рассчитатьСобственноеВремя( client, imageHeader.time );
							OnImageOutputCallback( decoder, client );
						}
					}
				} break;
			}
		}

		/// <summary>
		/// The OutBuffer is released only when the decoder is synchronized; the decoded buffer is
		/// always marked read.
		/// </summary>
		private void отбросить( ClientWithDecoderCollection.ClientWithDecoder clientWithDecoder )
		{
			IStreamClient client = clientWithDecoder.client;
			IDecoder decoder = clientWithDecoder.decoder;

			EPacketType	packetType = client.OutBuffer_PacketType;

			if (decoder.IsSynchronized)
			{
				client.OutBuffer_Release( 
					"PlayerList.отбросить(" + client + ")"
				);
			}
			client.OutDecodedBuffer.setReaded( "PlayerList.отбросить" );
		}

		/// <summary>
		/// Caller holds ClientList_SyncRoot. Sets NextFrameTime to the lowest timestamp going
		/// forward (starting from Int64.MaxValue) or the highest going backward (starting from 1).
		/// Video and sound use the decoded buffer's time when ProcessDecodedClients is set, other
		/// packets use LastFrameTime. With a strict comparison, forward times 1200, 1100, 1100 pick
		/// the second entry. While clients are ignored, the first entry is returned unsorted.
		/// </summary>
		private void findFirstPlayer(out ClientWithDecoderCollection.ClientWithDecoder clientWithDecoder, Boolean forward)
		{
			clientWithDecoder = null;

			if (ClientList.Count <= 0)
			{
				return;
			}

			if (IgnoreClients)
			{
				clientWithDecoder = ClientList.First;
				return;
			}

			NextFrameTime = forward ? Int64.MaxValue : 1;

			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("findFirstPlayer():");
				foreach (ClientWithDecoderCollection.ClientWithDecoder pair in
					ClientList
				)
				{
					IStreamClient client = pair.client;

					if (client.LastFrameTime > 0)
					{
						EPacketType	packetType = client.OutBuffer_PacketType;

						long timestamp = 
							(ProcessDecodedClients && (
							 packetType.IsVideo() || 
							 packetType.IsSound()
							)
							) 
								? 
							client.OutDecodedBuffer.TimeStampMs : client.LastFrameTime;

						sb.Append( '\t' );
						if ((forward && timestamp < NextFrameTime) ||		// forward
							(!forward && timestamp > NextFrameTime))		// backward
						{
							NextFrameTime = timestamp;
							clientWithDecoder = pair;
							sb.Append( "-> " );
						}				
						else
						{
							sb.Append( "   " );
						}
						sb.Append( 
							pair.client +
							"  source = " + pair.client.OutBuffer_ImageHeaderCopy.source + 
							" time = " + TimeConverter.timeIndexMs2time( timestamp ).ToString( "dd.MM.yyyy HH\\:mm\\:ss\\,fff" )
							);
					}
				}
			}
		}

		/// <summary>
		/// False while some stopped player, or under autoplay one whose last AddFile is at most 5.5
		/// minutes old, has nothing queued from its host; waiting here keeps the next chosen frame
		/// from overtaking one that player has yet to deliver.
		/// </summary>
		private bool пришлиДанныеСоВсехПлееров()
		{
			using (ReadLock.Lock( players_SyncRoot ))
			{
				foreach (IPlayer player in _players)
				{
					if ((player.СостояниеПлеера == СостояниеПлеераEnum.Stop) ||
						(autoplay && !(player.ПрошлоВремениСПредыдущегоAddFile > TimeSpan.FromMinutes(5.5)))
					)
					{
						bool playerIsFinded = false;
						using (TimedLock.Lock( ClientList_SyncRoot ))
						{
							foreach (ClientWithDecoderCollection.ClientWithDecoder clientWithDecoder in
								ClientList
							)
							{
								if (player.Host == clientWithDecoder.client.Host)
								{
									playerIsFinded = true;
									break;
								}
							}
						}
						if (!playerIsFinded)
						{
							return false;
						}
					}
				}
			}

			return true;
		}

		private void CheckOutput( InvokationList invokationList )
		{
			while (Enabled)
			{
				invokationList.Process();

				// Steps and stops (magnitude below 3) skip the wait for all players.
				bool scanMode = Math.Abs( FDirection ) < 3;

				отложеннаяУстановкаСкоростиВоспроизведения_check();

				if (
					(ClientList.Count == 0) 
						||
					!(пришлиДанныеСоВсехПлееров() || IgnoreClients | scanMode)
					)
				{
					// Nothing ready: recheck at least every 400 ms.
					NewClientEvent.WaitOne( 400, false );
					continue;
				}

				bool forward = FDirection > 0;
				ClientWithDecoderCollection.ClientWithDecoder playClientWithDecoder;
				using (TimedLock.Lock( ClientList_SyncRoot ))
				{
					findFirstPlayer( 
						out playClientWithDecoder,
						forward
					);
				}
				if (playClientWithDecoder == null)
				{
					// No queued client holds a frame: retry after 10 ms.
					NewClientEvent.WaitOne( 10, false );
					continue;
				}

				EPacketType	packetType = 
					playClientWithDecoder.client.OutBuffer_PacketType;
				// A null from DetectNeedDecode counts as needing decode, so only an explicit false
				// in the camera mask bypasses pacing.
				if (!(DetectNeedDecode(playClientWithDecoder) ?? true) ||
					FSpeed == 0 ||											// please wait
					IgnoreClients ||
					(packetType == EPacketType.ptPlayerPos) ||
					packetType.IsSound()
					)
				{
					using (TimedLock.Lock( ClientList_SyncRoot ))
					{
						ClientList.Remove( playClientWithDecoder.client );
					}
					Output( playClientWithDecoder, 0 );
					continue;
				}

				int play_delay = CalcPlayDelay();
				bool signaled = false;
				// A set event ends the wait early and the loop reselects, since a newly queued
				// frame may come first.
				if (play_delay > 0)
					signaled = NewClientEvent.WaitOne( play_delay, false );
				if (!signaled && play_delay >= 0)
				{
					using (TimedLock.Lock( ClientList_SyncRoot ))
					{
						ClientList.Remove( playClientWithDecoder.client );
					}

					// The first frame after a resync becomes the anchor: its timestamp paired with
					// the tick count when it is shown.
					if (syncOutputTimeNeeded)
					{
						syncPoint_FrameTime = NextFrameTime;
						syncPoint_EnvTime = Environment.TickCount;
						syncOutputTimeNeeded = false;
					}

					Output( playClientWithDecoder, play_delay );
				}
			}
		}

		/// <summary>
		/// Looks up the player by host and reads its per-camera mask at the frame's source index;
		/// null when no player matches or the index falls outside the mask.
		/// </summary>
		private bool? DetectNeedDecode(ClientWithDecoderCollection.ClientWithDecoder clientWithDecoder)
		{
			IPlayer player;
			using (ReadLock.Lock(players_SyncRoot))
			{
				player = _players.Find(p => p.Host == clientWithDecoder.client.Host);
			}
			if (player == null)
				return null;
			var camIndex = clientWithDecoder.client.OutBuffer_ImageHeaderCopy.source;
			var camNeedDecodeMask = player.CamNeedDecodeMask;
			if (camIndex < 0 || camIndex >= camNeedDecodeMask.Length)
				return null;
			return camNeedDecodeMask[camIndex];
		}

		private long prevLastFrameTime;
		private long syncPoint_FrameTime;
		private long NextFrameTime;
		private int syncPoint_EnvTime;
		private bool syncOutputTimeNeeded = false;
		/// <summary>
		/// Delay in ms for the frame at NextFrameTime: the timestamp gap to the anchor scaled by
		/// speed, minus wall time since the anchor. At speed 2, a frame 1000 ms past the anchor
		/// with 300 ms elapsed gives 1000/2 − 300 = 200. Speed −2 doubles the gap to 2000 instead.
		/// Only directions ±3 have a gap, so steps get 0.
		/// </summary>
		private int CalcPlayDelay()
		{
			int timeOut = 0;

			// No anchor yet: output now and let CheckOutput anchor on this frame.
			if (syncPoint_FrameTime == 0 || syncOutputTimeNeeded)
			{
				syncOutputTimeNeeded = true;
				return 0;
			}

			int realGapTimeMs;

			// compute gaps in time between frames (ms)
			unchecked {
				// unchecked keeps the difference right across TickCount wrapping.
				realGapTimeMs = Environment.TickCount - syncPoint_EnvTime;
			}

			// compute gaps in frame timestamps
			int frameGapTimeMs = 0;
			if (FDirection == +3)
			{
				frameGapTimeMs = (int) Math.Max( NextFrameTime - syncPoint_FrameTime, 0 );
			}
			else if (FDirection == -3)
			{
				frameGapTimeMs = (int) Math.Max( syncPoint_FrameTime - NextFrameTime, 0 );
			}

			if (FSpeed == 0)
			{
				return 0;
			}

			if (FSpeed < 0)
			{
				frameGapTimeMs = frameGapTimeMs * (-FSpeed);
			}
			else
			{
				frameGapTimeMs /= FSpeed;
			}
			if (frameGapTimeMs > realGapTimeMs)
			{
				timeOut = frameGapTimeMs - realGapTimeMs;
			}
			else if (frameGapTimeMs < realGapTimeMs)
			{
				// Output is behind: the next frame re-anchors instead of rushing to catch up.
				syncOutputTimeNeeded = true;
			}

			// At speed 4 an over-long gap becomes 1000/4 = 250 ms, and the next frame re-anchors.
			if (timeOut > waitOutputLimitMs)
			{
				syncOutputTimeNeeded = true;
				timeOut = ((FSpeed > 1) ? TimagapForJerk / FSpeed : TimagapForJerk);
			}

			return timeOut;
		}

		private int tick_counter = 0;
		/// <summary>
		/// Each tick is 100 ms. Before the timeout it waits while any player is not stopped. At the
		/// timeout, or once all have stopped, it forces Stop, flushes the queue while clients are
		/// still ignored (releasing buffers), and clears decoders. It then applies the stored
		/// rewind or resyncs, and replays a stored direction of magnitude 3 or more, which clears
		/// IgnoreClients.
		/// </summary>
		private void таймерВыкачиванияМусора_Tick(object sender, EventArgs e)
		{
			tick_counter++;
			if (tick_counter < таймАутВыкачиванияМусора)
			{
				foreach (IPlayer player in _players)
				{
					if (player.СостояниеПлеера != СостояниеПлеераEnum.Stop)
					{
						return;
					}
				}
			}

			foreach (IPlayer player in _players)
			{
				player.СостояниеПлеера = СостояниеПлеераEnum.Stop;
			}
			FreeClientList();

			таймерВыкачиванияМусора.Stop();
			очиститьДекодеры();

			// после того, как плеера выдернуты, перемотать или запустить, если просили ранее
			if (new_timepos > 0)
			{
				Rewind( new_timepos );
			}
			else
			{
				синхронизироватьПлеера();
			}
			if (Math.Abs( new_play_direction ) >= 3)
			{
				Play( new_play_direction );
			}
			if (SetWaitCursor != null)
			{
				SetWaitCursor( false );
			}
		}

		public event SkipFrameRequestHandler SkipFrameRequest;
		public delegate bool SkipFrameRequestHandler(IStreamClient client);

		/// <summary>
		/// The OutBuffer is captured for the queue and released again if AddClient refuses while
		/// clients are ignored.
		/// </summary>
		void IOutputManager.OnHWevent(IStreamClient client)
		{
			client.OutBuffer_Capture( "PlayerList.OnHWevent()" );

			if (!AddClient( client, NullDecoder.Instance ))
			{
				client.OutBuffer_Release( "PlayerList.OnHWevent()" );
			}
		}

		void IOutputManager.OnLogEvent(IStreamClient client)
		{
			client.OutBuffer_Capture( "PlayerList.OnLogEvent()" );

			if (!AddClient( client, NullDecoder.Instance ))
			{
				client.OutBuffer_Release( "PlayerList.OnLogEvent()" );
			}
		}
	}
}
