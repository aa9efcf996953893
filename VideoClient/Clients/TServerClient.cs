/*
 * Serves one accepted TCP connection. OnPacketRead captures the output buffer, dispatches on its
 * first byte to player commands (only for player clients) or to plain commands, then releases the
 * buffer. Login sets UserLevel from the static server model's user list, and most other commands
 * return early while UserLevel is 0. Subscribing and unsubscribing change source and raise
 * OnClientSubscribeCallback, which the client list uses to attach or destroy storage and to count
 * live subscribers. Playback is driven by FlowFlag: command_play sets it and pulls the first
 * frame, and the list pulls each later frame after a send completes until storage reports status
 * 1.
 */
using System;
using System.Text;
using System.Net.Sockets;
using vi;
using Utils;
using packetParser;
using Connections;

namespace Clients
{
    public partial class TServerClient : TTCPClient
    {
        override public bool IsDecodeBuffersSharedBetweenChanels
        {
            get
            {
                return false;
            }
        }

        public const string VERSION = "3.0.6";

        /// <summary>
        /// Shared by every client; command_get checks it for null before reporting the server IP
        /// and mask.
        /// </summary>
        public static TUDPClient UDPClient;

        /// <summary>
        /// Selects player-command handling in OnPacketRead, and lets subscribe accept any source
        /// rather than only 0.
        /// </summary>
        internal bool isPlayer;

        /// <summary>
        /// True while playback streams. Cleared by a play direction of 0 or by storage status 1,
        /// and read by the client list after each send to decide whether to pull another frame.
        /// </summary>
        internal bool FlowFlag;
        /// <summary>
        /// Null until a player subscribes (the client list creates it) and again after unsubscribe
        /// destroys it; every playback command returns while it is null.
        /// </summary>
        internal IStorageReader Storage = null;

        public delegate void OnDisconnectCallback(TServerClient client);
        public delegate void OnSubscribeCallback(TServerClient client);

        public event OnDisconnectCallback OnClientDisconnectedCallback;
        public event OnSubscribeCallback OnClientSubscribeCallback;

		/// <summary>
		/// -1 means not subscribed; the client list sends live frames only when it is 0 or more.
		/// </summary>
		public int source;

		private ILogSystem logSystem;

		/// <summary>
		/// Shared by all clients and must be set before a login arrives, since command_login
		/// enumerates its Users directly.
		/// </summary>
		private static IServerModel serverModel;

		public static IServerModel ServerModel
		{
            set { serverModel = value; }
			get { return serverModel; }
		}

        /// <summary>
        /// Minimum milliseconds between live frames for this client, checked in the client list
        /// against PrevPacketTime; changed by a "timegap=N" set command.
        /// </summary>
        private int timegap = 1;

		public int Timegap
		{
			get { return timegap; }
		}

        public delegate void TimegapChangedHandler(TServerClient client, int timegap);
        public event TimegapChangedHandler TimegapChanged;

        /// <summary>
        /// Starts at MinValue, so the first live frame always passes the timegap check.
        /// </summary>
        private DateTime prevPacketTime = DateTime.MinValue;

        public DateTime PrevPacketTime
        {
            get { return prevPacketTime; }
            set { prevPacketTime = value; }
        }

		/// <summary>
		/// UserLevel 0 means not logged in and source -1 means not subscribed; commands rely on
		/// both.
		/// </summary>
		public TServerClient(Socket sock, bool isplayer, ILogSystem logSystem) : base(sock)
		{
            this.logSystem = logSystem;
			source = -1;
            isPlayer = isplayer;
            UserLevel = 0;
            FlowFlag = false;
            this.timegap = 1;
		}

        public override void OnDisconnected()
        {
            if (OnClientDisconnectedCallback != null)
            {
                OnClientDisconnectedCallback(this);
            }
        }

		public override void OnAcceptFailed()
		{
		}

		/// <summary>
		/// Byte 0 of the buffer is the command code and the payload starts at byte 1; Capture and
		/// Release bracket the whole dispatch.
		/// </summary>
		public override void OnPacketRead()
		{
            Buffers.TBuffer buffer = OutBuffer;
            buffer.Capture("TServerClient.OnPacketRead()");
			if(buffer.PacketType == EPacketType.ptPlayerCommand)
			{
                if (isPlayer)
                {
				    switch(buffer.buffer[0])
				    {
					    case packetParser.TPlayerCommands.GetDaysList:
                            command_daylist(ref buffer.buffer);
						    break;
					    case packetParser.TPlayerCommands.GetInquired:
                            command_dayslist();
						    break;
					    case packetParser.TPlayerCommands.SetFilter:
                            command_filter(ref buffer.buffer);
						    break;
					    case packetParser.TPlayerCommands.Play :
                            command_play(ref buffer.buffer);
						    break;
					    case packetParser.TPlayerCommands.Rewind :
                            command_rewind(ref buffer.buffer);
						    break;
				    }
                }
			}
			else
			{
				if(buffer.PacketType == packetParser.EPacketType.ptCommand)
				{
					switch(buffer.buffer[0])
					{
						case packetParser.TCommands.Login:
						{
							// The login text is split on '=', space, quote, comma and NUL into at
							// most 10 parts, and the first two non-empty parts become name and
							// password. Example: "u1","p1" gives parts "", "u1", "", "", "p1", ""
							// → name u1, password p1.
							string s = packetParser.TPacket.GetString(buffer.buffer, 1, buffer.DataSize); 
							string[] sa = s.Split(new char[] {'=', ' ', '"', ',', (char)0}, 10);

							string name = null;
							string password = null;
							foreach(string part in sa)
							{
								if(part != "")
								{
									if(name == null)
										name = part;
									else
									{
										password = part;
										break;
									}
								}
							}
                            // With fewer than two non-empty parts, name or password stays null and
                            // command_login returns without a reply.
                            command_login(name, password);
							break;
						}
						case packetParser.TCommands.Get:
                        {
                            string s = packetParser.TPacket.GetString(buffer.buffer, 1, buffer.DataSize); 
                            string[] sa = s.Split(new char[] { '=', ' ', '"', ',', (char)0 }, 10);
                            // Only the first token is used; Split always returns at least one
                            // element, so sa[0] exists, though it may be empty.
                            command_get(sa[0]);
							break;
						}
						case packetParser.TCommands.Set:
							// Passed unsplit so command_set can split on '=' itself.
							string s1 = packetParser.TPacket.GetString(buffer.buffer, 1, buffer.DataSize); 
                            command_set(s1);
							break;
						case packetParser.TCommands.Subscribe:
                        {
                            string s = packetParser.TPacket.GetString(buffer.buffer, 1, buffer.DataSize); 
                            string[] sa = s.Split(new char[] { '=', ' ', '"', ',', (char)0 }, 10);
                            int asource;
                            // A source that does not parse as an integer is ignored without a
                            // reply.
                            if (int.TryParse(sa[0], out asource))
                                command_subscribe(asource);
							break;
						}
						case packetParser.TCommands.Unsubscribe:
                            command_unsubscribe();
							break;
					}
				}
			}

            buffer.Release("TServerClient.OnPacketRead()");
		}

        /// <summary>
        /// Needs a login. The bytes after the command code are read in place as an SStorageFilter,
        /// and the length check makes sure the whole struct fits after byte 0.
        /// </summary>
        unsafe private void command_filter(ref byte[] buffer)
        {
            if (UserLevel == 0)
                return;

            if (Storage == null)
                return;

            if (buffer == null || buffer.Length < 1 + sizeof(packetParser.SStorageFilter))
                return;

            // Pinning keeps the pointer valid for the duration of the SetFilter call.
            fixed (byte* ptr = &buffer[0])
            {
                Storage.SetFilter((packetParser.SStorageFilter*)(ptr + 1));
            }
        }

        /// <summary>
        /// Needs a login and UserLevel at least AccessPlay. Byte 1 is a signed direction: nonzero
        /// sets it and starts streaming, zero stops streaming.
        /// </summary>
        unsafe private void command_play(ref byte[] buffer)
        {
            if (UserLevel == 0)
                return;

            if (ServerModel.AccessPlay > UserLevel)
                return;

            if (Storage == null)
                return;

            if (buffer == null || buffer.Length < 1 + sizeof(sbyte))
                return;

            fixed (byte* ptr = &buffer[0])
            {
                sbyte direction = *((sbyte*)(ptr + 1));
                if (direction != 0)
                {
                    Storage.SetDirection(direction);
                    // Only the first nonzero play pulls a frame here; while streaming, the client
                    // list's send-complete handler pulls each next frame.
                    if (!FlowFlag)
                    {
                        FlowFlag = true;
                        GetNextFrame();
                    }
                }
                else
                {
                    FlowFlag = false;
                }
            }
        }

        /// <summary>
        /// Needs a login; bytes 1..4 are read as an int in machine byte order and passed to
        /// Storage.Rewind unchanged.
        /// </summary>
        unsafe private void command_rewind(ref byte[] buffer)
        {
            if (UserLevel == 0)
                return;

            if (Storage == null)
                return;

            if (buffer == null || buffer.Length < 1 + sizeof(int))
                return;

            fixed (byte* ptr = &buffer[0])
            {
                Storage.Rewind(*((int*)(ptr + 1)));
            }
        }

		/// <summary>
		/// Resets the level to 0 first, so a failed login also logs out. A match needs Level×10 ≥
		/// AccessRead: with Level 5 and AccessRead 60, 50 &lt; 60, so the reply is "signal
		/// login=0".
		/// </summary>
		private void command_login(string name, string password)
		{
			UserLevel = 0;
            if (name == null || password == null)
                return;
			foreach(User u in serverModel.Users)
			{
				if(u.Name == name && u.Password == password && (u.Level * 10 >= ServerModel.AccessRead))
				{
					UserLevel = u.Level * 10;
					break;
				}
			}
			SendStringPacket(packetParser.EPacketType.ptEvent, "signal login=" + UserLevel, 0);
		}

		private void command_set(string cmd)
		{
			string[] scmd = cmd.Split(new char[] {'='});
            if (scmd.Length < 1)
                return;
			switch(scmd[0])
			{
				case "timegap" :
                    // A parse failure leaves timegap unchanged, and exceptions from int.Parse and
                    // from TimegapChanged handlers are both swallowed.
                    if (scmd.Length >= 2)
                        try
                        {
                            timegap = int.Parse(scmd[1]);
                            if (TimegapChanged != null)
                            {
                                TimegapChanged(this, timegap);
                            }
                        }
                        catch { }
					break;
			}
		}

		/// <summary>
		/// The variable is a dotted path, and each segment matches its name or "*". Every matching
		/// leaf sends its own "value" event, so "server.access.*" sends write, read and play, while
		/// "*" alone sends only time, because deeper branches need more segments.
		/// </summary>
		private void command_get(string variable)
		{
			if (UserLevel == 0)
				return;
            string[] s = variable.Split(new char[] { '.' });
			if(s.Length < 1)
				return;

			if(s[0] == "time" || s[0] == "*")
			{
				int i = TimeConverter.time2timeIndex(DateTime.Now);
				SendStringPacket(packetParser.EPacketType.ptEvent, string.Format("value time={0}", i), 0);
			}
			if(s[0] == "server" || s[0] == "*")
			{
				if(s.Length > 1)
				{
					if(s[1] == "ip" || s[1] == "*")
					{
						if (UDPClient != null)
                        {
                            SendStringPacket(packetParser.EPacketType.ptEvent, string.Format("value server.ip=\"{0}\"", UDPClient.IP), 0);
                        }
					}
					if(s[1] == "mask" || s[1] == "*")
					{
						if (UDPClient != null)
                        {
                            SendStringPacket(packetParser.EPacketType.ptEvent, string.Format("value server.mask=\"{0}\"", UDPClient.Mask), 0);
                        }
					}
					if(s[1] == "inn" || s[1] == "*")
						SendStringPacket(packetParser.EPacketType.ptEvent, string.Format("value server.inn=\"{0}\"", ServerModel.INN), 0);
					if(s[1] == "video" || s[1] == "*")
					{
						if(s.Length > 2)
						{
							if(s[2] == "version" || s[2] == "*")
								SendStringPacket(packetParser.EPacketType.ptEvent, string.Format("value server.video.version=\"{0}\"", VERSION), 0);
						}
					}
					if(s[1] == "access" || s[1] == "*")
					{
						if(s.Length > 2)
						{
							if(s[2] == "write" || s[2] == "*")
								SendStringPacket(packetParser.EPacketType.ptEvent, "value server.access.write=120", 0);
							if(s[2] == "read" || s[2] == "*")
								SendStringPacket(packetParser.EPacketType.ptEvent, "value server.access.read=" + ServerModel.AccessRead, 0);
							if(s[2] == "play" || s[2] == "*")
								SendStringPacket(packetParser.EPacketType.ptEvent, "value server.access.play=" + ServerModel.AccessPlay, 0);
						}
					}
					if(s[1] == "caption" || s[1] == "*")
					{
						if(s.Length > 2)
						{
							if(s[2] == "text" || s[2] == "*")
								SendStringPacket(packetParser.EPacketType.ptEvent, "value server.caption.text=\"" + ServerModel.Caption + "\"", 0);
						}
					}
				}
			}
			if(s[0] == "video" || s[0] == "*")
			{
				if(s.Length > 1)
				{
					// Device and input counts are fixed at one, and only index "[0]" answers.
					if(s[1] == "devices" || s[1] == "*")
						SendStringPacket(packetParser.EPacketType.ptEvent, "value video.devices=1", 0);
					if(s[1] == "device" || s[1] == "*")
					{
						if(s.Length > 2)
						{
							if(s[2] == "[0]" || s[2] == "*")
							{
								if(s.Length > 3)
								{
									if(s[3] == "enabled" || s[3] == "*")
										SendStringPacket(packetParser.EPacketType.ptEvent, "value video.device.[0].enabled=1", 0);
								}
							}
						}
					}
					if(s[1] == "inputs" || s[1] == "*")
						SendStringPacket(packetParser.EPacketType.ptEvent, "value video.inputs=1", 0);
					if(s[1] == "input" || s[1] == "*")
					{
						if(s.Length > 2)
						{
							if(s[2] == "[0]" || s[2] == "*")
							{
								if(s.Length > 3)
								{
									if(s[3] == "device" || s[3] == "*")
										SendStringPacket(packetParser.EPacketType.ptEvent, "value video.input.[0].device=0", 0);
									if(s[3] == "enabled" || s[3] == "*")
										SendStringPacket(packetParser.EPacketType.ptEvent, "value video.input.[0].enabled=1", 0);
									if(s[3] == "access" || s[3] == "*")
									{
										if(s.Length > 4)
										{
											if(s[4] == "write" || s[4] == "*")
												SendStringPacket(packetParser.EPacketType.ptEvent, "value video.input.[0].access.write=120", 0);
											if(s[4] == "read" || s[4] == "*")
												SendStringPacket(packetParser.EPacketType.ptEvent, "value video.input.[0].access.read=" + ServerModel.AccessRead, 0);
											if(s[4] == "play" || s[4] == "*")
												SendStringPacket(packetParser.EPacketType.ptEvent, "value video.input.[0].access.play=" + ServerModel.AccessPlay, 0);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Needs a login; below AccessRead the reply is "signal access=denied". A non-player may
		/// subscribe only to source 0, and other values are dropped silently.
		/// </summary>
		private void command_subscribe(int asource)
		{
			if (UserLevel == 0)
				return;
			if (ServerModel.AccessRead > UserLevel)
			{
				SendStringPacket(packetParser.EPacketType.ptEvent, "signal access=denied", 0);
				return;
			}
            if (isPlayer || asource == 0)
            {
                // Unsubscribing first sends the list a -1 notification before the new one, so its
                // subscriber count or player storage stays balanced.
                if (source != -1)
                    command_unsubscribe();
                source = asource;

                if (OnClientSubscribeCallback != null)
                {
                    OnClientSubscribeCallback(this);
                }
            }
		}

		/// <summary>
		/// Raises the same callback as subscribe; the client list tells the two apart by source
		/// being -1.
		/// </summary>
		internal void command_unsubscribe()
		{
			if (UserLevel == 0)
				return;
			source = -1;

            if (OnClientSubscribeCallback != null)
            {
                OnClientSubscribeCallback(this);
            }
		}

        /// <summary>
        /// Storage status 1 ends streaming, but the frame returned with it is still sent if it is
        /// not null.
        /// </summary>
        internal void GetNextFrame()
        {
            if (Storage == null)
                return;
            byte currentStatus = 0;
            packetParser.TPacket packet = Storage.GetNewFrame(ref currentStatus);
            if (currentStatus == 1)
                FlowFlag = false;
            if (packet != null)
                SendImageThreadUnsafe(packet);
        }
        
	}
}
