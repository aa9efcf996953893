/*
 * Handles the UDP side of server discovery and network setup through a socket bound to port 7002
 * that sends to the configured search address. Outgoing messages (the server query, the
 * self-announcement, IP and time configuration) are built as text packets whose characters are cut
 * to their low byte. Incoming replies are parsed as key=value text and raised through
 * OnPacketReadCallback, and incoming server queries raise ServersRequest. ICMP pings go through
 * the injected IICMP, which also drives the search for a free address. The static create picks a
 * local adapter address that answers a ping and builds the client on it, falling back to settings
 * read from the registry.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using Microsoft.Win32;
using packetParser;
using Domination.Utils;
using vi;
using commonUtils;

namespace Clients
{
	public class TUDPClient: IUDPClient, IDisposable
	{
		private ILogSystem logSystem;
		private SPacketHeader PacketHeader;
		private byte[] InBuffer;
		/// <summary>
		/// Local address; when it is null or loopback, HereIam looks it up through DNS and
		/// SearchFreeIPAddress gives up.
		/// </summary>
		public IPAddress IP { get; private set; }
		internal Socket socket;
		internal string Mask;
		private IPEndPoint BcastPoint;
		private IICMP Icmp;

		public delegate void OnPacketCallback(string Msg, string srcIPAddr, int port,
																					string title, int? webport);
		public event OnPacketCallback OnPacketReadCallback;
		public event EventHandler ServersRequest;

		public bool Ping(string ip)
		{
			return Ping(ip, 1);
		}

		public bool Ping(string ip, int n)
		{
			// A zero result from Icmp.ping counts as a reply; any other value counts as no reply.
			if (Icmp.ping(ip, n) == 0) return true;
			return false;
		}

		public TUDPClient(IPAddress ip, string subnet, IICMP icmp, ILogSystem logSystem)
		{
			IP = ip;
			Mask = subnet;
			Icmp = icmp;
			this.logSystem = logSystem;
			// Incoming datagrams go into this fixed 255 byte buffer, and DoRead only accepts
			// bodies smaller than 255 minus the header size.
			InBuffer = new byte[255];

			socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

			var ep = new IPEndPoint(IPAddress.Any, 7002);

			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
			// Broadcast allows sending to a broadcast address, and ReuseAddress allows the bind to
			// port 7002 even when another socket already uses it.
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			socket.Bind(ep);

			// Every outgoing packet goes to this endpoint; IPAddress.Parse throws when the setting
			// is not a valid address.
			BcastPoint = new IPEndPoint(IPAddress.Parse(ВидеоКлиент.Логика.StartupSettings.Instance.ServersSearchAddress), 7002);
		}

		public void Dispose()
		{
			socket.Close();
			Icmp.Dispose();
		}

		private void DoWrite(TPacket packet)
		{
			try
			{
				// Send errors are swallowed, so a failed send is silent.
				socket.SendTo(packet.buffer, packet.dataSize, SocketFlags.None, BcastPoint);
			}
			catch(Exception)
			{
			}
		}

		public unsafe void Hello()
		{
			TPacket packet;
			string str = "servers";
			int len = str.Length;
			byte[] b = new byte[len];
			char[] s = str.ToCharArray(0, len);
			int i;
			for (i = 0; i < len; i++)
			{
				// Each char keeps only its low byte, so characters above 255 are altered, not
				// encoded.
				b[i] = (byte)(s[i] & 0xff);
			}
			fixed (byte* pb = b)
			{
				packet = new TPacket((byte)TiControlMessageType.cMsgExecute, pb, len,
															(UInt32)0, EPacketType.ptCommand);
			}
			DoWrite(packet);
		}

		public unsafe void HereIam(int port, string inn)
		{
			// An empty inn means nothing is sent.
			if (inn == string.Empty)
				return;

			if (IP == null || Equals(IP, IPAddress.Loopback))
			{
				try
				{
					// The first DNS address of this host is used and kept in IP; if the lookup
					// throws, nothing is sent.
					IP = Dns.GetHostEntry(Dns.GetHostName()).AddressList[0];
				}
				catch { return; }
			}

			var str = string.Format("host=\"{0}\" inn=\"{1}\"", IP, inn);
			if (port > 0)
				str += " port=" + port;
			str += "\0";

			TPacket packet;
			var len = str.Length;
			var buf = new byte[len];
			var s = str.ToCharArray(0, len);

			for (var i = 0; i < len; i++)
				buf[i] = (byte)(s[i] & 0xff);

			fixed (byte* pb = buf)
			{
				packet = new TPacket(pb, len, 0, EPacketType.ptReply);
			}
			DoWrite(packet);
		}

		public void NetIPCfg(string login, string password, string server_inn, string ip, string mask)
		{
			// Each field is wrapped in double quotes and the fields are separated by single
			// spaces.
			var str = "\"" + login + "\" \"" + password + "\" \"" + server_inn + "\" \"" + ip + "\" \"" + mask + "\"";
			var packet = makePacket((byte)TiControlMessageType.cMsgNetIPCfg, str);
			DoWrite(packet);
		}

		public void TimeCfg(string login, string password, int time)
		{
			string str = "\"" + login + "\" \"" + password + "\" \"" + time + "\"";
			TPacket packet = makePacket((byte)TiControlMessageType.cMsgTimeCfg, str);
			DoWrite(packet);
		}

		private unsafe TPacket makePacket(byte command, string str)
		{
			TPacket packet;
			int len = str.Length;
			byte[] b = new byte[len];
			char[] s = str.ToCharArray(0, len);
			for (int i = 0; i < len; i++)
				b[i] = (byte)(s[i] & 0xff);

			fixed (byte* pb = b)
			{
				packet = new TPacket(command, pb, len, 0, EPacketType.ptCommand);
			}
			return packet;
		}

		/// <summary>
		/// Reads one datagram, blocking until it arrives; a receive error is logged and the call
		/// returns without raising anything.
		/// </summary>
		internal void DoRead()
		{
			EndPoint ep = new IPEndPoint(IPAddress.Any, 0);
			int recv = 0;

			try
			{
                recv = socket.ReceiveFrom(InBuffer, ref ep);
			}
			catch (SocketException se)
			{
                logSystem.logException(se, "UDPClient.socket.ReceiveFrom() : ErrorCode = " + se.ErrorCode
                                                        + ", NativeErrorCode = " + se.NativeErrorCode);
				return;
			}
			catch
			{
                logSystem.logException(new Exception("empty catch"), "UDPClient.socket.ReceiveFrom()");
				return;
			}

			// A datagram no larger than the header has no body and is ignored, as is one whose
			// header fails to parse.
			if (recv <= packetConsts.PHEADERSIZE)
				return;

			if (!TPacket.ParsePacketHeader(InBuffer, out PacketHeader))
				return;

			var packetSize = PacketHeader.size;

			// Reply bodies are space-separated key=value pairs whose values may be double-quoted
			// to hold spaces; unknown keys are skipped.
			if (PacketHeader.PacketType == EPacketType.ptReply && packetSize < 255 - packetConsts.PHEADERSIZE)
			{
				var buf = new byte[packetSize];
                for (var i = 0; i < packetSize; i++)
                {
                    buf[i] = InBuffer[packetConsts.PHEADERSIZE + i];
                }

				var tokenizer = new StringTokenizer(DominationEncoding.GetString(buf, 0, packetSize));
				string host = null;
                string inn = null;
				// Without a port field the reply reports port 7000; webport stays null unless
				// given.
				ushort port = 7000;
				string title = null;
				ushort? webport = null;
				while (!tokenizer.IsDone)
				{
					var token = tokenizer.GetTokenOrReminder('=');
					string token1;
					if (tokenizer.PeekNextChar() == '"')
					{
						tokenizer.GetToken('"');
						token1 = tokenizer.GetTokenOrReminder('"');
						tokenizer.TryGetToken(' ');
					}
					else
						token1 = tokenizer.GetTokenOrReminder(' ');

                    switch (token)
                    {
                    case "host":
                        host = token1;
                        break;
					case "inn":
						inn = token1;
						break;
                    case "port":
                        // ushort.Parse throws on a bad or out-of-range port, ending DoRead with an
                        // exception, while a bad webport is just left null.
                        port = ushort.Parse(token1);
                        break;
					case "title":
						title = DominationEncoding.ReencodeTo1251(token1);
						break;
					case "webport":
						ushort theport;
						if (ushort.TryParse(token1, out theport))
						{
							webport = theport;
						}
						break;
					}
				}

				// Only replies naming both host and inn are reported.
				if (!String.IsNullOrEmpty(host) && !String.IsNullOrEmpty(inn))
				{
					if (OnPacketReadCallback != null)
						OnPacketReadCallback(inn, host, port, title, webport);
				}
			}
			else if (PacketHeader.PacketType == EPacketType.ptCommand && packetSize < 255 - packetConsts.PHEADERSIZE)
			{
				var buf = new byte[packetSize];
				for (var i = 0; i < packetSize; i++)
				{
					// Command bodies are read starting one byte past the header, and only a body
					// starting with servers raises ServersRequest.
					buf[i] = InBuffer[packetConsts.PHEADERSIZE + i + 1];
				}
				var cmd = DominationEncoding.GetString(buf, 0, packetSize);
				if (cmd.StartsWith("servers"))
				{
					if (ServersRequest != null)
						ServersRequest(this, EventArgs.Empty);
				}
			}
		}

		public bool SearchFreeIPAddress(out string IPFound)
		{
			var Found = false;
			IPFound = "";

			if (IP == null || Equals(IP, IPAddress.Loopback) || Mask == null || Mask == string.Empty)
				return Found;

			// On a little-endian machine BitConverter reverses the octets and HostToNetworkOrder
			// reverses them back, so the first octet lands in the high byte.
			var host = BitConverter.ToInt32(IP.GetAddressBytes(), 0);
			var host_ = IPAddress.HostToNetworkOrder(host);
			var submask = BitConverter.ToInt32(IPAddress.Parse(Mask).GetAddressBytes(), 0);
			var submask_ = IPAddress.HostToNetworkOrder(submask);
			var lo = ~submask_;

			var bcast = (host_ & submask_) | lo;
			var min = (host_ & submask_) + 1;
			var max = bcast - 1;
			for (var i = max; i > min; i--)
			{
				if (host_ == i)
					continue;

				var ip = string.Format("{0}.{1}.{2}.{3}",
					(byte)(i >> 24),
					(byte)((i & 0xff0000) >> 16),
					(byte)((i & 0xff00) >> 8),
					i & 0xff);

				try
				{
					// The first address that gives no ping reply is returned as free; a ping
					// exception just moves on to the next address.
					if (Icmp.ping(ip, 1) != 0)
					{
						IPFound = ip;
						Found = true;
						break;
					}
				}
				catch
				{
				}
			}
			return Found;
		}

		public static TUDPClient create(ILogSystem logSystem)
		{
			System.Collections.ArrayList configs = null;
			try
			{
				// A failure here is logged as an event and the search goes on with configs left
				// null.
				configs = NetworkAdapter.GetConfig();
			}
			catch (Exception x)
			{
				var сообщениеОбОшибке = "Ошибка чтения конфигурации сетевого адаптера через WMI: " + x.Message;
				logSystem.log_добавитьСобытие(new Событие(сообщениеОбОшибке, ТипСобытияEnum.ОшибкаВСистеме));
			}

			IICMP Icmp;
			try
			{
				Icmp = new TICMP();
			}
			catch (Exception x)
			{
				// No client can be built without ICMP, so this failure is rethrown with the cause
				// attached.
				throw new Exception("Ошибка инициализации ICMP протокола: " + x.Message, x);
			}

			var кандидаты = new System.Collections.ArrayList();
			#region Перебор сконфигурированных в системе адаптеров
			if (configs != null)
			{
				foreach (NetworkAdapterConfig adapter in configs)
				{
					var IP = adapter.ip;
					var subnet = adapter.subnet;
					for (var j = 0; j < IP.Length && j < subnet.Length; j++)
					{
						// Unset addresses are skipped; the rest become candidates only when they
						// answer a ping and parse, and a ping exception ends create with a wrapped
						// exception.
						if (IP[j] == "0.0.0.0" || IP[j] == string.Empty)
							continue;

						try
						{
							IPAddress ipAddress;
							if (Icmp.ping(IP[j], 1) == 0 && IPAddress.TryParse(IP[j], out ipAddress))
							{
								кандидаты.Add(new КандидатБытьUDPClient(ipAddress, subnet[j], adapter.connected));
							}
						}
						catch (Exception x)
						{
							throw new Exception("Ошибка при выполнении ping(" + IP[j] + ") : " + x.Message, x);
						}
					}
				}
			}

			if (кандидаты.Count == 0)
			{
				// When no adapter address qualified, the registry is read instead.
				кандидаты = старыйМеханизмПолученияНастроекСети(Icmp, logSystem);
			}
			#endregion

			var exceptionMessage = string.Empty;

			#region Перебор целевых кандидатов
			// Two passes: first a candidate marked connected, then any candidate in order; each
			// constructor failure is added to the message, so a connected candidate that failed is
			// tried again in the second pass.
			foreach (КандидатБытьUDPClient кандидат in кандидаты)
			{
				try
				{
					if (кандидат.connected)
					{
						return new TUDPClient(кандидат.ip, кандидат.submask, Icmp, logSystem);
					}
				}
				catch (Exception x)
				{
					exceptionMessage += "Ошибка создания TUDPClient(" + кандидат.ip + ", " + кандидат.submask
						+ ")\t" + x.Message + Environment.NewLine;
				}
			}
			foreach (КандидатБытьUDPClient кандидат in кандидаты)
			{
				try
				{
					return new TUDPClient(кандидат.ip, кандидат.submask, Icmp, logSystem);
				}
				catch (Exception x)
				{
					exceptionMessage += "Ошибка создания TUDPClient(" + кандидат.ip + ", " + кандидат.submask + ")\t"
						+ x.Message + Environment.NewLine;
				}
			}
			#endregion

			// Reached only when no client was built; with no adapter configuration and no
			// candidates the error says no adapter was found, otherwise it lists every adapter
			// address.
			if ((configs == null || configs.Count == 0) && кандидаты.Count == 0)
			{
				throw new Exception("В системе не найдено ни одного работающего сетевого адаптера.");
			}

			exceptionMessage += "Нет ответов на ping для обнаруженных адресов : ";
			if (configs != null)
			{
				foreach (NetworkAdapterConfig adapter in configs)
				{
					var ip = adapter.ip;
					var subnets = adapter.subnet;
					for (var i = 0; i < ip.Length && i < subnets.Length; i++)
					{
						exceptionMessage += ip[i] + ", ";
					}
				}
			}
			// Drops the trailing comma and space before adding the final period.
			exceptionMessage = exceptionMessage.TrimEnd(new[] { ',', ' ' }) + ".";
			throw new Exception(exceptionMessage);
		}

		/// <summary>
		/// Each NetworkCards entry gives a service name whose TcpIp parameters supply the first
		/// IPAddress and SubnetMask values. Unlike the adapter path, an address is kept even
		/// without a ping reply, with connected set from that ping.
		/// </summary>
		private static System.Collections.ArrayList старыйМеханизмПолученияНастроекСети(IICMP icmp, ILogSystem logSystem)
		{
			var кандидаты = new System.Collections.ArrayList();
			var regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\NetworkCards");
			var keyNames = regKey.GetSubKeyNames();

			regKey.Close();

			foreach (var keyName in keyNames)
			{
				var adapterKey = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\NetworkCards\\" + keyName;

				regKey = Registry.LocalMachine.OpenSubKey(adapterKey);
				var serName = regKey.GetValue("ServiceName");
				regKey.Close();

				if (serName != null)
				{
					var serviceName = (string)serName;

					regKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName + @"\Parameters\TcpIp");
					if (regKey != null)
					{
						string ip = null;
						string subnet = null;

						var ipaddrs = regKey.GetValue("IPAddress") as Array;
						if (ipaddrs != null && ipaddrs.Length > 0)
						{
							ip = (string)ipaddrs.GetValue(0);
						}


						var masks = regKey.GetValue("SubnetMask") as Array;
						if (masks != null && masks.Length > 0)
						{
							subnet = (string)masks.GetValue(0);
						}

						regKey.Close();

						IPAddress ipAddress;
						if (ip != null && IPAddress.TryParse(ip, out ipAddress))
						{
							кандидаты.Add(new КандидатБытьUDPClient(ipAddress, subnet, icmp.ping(ip, 1) == 0));
						}
					}
				}
			}
			return кандидаты;
		}
	}

	/// <summary>
	/// One candidate address for create, with its subnet mask text and whether it was found
	/// connected, from the adapter setting or a ping reply.
	/// </summary>
	internal struct КандидатБытьUDPClient
	{
		public IPAddress ip;
		public string submask;
		public bool connected;

		public КандидатБытьUDPClient(IPAddress ip, string submask, bool connected)
		{
			this.ip = ip;
			this.submask = submask;
			this.connected = connected;
		}
	}
}
