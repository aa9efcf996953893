/*
 * Connects to one video server, opens a player on it and turns its analytics stream into report
 * events for the cameras in a mask. Call Initialize and wait for its task, then
 * StartGetEventsImages to start playback, then PlayerStop and Dispose. Start events whose type is
 * in the configured list become ReportEvent objects; each is raised through NewEventReceived and
 * kept in a list. When the player reports position zero, that list is published through
 * AllEventsReceived. The nested decoder manager decodes nothing; it only frees stream buffers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ВидеоКлиент.utils.Convertors;
using Buffers;
using Clients;
using Connections;
using Decoders;
using Domination.Net;
using NLog;
using packetParser;
using vi;
using vi.ServerElements;


namespace DominationAnalytics.Report
{
	internal class AnalyticEventsRequester : IDisposable
	{
		private readonly IDecodersManager _decodersManager;
		private readonly ILogSystem _logSystem;
		private readonly TTCPClientList _clientList;
		private readonly MemoryWatcher _memoryWatcher;
		private readonly TServerList _serversList;
		/// <summary>
		/// Stays null until Initialize runs; StartGetEventsImages reads its Player and would throw
		/// before that.
		/// </summary>
		private TServer _server;
		/// <summary>
		/// Stays null until StartGetEventsImages, and is replaced with a new list each time
		/// position zero is reported.
		/// </summary>
		private List<ReportEvent> _receivedEvents;

		private readonly string _serverIp;
		private readonly int _serverPort;
		private readonly string _user;
		private readonly string _pass;
		private readonly uint _cameraMask;
		private readonly AnalyticsEventType[] _eventTypes;
		/// <summary>
		/// Read once per StartGetEventsImages call, so a server setting changed during playback is
		/// not picked up.
		/// </summary>
		private bool _invertDirection;

		private static readonly Logger Log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Set to true only by the position callback, not by Initialize, so it stays false until
		/// the player reports a position.
		/// </summary>
		public bool Initialized { get; set; }

		public event Action<ReadOnlyCollection<ReportEvent>> AllEventsReceived;
		public event Action<ReportEvent> NewEventReceived;

		/// <summary>
		/// Stores the settings and builds the helper objects; no connection is made until
		/// Initialize.
		/// </summary>
		public AnalyticEventsRequester(string serverIp, int serverPort, string user, string password, uint cameraMask, AnalyticsEventType[] eventTypes)
		{
			_serverIp = serverIp;
			_serverPort = serverPort;
			_user = user;
			_pass = password;
			_cameraMask = cameraMask;
			_eventTypes = eventTypes;

			Log.Trace("Create");

			_logSystem = new LogSystem(Console.WriteLine);
			_clientList = new TTCPClientList(_logSystem, false);
			_memoryWatcher = new MemoryWatcher();
			_decodersManager = new DummyDecodersManager();
			_serversList = new TServerList(_logSystem);
		}

		/// <summary>
		/// The task is set to false at once if already initialized. Otherwise it is set to true
		/// only after the player is accepted and the rewind to midnight of the given date has been
		/// issued. If the server cannot connect, the task fails.
		/// </summary>
		public Task Initialize(DateTime date)
		{
			Log.Trace(nameof(Initialize));

			var tcs = new TaskCompletionSource<bool>();

			if (Initialized)
			{
				tcs.SetResult(false);

				return tcs.Task;
			}

			var point = NetAddress.Create(_serverIp, _serverPort);
			_server = new TServer(point, _decodersManager, _clientList, _logSystem, _memoryWatcher, null, _user, _pass, false);

			_server.Ready += client =>
			{
				Log.Trace("Server ready");

				_server.PlayerAccepted += (s, a) =>
				{
					Log.Trace("Player accepted");

					_server.Player.VideoAnalytics += PlayerVideoAnalytics;
					_server.Player.OnPlayerPosCallback += Player_OnPlayerPosCallback;
					_server.Player.filter = GetAnalyticsFilter(_cameraMask);
					// The delegate ignores the filter it receives and always returns 125.
					_server.Player.SetMaxACKCalculation(filter => 125);
					_server.Player.SetFilter();
					_server.Player.Rewind(ВремяConverter.time2timeIndex(date.Date));

					tcs.SetResult(true);
				};

				_server.PlayerAdd(true);
			};

			_server.OnServerCantConnectCallback += OnServerCantConnectCallback;
			// TrySetException leaves the task as it is if it has already finished, for example
			// after the player was accepted.
			_server.ConnectionAttempFailed += s => tcs.TrySetException(new Exception($"Сервер {point} недоступен"));

			_serversList.AddServer(_server);

			return tcs.Task;
		}

		/// <summary>
		/// The camera mask goes only into analitycsMask; the alarm, audio, motion and video camera
		/// masks are all zero.
		/// </summary>
		private static SStorageFilter GetAnalyticsFilter(uint cammask)
		{
			return new SStorageFilter
			{
				alarmmask = 0,
				audiomask = 0,
				cammask = 0,
				direction = 3,
				ext_audio_mask = 0,
				motionmask = 0,
				analitycsMask = cammask,
				skipsec = 0,
				timepos = 0
			};
		}

		public void StartGetEventsImages()
		{
			_receivedEvents = new List<ReportEvent>();
			// Read before Play so the first events that arrive already use the current direction
			// setting.
			_invertDirection = IsCounterDirectionInverted();

			_server.Player.Play(3, true);
		}

		private bool IsCounterDirectionInverted()
		{
			// Only the exact string "1" counts as inverted; any other value gives false.
			return _server.GetStrValue(ServerDictionary.GetString("anal.[{0}].counter.direction", "0")) == "1";
		}

		public void PlayerStop()
		{
			// Does nothing when Initialize has not created a server or the server has no player
			// yet.
			_server?.Player?.Play(0, true);
		}

		private void Player_OnPlayerPosCallback(IPlayer player, int pos)
		{
			Log.Trace("- Player pos");

			Initialized = true;

			// Position zero is treated as the end of playback. The list is published and a new
			// one takes the events that come later, before a restart.
			if (pos == 0)
			{
				Log.Trace("Плеер остановлен!");

				AllEventsReceived?.Invoke(_receivedEvents.AsReadOnly());
				_receivedEvents = new List<ReportEvent>();
			}
			else
			{
				Log.Trace($"Rewind, pos = {pos}");
			}
		}

		private void PlayerVideoAnalytics(TClient client, VideoAnalyticsEvent vaEvent)
		{
			// Only start events are reported, and descriptions beginning with "nva:" are skipped.
			if (!vaEvent.IsStart || vaEvent.Description.StartsWith("nva:"))
			{
				return;
			}

			var analyticsEvent = vaEvent.EventType;

			if (!_eventTypes.Contains(analyticsEvent))
			{
				return;
			}

			// The type check runs before this remap, so ObjectCount must be in the configured
			// list. Such events are then reported as MovementDetection.
			if (analyticsEvent == AnalyticsEventType.ObjectCount)
			{
				analyticsEvent = AnalyticsEventType.MovementDetection;
			}

			var ev = new ReportEvent(vaEvent.Timestamp, analyticsEvent)
			{
				Host = _server.Host,
				CameraID = vaEvent.ChannelID,
				Counter = AnalyticsHelper.PeopleCounterData(vaEvent, _invertDirection)
			};

			// The event is added to the list before NewEventReceived fires, so a handler sees the
			// list already including it.
			_receivedEvents.Add(ev);
			NewEventReceived?.Invoke(ev);
		}

		private void OnServerCantConnectCallback(TServer server)
		{
			Log.Trace($"Server CAN'T connect!");
		}

		public void Dispose()
		{
			// The player is removed and the server unregistered before the client and server lists
			// are aborted.
			if (_server != null)
			{
				_server.PlayerRemove();
				_serversList.RemoveServer(_server);
			}
			_clientList.Abort();
			_serversList.Abort();
			_memoryWatcher.Dispose();
		}

		/// <summary>
		/// Decodes nothing: the decoder choice is null, the write-only setters discard their
		/// values, and the events drop every handler, so they never fire.
		/// </summary>
		private class DummyDecodersManager : IDecodersManager
		{
			public bool IgnoreClients { get; set; }
			public bool UseTestDecoder { get; set; }
			public bool SleepMode { get; set; }
			public bool TestIgnoreClients { get; set; }
			public bool IgnoreClientsAX { get; set; }
			public bool UseOneMPEGDecoder { get; set; }
			public bool UseMultuplieMPEGDecoder { set { } }
			public int СкоростьПросмотраВПлеере { set { } }
			public bool CheckStreamSpeed { get; set; }
			// nothing is decoded: no decoder is chosen
			public IDecoder ChoiseDecoder(IVideoClient videoClient, IPlayer player, EPacketType packetType, int индексИсточника) => null;
			public void Dispose() { }

			public event Action<IDecoder, IStreamClient, TDecodedBuffer> ImageDecoded
			{
				add { }
				remove { }
			}

			public event Action<IDecoder, IStreamClient, TDecodedBuffer> SoundDecoded
			{
				add { }
				remove { }
			}

			public event Action<IDecoder, IStreamClient, TDecodedBuffer> LogEventDecoded
			{
				add { }
				remove { }
			}

			/// <summary>
			/// Releases the output buffer and marks the decoded buffer as read, so a stream is not
			/// held waiting for a decoder.
			/// </summary>
			public void Process(IStreamClient client)
			{
				client.OutBuffer_Release($"AnalyticsGetter.КадрДекодирован({client})");
				client.OutDecodedBuffer.setReaded($"AnalyticsGetter.КадрДекодирован({client})");
			}

			public void ClearMotionGraph(TVideoClient client)
			{
			}

			public void OnDisconnectedPlayer(IPlayer player)
			{
				player.Decoders?.OnDisconnectedPlayer();
			}

			public void OnDisconnectedClient(TStreamClient client)
			{
				// если это TVideoClient и он отключился вручную(точнее не пытается переподключаться требуется уничтожить клиентские декодеры
				// если пытается подключиться, то эти декодеры еще используются
				if (client is TVideoClient)
				{
					if (!client.Enabled)
					{
						client.Server.Decoders?.OnDisconnected(client.SourceNo);
					}
				}
				else if (client is IPlayer)
				{
					OnDisconnectedPlayer((IPlayer) client);
				}
			}

			public void OnDisconnected(IServer server)
			{
				if (server.Decoders != null)
				{
					server.Decoders.OnDisconnected();
					// Setting Decoders to null means a second call for the same server does
					// nothing.
					server.Decoders = null;
				}
			}
		}
	}
}
