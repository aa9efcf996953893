/*
 * Handles a realtime viewer connection: the first byte of each command selects get, set, subscribe
 * or unsubscribe, and the rest is decoded as text. Get answers a dotted query path with "value
 * ..." event strings, mostly fixed settings plus some from serverModel and Security.
 * ServerClientCommonList reads Source and Timegap to decide whether and how often this client gets
 * frames. Source is -1 when unsubscribed, and a new timegap raises TimegapChanged. File add and
 * remove signals are also sent from here.
 */
using System;
using System.Text;
using System.Net.Sockets;
using vi;
using Connections;
using packetParser;
using Buffers;
using Utils;
using commonUtils;
using System.IO;

namespace Clients
{
	public class ServerClientRealtime : ServerClientBase
	{
		/// <summary>
		/// Time of the last frame handed to this client; ServerClientCommonList compares new frame
		/// times against it and Timegap.
		/// </summary>
		DateTime prevPacketTime = DateTime.MinValue;
		public DateTime PrevPacketTime
		{
			set { prevPacketTime = value; }
			get { return prevPacketTime; }
		}

		public delegate void ServerClientRealtimeEventHandler(ServerClientRealtime sender);
		public event ServerClientRealtimeEventHandler RequestStorageInfo;

		public delegate void TimegapChangedHandler(ServerClientRealtime client, int timegap);
		public event TimegapChangedHandler TimegapChanged;

		/// <summary>
		/// -1 means not subscribed; 0 is the only source command_subscribe accepts.
		/// </summary>
		int source = -1;
		public int Source { get { return source; } }

		/// <summary>
		/// Minimum spacing in milliseconds between frames for this client, starting at 1 and set by
		/// "timegap=N".
		/// </summary>
		int timegap;
		public int Timegap { get { return timegap; } }

		public ServerClientRealtime(Socket sock, int port, ILogSystem logSystem)
			: base(sock, port, logSystem)
		{
			source = -1;
			timegap = 1;
		}

		protected override bool checkServerSecurity(ISecurity security)
		{
			return security.NVR.Read;
		}

		/// <summary>
		/// Clears a live subscription, so ServerClientCommonList, which skips clients with a
		/// negative Source, stops sending frames here.
		/// </summary>
		public override void Dispose()
		{
			if (source >= 0)
			{
				command_unsubscribe(source);
			}
		}

		/// <summary>
		/// Caption last pushed by SendCaption, used to suppress repeats.
		/// </summary>
		string lastSendedCaption = String.Empty;
		/// <summary>
		/// The text argument starts at offset 1 with DataSize as its length. A non-integer
		/// subscribe or unsubscribe argument is dropped silently.
		/// </summary>
		protected override void processCommand(TBuffer buffer)
		{
			switch (buffer.buffer[0])
			{
				case 0: // get
					{
						string str = DominationEncoding.GetString(buffer.buffer, 1, buffer.DataSize);
						command_get(str);
						break;
					}
				case 1: // set
					{
						string str = DominationEncoding.GetString(buffer.buffer, 1, buffer.DataSize);
						command_set(str);
						break;
					}
				case 11: // subscribe 	
					{
						string str = DominationEncoding.GetString(buffer.buffer, 1, buffer.DataSize);
						int s = 0;
						try
						{
							s = int.Parse(str);
						}
						catch
						{
							break;
						}

						command_subscribe(s);
						break;
					}
				case 12: // unsubscribe
					{
						string str = DominationEncoding.GetString(buffer.buffer, 1, buffer.DataSize);
						int s = 0;
						try
						{
							s = int.Parse(str);
						}
						catch
						{
							break;
						}
						command_unsubscribe(s);
						break;
					}
			}
		}

		/// <summary>
		/// Only "timegap=N" is recognised; "timegap=500" sets 500 and raises TimegapChanged. A
		/// missing or non-numeric value leaves timegap unchanged and raises nothing, because the
		/// parse throws before the assignment.
		/// </summary>
		private void command_set(string cmd)
		{
			string[] split = cmd.Split('=');
			if (split.Length < 1)
				return;
			string variable = split[0];
			switch (variable)
			{
				case "timegap":
					if (split.Length < 2)
						break;
					try
					{
						timegap = Int32.Parse(split[1]);
						if (this.TimegapChanged != null)
							TimegapChanged(this, timegap);
					}
					catch
					{
					}
					break;
			}
		}

		/// <summary>
		/// Walks the dotted path level by level, where "*" matches every branch at its level, so
		/// one query can produce many replies. For example, "server.access.*" sends write, read and
		/// play. "*" alone reaches only time, since every other branch needs a further segment.
		/// "storage" instead raises RequestStorageInfo.
		/// </summary>
		private void command_get(string variable)
		{
			if (variable == "storage")
			{
				if (RequestStorageInfo != null)
					RequestStorageInfo(this);
				return;
			}
			string[] split = variable.Split('.');
			if (split.Length < 1)
				return;
			if (split[0] == "time" || split[0] == "*")
			{
				// The time reply is the current local time passed through
				// TimeConverter.time2timeIndex.
				int timeIndex = TimeConverter.time2timeIndex(DateTime.Now);
				SendStringPacket(EPacketType.ptEvent, String.Format("value time={0}", timeIndex));
			}
			if (split[0] == "server" || split[0] == "*")
			{
				// Server sub-keys need a second segment; "server" alone sends nothing for this
				// branch.
				if (split.Length > 1)
				{
					if (split[1] == "ip" || split[1] == "*")
					{
						this.SendIP();
					}
					if (split[1] == "port" || split[1] == "*")
					{
						this.SendPort();
					}
					if (split[1] == "inn" || split[1] == "*")
					{
						SendStringPacket(EPacketType.ptEvent, String.Format("value server.inn=\"{0}\"", serverModel.INN));
					}
					if (split[1] == "video" || split[1] == "*")
					{
						if (split.Length > 2)
						{
							if (split[2] == "version" || split[2] == "*")
							{
								SendStringPacket(EPacketType.ptEvent, String.Format("value server.video.version=\"{0}\"", serverModel.Version));
							}
						}
					}
					if (split[1] == "access" || split[1] == "*")
					{
						if (split.Length > 2)
						{
							if (split[2] == "write" || split[2] == "*")
							{
								SendStringPacket(EPacketType.ptEvent, "value server.access.write=120");
							}
							if (split[2] == "read" || split[2] == "*")
							{
								// маска сервера по чтению таблицы камер
								SendStringPacket(EPacketType.ptEvent, "value server.access.read=" + (Byte)(10));
							}
							if (split[2] == "play" || split[2] == "*")
							{
								SendStringPacket(EPacketType.ptEvent, "value server.access.play=" + serverModel_AccessPlay);
							}
						}
					}
					if (split[1] == "caption" || split[1] == "*")
					{
						if (split.Length > 2)
						{
							if (split[2] == "text" || split[2] == "*")
							{
								SendCaptionInternal();
							}
						}
					}
				}
			}
			if (split[0] == "video" || split[0] == "*")
			{
				if (split.Length > 1)
				{
					if (split[1] == "devices" || split[1] == "*")
					{
						// пока одна карта
						SendStringPacket(EPacketType.ptEvent, "value video.devices=1");
					}
					if (split[1] == "device" || split[1] == "*")
					{
						if (split.Length > 2)
						{
							if (split[2] == "[0]" || split[2] == "*")
							{
								if (split.Length > 3)
								{
									if (split[3] == "enabled" || split[3] == "*")
									{
										SendStringPacket(EPacketType.ptEvent, "value video.device.[0].enabled=1");
									}
								}
							}
						}
					}
					if (split[1] == "inputs" || split[1] == "*")
					{
						//количество входов
						SendStringPacket(EPacketType.ptEvent, "value video.inputs=" + 128);
					}
					if (split[1] == "input" || split[1] == "*")
					{
						if (split.Length > 2)
						{
							// "[i]" selects one input, while "*" and the literal "[%i]" match all
							// 128, so "video.input.[%i].device" yields 128 replies.
							for (int i = 0; i < 128; i++)
							{
								if (split[2] == "[" + i + "]" || split[2] == "*" || split[2] == "[%i]")
								{
									if (split.Length > 3)
									{
										if (split[3] == "device" || split[3] == "*")
										{
											// все входы принадлежат одной карте
											SendStringPacket(EPacketType.ptEvent, "value video.input.[" + i + "].device=0");
										}
										if (split[3] == "enabled" || split[3] == "*")
										{
											// Only input 0 reports a real enabled state from
											// serverModel; every other index reports 0.
											if (i == 0)
											{
												Send_video_input_0_enabled();
											}
											else
											{
												// камера с индексом больше 0 не может быть сконфигурирована
												SendStringPacket(EPacketType.ptEvent, "value video.input.[" + i + "].enabled=0");
											}
										}
										if (split[3] == "access" || split[3] == "*")
										{
											if (split.Length > 4)
											{
												if (split[4] == "write" || split[4] == "*")
												{
													// права на запись
													SendStringPacket(EPacketType.ptEvent,
														"value video.input.[" + i + "].access.write=120");
												}
												if (split[4] == "read" || split[4] == "*")
												{
													// права на чтение
													SendStringPacket(EPacketType.ptEvent,
														"value video.input.[" + i + "].access.read=" + (Byte)(i == 0 && Security.MultiView ? 10 : 120));
												}
												if (split[4] == "play" || split[4] == "*")
												{
													// есть ли право на просмотр без ограничения глубины
													SendStringPacket(EPacketType.ptEvent,
														"value video.input.[" + i + "].access.play=" + serverModel_AccessPlay);
												}
											}
										}
										if (split[3] == "caption" || split[3] == "*")
										{
											if (split.Length > 4)
											{
												if (split[4] == "text" || split[4] == "*")
												{
													// отправить заголовок видеоканала
													sendVideoCaption(i);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// клиент запрашивает информацию об аудиосистеме и состоянии КТСА
			if (split[0] == "audio" || split[0] == "*")
			{
				if (split.Length > 1)
				{
					if (split[1] == "devices" || split[1] == "*")
					{
						// пока одна карта
						SendStringPacket(EPacketType.ptEvent, "value audio.devices=1");
					}
					if (split[1] == "device" || split[1] == "*")
					{
						if (split.Length > 2)
						{
							if (split[2] == "[0]" || split[2] == "*")
							{
								if (split.Length > 3)
								{
									if (split[3] == "enabled" || split[3] == "*")
									{
										SendStringPacket(EPacketType.ptEvent, "value audio.device.[0].enabled=1");
									}
								}
							}
						}
					}

					if (split[1] == "inputs" || split[1] == "*")
					{
						//количество входов
						// т.к. кроме реального аудиовхода иногда используется фоновая музыка (всегда 2 входа)
						SendStringPacket(EPacketType.ptEvent, "value audio.inputs=" + 128);
					}
					if (split[1] == "input" || split[1] == "*")
					{
						if (split.Length > 2)
						{
							// Audio indices run to 129, two past the reported count of 128, so
							// wildcard audio queries answer for 130 inputs.
							for (int i = 0; i < 128 + 2; i++)
							{
								if (split[2] == "[" + i + "]" || split[2] == "*" || split[2] == "[%i]")
								{
									if (split.Length > 3)
									{
										if (split[3] == "device" || split[3] == "*")
										{
											// все входы принадлежат одной карте
											SendStringPacket(EPacketType.ptEvent, "value audio.input.[" + i + "].device=0");
										}
										if (split[3] == "enabled" || split[3] == "*")
										{
											SendStringPacket(EPacketType.ptEvent, "value audio.input.[" + i + "].enabled=0");
										}
										if (split[3] == "access" || split[3] == "*")
										{
											if (split.Length > 4)
											{
												if (split[4] == "write" || split[4] == "*")
												{
													// права на запись
													SendStringPacket(EPacketType.ptEvent,
														"value audio.input.[" + i + "].access.write=120");
												}
												if (split[4] == "read" || split[4] == "*")
												{
													// права на чтение
													SendStringPacket(EPacketType.ptEvent,
														"value audio.input.[" + i + "].access.read=120");
												}
												if (split[4] == "play" || split[4] == "*")
												{
													// есть ли право на просмотр без ограничения глубины
													SendStringPacket(EPacketType.ptEvent,
														"value audio.input.[" + i + "].access.play=" + serverModel_AccessPlay);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			if (split[0] == "security" || split[0] == "*")
			{
				if (split.Length > 1)
				{
					if (split[1] == "users" || split[1] == "*")
					{
						// The user count is sent only when another segment follows "users".
						if (split.Length > 2)
						{
							// из формата видно, что пока 1 пользователь
							SendStringPacket(EPacketType.ptEvent, "value security.users=1");
						}
					}
					if (split[1] == "user" || split[1] == "*")
					{
						if (split.Length > 2)
						{
							for (int i = 0; i < 1; i++)
							{
								if (split[2] == "[" + i + "]" || split[2] == "*" || split[2] == "[%i]")
								{
									if (split.Length > 3)
									{
										// Under "*", login and enabled are sent only when another
										// segment follows; a plain "login" or "enabled" needs
										// none.
										if (split[3] == "login" || (split[3] == "*" && split.Length > 4))
										{
											SendStringPacket(EPacketType.ptEvent, "value security.user.[" + i + "].login=\"" + loggedUser + "\"");
										}
										if (split[3] == "enabled" || (split[3] == "*" && split.Length > 4))
										{
											// пользователь всегда активен
											SendStringPacket(EPacketType.ptEvent, "value security.user.[" + i + "].enabled=1");
										}
										// deny needs a fifth segment, and camera, sound and misc
										// each need a sixth.
										if ((split[3] == "deny" || split[3] == "*") && split.Length > 4)
										{
											if ((split[4] == "camera" || split[4] == "*") && split.Length > 5)
											{
												if (split[5] == "read" || split[5] == "*")
												{
													// запрещённые к чтению камеры
													if (i == 0)
														SendStringPacket(EPacketType.ptEvent, "value security.user.[" + i + "].deny.camera.read=" + (Security.MultiView ? 0 : 1));
												}
												// Deny masks are the bitwise complement of the play
												// masks, so every bit not allowed to play is
												// reported as denied.
												if (split[5] == "play" || split[5] == "*")
												{
													// запрещённые к просмотру камеры
													SendStringPacket(EPacketType.ptEvent, "value security.user.[" + i + "].deny.camera.play=" + ~Security.Cameras.PlayMask);
												}
											}
											if ((split[4] == "sound" || split[4] == "*") && split.Length > 5)
											{
												if (split[5] == "play" || split[5] == "*")
												{
													// запрещённые к просмотру каналы звука
													SendStringPacket(EPacketType.ptEvent, "value security.user.[" + i + "].deny.sound.play=" + ~Security.Sound.PlayMask);
												}
											}
											if ((split[4] == "misc" || split[4] == "*") && split.Length > 5)
											{
												if (split[5] == "play" || split[5] == "*")
												{
													// запрещённые к просмотру каналы взаимодействия
													SendStringPacket(EPacketType.ptEvent, "value security.user.[" + i + "].deny.misc.play=" + ~Security.Misc.PlayMask);
												}
											}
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
		/// Sources other than 0 are ignored without a reply. Without MultiView the client gets
		/// access denied and keeps its current subscription. Otherwise any existing subscription is
		/// dropped before the new one is recorded.
		/// </summary>
		private void command_subscribe(int asource)
		{
			if (asource != 0)
				return;
			if (!Security.MultiView)
			{
				SendStringPacket(EPacketType.ptEvent, "signal access=denied");
				return;
			}
			if (source != -1)
				command_unsubscribe(source);
			source = asource;
		}

		/// <summary>
		/// Only unsubscribing source 0 has an effect; other values leave Source unchanged.
		/// </summary>
		internal void command_unsubscribe(int sourceUnsubscribe)
		{
			if (sourceUnsubscribe == 0)
				source = -1;
		}

		/// <summary>
		/// Pushes current play access for the server, all 130 audio inputs and all 128 video
		/// inputs, matching what wildcard get queries report.
		/// </summary>
		public void SendAccessPlay()
		{
			SendStringPacket(EPacketType.ptEvent, "value server.access.play=" + serverModel_AccessPlay);
			for (int i = 0; i < 128 + 2; ++i)
			{
				// право на просмотр аудиоданных без ограничения глубины
				SendStringPacket(EPacketType.ptEvent, "value audio.input.[" + i + "].access.play=" + serverModel_AccessPlay);
			}
			for (int i = 0; i < 128; ++i)
			{
				// право на просмотр без ограничения глубины
				SendStringPacket(EPacketType.ptEvent, "value video.input.[" + i + "].access.play=" + serverModel_AccessPlay);
			}
		}

		/// <summary>
		/// Unlike the other replies this goes out as ptReply, and it always sends.
		/// </summary>
		void SendCaptionInternal()
		{
			SendStringPacket(EPacketType.ptReply, "value server.caption.text=\"" + serverModel.Caption + "\"");
		}

		/// <summary>
		/// Sends only when the caption changed since the last call here; get queries use
		/// SendCaptionInternal and do not update lastSendedCaption.
		/// </summary>
		public void SendCaption()
		{
			if (lastSendedCaption != serverModel.Caption)
			{
				lastSendedCaption = serverModel.Caption;
				SendCaptionInternal();
			}
		}

		/// <summary>
		/// Only input 0 has a caption; other indices send nothing.
		/// </summary>
		public void sendVideoCaption(int i)
		{
			if (i == 0)
				SendStringPacket(EPacketType.ptEvent, "value video.input.[" + i + "].caption.text=\"" + @"Мультикартина" + "\"");
		}

		public void SendIP()
		{
			SendStringPacket(EPacketType.ptEvent, "value server.ip=\"" + serverModel.IP + "\"");
		}

		public void SendPort()
		{
			SendStringPacket(EPacketType.ptEvent, "value server.port=" + serverModel.Port);
		}

		public void Send_video_input_0_enabled()
		{
			SendStringPacket(EPacketType.ptEvent, "value video.input.[0].enabled=" + (serverModel.video_input_0_enabled ? "1" : "0"));
		}


		/// <summary>
		/// The path is sent with forward slashes after addtimeoffset rewrites the file name.
		/// </summary>
		public void SendAddFile(string filename)
		{
			string msg = "signal addfile=" + addtimeoffset(filename).Replace('\\', '/');
			SendStringPacket(EPacketType.ptEvent, msg);
		}

		public void SendRemoveFile(string filename)
		{
			string msg = "signal rmfile=" + addtimeoffset(filename).Replace('\\', '/');
			SendStringPacket(EPacketType.ptEvent, msg);
		}

		/// <summary>
		/// Inserts eight zeros after the first eight characters of the file name and keeps the
		/// directory: directory d and name abcdefghXY give d, a separator and abcdefgh00000000XY.
		/// Names shorter than eight characters make Substring throw.
		/// </summary>
		string addtimeoffset(string fileName)
		{
			string n = Path.GetFileName(fileName);
			n = n.Substring(0, 8) + "00000000" + n.Substring(8); // добавим время в конец имени файла
			string d = Path.GetDirectoryName(fileName);
			return d + Path.DirectorySeparatorChar + n;
		}
	}
}
