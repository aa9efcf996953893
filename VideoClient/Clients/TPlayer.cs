/*
 * Plays back a video server's archive over a stream connection and keeps a local storage filter of
 * camera, motion, alarm, analytics and audio bitmasks that it sends to the server as player
 * commands. SetFilter, GetDaysList and GetDayList are held back under one shared lock while
 * ОткладыватьПосылкуФильров is set or the client is not logged in; they are sent when that
 * property is assigned later, which the constructor's login handler does. Incoming packets pass
 * through OnPacketRead, which fills the day lists, tracks position and the ITimeService Now value,
 * records per-camera decode statistics and counts packets toward acknowledgement. checkACK sends
 * an acknowledgement once that count reaches MaxACK. IPCameraGPIOEvent is a space-separated text
 * record of GPIO states, and PlayerListContext holds a single resettable time.
 */
namespace Clients 
{
    using System;
    using System.Net;
    using System.Linq;
    using vi;
    using packetParser;
    using Connections;
    using Decoders;
    using HWControllers;
    using Domination.Net;
    using System.Collections;
    using Utils;
    using Buffers;
    /// <summary>
    /// Five integer fields kept as text in the form "camera inputs inputsMask outputs outputsMask".
    /// </summary>
    public struct IPCameraGPIOEvent
    {
    	public int CamIndex; 
        public int  InputsState;  
        public int  InputsChangeMask;
        public int  OutputsState;   
        public int  OutputsChangeMask;
        public static IPCameraGPIOEvent Parse(string s)
        {
        	// Splits on single spaces, so at least five integer tokens are needed: fewer throw
        	// IndexOutOfRangeException, a non-integer token or an empty token from a double space
        	// throws FormatException, and tokens after the fifth are ignored. Example: "3 1 1 0 0"
        	// gives CamIndex 3 and InputsState 1.
        	string[] spl = s.Split(' ');
        	return new IPCameraGPIOEvent
        	{
        		CamIndex =int.Parse(spl[0]), InputsState =int.Parse(spl[1]), InputsChangeMask = int.Parse(spl[2]),
        		OutputsState = int.Parse(spl[3]), OutputsChangeMask =int.Parse(spl[4])
        	};
        }
        public override string ToString()
        {
            // Writes the same order and separator that Parse reads, so Parse(e.ToString()) yields
            // the same field values.
            return string.Format("{0} {1} {2} {3} {4}", CamIndex, InputsState, InputsChangeMask, OutputsState, OutputsChangeMask);
        }
    }
    
    /// <summary>
    /// Holds a time value that Reset returns to zero.
    /// </summary>
    public class PlayerListContext 
    {
    	public uint time {get;set;}
    	public void Reset()
    	{
    		time =0;
    	}
    }
    
    public partial class TPlayer : TStreamClient, IPlayer, IOutputManager, vi.ITimeService, Connections.IClient
    {
    	/// <summary>
    	/// Stays DateTime.MinValue until the first position, rewind or frame packet sets it.
    	/// </summary>
    	private DateTime now = DateTime.MinValue;    	
    	#region ITimeService members
    	/// <summary>
    	/// Returns the archive time of the last processed packet or rewind, not the wall clock.
    	/// </summary>
    	DateTime vi.ITimeService.Now { get { return now; } }
    	#endregion
    	private void calcNowValue(uint sec, uint ms)
    	{
    		// Turns a whole-second time index into a DateTime and adds the millisecond part.
    		// OnPlayerPos and Rewind pass 0 ms, and frame packets pass speed*40.
    		now = Utils.TimeConverter.timeIndex2time(sec).AddMilliseconds(ms);
    	}
    	
    	public PlayerListContext PlayerListContext {get;private set;}
    	
        #region ILogService members
        /// <summary>
        /// The compiler removes calls to this method, along with evaluation of their arguments,
        /// unless PLAYERSLOG is defined where the call is compiled.
        /// </summary>
        [System.Diagnostics.Conditional("PLAYERSLOG")]
        internal static void log_Debug( string msg )
        {
            Connections.TTCPClient.log.Debug(msg);
        }
        #endregion
        
    	/// <summary>
    	/// Counts packets received since the last acknowledgement. OnPacketRead increments it with
    	/// Interlocked for analytics and frame packets, and checkACK resets it with
    	/// Interlocked.Exchange.
    	/// </summary>
    	private int FACKPacketCounter = 0;
	private IOutputManager outputManager;	
	public IOutputManager OutputManager { get { return outputManager; } set { outputManager = value; } }
	/// <summary>
	/// calculatedMaxACK is the window that SetFilter computes. MaxACK is the window in effect, and
	/// checkACK adopts the new value and announces it with SendACK.
	/// </summary>
	private byte calculatedMaxACK = 1, MaxACK = 1;
	/// <summary>
	/// Can be replaced through SetMaxACKCalculation. The result is used only at the next SetFilter.
	/// </summary>
	private Func<packetParser.SStorageFilter, byte> calculateMaxACK = CalculateMaxACKDefault;
	/// <summary>
	/// Set when a day-list packet arrives with at least one record. While it is still MinValue, the
	/// elapsed-time property returns a very large span.
	/// </summary>
	private DateTime времяПредыдущегоAddFile = DateTime.MinValue; 
	public TimeSpan ПрошлоВремениСПредыдущегоAddFile { get { return DateTime.Now.Subtract(времяПредыдущегоAddFile); } }
	public void OnAddFile()
	{
		времяПредыдущегоAddFile = DateTime.Now;
	}
		
		private THWControllerList FControllerList;
		private ВерсияСервера FVersion;

		
		/// <summary>параметр который использовался для последнего дейтаграмма со списком дней</summary>
        private int dayOfDayList = 0;
        
		public THWControllerList ControllerList { get {return FControllerList;}}
		public ВерсияСервера Version
		{ 
			get {return FVersion;} 
		}
		public int DayOfDayList { get { return dayOfDayList; } }

        /// <summary>
        /// Play, OnPlayerPos and установитьСостояние update this, and checkACK reads it.
        /// </summary>
        private СостояниеПлеераEnum состояниеПлеера = СостояниеПлеераEnum.Stop;
        private uint позицияПлеера;
        /// <summary>
        /// SetFrameDownCounter sets it to MaxACK, and each frame, HW or log packet lowers it by one
        /// down to a floor of zero.
        /// </summary>
        private int frameDownCounter;
    	/// <summary>
    	/// Each flag is set when its request is held back and cleared when the request is actually
    	/// sent. ReadyToPlay reports false while any flag is set.
    	/// </summary>
    	private bool посылкаФильтровОтложена, посылкаDaysListОтложена, посылкаDayListОтложена;
    	/// <summary>
    	/// Only the most recent held-back day index is kept, so an earlier held-back GetDayList is
    	/// replaced by a later one.
    	/// </summary>
    	private int отложенныйDayIndex;
    	
    	/// <summary>
    	/// Guards ОткладыватьПосылкуФильров, the three held-back flags and отложенныйDayIndex.
    	/// </summary>
    	private NamedObject откладыватьПосылкуФильров_SyncRoot = new NamedObject("откладыватьПосылкуФильров_SyncRoot");
    	private bool откладыватьПосылкуФильров = false;
        /// <summary>
        /// Задержка отсылки запросов
        /// </summary>
        /// <remarks>
        /// используется после подключения
        /// </remarks>
    	public bool ОткладыватьПосылкуФильров
    	{
    		// Assigning false, including assigning the value the field already holds, replays
    		// every held-back request.
    		set
    		{
    			using(TimedLock.Lock(откладыватьПосылкуФильров_SyncRoot))
    			{
	    			откладыватьПосылкуФильров = value;
    			
	    			// Replays the held-back requests in this order: filter, days list, then day
	    			// list. Each method checks LoggedIn again and can hold its request back once
	    			// more. The lock stays held while they run, and they take the same lock again.
	    			if (!откладыватьПосылкуФильров && посылкаФильтровОтложена) SetFilter();
	                if (!откладыватьПосылкуФильров && посылкаDaysListОтложена) GetDaysList();
	                if (!откладыватьПосылкуФильров && посылкаDayListОтложена) GetDayList(отложенныйDayIndex);
    			}
    		}
    	}

        /// <summary>
        /// Exposes Filter under another name. SelectCamera and the other setters change only this
        /// local copy until SetFilter sends it.
        /// </summary>
        public packetParser.SStorageFilter filter { get { return Filter; } set { Filter = value; } }
        public packetParser.SStorageFilter2 filter2 { get { return Filter2; } set { Filter2 = value; } }
        public СостояниеПлеераEnum СостояниеПлеера { get { return состояниеПлеера; } set { состояниеПлеера = value; } }
        public uint ПозицияПлеера
        {
            get { return позицияПлеера; }
            set {
            	// Zero is ignored so that a stop report cannot overwrite the last real position.
            	// OnPlayerPos handles zero as a stop instead.
            	if (value == 0) return;
				позицияПлеера = value;
            }
        }
        public int FrameDownCounter { get { return frameDownCounter; } }
        /// <summary>
        /// Starts a countdown of MaxACK frames, which FrameDownCounter exposes.
        /// </summary>
        public void SetFrameDownCounter() { frameDownCounter = MaxACK; }
        
    	/// <summary>компенсация разности между временем на клиенте и сервере(для одного сервера ==0), может быть и разного знака.</summary>
    	public override int TimeOffset { get{return 0;} set {} }
        
        #region IDataChaneller
       	public override bool IsDecodeBuffersSharedBetweenChanels { get { return true; } }
        #endregion
        
        public event OnDaysListCallback OnDaysListReadCallback;
        public event OnDayListCallback OnDayListReadCallback;
        public event OnPosCallback	 OnPlayerPosCallback;
        public event OnLogCallback   OnLogEventCallback;
        
        public event Action<Connections.TClient, VideoAnalyticsEvent> VideoAnalytics;
        
        #region DecodeContext
		public CamerasDecoders Decoders
        {
            get { return decoders; } 
            set { decoders = value; }
        }
		private CamerasDecoders decoders;
		#endregion
		
		private int playSpeed = 0; 
		/// <summary>
		/// Changing the speed can change the zoom camera, because updateZoomCam compares it with
		/// SpeedThresholdForZoomCam.
		/// </summary>
		public int PlaySpeed {get { return playSpeed; } set { playSpeed = value; updateZoomCam(); } }
        public const int SpeedThresholdForZoomCam = 2;

        private int камераСДельтаКадрами = -1;
        /// <summary>
        /// SetFilter assigns the single selected camera, or -1, here, and that recomputes the zoom
        /// camera.
        /// </summary>
        public int КамераСДельтаКадрами { get { return камераСДельтаКадрами; } set { камераСДельтаКадрами = value; updateZoomCam(); } }
        
        /// <summary>
        /// Equal values return early, so no zoom command is recomputed for them.
        /// </summary>
        public ExportModeEnum ExportMode { get { return exportMode; } set { if (exportMode == value) return; exportMode = value; updateZoomCam(); } }
        private ExportModeEnum exportMode;
        
        /// <summary>
        /// Maps the export mode to a zoom-camera value. AllFrames gives -2, IFrames gives -1, and
        /// Some_iFramesAndDeltasBeatween gives -1 above speed 2 and КамераСДельтаКадрами otherwise.
        /// Any other mode keeps -1. Example: mode Some_iFramesAndDeltasBeatween with camera 5
        /// selected gives 5 at speed 2 and -1 at speed 3.
        /// </summary>
        private void updateZoomCam()
        {
        	int vv = -1;
        	
        	if (exportMode == ExportModeEnum.AllFrames)
	        	vv = -2;
        	else if (exportMode == ExportModeEnum.IFrames)
        		vv = -1;
        	else if (exportMode == ExportModeEnum.Some_iFramesAndDeltasBeatween)
        		if (playSpeed > SpeedThresholdForZoomCam)
        			vv = -1;
        		else
	        		vv = КамераСДельтаКадрами;
        		
        			    	
        	// SetZoomCam sends the value as one byte, so under C#'s default unchecked conversion
        	// -1 goes out as 255 and -2 as 254. Unchanged values are not resent.
        	SetZoomCam((sbyte)vv);
        }


        #region Player recieve packet handlers
        /// <summary>
        /// Sets the buffer's packet type to ptPlayerPos before raising the event, so handlers that
        /// inspect OutBuffer see a position packet. Reports the stored position, not a new one.
        /// </summary>
        public void InvokeOnPlayerPosCallback()
        {
            if (OnPlayerPosCallback != null)
            {
                OutBuffer.PacketType = packetParser.EPacketType.ptPlayerPos;
                OnPlayerPosCallback(this, (int)ПозицияПлеера);
            }
        }

        /// <summary>
        /// A repeated nonzero position is dropped. Zero is always handled: it clears the direction
        /// and sets Stop, but it does not touch the stored position or Now. prevPos is updated
        /// after the callback.
        /// </summary>
        private void OnPlayerPos(int pos)
        {
            if (pos == prevPos && pos != 0)
                return;

            if (pos == 0)
            {
                FDirection = 0;
                состояниеПлеера = СостояниеПлеераEnum.Stop;
            }
            else
            {
                ПозицияПлеера = (uint)pos;
                calcNowValue((uint)pos, 0);
            }

            if (OnPlayerPosCallback != null)
                OnPlayerPosCallback(this, pos);
            prevPos = pos;
        }

        public void SetSkipSec(int skipsec)
        {
            // Changes only the local filter. Play later treats a nonzero skipsec as a reason to
            // mute audio.
            Filter.skipsec = skipsec;
        }

        /// <summary>
        /// В данный момент аудио для разных камер раздельное, т.е. сколько камер - столько независимых аудио либо наоборот ничего не слушать.
        /// </summary>
        public static bool SoundSelected(vi.AudioChannel channel, byte audiomask, uint ext_audio_mask) 
        { 
        	// MB channels use a bit of the byte audiomask and all other channels use
        	// ext_audio_mask. Example: MB channel Index 1 tests 0x02.
        	if (channel.IsMB)
        		return (audiomask & (byte)(1 << channel.Index)) != 0;
        	else
	            return ((ext_audio_mask & (1 << channel.Index)) != 0);
        }
        /// <summary>
        /// В данный момент аудио для разных камер раздельное, т.е. сколько камер - столько независимых аудио либо наоборот ничего не слушать.
        /// </summary>
        public bool SoundSelected(vi.AudioChannel channel) { return SoundSelected(channel, this.Filter.audiomask, this.Filter.ext_audio_mask); } 

        public bool HWSelected()
        {
            // Bits 0-1 (value 3) of audiomask carry audio, bit 2 (value 4) carries HW and bit 3
            // (value 8) carries log, as SetFilter_audiomask and SelectHW/SelectLog also treat
            // them.
            return ((Filter.audiomask & 4) != 0);
        }
        public bool LogSelected()
        {
            return ((Filter.audiomask & 8) != 0);
        }

        public bool IsAnalyticsSelected
        {
            get { return Filter.analitycsMask != 0; }
        }

        /// <summary>
        /// Метод показывает включен просмотр камеры или нет.
        /// </summary>
        /// <param name="camno"> Номер камеры.</param>
        public bool CameraSelected(int camno)
        {
	        // Indexes outside 0..127 count as not selected.
	        return ((camno >= 0) && (camno < 128) && ((Filter.cammask & (1 << camno)) != 0));
        } 
        /// <summary>
        /// Changes only the local filter, so SetFilter must follow for the server to see it.
        /// Deselecting clears the cammask and analytics bits but leaves the motion and alarm bits
        /// as they were.
        /// </summary>
        public void SelectCamera(int camno, bool selected, bool motionOnly, bool alarmOnly, bool analyticsOnly)
        {
            if (camno >= 0 && camno < 128)
            {
                if (selected)
                {
                    this.Filter.cammask |= (uint)(1 << camno);
                    if (motionOnly)
                        this.Filter.motionmask |= (uint)(1 << camno);
                    else
                        this.Filter.motionmask &= ~(1U << camno);
                    if (alarmOnly)
                        this.Filter.alarmmask |= (uint)(1 << camno);
                    else
                        this.Filter.alarmmask &= ~(1U << camno);
                    // The analytics bit is set when the server supports analytics, or when motion
                    // or alarm filtering is asked for. Example: a server without analytics with
                    // motionOnly true still gets the bit.
                    if (Version.SupportVideoAnalitics || motionOnly || alarmOnly)
                        Filter.analitycsMask |= (uint)(1 << camno);
                    else
                        Filter.analitycsMask &= ~(1U << camno);
                    // With analyticsOnly, the camera bit is cleared after the other bits are set,
                    // so only its analytics bit (when set above) and its motion and alarm bits
                    // remain.
                    if(analyticsOnly)
                    	Filter.cammask &= ~(1U << camno);
                }
                else
                {
                	this.Filter.cammask &= ~(1U << camno);
                	this.Filter.analitycsMask &= ~(1U << camno);
                }
            }
        }

        /// <summary>
        /// Updates the filter bit and copies the whole resulting mask into the saved mask passed by
        /// ref. Play restores audio from that saved mask after it has muted the filter.
        /// </summary>
        public static void SelectAudio(vi.AudioChannel channel, bool selected, ref packetParser.SStorageFilter Filter, ref byte audiomask, ref uint ext_audio_mask)
        {
        	if (channel.IsMB)
        	{
        		if (selected)
                	Filter.audiomask |= (byte)(1 << channel.Index);
	            else
	                Filter.audiomask &= (byte)~(1 << channel.Index);
    	        audiomask = Filter.audiomask;
        		return;
        	}
            if (selected)
                Filter.ext_audio_mask |= (uint)(1 << channel.Index);
            else
                Filter.ext_audio_mask &= ~(uint)(1U << channel.Index);

            ext_audio_mask = Filter.ext_audio_mask;
        }
        public void SelectAudio(vi.AudioChannel channel, bool selected)
        {
        	SelectAudio(channel, selected, ref this.Filter, ref this.audiomask, ref this.ext_audio_mask);
        }
        
        /// <summary>
        /// Only sets bits and never clears them. It touches neither the filter nor any saved mask
        /// other than the ones passed in.
        /// </summary>
        public static void установитьМаскуДляЗвука(vi.AudioChannel channel, ref byte audio_mask, ref uint ex_audio_mask)
        {
        	if (channel.IsMB)
        		audio_mask = (byte)(audio_mask | (1 << channel.Index));
        	else
        		ex_audio_mask = ex_audio_mask | (uint)(1 << channel.Index);
        }

        public void SelectHW(bool selected)
        {
            // 255-4 clears only bit 2. The whole audiomask, audio bits included, is then copied
            // into the saved mask.
            if (selected) this.Filter.audiomask |= 4; else this.Filter.audiomask &= 255 - 4;
            audiomask = Filter.audiomask;
        }

        public void SelectLog(bool selected)
        {
            if (selected) this.Filter.audiomask |= 8; else this.Filter.audiomask &= 255 - 8;
            audiomask = Filter.audiomask;
        }

        /// <summary>
        /// Zeroes the masks and skipsec locally and in the saved audio masks. Filter2 is left as it
        /// is and nothing is sent.
        /// </summary>
        public void ResetFilter()
        {
            this.Filter.alarmmask = 0;
            this.Filter.audiomask = 0;
            this.Filter.ext_audio_mask = 0;
            this.Filter.cammask = 0;
            this.Filter.motionmask = 0;
            this.Filter.analitycsMask = 0;
            this.Filter.skipsec = 0;
            this.audiomask = 0; this.ext_audio_mask = 0;
        }

        /// <summary>
        /// Holds the send back under the shared lock when requests are being deferred or the client
        /// is not logged in. The held-back flag is cleared only when the send goes ahead.
        /// </summary>
        public void SetFilter()
        {
        	using(TimedLock.Lock(откладыватьПосылкуФильров_SyncRoot))
            {
	        	if (откладыватьПосылкуФильров || !LoggedIn)
	        	{
	        		посылкаФильтровОтложена = true;
	        		return;
	        	}
	        	посылкаФильтровОтложена = false;
        	}

        	// The server version selects the 32-camera or 16-camera layout. The struct's raw bytes
        	// are sent as command 2, sized with Marshal.SizeOf.
        	if (Version.Max32Cams)
        	{
	            packetParser.PlayerFilter_32 F = Filter.To32CamsVersion(Version.SupportVideoAnalitics);
                unsafe
                {
                    // F is a local variable, so its address can be taken without fixed.
                    byte* buf = (byte*)&F;
                    SendPlayerCommandInternal(2, buf, System.Runtime.InteropServices.Marshal.SizeOf(F));
                }
        	}
        	else
        	{
	            packetParser.PlayerFilter_16 F = Filter.To16CamsVersion();
	
	            unsafe
	            {
	                byte* buf = (byte*)&F;
	                SendPlayerCommandInternal(2, buf, System.Runtime.InteropServices.Marshal.SizeOf(F));
	            }
        	}

        	int camno = выбранЕдинственныйИсточник(Filter.cammask);

			// Only computed here. checkACK adopts and announces it at its next passing check.
			calculatedMaxACK = calculateMaxACK(Filter);
			
        	// Assigning the single selected camera, or -1, recomputes the zoom camera.
        	КамераСДельтаКадрами = camno;
        }
        
        private static byte CalculateMaxACKDefault(packetParser.SStorageFilter filter)
        {
        	// Counts the set bits in the four bytes of cammask and halves the count with integer
        	// division. Example: 5 cameras give 2, and 1 camera gives 0.
        	byte calc =(byte)(new BitArray(BitConverter.GetBytes(filter.cammask)).Cast<bool>().Count(item => item) / 2);
			return calc;
        }
        
        public void SetMaxACKCalculation(Func<packetParser.SStorageFilter, byte> calculation)
        {
        	calculateMaxACK = calculation;
        }
        /// <summary>
        /// Returns the index of the only set bit, and -1 when no bit or more than one bit is set.
        /// Example: 0x10 gives 4 and 0x11 gives -1.
        /// </summary>
        public static int выбранЕдинственныйИсточник(uint cammask) 
        {
        	int result = -1;
            uint m = 1;
            for (int i = 0; i<128 ; i++) 
            {
        		if ((cammask & m) != 0)
        		{
                	if (result!=-1)
                		return -1;
                	result=i;
                }
            	// After 32 shifts m becomes zero, so only the 32 bits of the uint can ever match.
            	m<<=1;
            }
            return result;	
        }
        
        public void SetFilter2()
        {
        	// Returns without sending when the server does not support it. There is no deferral
        	// check here, unlike SetFilter.
        	if (Version.ПоддерживаемУстановкуРежимаЗаписиПриЭкспорте == false)
        		return;
        		
        	byte[] data = Filter2.GetData(Version.Max32Cams ? 32 : 16);        		

            unsafe
            {
                // fixed pins the managed array while its pointer is passed.
                fixed (byte* buf = data)
                    SendPlayerCommandInternal(packetParser.ProtectedConsts.COMMAND_PLAYER_FILTER2, buf, data.Length);
            }
        }
        
        private bool recordSourceIsRemovable = false;
        
    	public bool RecordSourceIsRemovable { get { return recordSourceIsRemovable; } }
    	
        /// <summary>
        /// Sends 1 or 0 as a 4-byte int, empties both lists under their write locks, then rewinds
        /// to the current position. It does not request new lists.
        /// </summary>
        public void SwitchRecordSrc(bool removable)
        {
            recordSourceIsRemovable = removable;
            int val = removable ? 1 : 0;
            unsafe { SendPlayerCommandInternal(16, (byte*)&val, 4); }
            using(WriteLock.Lock(FDaysList.Lock))
                FDaysList.Clear();
            using(WriteLock.Lock(FDayList.Lock))
                FDayList.Clear();
            this.Rewind((int)ПозицияПлеера);
        }
        #endregion

        #region inner player commands
        /// <summary>
        /// False while any request is held back or either list has been requested and its data has
        /// not yet arrived.
        /// </summary>
        public bool ReadyToPlay { get { using (TimedLock.Lock(откладыватьПосылкуФильров_SyncRoot)) { if (посылкаФильтровОтложена || посылкаDaysListОтложена || посылкаDayListОтложена) return false; } using (WriteLock.Lock(FDaysList.Lock)) { if (this.FDaysList.ОжидаемПриходДанных) return false; } using (WriteLock.Lock(FDayList.Lock)) { if (this.FDayList.ОжидаемПриходДанных) return false; } return true; } }
        /// <summary>
        /// Запрос плееру, забрать ему список записей за все дни. 
        /// </summary>
        public unsafe void GetDaysList()
        {
        	using(TimedLock.Lock(откладыватьПосылкуФильров_SyncRoot))
        	{
	        	if (откладыватьПосылкуФильров || !LoggedIn)
	        	{
	        		посылкаDaysListОтложена = true;
	        		return;
	        	}
	        	посылкаDaysListОтложена = false;
        	}
        	// Clearing the list and marking it awaited before the request goes out keeps
        	// ReadyToPlay false until OnDaysListReady runs.
        	using(WriteLock.Lock(FDaysList.Lock))
        	{
	        	FDaysList.Clear();
	        	FDaysList.ОжидаемПриходДанных = true;
        	}
            SendPlayerCommandInternal(0, null, 0);

        }

        /// <summary>
        /// Запрос плееру, забрать ему список записей определенного дня
        /// </summary>
        public unsafe void GetDayList(int day_index)
        {
        	using(TimedLock.Lock(откладыватьПосылкуФильров_SyncRoot))
        	{
        	
	        	if (откладыватьПосылкуФильров || !LoggedIn)
	        	{
	        		посылкаDayListОтложена = true;
	        		отложенныйDayIndex = day_index;
	        		return;
	        	}
	        	посылкаDayListОтложена = false;
        	}
        	using(WriteLock.Lock(FDayList.Lock))
        	{
	            FDayList.Clear();
	            FDayList.ОжидаемПриходДанных = true;
        	}
            // Records which day the next day-list packet belongs to. DayOfDayList exposes it.
            this.dayOfDayList = day_index;

            // The payload is the 4-byte day index, taken from the parameter's address.
            SendPlayerCommandInternal(1, (byte*)&day_index, 4);
        }


        /// <summary>
        /// запрос сдвинуть воспроизведение плейера на определенную точку в архиве. данные будут отсылаться начиная с заправшиваемой точки времени.
        /// </summary>
        public unsafe void Rewind(int timepos)
        {
            // After sending, it updates the position (ignored for 0) and Now with 0 ms.
            SendPlayerCommandInternal(3, (byte*)&timepos, 4);
            ПозицияПлеера = (uint)timepos;
            calcNowValue((uint) timepos, 0);
        }

        private void SetFilter_audiomask(byte new_audiomask)
        {
            // Compares and replaces only the two audio bits, so the HW and log bits stay. Example:
            // with the filter at 0x0D, a new mask of 0 gives 0x0C and triggers SetFilter. No
            // change means nothing is sent.
            if ((Filter.audiomask & 3) != (new_audiomask & 3))
            {
                this.Filter.audiomask = (byte)((new_audiomask & 3) | (Filter.audiomask & (255 - 3)));
                this.SetFilter();
            }
        }
        
        private void SetFilter_ext_audio_mask(uint new_audiomask)
        {
            // The whole mask is replaced, and SetFilter is called only on a change.
            if (Filter.ext_audio_mask != new_audiomask)
            {
                this.Filter.ext_audio_mask = new_audiomask;
                this.SetFilter();
            }
        }

        public static void установитьСостояние(IPlayer player, sbyte direction)
        {
        	// Direction 0 in Stop gives ВыкачиваемМусор, ±3 gives Play, and every other case gives
        	// Stop.
        	if (direction == 0 && player.СостояниеПлеера == СостояниеПлеераEnum.Stop)
                player.СостояниеПлеера = СостояниеПлеераEnum.ВыкачиваемМусор;
            else if (Math.Abs(direction) == 3) player.СостояниеПлеера = СостояниеПлеераEnum.Play;
            else player.СостояниеПлеера = СостояниеПлеераEnum.Stop;
        }
        
        public sbyte Direction { get { return FDirection; } }

        public unsafe void Play(sbyte direction, bool useFilterAsIs)
        {
            // Direction 0 is accepted only from Stop. Otherwise the call is ignored.
            if (direction == 0 && состояниеПлеера != СостояниеПлеераEnum.Stop) return;

            checkACK("Play");

            // The else belongs to the inner if. Direction 3 with no skip restores the saved audio.
            // Any other nonzero direction, or 3 with skipsec set, mutes the filter's audio while
            // the saved masks stay for later.
            if (direction != 0 && !useFilterAsIs)
                if (direction == 3 && Filter.skipsec == 0)
                {
                    SetFilter_audiomask(this.audiomask);
                    SetFilter_ext_audio_mask(this.ext_audio_mask);
                }
                else
                {
                    SetFilter_audiomask(0);
                    SetFilter_ext_audio_mask(0);
                }

            установитьСостояние(this, direction);
            this.FDirection = direction;

            // With nothing selected, no command is sent. The player stops locally and reports
            // position 0 through an asynchronous BeginInvoke.
            if (Filter.cammask == 0 && Filter.audiomask == 0 && Filter.ext_audio_mask == 0 && Filter.analitycsMask == 0)
            {
                this.FDirection = 0;
                состояниеПлеера = СостояниеПлеераEnum.Stop;

                if (OnPlayerPosCallback!=null)
                	OnPlayerPosCallback.BeginInvoke(this, 0, null, null);
                return;
            }

            // The payload is the one-byte direction.
            SendPlayerCommandInternal(4, (byte*)&direction, 1);
        }

        public override void OnAccepted()
        {
            base.OnAccepted();

            // Restarts the keep-alive interval from the moment of acceptance.
            lastSendedCommandTime = DateTime.Now;

            // No real camera value equals Int32.MinValue, so the next SetZoomCam always sends.
            curZoomCam = Int32.MinValue;
        }

        private DateTime lastSendedCommandTime = DateTime.MinValue;

        public unsafe void SendAliveSignal()
        {
            //нет смысла продолжать - мы не подключены - канал не создан
            if (!this.Enabled) return;
            // Sends only after more than 250 seconds without a command. Every command refreshes
            // the timestamp through SendPlayerCommandInternal, so regular traffic suppresses this.
            if (DateTime.Now.Subtract(this.lastSendedCommandTime).TotalSeconds > 250)
                this.SendPlayerCommandInternal(13, null, 0);
        }
        
        /// <summary>
        /// Every player command is routed through here so that SendAliveSignal can see when the
        /// last one went out.
        /// </summary>
        private unsafe void SendPlayerCommandInternal(byte command, byte* data, int dataSize)
        {
            this.lastSendedCommandTime = DateTime.Now;
            SendPlayerCommand(command, data, dataSize);
        }
        #endregion

        #region client commands
        public unsafe void SendACK(int packets)
        {
            // Uses command 13 like SendAliveSignal, but with a one-byte payload read from the
            // int's address.
            SendPlayerCommandInternal(13, (byte*)&packets, 1);
        }
        
        private int curZoomCam;

        private unsafe void SetZoomCam(int cam)
        {
        	// Each distinct value is sent once until OnAccepted resets curZoomCam.
        	if (curZoomCam == cam)
        		return;// не стоит лишний раз отсылать ту же команду
        	curZoomCam = cam;
            byte val = (byte) cam;
            SendPlayerCommandInternal(14, &val, 1);
        }
        #endregion

        #region StorageList calcNowTime
        public void OnDaysListReady()
        {
            // Clears the awaited flag before handlers run, so ReadyToPlay can turn true inside
            // them.
            FDaysList.ОжидаемПриходДанных = false;
            if (OnDaysListReadCallback != null)
                OnDaysListReadCallback(this);
        }

        public void OnDayListReady()
        {
            FDayList.ОжидаемПриходДанных = false;
            if (OnDayListReadCallback != null)
                OnDayListReadCallback(this);
        }

        /// <summary>
        /// Clears the list and refills it under its write lock. The record size follows
        /// ItemRecordVersion: 1, 2, or V3 for any other value. Trailing bytes short of a full
        /// record are ignored. Example: DataSize 100 with a 24-byte record gives 4 records.
        /// </summary>
        private void readList(TBuffer buf, packetParser.StorageItemRecordCollection list)
        {
            using(WriteLock.Lock(list.Lock))
            {
            	list.Clear();
	
	            int itemSize;
	            if (FVersion.ItemRecordVersion == 1)
	                itemSize = packetParser.ProtectedConsts.DayListRecordSizeV1;
	            else if (FVersion.ItemRecordVersion == 2)
	                itemSize = packetParser.ProtectedConsts.DayListRecordSizeV2;
	            else
	                itemSize = packetParser.ProtectedConsts.DayListRecordSizeV3;

	            int n = buf.DataSize / itemSize;
	            for (int i = 0; i < n; i++)
	                list.Add(packetParser.StorageItemRecord.FromBytes16Cams(buf.buffer, i * itemSize, itemSize));
            }
        }
        
        /// <summary>
        /// Same as readList, but the caller gives the record size and the 32-camera parser reads
        /// each record.
        /// </summary>
        private void readList2(TBuffer buf, packetParser.StorageItemRecordCollection list, int recordSize)
        {
            using(WriteLock.Lock(list.Lock))
            {
            	list.Clear();
	            int n = buf.DataSize / recordSize;
	            for (int i = 0; i < n; i++)
	                list.Add(packetParser.StorageItemRecord.FromBytes32Cams(buf.buffer, i * recordSize, recordSize));
            }
        }

        /// <summary>Метод вызывается из дочернего канала в тот момент когда он получил пакет и хочет отдать его. Этот метод отправляет его дальше - необходимо переопределить.</summary>
        public override void OnPacketRead()
        {
            // Every branch works on OutBuffer. The Capture here is paired with the Release after
            // the switch, so handlers must finish with the buffer before the switch ends.
            TBuffer buf = this.OutBuffer;
            buf.Capture(this.ToString() + ".OnPacketRead(), PacketType = " + buf.PacketType);
            packetParser.EPacketType lx = buf.PacketType;
            switch (lx)
            {
                case packetParser.EPacketType.ptEvent:
                    base.OnPacketRead();
                    break;

                case packetParser.EPacketType.ptDaysList:
                    {
                        readList(buf, this.FDaysList);
                        OnDaysListReady();
                        break;
                    }

                case packetParser.EPacketType.ptDayList:
                    {
                        readList(buf, this.FDayList);
                        if (FDayList.Count > 0)
                        	this.OnAddFile();
                        OnDayListReady();
                        break;
                    }

                case packetParser.EPacketType.ptDaysList2:
                    {
                        readList2(buf, this.FDaysList, packetParser.ProtectedConsts.Cams32DaysListRecordSize);
                        OnDaysListReady();
                        break;
                    }

                case packetParser.EPacketType.ptDayList2:
                    {
                        readList2(buf, this.FDayList, packetParser.ProtectedConsts.Cams32DaySegmentRecordSize);
                        if (FDayList.Count > 0)
                        	this.OnAddFile();
                        OnDayListReady();
                        break;
                    }

                case packetParser.EPacketType.ptPlayerPos:
                    {
                        // The position is the int at offset 0 of the payload.
                        int pos = BitConverter.ToInt32(buf.buffer, 0);
                        OnPlayerPos(pos);
                        break;
                    }
                case packetParser.EPacketType.ptVA:
                {
                	this.ПозицияПлеера = buf.ImageHeader.time;
                    TControlClient.OnVideoAnalitics(buf, this, this.VideoAnalytics);
            		// Analytics packets count toward acknowledgement even though they do not pass
            		// through the frame branch.
            		System.Threading.Interlocked.Increment(ref FACKPacketCounter);
                    break;
                }
                default:
                    {
                        // Frame, HW and log packets all land here.
                        if (frameDownCounter > 0) frameDownCounter--;                        
                        
                        uint t = OutBuffer.ImageHeader.time; 
                        uint ms = (uint)(OutBuffer.ImageHeader.speed * 40);
                        // Stores the time in milliseconds. Example: t=1000 with speed 5 gives
                        // 1000*1000+200 = 1000200.
                        System.Threading.Interlocked.Exchange(ref lastFrameTime, t * 1000L + ms);
                        this.ПозицияПлеера = t;
                        calcNowValue(t, ms);

                        #region hw, log
                        lx = buf.PacketType;
                        switch (lx)
                        {
                            case packetParser.EPacketType.ptHW:
                                {
                                    // OutputManager is this object unless it has been replaced, so
                                    // by default the explicit IOutputManager handlers below run.
                                    this.OutputManager.OnHWevent(this);
                                    break;
                                }

                            case packetParser.EPacketType.ptLog:
                                {
                                    this.OutputManager.OnLogEvent(this);
                                    break;
                                }
                        }
                        #endregion
						//callback for statistic
                        if (packetParser.PacketTypeHelper.IsVideo(buf.PacketType))
                        {
                        	int source = buf.ImageHeader.source;
                        	// Sources outside 0..127 get no codec setting and no statistics.
                        	if (source >= 0 && source < 128)
                        	{
	                            buf.CodecSetting = codecSettings[source];
	                            var ds = decodeStatistic[source];
	                            ds.CalcTimegap(buf, Utils.TimeConverter.timeIndexMs2time(LastFrameTime));
	                            ds.AddFramesSum(buf.DataSize);
								ds.CodecType = buf.PacketType;
	                            
	                            if (packetParser.PacketTypeHelper.IsDelta(buf.PacketType))
	                            	ds.CheckDeltaFrameMaxSize(buf.DataSize);
	                            else
	                            	ds.CheckIFrameMaxSize(buf.DataSize);
                        	}
                        	else
                        	{
	                            buf.CodecSetting = null;
                        	}
                        }
                            
                        base.OnPacketRead();
                       	// Counted after base processing, so this frame can trigger an
                       	// acknowledgement in the checkACK call below.
                       	System.Threading.Interlocked.Increment(ref FACKPacketCounter);
                        break;
                    }
            }
            // Adds the payload size of every packet type. GetTraffic reads the total and resets
            // it.
            using(TimedLock.Lock(traffic_SyncRoot))
                traffic += buf.DataSize;

            buf.Release(this.ToString() + ".OnPacketRead(), PacketType = " + buf.PacketType);
            // Runs under the ACK lock, so it cannot interleave with SuspendACK or ResumeACK.
            using(TimedLock.Lock(ACK_SyncRoot))
            	checkACK("OnPacketRead");
        }
		private void checkACK(string from)
		{
			// flushed while its server plays (the players' list drops what comes), the player holds its acknowledgements: the
			// server stops at the end of its window, and gets them once the list has rewound it
			if (FVersion.Minor >= 1 && FACKPacketCounter >= MaxACK && ACKSuspended == false && (состояниеПлеера != СостояниеПлеераEnum.ВыкачиваемМусор || FDirection == 0))
            {            	
            	
				if (FACKPacketCounter != 0)
				{
                	// Exchange reads and zeroes the counter in one step. Example: with MaxACK 2,
                	// the second counted packet sends 2 and leaves 0.
                	SendACK(System.Threading.Interlocked.Exchange(ref FACKPacketCounter, 0));
				}
            	// The new window is announced through the same acknowledgement command, after the
            	// count.
            	if (MaxACK != calculatedMaxACK)
            	{
            		MaxACK = calculatedMaxACK;
                	SendACK(MaxACK);
            	}
            }
		}
        /// <summary>
        /// Created in the constructor together with the host name.
        /// </summary>
        private NamedObject ACK_SyncRoot = null;
        private bool ACKSuspended = false;
        public void SuspendACK()
        {
        	using(TimedLock.Lock(ACK_SyncRoot))
        	{
				if (ACKSuspended)
					return;// нет смысла
            	// Only sets the flag. Packets keep being counted until ResumeACK.
            	ACKSuspended = true;
        	}
        }
        public void ResumeACK()
        {
        	using(TimedLock.Lock(ACK_SyncRoot))
        	{
            	if (!ACKSuspended)
					return;// нет смысла            		
            	ACKSuspended = false;
            	// Checks immediately, so packets counted while suspended are acknowledged without
            	// waiting for the next packet.
            	checkACK("ResumeACK");
        	}
        }

        #endregion

        void IOutputManager.OnHWevent(Connections.IStreamClient client)
        {
            // Decodes this player's OutBuffer whatever client is passed in.
            this.FControllerList.HWPacketDecode(this.OutBuffer, true);
        }

        void IOutputManager.OnLogEvent(Connections.IStreamClient client)
        {
            string ip; string date; byte alarm; string message;
            packetParser.TPacket.parseLogPacket(this.OutBuffer, out ip, out alarm, out date, out message);
            if (OnLogEventCallback != null)
                OnLogEventCallback(this, new HWControllers.LogEventArgs(ip, date, alarm, message, OutBuffer.ImageHeader.time));
        }

        protected override DateTime calcRecieveTime()
        {
            // Uses the whole-second header time. Video packets also get speed*40 ms, as the frame
            // branch of OnPacketRead does.
            DateTime result = Utils.TimeConverter.timeIndex2time(ReceiveBuffer.ImageHeader.time);
            if (packetParser.PacketTypeHelper.IsVideo(ReceiveBuffer.PacketType))
                result = result.AddMilliseconds(ReceiveBuffer.ImageHeader.speed * 40);

            return result;
        }
        #region ITraffic
        public int GetTraffic()
        {
        	using(TimedLock.Lock(traffic_SyncRoot))
        	{
	            // Reading and resetting under one lock returns the bytes received since the
	            // previous call, with none lost in between.
	            int result = traffic;
	            traffic = 0;
	            return result;
        	}
        }
        #endregion//ITraffic
        
        public void RemoveCallbacks()
        {
        	// OnLogEventCallback and VideoAnalytics stay subscribed.
        	OnDayListReadCallback = null;
        	OnDaysListReadCallback = null;
        	OnPlayerPosCallback = null;
        	ClearOnClientDisconnectedCallback();
        }
        
        /// <summary>
        /// key -source value - true if need
        /// </summary>
        private BitArray camNeedDecodeMask = new BitArray(128, true);

        public BitArray CamNeedDecodeMask {get { return camNeedDecodeMask; }}

        private const int PlayerWatchDogTimeout = 500;
        
        /// <summary>
        /// Filled in the constructor. GetStatistic does no range check, while GetDecodeStatistic
        /// returns a shared fallback for bad indexes.
        /// </summary>
        private DecodeStatistic[] decodeStatistic = new DecodeStatistic[128];
       	private DecodeStatistic decodeStatisticForWrongIndex = new DecodeStatisticPlayer();
        public DecodeStatistic GetStatistic(int camNo)
        {
        	return decodeStatistic[camNo];
        }
        public override DecodeStatistic GetDecodeStatistic(int camIndex)
        {
        	if (commonUtils.Utils.InRange(camIndex, decodeStatistic))
        		return decodeStatistic[camIndex];
        	return decodeStatisticForWrongIndex;
        }
        
        public TPlayer(Domination.Net.NetAddress host, Clients.TServer server, vi.ILogSystem logSystem, vi.MemoryWatcher memoryWatcher)
            : base(host, server, memoryWatcher)
        {
        	for (int i = 0; i < decodeStatistic.Length; i++)
        		decodeStatistic[i] = new DecodeStatisticPlayer();
        	
            // Works on a clone of the server's version object.
            FVersion = (ВерсияСервера)server.Version.Clone();
            // Makes HW and log packets go to this object's own IOutputManager handlers by default.
            this.outputManager = this;
            // запросы, отложенные до входа на канал плеера, уходят сразу после входа
            OnClientLogin += client => ОткладыватьПосылкуФильров = откладыватьПосылкуФильров;

            for (int i = 0; i < codecSettings.Length; i++)
                codecSettings[i] = new Codecs.CodecSetting();

            // The second argument is 1 for the out buffer and 2 for the in buffer.
            OutDecodedBuffer = new TDecodedBuffer(this, 1);
           	InDecodedBuffer = new TDecodedBuffer(this, 2);

            this.decodeContext = new DecodeContext(ToString());

            this.FDaysList = new packetParser.StorageItemRecordCollection();
            this.FDayList = new packetParser.StorageItemRecordCollection();

            this.FControllerList = new THWControllerList();
            Filter2 = new SStorageFilter2();
            // Must exist before any checkACK call, because SuspendACK, ResumeACK and OnPacketRead
            // lock on it.
            ACK_SyncRoot = new NamedObject("Player(" + Host + ").ACK_SyncRoot");
            this.PlayerListContext = new PlayerListContext();
            // The if has no braces, so only this subscription depends on the version. After login
            // it announces MaxACK to servers with minor version 1 or higher.
            if (Version.Minor >= 1)
            OnClientLogin += (client)=>
            {
				SendACK(MaxACK);
            };
        }

        public override string ToString()
        {
        	return "player [" + Host + "]";
        }
        
        public sbyte Contacts = -1;

        #region LAN
        protected override EndPoint GetEndPoint()
        {
        	// Passes 0 when the server supports tunneling and 1 otherwise.
        	return base.Host.GetEndPoint(Version.IsSupportTunneling ? 0 : 1);
        }
        #endregion
        
        private int traffic = 0;
        private NamedObject traffic_SyncRoot = new NamedObject("traffic_SyncRoot");
        
		/// <summary>
		/// Set by Play and cleared by a zero position or by a Play call with an empty filter.
		/// </summary>
		private sbyte FDirection;
		private packetParser.SStorageFilter Filter;
		private packetParser.SStorageFilter2 Filter2;
		/// <summary>выбранное аудио для воспроизведения, нужно для возобновления проигрывания после останова</summary>
        private byte audiomask;
        /// <summary>выбранное аудио для воспроизведения, нужно для возобновления проигрывания после останова</summary>
        private uint ext_audio_mask;
        
        #region DaysList
        packetParser.StorageItemRecordCollection FDaysList;
        public packetParser.StorageItemRecordCollection DaysList
        {
        	get { return FDaysList; }
        }
        #endregion
                
        #region DayList
        packetParser.StorageItemRecordCollection FDayList;
        public packetParser.StorageItemRecordCollection DayList
        {
        	get { return FDayList; }
        }
        #endregion
        
        #region CodecSetting
        /// <summary>
        /// OnPacketRead assigns the entry for each video frame's source to the buffer.
        /// </summary>
        private Codecs.ICodecSetting[] codecSettings = new Codecs.CodecSetting[128];
        public Codecs.ICodecSetting[] CodecSettings {get { return codecSettings; }}
        #endregion
        
        /// <summary>
        /// Used by OnPlayerPos to drop repeated nonzero positions.
        /// </summary>
        private int prevPos = 0;
    }
}
