/*
 * Plays recorded video from an IStorageReader on a read thread that the constructor starts. Each
 * pass of that thread runs queued invocations, pulls the next frame into ReceiveBuffer through the
 * static read helper and hands it to the buffers manager, then passes the output buffer to
 * processBuffer. processBuffer updates the position and clock and drops delta frames for cameras
 * other than zoomCam. It raises the image callback and routes video and sound to the decoders
 * manager, hardware packets to the controller list and log packets to the log callback. Callers on
 * other threads request a direction through Play, which the read thread applies on its next pass.
 * Filter and list requests are held back while ОткладыватьПосылкуФильров is true and are sent once
 * it is cleared.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using Domination.Net;
using commonUtils;
using HWControllers;
using Decoders;
using packetParser;
using Codecs;
using Connections;
using Buffers;
using vi;
using Buffers;

namespace Clients
{
	public class StoragePlayer : TClient, IPlayer, IOutputManager, ITimeService, IServer, IStreamClient, IClient
	{
		/// <summary>
		/// Playback clock exposed through ITimeService.Now; it stays DateTime.MinValue until a
		/// rewind, a frame or a nonzero position packet sets it.
		/// </summary>
		private DateTime now = DateTime.MinValue;
		private int playSpeed;

		/// <summary>
		/// Converts a storage time index in seconds through Utils.TimeConverter and adds ms
		/// milliseconds; Rewind and OnPlayerPos pass 0 ms, processBuffer passes an offset taken
		/// from the frame header.
		/// </summary>
		private void calcNowValue(uint sec, uint ms)
		{
			this.now = Utils.TimeConverter.timeIndex2time(sec).AddMilliseconds(ms);
		}

		DateTime ITimeService.Now
		{
			get { return this.now; }
		}

		void IPlayer.SuspendACK() { }

		void IPlayer.ResumeACK() { }

		/// <summary>
		/// Returns TimeSpan.MaxValue on every call.
		/// </summary>
		public TimeSpan ПрошлоВремениСПредыдущегоAddFile
		{
			get { return TimeSpan.MaxValue; }
		}

		/// <summary>
		/// One bit per camera index, 128 bits all set to true at construction; this class reads it
		/// out through the interface and never changes it.
		/// </summary>
		private BitArray camNeedDecodeMask = new BitArray(128, true);

		BitArray IPlayer.CamNeedDecodeMask
		{
			get { return this.camNeedDecodeMask; }
		}

		/// <summary>
		/// Setting the speed recomputes zoomCam, because a speed above 2 switches delta filtering
		/// to I-frames only when not exporting.
		/// </summary>
		public int PlaySpeed
		{
			get { return this.playSpeed; }
			set
			{
				this.playSpeed = value;
				this.updateZoomCam();
			}
		}

		/// <summary>
		/// Starts at -1; SetFilter stores here the result of TPlayer.выбранЕдинственныйИсточник for
		/// the current camera mask, and the setter refreshes zoomCam.
		/// </summary>
		private int камераСДельтаКадрами = -1;

		public int КамераСДельтаКадрами
		{
			get { return this.камераСДельтаКадрами; }
			set
			{
				this.камераСДельтаКадрами = value;
				this.updateZoomCam();
			}
		}

		private ExportModeEnum exportMode = ExportModeEnum.NotExporting;

		ExportModeEnum IPlayer.ExportMode
		{
			get { return this.exportMode; }
			set
			{
				this.exportMode = value;
				this.updateZoomCam();
			}
		}

		/// <summary>
		/// Camera source whose delta frames processBuffer lets through unless exporting all frames;
		/// source is read from a single byte (0 to 255), so -1 or -2 match no camera and every
		/// delta frame is dropped.
		/// </summary>
		int zoomCam = -1;

		/// <summary>
		/// AllFrames gives -2 and IFrames gives -1. NotExporting gives -1 above speed 2, otherwise
		/// КамераСДельтаКадрами. Example: NotExporting, speed 1, camera 5 gives zoomCam 5.
		/// </summary>
		private void updateZoomCam()
		{
			int zoomCamAtInitial = -1;
			if (this.exportMode == ExportModeEnum.AllFrames)
			{
				zoomCamAtInitial = -2;
			}
			else if (this.exportMode == ExportModeEnum.IFrames)
			{
				zoomCamAtInitial = -1; // IFrames
			}
			else if (this.exportMode == ExportModeEnum.NotExporting)
			{
				if (this.playSpeed > 2)
				{
					zoomCamAtInitial = -1; // IFrames
				}
				else
				{
					// The sbyte cast wraps values above 127, e.g. 200 becomes -56, which then
					// matches no source.
					zoomCamAtInitial = (sbyte)this.КамераСДельтаКадрами;
				}
			}
			this.zoomCam = zoomCamAtInitial;
		}

		public override bool IsDecodeBuffersSharedBetweenChanels
		{
			get { return true; }
		}

		private IOutputManager outputManager;

		public IOutputManager OutputManager
		{
			get { return this.outputManager; }
			set { this.outputManager = value; }
		}

		public event OnDaysListCallback OnDaysListReadCallback;

		public event OnDayListCallback OnDayListReadCallback;

		public event OnPosCallback OnPlayerPosCallback;

		public event OnLogCallback OnLogEventCallback;

		public event Action<TClient, VideoAnalyticsEvent> VideoAnalytics;

		public event OnImageCallback OnImageReadCallback;

		/// <summary>
		/// Holds 128 entries created in the constructor; processBuffer attaches entry [source] to
		/// each video buffer whose source is 0 to 127.
		/// </summary>
		private CodecSetting[] codecSettings;

		public Codecs.ICodecSetting[] CodecSettings
		{
			get
			{
				// The array itself is returned through reference conversion, not copied, so
				// changes made through it reach the settings processBuffer attaches.
				Codecs.ICodecSetting[] settings = this.codecSettings;
				return settings;
			}
		}

		private THWControllerList FControllerList;

		public THWControllerList ControllerList
		{
			get { return this.FControllerList; }
		}

		private ВерсияСервера FVersion = new ВерсияСервера();

		public ВерсияСервера Version
		{
			get { return this.FVersion; }
		}

		/// <summary>
		/// The Select methods only edit this filter; nothing reaches the reader until SetFilter
		/// passes it by ref.
		/// </summary>
		public SStorageFilter Filter;

		private SStorageFilter2 Filter2;

		/// <summary>
		/// Remembered audio selection that Play writes back into Filter for direction 3 without
		/// skip or analytics, and leaves out for other directions.
		/// </summary>
		private byte audiomask;
		private uint ext_audio_mask;

		public int DayOfDayList
		{
			get { return this.dayOfDayList; }
		}

		public SStorageFilter filter
		{
			get { return this.Filter; }
			set { this.Filter = value; }
		}

		public SStorageFilter2 filter2
		{
			get { return this.Filter2; }
		}

		private StorageItemRecordCollection FDaysList;

		public StorageItemRecordCollection DaysList
		{
			get { return this.FDaysList; }
		}

		private StorageItemRecordCollection FDayList;

		public StorageItemRecordCollection DayList
		{
			get { return this.FDayList; }
		}

		private СостояниеПлеераEnum состояниеПлеера = СостояниеПлеераEnum.Stop;

		public СостояниеПлеераEnum СостояниеПлеера
		{
			get { return this.состояниеПлеера; }
			set { this.состояниеПлеера = value; }
		}

		private uint позицияПлеера = 0;

		public uint ПозицияПлеера
		{
			get { return this.позицияПлеера; }
			// A zero position is ignored, so the last known position survives a stop; zero is used
			// as the stop signal instead.
			set { if (value == 0) return; else this.позицияПлеера = value; }
		}

		/// <summary>
		/// Direction the read thread is applying now; FFutureDirection below is the one Play
		/// requested, and Direction reports the requested one.
		/// </summary>
		private sbyte FDirection;

		private sbyte FFutureDirection;

		public sbyte Direction
		{
			get { return this.FFutureDirection; }
		}

		public int FrameDownCounter
		{
			get { return 0; }
		}


		public int LastEnvTime
		{
			get { return this.FLastEnvTime; }
			set { this.FLastEnvTime = value; }
		}

		public void SetFrameDownCounter() { }

		/// <summary>
		/// False while any of the three deferred requests is still pending.
		/// </summary>
		public bool ReadyToPlay
		{
			get { return !this.посылкаФильтровОтложена && !this.посылкаDaysListОтложена && !this.посылкаDayListОтложена; }
		}

		bool посылкаФильтровОтложена;
		bool посылкаDaysListОтложена;
		bool посылкаDayListОтложена;
		int отложенныйDayIndex;
		bool откладыватьПосылкуФильров;

		/// <summary>
		/// Clearing the flag sends each pending request in order: filter, days list, then day list
		/// with the stored day index. Setting it only makes later calls wait.
		/// </summary>
		public bool ОткладыватьПосылкуФильров
		{
			set
			{
				this.откладыватьПосылкуФильров = value;
				if (!this.откладыватьПосылкуФильров && this.посылкаФильтровОтложена) this.SetFilter();
				if (!this.откладыватьПосылкуФильров && this.посылкаDaysListОтложена) this.GetDaysList();
				if (!this.откладыватьПосылкуФильров && this.посылкаDayListОтложена) this.GetDayList(this.отложенныйDayIndex);
			}
		}

		private CamerasDecoders FDecoders;

		public CamerasDecoders Decoders
		{
			get { return this.FDecoders; }
			set { this.FDecoders = value; }
		}

		private int FLastEnvTime;

		private IStorageReader storageReader;
		private commonUtils.TrackedThread ReadThread;

		/// <summary>Calls queued here run on the read thread between two reads (one that waits holds the reading back).</summary>
		public System.ComponentModel.ISynchronizeInvoke ПотокЧтения { get { return this.ReadThread.InvokationList; } }

		/// <summary>
		/// Loop condition of Read; Destroy clears it, and the read thread then leaves its loop and
		/// destroys the storage reader.
		/// </summary>
		bool Enabled;
		/// <summary>
		/// 1 asks DoRead to stop; it is also passed by ref to GetNewFrame, so the reader can set
		/// it.
		/// </summary>
		private byte needStop;

		private IDecodersManager decodersManager;

		private DecodeStatistic[] decodeStatistic;
		private DecodeStatistic decodeStatisticWrongIndex;

		/// <summary>
		/// Indexes 0 to 127 get their own statistic; any other index gets one shared fallback
		/// object instead of an exception.
		/// </summary>
		public override DecodeStatistic GetDecodeStatistic(int camIndex)
		{
			if (commonUtils.Utils.InRange(camIndex, this.decodeStatistic))
			{
				return this.decodeStatistic[camIndex];
			}
			return this.decodeStatisticWrongIndex;
		}

		private ILogSystem logSystem = null;

		/// <summary>
		/// Every field is set before ReadThread.Start at the end, because Read uses the buffers,
		/// filter and decoders from its first pass.
		/// </summary>
		public StoragePlayer(PathString host, IStorageReader reader, IDecodersManager decodersManager, ILogSystem logSystem) : base(host)
		{
			this.Host = host;
			this.logSystem = logSystem;
			this.storageReader = reader;
			this.decodersManager = decodersManager;
			this.PlayerListContext = new PlayerListContext();
			this.BuffersManager = new TwoBufferBuffersManager(this);

			this.decodeStatistic = new DecodeStatistic[128];
			for (int camIndex = 0; camIndex < this.decodeStatistic.Length; ++camIndex)
			{
				this.decodeStatistic[camIndex] = new DecodeStatisticPlayer();
			}
			this.decodeStatisticWrongIndex = new DecodeStatisticPlayer();

			// Defaults to this instance, so hardware and log packets reach this class's
			// IOutputManager methods unless another manager is set.
			this.outputManager = this;
			this.DirectionChangedEvent = new AutoResetEvent(false);
			this.ReadyForRead = true;
			this.NeedDecode = true;
			this.FDirection = this.FFutureDirection = 0;
			this.Enabled = true;
			this.Filter2 = new SStorageFilter2();
			FControllerList = new THWControllerList();

			this.codecSettings = new CodecSetting[128];
			for (int i = 0; i < this.codecSettings.Length; ++i)
			{
				this.codecSettings[i] = new CodecSetting();
			}

			this.OutDecodedBuffer = new TDecodedBuffer(this, 1);
			this.InDecodedBuffer = new TDecodedBuffer(this, 2);
			FDaysList = new StorageItemRecordCollection();
			FDayList = new StorageItemRecordCollection();
			this.decodeContext = new DecodeContext(this.ToString());

			this.ReadThread = new TrackedThread(this.Read, host.ToString(), ThreadPriority.Normal);
			this.ReadThread.Start();
		}

		public PathString Host { get; private set; }

		public PlayerListContext PlayerListContext { get; private set; }

		/// <summary>
		/// Tells the decoders manager first, then clears Enabled; the storage reader is destroyed
		/// later on the read thread, after its loop ends.
		/// </summary>
		public void Destroy()
		{
			if (this.decodersManager != null)
			{
				this.decodersManager.OnDisconnectedPlayer(this);
			}
			this.Enabled = false;
		}

		public bool SoundSelected(AudioChannel channel)
		{
			return TPlayer.SoundSelected(channel, this.Filter.audiomask, this.Filter.ext_audio_mask);
		}

		/// <summary>
		/// cammask has 32 bits, so only cameras 0 to 31 can be selected; camno 3 tests bit 0x8.
		/// </summary>
		public bool CameraSelected(int camno)
		{
			return (camno >= 0) && (camno < 32) && ((this.Filter.cammask & (uint)(1 << camno)) != 0);
		}

		public bool HWSelected()
		{
			// Bit 0x04 of audiomask selects hardware packets and bit 0x08 selects log packets;
			// SetFilter_audiomask manages the bits under 0x03.
			return ((this.Filter.audiomask & 0x04) != 0);
		}

		public bool LogSelected()
		{
			return ((this.Filter.audiomask & 0x08) != 0);
		}

		public bool IsAnalyticsSelected
		{
			get { return (this.Filter.analitycsMask != 0); }
		}

		public void SetSkipSec(int skipsec)
		{
			this.Filter.skipsec = skipsec;
		}

		/// <summary>
		/// Camera numbers outside 0 to 31 are ignored. Deselecting clears only the cammask bit and
		/// keeps the motion, alarm and analytics bits. Example: camno 2 with motionOnly sets bit
		/// 0x4 in both cammask and motionmask.
		/// </summary>
		public void SelectCamera(int camno, bool selected, bool motionOnly, bool alarmOnly, bool analyticsOnly)
		{
			if ((camno >= 0) && (camno < 32))
			{
				if (selected)
				{
					this.Filter.cammask |= (uint)(1 << camno);
					if (motionOnly)
					{
						this.Filter.motionmask |= (uint)(1 << camno);
					}
					else
					{
						this.Filter.motionmask &= ~(uint)(1 << camno);
					}
					if (alarmOnly)
					{
						this.Filter.alarmmask |= (uint)(1 << camno);
					}
					else
					{
						this.Filter.alarmmask &= ~(uint)(1 << camno);
					}
					// The analytics bit is changed only when the server version supports video
					// analytics.
					if (this.Version.SupportVideoAnalitics)
					{
						if (analyticsOnly)
						{
							this.Filter.analitycsMask |= (uint)(1 << camno);
						}
						else
						{
							this.Filter.analitycsMask &= ~(uint)(1 << camno);
						}
					}
				}
				else
				{
					this.Filter.cammask &= ~(uint)(1 << camno);
				}
			}
		}

		public void SelectAudio(AudioChannel channel, bool selected)
		{
			TPlayer.SelectAudio(channel, selected, ref this.Filter, ref this.audiomask, ref this.ext_audio_mask);
		}

		/// <summary>
		/// 0xfb clears only bit 0x04; the copy keeps the remembered audiomask equal to the
		/// filter's.
		/// </summary>
		public void SelectHW(bool selected)
		{
			if (selected)
			{
				this.Filter.audiomask |= 0x04;
			}
			else
			{
				this.Filter.audiomask &= 0xfb;
			}

			this.audiomask = this.Filter.audiomask;
		}

		public void SelectLog(bool selected)
		{
			if (selected)
			{
				this.Filter.audiomask |= 0x08;
			}
			else
			{
				this.Filter.audiomask &= 0xf7;
			}

			this.audiomask = this.Filter.audiomask;
		}

		/// <summary>
		/// When deferral is on, only marks the request pending. Otherwise it sends Filter to the
		/// reader and recomputes КамераСДельтаКадрами from cammask, which also updates zoomCam.
		/// </summary>
		public void SetFilter()
		{
			if (this.откладыватьПосылкуФильров)
			{
				this.посылкаФильтровОтложена = true;
				return;
			}
			this.посылкаФильтровОтложена = false;
			this.storageReader.SetFilter(ref this.Filter);
			int tmp = TPlayer.выбранЕдинственныйИсточник(this.Filter.cammask);
			КамераСДельтаКадрами = tmp;
		}

		public void SetFilter2()
		{
			// Filter2 is serialised through GetData(16) and passed to the reader by ref.
			byte[] filter2data = this.Filter2.GetData(16);
			this.storageReader.SetFilter2(ref filter2data);
		}

		/// <summary>
		/// Reader errors are logged and the callback still fires, so listeners see the collection
		/// as the reader left it.
		/// </summary>
		public void GetDaysList()
		{
			if (this.откладыватьПосылкуФильров)
			{
				this.посылкаDaysListОтложена = true;
				return;
			}
			this.посылкаDaysListОтложена = false;
			try
			{
				this.storageReader.GetDaysList(this.FDaysList);
			}
			catch (Exception ex)
			{
				this.logSystem.log_добавитьСобытие(new Событие(ex.Message, ТипСобытияEnum.ОшибкаВСистеме));
			}
			if (this.OnDaysListReadCallback != null)
			{
				this.OnDaysListReadCallback(this);
			}
		}

		private int dayOfDayList;

		/// <summary>
		/// dayOfDayList changes only when the reader returns 0. Any other result is logged as out
		/// of memory or as an unknown error, and the callback is raised in both cases.
		/// </summary>
		public virtual void GetDayList(int day_index)
		{
			if (this.откладыватьПосылкуФильров)
			{
				this.посылкаDayListОтложена = true;
				this.отложенныйDayIndex = day_index;
				return;
			}
			this.посылкаDayListОтложена = false;
			int res = this.storageReader.GetSpecificDayList(day_index, ref this.FDayList);
			if (res == 0)
			{
				this.dayOfDayList = day_index;
			}
			else
			{
				string msg = "Ошибка получения списка записей дней : " + ((res == -2147024882 /* E_OUTOFMEMORY */) ? "Недостаточно памяти." : "Неизвестная ошибка.");
				this.logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
			}
			if (this.OnDayListReadCallback != null)
			{
				this.OnDayListReadCallback(this);
			}
		}

		/// <summary>
		/// Moves the reader, then the position and clock; timepos 0 leaves ПозицияПлеера as it was
		/// because of its setter.
		/// </summary>
		public virtual void Rewind(int timepos)
		{
			this.storageReader.Rewind(timepos);
			this.ПозицияПлеера = (uint)timepos;
			this.calcNowValue((uint)timepos, 0);
		}

		/// <summary>
		/// Position packets carry a 4-byte int at the start of the buffer and end here. For frames,
		/// lastFrameTime is sec * 1000 + speed * 40 milliseconds: sec 100 and speed 3 give 100120.
		/// It is written with Interlocked, so the 64-bit value is not torn.
		/// </summary>
		private unsafe void processBuffer(TBuffer Buffer)
		{
			if (Buffer.PacketType == EPacketType.ptPlayerPos)
			{
				int pos;
				fixed (byte* pp = &Buffer.buffer[0])
				{
					pos = *(int*)pp;
				}
				this.OnPlayerPos(pos);
				return;
			}
			uint sec = Buffer.ImageHeader.time;
			uint ms = (uint)(this.OutBuffer.ImageHeader.speed * 40);
			Interlocked.Exchange(ref lastFrameTime, sec * 1000L + ms);
			this.ПозицияПлеера = sec;
			this.calcNowValue(sec, ms);
			// Position and clock are updated before this filter, so dropped delta frames still
			// advance them, but the image callback never sees them.
			if (PacketTypeHelper.IsDelta(Buffer.PacketType) && (exportMode != ExportModeEnum.AllFrames) && (Buffer.ImageHeader.source != zoomCam))
			{
				return;
			}

			if (this.OnImageReadCallback != null)
			{
				this.OnImageReadCallback(this, Buffer);
			}

			// With decoding off, the image callback still got the frame, but no decoding, hardware
			// or log routing happens.
			if (!this.NeedDecode)
			{
				return;
			}

			bool isCamera = PacketTypeHelper.IsVideo(Buffer.PacketType);
			if (isCamera || PacketTypeHelper.IsSound(Buffer.PacketType))
			{
				if (this.decodersManager != null)
				{
					if (isCamera)
					{
						int cam = Buffer.ImageHeader.source;
						// Sources outside 0 to 127 get a null codec setting and no statistics, but
						// are still passed to the decoders manager.
						if ((cam >= 0) && (cam < 128))
						{
							Buffer.CodecSetting = this.codecSettings[cam];

							DecodeStatistic cameraStatistic = this.decodeStatistic[cam];

							cameraStatistic.CalcTimegap(Buffer, Utils.TimeConverter.timeIndexMs2time(this.LastFrameTime));

							cameraStatistic.AddFramesSum(Buffer.DataSize);

							if (PacketTypeHelper.IsIFrame(Buffer.PacketType))
							{
								this.decodeStatistic[cam].CheckIFrameMaxSize(Buffer.DataSize);
							}
							else
							{
								this.decodeStatistic[cam].CheckDeltaFrameMaxSize(Buffer.DataSize);
							}
						}
						else
						{
							Buffer.CodecSetting = null;
						}
					}
					// Adds a capture for the decoders before Process; OutputBuffer releases its
					// own hold after processBuffer returns.
					Buffer.Capture(this.Host + ".processBuffer()");
					this.decodersManager.Process(this);
				}
			}
			else if (Buffer.PacketType == EPacketType.ptHW)
			{
				this.OutputManager.OnHWevent(this);
			}
			else if (Buffer.PacketType == EPacketType.ptLog)
			{
				this.OutputManager.OnLogEvent(this);
			}
		}

		/// <summary>
		/// The buffer is marked read before processing and released afterwards.
		/// </summary>
		private void OutputBuffer(TBuffer Buffer)
		{
			Buffer.setReaded("OutputBuffer()");
			this.processBuffer(Buffer);
			Buffer.Release(this.Host + ".OutputBuffer()");
		}

		void IOutputManager.OnHWevent(IStreamClient client)
		{
			// Decodes from OutBuffer whatever client is passed.
			this.FControllerList.HWPacketDecode(this.OutBuffer, true);
		}

		void IOutputManager.OnLogEvent(IStreamClient client)
		{
			string tm;
			byte err;
			string source;
			string descr;
			// The log fields come from OutBuffer, and the current player position is attached to
			// the event.
			TPacket.parseLogPacket(this.OutBuffer, out tm, out err, out source, out descr);
			if (this.OnLogEventCallback != null)
			{
				this.OnLogEventCallback(this, new LogEventArgs(tm, source, err, descr, this.ПозицияПлеера));
			}
		}

		private AutoResetEvent DirectionChangedEvent;

		/// <summary>
		/// Builds a 4-byte position packet in the buffer; processBuffer hands its value to
		/// OnPlayerPos, where 0 means the player stopped.
		/// </summary>
		private unsafe void MakePosBuf(TBuffer Buffer, int playerPosArg)
		{
			Buffer.setUnreaded(this.Host + "MakePosBuf(" + playerPosArg + ")");
			Buffer.Capture(this.Host + "MakePosBuf(" + playerPosArg + ")");
			Buffer.PacketType = EPacketType.ptPlayerPos;
			Buffer.DataSize = 4; // сохранить байт в самом конце пакета, для команды PlayerPos
			fixed (byte* buf = &Buffer.buffer[0])
			{
				*((int*)buf) = playerPosArg;
			}
		}

		/// <summary>
		/// Each pass runs queued invocations first. It reads when ReadyForRead is set, otherwise it
		/// waits up to 100 ms for OutBuffer to be released. Enabled is checked again so nothing is
		/// output after Destroy. Output happens only when the buffers manager allows it.
		/// </summary>
		void Read(commonUtils.InvokationList invokationList)
		{
			while (this.Enabled)
			{
				invokationList.Process();
				if (this.ReadyForRead)
				{
					this.DoRead();
				}
				else
				{
					this.OutBuffer.waitReleased(100);
				}
				if (!this.Enabled)
				{
					break;
				}
				if (this.BuffersManager.CanProcessOutputData(this.OutBuffer))
				{
					this.OutputBuffer(this.OutBuffer);
				}
				else if (!this.ReadyForRead)
				{
					this.BuffersManager.CheckOutputReaded(this);
				}
			}
			// Runs once the loop ends, after the last read on this thread.
			this.storageReader.Destroy();
		}

		/// <summary>
		/// A pending direction change is applied first: a nonzero new direction clears needStop,
		/// and a zero one sets it, so the stop block below runs in the same pass.
		/// </summary>
		private void DoRead()
		{
			if (this.FDirection != this.FFutureDirection)
			{
				if (this.FFutureDirection != 0)
				{
					needStop = 0;
				}
				else
				{
					needStop = 1;
				}
				this.FDirection = this.FFutureDirection;
				this.storageReader.SetDirection(this.FDirection);
			}

			// flushed while it reads (the players' list drops what comes, and then rewinds it), it stops as at its record's end:
			// read on, the frames dropped would not hold it back
			if (this.состояниеПлеера == СостояниеПлеераEnum.ВыкачиваемМусор && this.FDirection != 0)
			{
				this.needStop = 1;
			}

			// If no new direction was requested meanwhile, both directions become 0. If Play asked
			// for another one, only FDirection is zeroed, so the next pass applies the request. A
			// zero position packet reports the stop unless the last frame read already carried the
			// stop.
			if (this.needStop == 1)
			{
				if (this.FDirection == this.FFutureDirection)
				{
					this.FDirection = this.FFutureDirection = 0;
				}
				else
				{
					this.FDirection = 0;
				}
				if (this.needSendStopPos)
				{
					this.MakePosBuf(this.ReceiveBuffer, 0);
					this.BuffersManager.ProcessRecivedData(this);
				}
				this.needStop = 0;
			}

			// imageSize above 0 with a parsed header forwards the frame, and without a header it
			// stops. Below 0 it stops. At 0 a positive timepos is sent as a position packet, e.g.
			// 1234, and anything else stops.
			if (this.FDirection != 0)
			{
				int imageSize;
				int timepos = 0;
				bool headerParsed;
				read(this.storageReader, this.ReceiveBuffer, out imageSize, ref timepos, ref this.needStop, out headerParsed);

				int posToSend = -1;
				this.needSendStopPos = true;

				if (imageSize > 0)
				{
					if (headerParsed)
					{
						this.BuffersManager.ProcessRecivedData(this);
					}
					else
					{
						posToSend = 0;
					}
					if (this.needStop == 1)
					{
						this.needSendStopPos = false;
					}
				}
				else if (imageSize < 0)
				{
					this.needStop = 1;
					posToSend = 0;
				}
				else
				{
					posToSend = timepos;
				}

				if (posToSend > 0)
				{
					this.MakePosBuf(this.ReceiveBuffer, posToSend);
					this.BuffersManager.ProcessRecivedData(this);
				}
				else if (posToSend == 0)
				{
					this.needStop = 1;
				}
			}
			else
			{
				// While idle it waits up to 100 ms for Play's signal, so direction changes are
				// picked up quickly and Enabled is rechecked.
				this.DirectionChangedEvent.WaitOne(100, false);
			}
		}

		/// <summary>
		/// Fetches the next frame's header bytes and an unmanaged data pointer. If the header does
		/// not parse, buf is left untouched. The image header holds detectorMask at bytes 0 to 3,
		/// then source, detector, speed and camerainfo3 at bytes 4 to 7, and time at bytes 8 to 11.
		/// size bytes are copied from the pointer, and size 0 copies nothing.
		/// </summary>
		public static void read(IStorageReader reader, TBuffer buf, out int size, ref int timepos, ref byte stop, out bool headerParsed)
		{
			IntPtr unamangedBufferPtr = IntPtr.Zero;
			byte[] tagsAndHeaders = new byte[packetConsts.PHEADERSIZE + packetConsts.PIMAGEHEADERSIZE];
			size = reader.GetNewFrame(tagsAndHeaders, ref unamangedBufferPtr, ref stop, ref timepos);
			SPacketHeader header;
			headerParsed = TPacket.ParsePacketHeader(tagsAndHeaders, out header);
			if (headerParsed)
			{
				buf.setUnreaded("DoRead()");
				buf.Capture(reader.ToString() + ".DoRead()");

				buf.PacketType = header.PacketType;
				buf.DataSize = size; // 0 может быть

				buf.ImageHeader.detectorMask = BitConverter.ToUInt32(tagsAndHeaders, packetConsts.PHEADERSIZE);
				buf.ImageHeader.source = tagsAndHeaders[packetConsts.PHEADERSIZE + 4];
				buf.ImageHeader.detector = tagsAndHeaders[packetConsts.PHEADERSIZE + 5];
				buf.ImageHeader.speed = tagsAndHeaders[packetConsts.PHEADERSIZE + 6];
				buf.ImageHeader.camerainfo3 = tagsAndHeaders[packetConsts.PHEADERSIZE + 7];
				buf.ImageHeader.time = BitConverter.ToUInt32(tagsAndHeaders, packetConsts.PHEADERSIZE + 8);

				for (int i = 0; i < packetConsts.PHEADERSIZE; ++i)
				{
					buf.pheader[i] = tagsAndHeaders[i];
				}

				for (int i = 0; i < packetConsts.PIMAGEHEADERSIZE; ++i)
				{
					buf.pimageheader[i] = tagsAndHeaders[i + packetConsts.PHEADERSIZE];
				}

				Marshal.Copy(unamangedBufferPtr, buf.buffer, 0, size);
			}
			return;
		}

		/// <summary>
		/// Only the two low bits are compared and replaced, and the other bits are kept: filter
		/// 0x0D with new value 0x02 becomes 0x0E and is sent.
		/// </summary>
		private void SetFilter_audiomask(byte new_audiomask)
		{
			if ((this.Filter.audiomask & 0x03) != (new_audiomask & 0x03))
			{
				this.Filter.audiomask = (byte)((new_audiomask & 0x03) | (this.Filter.audiomask & (~0x03)));
				this.SetFilter();
			}
		}

		/// <summary>
		/// The filter is sent again only when the mask actually changes.
		/// </summary>
		private void SetFilter_ext_audio_mask(uint new_audiomask)
		{
			if (this.Filter.ext_audio_mask != new_audiomask)
			{
				this.Filter.ext_audio_mask = new_audiomask;
				this.SetFilter();
			}
		}

		private bool needSendStopPos = true;

		/// <summary>
		/// Direction 0 is ignored unless the state is Stop. A nonzero direction without
		/// useFilterAsIs restores the remembered audio for direction 3 without skip or analytics,
		/// and clears it otherwise. The read thread applies the request on its next pass after the
		/// event is set.
		/// </summary>
		public void Play(sbyte direction, bool useFilterAsIs)
		{
			if (direction == 0 && this.состояниеПлеера != СостояниеПлеераEnum.Stop)
			{
				return;
			}
			if (direction != 0 && !useFilterAsIs)
			{
				if ((direction == 3) && (this.Filter.skipsec == 0) && (this.Filter.analitycsMask == 0))
				{
					this.SetFilter_audiomask(this.audiomask);
					this.SetFilter_ext_audio_mask(this.ext_audio_mask);
				}
				else
				{
					this.SetFilter_audiomask(0);
					this.SetFilter_ext_audio_mask(0);
				}
			}
			TPlayer.установитьСостояние(this, direction);
			this.FFutureDirection = direction;
			this.DirectionChangedEvent.Set();
		}

		/// <summary>
		/// Marks OutBuffer as a position packet before raising the callback with the current
		/// position.
		/// </summary>
		public void InvokeOnPlayerPosCallback()
		{
			if (this.OnPlayerPosCallback != null)
			{
				this.OutBuffer.PacketType = EPacketType.ptPlayerPos;
				this.OnPlayerPosCallback(this, (int)this.ПозицияПлеера);
			}
		}

		/// <summary>
		/// Zero sets the Stop state and keeps the last position; any other value updates the
		/// position and clock. The callback is raised in both cases.
		/// </summary>
		private void OnPlayerPos(int pos)
		{
			if (pos == 0)
			{
				this.состояниеПлеера = СостояниеПлеераEnum.Stop;
			}
			else
			{
				this.ПозицияПлеера = (uint)pos;
				this.calcNowValue((uint)pos, 0);
			}
			if (this.OnPlayerPosCallback != null)
			{
				this.OnPlayerPosCallback(this, pos);
			}
		}

		/// <summary>
		/// Indexes the 128-entry array directly, so camNo must be 0 to 127; GetDecodeStatistic is
		/// the range-checked variant.
		/// </summary>
		public DecodeStatistic GetStatistic(int camNo)
		{
			return this.decodeStatistic[camNo];
		}
	}
}
