/*
 * Serves recorded-video playback to one connection. Player commands are dispatched by their first
 * byte. Commands that arrive before a storage reader is assigned are queued and run in arrival
 * order when the Storage setter is called. Playback is a pull loop: a nonzero play direction sends
 * one frame, and each completed send fetches the next while FlowFlag stays set. Stopping, bof == 1
 * or lost play rights end the loop.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using vi;
using Connections;
using vi.Storage;
using System.Linq;
using packetParser;
using Buffers;
using System.Windows.Forms;
using Utils;

namespace Clients
{
	public class ServerClientPlayer : ServerClientBase
	{
		/// <summary>
		/// Checked after each finished send to choose between fetching the next frame and sending
		/// an empty image.
		/// </summary>
		bool FlowFlag = false;

		public bool disposed = false;

		IStorageReaderAccessor storage = null;
		public IStorageReaderAccessor Storage
		{
			// Runs every command queued before storage was available, then empties the queue;
			// later commands run directly.
			set
			{
				storage = value;
				if (pendingActions.Count > 0)
					foreach (Action act in pendingActions)
						act();
				pendingActions.Clear();
			}
		}
		readonly List<Action> pendingActions = new List<Action>();

		public readonly NamedObject Storage_SyncRoot = new NamedObject("ServerClientPlayer.storage_SyncRoot");

		public ServerClientPlayer(Socket sock, int port, ILogSystem logSystem)
			: base(sock, port, logSystem)
		{
			OnImageSend += ServerClientPlayer_OnImageSend;
		}

		const int commandLength = 1;

		protected override bool checkServerSecurity(ISecurity security)
		{
			return security.NVR.Play;
		}

		private void checkSecurity(ref SStorageFilter filter)
		{
			// все обнулить если нет прав
			if (!Security.NVR.Play)
			{
				filter.cammask = 0;
				filter.audiomask = 0;
				filter.ext_audio_mask = 0;
			}
		}

		/// <summary>
		/// A second call returns at once because of disposed; the reader is disposed only if one
		/// was assigned.
		/// </summary>
		public override void Dispose()
		{
			using (TimedLock lck = TimedLock.Lock(Storage_SyncRoot))
			{
				if (disposed)
					return;
				disposed = true;
				if (storage == null)
					return;
				storage.Dispose();
			}
		}

		/// <summary>
		/// The whole command is denied without play rights or when UserLevel is below
		/// serverModel_AccessPlay. Opcode 1 reads an Int32 day index at offset 1, 3 an Int32
		/// position at offset 1, and 4 a signed direction byte at offset 1; unknown opcodes are
		/// ignored.
		/// </summary>
		protected override void processPlayerCommand(TBuffer buffer)
		{
			if (!Security.NVR.Play || UserLevel < serverModel_AccessPlay)
			{
				SendStringPacket(EPacketType.ptEvent, "signal access=denied");
				return;
			}
			switch (buffer.buffer[0])
			{
				case 1:
					int dayIndex = BitConverter.ToInt32(buffer.buffer, commandLength);

					if (this.storage == null)
					{
						AddPendingAction(() => command_daylist(dayIndex),
							"command_daylist(" + dayIndex + ")");
						break;
					}
					command_daylist(dayIndex);
					break;
				case 0:
					if (this.storage == null)
					{
						AddPendingAction(command_dayslist, "command_dayslist");
						break;
					}
					command_dayslist();
					break;
				case 2:
					SStorageFilter? filter = ReadFilter(buffer.buffer);
					// A buffer too short for a filter drops the command without queuing it.
					if (filter == null)
						break;

					if (this.storage == null)
					{
						AddPendingAction(() => command_filter(filter.Value),
							"command_filter(" + filter.Value + ")");
						break;
					}
					command_filter(filter.Value);
					break;
				case 4:
					sbyte direction = (sbyte)buffer.buffer[commandLength];

					if (this.storage == null)
					{
						AddPendingAction(() => command_play(direction),
							"command_play(" + direction + ")");
						break;
					}
					command_play(direction);
					break;
				case 3:
					int pos = BitConverter.ToInt32(buffer.buffer, commandLength);

					if (this.storage == null)
					{
						AddPendingAction(() => command_rewind(pos),
							"command_rewind(" + pos + ")");
						break;
					}
					command_rewind(pos);
					break;
				case 14:
					if (this.storage == null)
					{
						AddPendingAction(command_zoomcam, "command_zoomcam");
						break;
					}
					command_zoomcam();
					break;
			}
		}

		private void AddPendingAction(Action action, string desc)
		{
			pendingActions.Add(action);
		}

		/// <summary>
		/// A nonzero reader result is logged as a system error and nothing is sent. Each record
		/// takes Cams32DaySegmentRecordSize bytes, so three records give three times that size;
		/// with no records a zero-length ptDayList2 packet is still sent.
		/// </summary>
		private void command_daylist(int dayIndex)
		{
			StorageItemRecordCollection records = new StorageItemRecordCollection();
			int ret = storage.Reader.GetSpecificDayList(dayIndex, ref records);
			TPacket packet;
			if (ret != 0)
			{
				string msg = "Ошибка получения списка записей дней : ";
				if (ret == -2147024882)
					msg += "Недостаточно памяти.";
				else
					msg += "Неизвестная ошибка.";
				logSystem.log_добавитьСобытие(new vi.Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
				return;
			}

			if (records.Count > 0)
			{
				packet = new TPacket(records.Select(record => record.ToBytes32Cams(ProtectedConsts.Cams32DaySegmentRecordSize)), records.Count * ProtectedConsts.Cams32DaySegmentRecordSize,
					0, EPacketType.ptDayList2);
			}
			else
			{
				packet = new TPacket(BitConverter.GetBytes(0), 0, EPacketType.ptDayList2);
			}
			SendRawPacket(packet);
		}

		/// <summary>
		/// Same reply shape as command_daylist with Cams32DaysListRecordSize and ptDaysList2; a
		/// failure arrives as an exception, whose message is logged.
		/// </summary>
		private void command_dayslist()
		{
			StorageItemRecordCollection records = new StorageItemRecordCollection();
			try
			{
				storage.Reader.GetDaysList(records);
			}
			catch (Exception ex)
			{
				string msg = "Ошибка отправки списка записей дней : ";
				msg += ex.Message;
				logSystem.log_добавитьСобытие(new vi.Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
				return;
			}
			TPacket packet;
			if (records.Count > 0)
				packet = new TPacket(records.Select(record => record.ToBytes32Cams(ProtectedConsts.Cams32DaysListRecordSize)),
					records.Count * ProtectedConsts.Cams32DaysListRecordSize,
					0, EPacketType.ptDaysList2);
			else
				packet = new TPacket(BitConverter.GetBytes(0), 0, EPacketType.ptDaysList2);
			SendRawPacket(packet);
		}

		private void command_filter(SStorageFilter filter)
		{
			checkSecurity(ref filter);
			using (TimedLock lck = TimedLock.Lock(Storage_SyncRoot))
			{
				storage.Reader.SetFilter(ref filter);
			}
		}

		/// <summary>
		/// Layout: cammask UInt32 at 1, alarmmask UInt32 at 5, audiomask byte 9, direction byte 10,
		/// timepos Int32 at 13, analitycsMask UInt32 at 17, skipsec Int32 at 21, ext_audio_mask
		/// UInt32 at 25. Bytes 11 and 12 are not read, and motionmask is always 0.
		/// </summary>
		private static SStorageFilter? ReadFilter(byte[] buffer)
		{
			if (buffer.Length < 27)
				return null;
			SStorageFilter filter = new SStorageFilter();
			filter.cammask = BitConverter.ToUInt32(buffer, 1);
			filter.alarmmask = BitConverter.ToUInt32(buffer, 5);
			filter.motionmask = 0;
			filter.audiomask = buffer[9];
			filter.direction = buffer[10];
			filter.timepos = BitConverter.ToInt32(buffer, 13);
			filter.analitycsMask = BitConverter.ToUInt32(buffer, 17);
			filter.skipsec = BitConverter.ToInt32(buffer, 21);
			filter.ext_audio_mask = BitConverter.ToUInt32(buffer, 25);
			return filter;
		}

		/// <summary>
		/// Direction 0 only clears FlowFlag, so the loop ends after the send in progress. A nonzero
		/// direction fetches the first frame only when the loop was idle, so repeated play commands
		/// do not start a second chain.
		/// </summary>
		private void command_play(sbyte direction)
		{
			if (direction != 0)
			{
				using (TimedLock lck = TimedLock.Lock(Storage_SyncRoot))
				{
					storage.Reader.SetDirection(direction);
				}
				if (!FlowFlag)
				{
					FlowFlag = true;
					GetNextFrame();
				}
			}
			else
				FlowFlag = false;
		}

		private void command_rewind(int pos)
		{
			using (TimedLock lck = TimedLock.Lock(Storage_SyncRoot))
				storage.Reader.Rewind(pos);
		}


		private void command_zoomcam()
		{
		}

		internal unsafe void GetNextFrame()
		{
			// будем надеяться, что смена параметров player'а приостановлена и
			// GetNextFrame вызывается не параллельно
			if (storage == null)
				return;
			// Rights are rechecked per frame; without them the client gets a zero player position
			// and an access-denied event.
			if (!Security.NVR.Play || UserLevel < serverModel_AccessPlay)
			{
				int pos = 0;
				TPacket zeropos_packet = new TPacket((byte*)&pos, 4, 0, EPacketType.ptPlayerPos);
				SendRawPacket(zeropos_packet);
				SendStringPacket(EPacketType.ptEvent, "signal access=denied");
				FlowFlag = false;
				return;
			}
			byte bof = 0;
			TPacket packet = null;
			using (TimedLock lck = TimedLock.Lock(Storage_SyncRoot))
			{
				packet = storage.Reader.GetNewFrame(ref bof);
			}
			// The frame returned with bof == 1 is still sent; only the loop stops.
			if (bof == 1)
				FlowFlag = false;
			if (packet != null)
				SendImageThreadUnsafe(packet);
		}

		private void ServerClientPlayer_OnImageSend(TTCPClient client, TPacket SendedPacket)
		{
			if (FlowFlag == true)
				GetNextFrame();
			else
				SendImageThreadUnsafe(null);
		}

		private static readonly NLog.Logger nlog = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Calls are dropped unless the LOCALSERVERLOG symbol is defined.
		/// </summary>
		[System.Diagnostics.Conditional("LOCALSERVERLOG")]
		private void LogDebug(string msg)
		{
			msg = "[" + Host + "] " + msg;
			nlog.Debug(msg);
		}
	}
}
