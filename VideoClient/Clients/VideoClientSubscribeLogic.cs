/*
 * Keeps one source's video arriving at the interval given by Timegap, using one of two modes.
 * Short intervals subscribe to a stream over the subscriber connection and send the interval to
 * it. Intervals at or above a threshold disconnect that stream and instead poll the server with
 * GetImage commands, paced by a System.Timers.Timer. checkTimeGap switches between the modes and
 * is reached through Timegap, SubscribeInternal and login; checkTimer paces requests and runs on
 * each timer tick and each received frame.
 */
using System;
using Buffers;
using NLog;
using packetParser;
using vi;

namespace Clients {

  public class VideoClientSubscribeLogic: VideoClientSubscribeLogicBase, IVideoClientSubscribeLogic {

    public bool RequestedStreamVideo { get; private set; }
    
    bool frameOnDemand;
    /// <summary>
    /// Polling mode is marked by the timer existing, not by a separate flag.
    /// </summary>
    bool получатьКадрыПоТаймеру { get { return timer != null; } }
    System.Timers.Timer timer;

    /// <summary>
    /// Added to the interval only in the protocol 0 timegap command.
    /// </summary>
    readonly int timegapBugCorrection;

    public const int ПорогПереходаНаGetImageClient = 1990;
    public const int ПорогПереходаНаGetImageNVR = 2990;

    public int Timegap {
      get { return timeGap; }
      set {
        timeGap = value;
        SetTimeGap();
      }
    }

    int timegapRequested;

    /// <summary>
    /// A negative value sets frameOnDemand, which afterwards keeps SubscribeInternal from starting
    /// delivery.
    /// </summary>
    void SetTimeGap() {
      timegapRequested = timeGap;

      frameOnDemand = timegapRequested < 0;

      // Для типов камер где есть отдельная настройка nvr, кол-во камер ограничиваем timebap'ом, при котором происходит переход между getImageClient + getImage2 => getImageNVR
      ПорогПереходаНаGetImage = timeGap > 1000 ? ПорогПереходаНаGetImageClient : ПорогПереходаНаGetImageNVR;

      // With the threshold just chosen, 2500 (above 1000, so the threshold is 1990) polls, while
      // 800 (threshold 2990) streams. In effect, values from 1990 up poll.
      using (TimedLock.Lock(SyncRoot)) {
        checkTimeGap();
      }
    }

    /// <summary>
    /// int.MaxValue means no interval has been set yet, and checkTimeGap ignores it.
    /// </summary>
    int timeGap = int.MaxValue;
    int ПорогПереходаНаGetImage = ПорогПереходаНаGetImageNVR;
    /// <summary>
    /// -1 makes the next checkTimeGap act even when the requested value is unchanged; Clear and
    /// UnsubscribeInternal reset it for that reason.
    /// </summary>
    int curTimeGap = -1;

    /// <summary>
    /// When the last GetImage went out or polling restarted; checkTimer measures elapsed time from
    /// here.
    /// </summary>
    DateTime timerStartTime = DateTime.MinValue;

   
    public VideoClientSubscribeLogic(int sourceNo, ISubscriber subscriber, ICommander server, bool frameOnDemand, int timegapBugCorrection, ILogSystem logSystem) : base(sourceNo, subscriber, server, logSystem){
      this.frameOnDemand = frameOnDemand;
      this.timegapBugCorrection = timegapBugCorrection;
    }

    public override void Clear() {
      using (TimedLock.Lock(SyncRoot)) {
        подписаны = false;
        disposeTimer();
        curTimeGap = -1;
      }
    }

    public void SendIFrameAck(uint IFrameNum) {
      if (подписаны && subscriber.Connected && subscriber.LoggedIn && subscriber.Version.ProtocolVersion == 0) {
        subscriber.SendCommand(CommandAndNotifyCode.IFrameAck, IFrameNum.ToString());
      }
    }

    /// <summary>
    /// In polling mode the frame is stamped with the time its request went out. checkTimer is then
    /// called so the next GetImage can leave as soon as the interval has passed.
    /// </summary>
    public void OnПолучилиКадр(TBuffer buffer) {
      imageRecieved = true;
      if (получатьКадрыПоТаймеру) {
        buffer.RecieveTime = timerStartTime; // ставим на время отправки запроса
      }
      checkTimer();
    }

    public void OnGettingAnyData() {
      прошлоВремениОтПоследнегоКадра = 0;
    }

    /// <summary>
    /// Never reports a stall while unsubscribed. Polling mode leaves подписаны false, so it is not
    /// checked here.
    /// </summary>
    public bool Зависли(int tick) {
      if (!подписаны) {
        return false;
      }
      прошлоВремениОтПоследнегоКадра += tick;
      return прошлоВремениОтПоследнегоКадра > допустимаяЗадержкаМеждуКадрами;
    }

    protected override void SubscribeInternal() {
      // Does nothing if already subscribed or in on-demand mode.
      if (!подписаны && !frameOnDemand) {
        checkTimeGap();
      }
    }

    protected override void UnsubscribeInternal() {
      subscriber_Disconnect();
      disposeTimer();
      curTimeGap = -1;
    }

    /// <summary>
    /// SubStream is set to false while подписаны is still true, so the base setter's
    /// CheckSubstreamSubscribe can send a substream update before the full stop. The connection is
    /// dropped whenever it was open, whether subscribed or not.
    /// </summary>
    protected void subscriber_Disconnect() {
      прошлоВремениОтПоследнегоКадра = 0;
      if (!subscriber.Connected) {
        return;
      }
      if (sourceNo >= 0 && подписаны) {
        SubStream = false;
        подписаны = false;
        switch (subscriber.Version.ProtocolVersion) {
          case 0:
            SendUnsubscribeV1();
            break;
          case 1:
            SendUnsubscribeV2();
            break;
        }
      }
      subscriber.Disconnect();
    }

    void disposeTimer() {
      if (timer != null) {
        timer.Dispose();
        timer = null;
      }
    }

    void checkTimeGap() {
      // Acts only on a new value; repeats are skipped until curTimeGap is reset to -1.
      if (curTimeGap == timegapRequested || timegapRequested == int.MaxValue) {
        return;
      }

      curTimeGap = timegapRequested;
      // The stall limit is five intervals but at least 4000: 500 gives 4000, 2000 gives 10000.
      допустимаяЗадержкаМеждуКадрами = Math.Max(curTimeGap * 5, 4000);

      // Стоп
      if (curTimeGap <= 0) {
        subscriber_Disconnect();
        disposeTimer();
        return;
      }

      // Подключаемся и отправляем timegap через логин-потоки
      if (curTimeGap < ПорогПереходаНаGetImage) {
        RequestedStreamVideo = true;
        disposeTimer();
        // If there is no connection it is opened, and the subscription is left to the login
        // handler; otherwise the interval is sent now.
        if (!subscriber.Connected && !subscriber.Connecting) {
          subscriber.Open();
        } else {
          sendTimegap();
        }
      }

        // Отправляем getImage с периодичностью timegap, если интервал опроса достаточно большой
      else {
        RequestedStreamVideo = false;
        subscriber_Disconnect();
        if (timer == null) {
          createTimer();
        }
        // Marked as received so the first poll is not held back waiting for a frame.
        imageRecieved = true;
        if (timer.Interval != curTimeGap) {
          timer.Interval = curTimeGap;
        }
        // Restarts the timer so its next tick counts from now.
        timer.Stop();
        timer.Start();
        checkTimer();
        timerStartTime = DateTime.Now;
      }
    }

    void sendTimegap() {
      // Sends nothing until connected, logged in, with a user level other than Нет and a
      // non-negative source. подписаны is set only for protocol 0 or 1.
      if (!subscriber.Connected || !subscriber.LoggedIn || subscriber.UserLevel == UserLevelEnum.Нет || sourceNo < 0) {
        return;
      }
      switch (subscriber.Version.ProtocolVersion) {
        case 0:
          SendSubscribeV1();
          подписаны = true;
          break;
        case 1:
          SendSubscribeV2();
          подписаны = true;
          break;
      }
    }


    /// <summary>
    /// Start commands go out only on the first subscription, but the interval is sent every time.
    /// Source 3 on the substream sends 35 (3 | 32) and, when full-frame subscription is required,
    /// also 51 (35 | 16). The timegap line carries curTimeGap plus the correction, so 500 with a
    /// correction of 20 gives timegap=520.
    /// </summary>
    void SendSubscribeV1() {
      if (!подписаны) {
        int cmd = sourceNo; // Пуск видео
        if (SubStream) {
          cmd |= SubStreamBit;
          subStreamSubscribed = true;
        }
        subscriber.SendCommand(CommandAndNotifyCode.ПускВидео, cmd.ToString());
        if (subscriber.Version.IsFullFrameSubscriptionRequired) {
          // Перапосылаем подписку на оба потока.
          int flagFirstStream = 1 << 4;
          subscriber.SendCommand(CommandAndNotifyCode.ПускВидео, (cmd | flagFirstStream).ToString());
        }
      }
      subscriber.SendCommand(CommandAndNotifyCode.Timegap, "timegap=" + (curTimeGap + timegapBugCorrection));
    }

    void SendUnsubscribeV1() {
      subscriber.SendCommand(CommandAndNotifyCode.СтопВидео, sourceNo.ToString());
    }

    void SendSubscribeV2() {
      RealtimeFilterChannelMode mode = RealtimeFilterChannelMode.None;

      // Below 110, delta frames are added to key frames: 100 asks for both, while 500 asks for key
      // frames only.
      var needsFullStream = curTimeGap < FullStreamTimegapMin;

      if (SubStream) {
         mode |= RealtimeFilterChannelMode.SubVideoKeyFrames;
        if (needsFullStream) {
          mode |= RealtimeFilterChannelMode.SubVideoDeltaFrames;
        }
        subStreamSubscribed = true;
      }
      else {
        mode |= RealtimeFilterChannelMode.MainVideoKeyFrames;
        if (needsFullStream) {
          mode |= RealtimeFilterChannelMode.MainVideoDeltaFrames;
        }
      }

      SendRealTimeFilter(mode, sourceNo, subscriber);
    }

    void SendUnsubscribeV2() {      
      SendRealTimeFilter(RealtimeFilterChannelMode.None, sourceNo, subscriber);
    }

    /// <summary>
    /// Builds a 132-byte filter: a 4-byte header (version 1, a reserved 0, then the channel count
    /// 128 as the little-endian bytes 128 and 0), followed by one mode byte per channel. Only the
    /// byte at sourceNo gets the mode; a sourceNo outside 0..127 leaves every channel None.
    /// </summary>
    internal static void SendRealTimeFilter( RealtimeFilterChannelMode mode, int sourceNo, ICommander subscriber ) {
      int maxChannels = 128;
      int headerSize = 4; // 1 byte filter version + 1 byte reserved + 2 byte max channels count ( little endian)
      byte[] buffer = new byte[ headerSize + maxChannels ];

      buffer[0] = 1; //filter version;
      buffer[1] = (byte)0; // reserved  [1]
      buffer[2] = (byte)maxChannels;// max channels count.
      buffer[3] = (byte)0; 

      for (int i = 0; i < maxChannels; i++) {
        buffer[headerSize +  i] = (byte)(i == sourceNo ? mode : RealtimeFilterChannelMode.None);
      }

      subscriber.SendPlayerCommand( SocketExchangeCommand.EnableDisableStreamsFilter ,buffer);
    }

    void SendSubscribeSubstreamV2() {
      SendSubscribeV2();
    }

    void SendSubscribeSubstreamV1() {
      // Starts or stops only the substream bit, following the already updated subStreamSubscribed.
      subscriber.SendCommand(subStreamSubscribed ? CommandAndNotifyCode.ПускВидео : CommandAndNotifyCode.СтопВидео, (sourceNo | SubStreamBit).ToString());
    }

    void createTimer() {
      timer = new System.Timers.Timer();
      timer.Enabled = false;
      // AutoReset keeps ticks coming, and checkTimer adjusts Interval on each one.
      timer.AutoReset = true;
      timer.Elapsed += timer_Elapsed;
    }

    /// <summary>
    /// Acts only while subscribed and when the requested substream state differs. The flag is
    /// updated before sending, so protocol 0 sends start or stop from it, and protocol 1 rebuilds
    /// the filter from SubStream, which the base setter has already stored.
    /// </summary>
    protected override void CheckSubstreamSubscribe(bool subStreamRequested) {
      using (TimedLock.Lock(SyncRoot)) {
        if (subscriber.Connected && subscriber.LoggedIn && sourceNo >= 0 && subStreamSubscribed != subStreamRequested &&
          подписаны) {
              subStreamSubscribed = subStreamRequested;
          switch (subscriber.Version.ProtocolVersion) {
            case 0:
              SendSubscribeSubstreamV1();
              break;
            case 1:
              SendSubscribeSubstreamV2();
              break;

          }
         
        }
      }
    }

    
    public const int SubStreamBit = 1 << 5;

    bool подписаны;
    bool imageRecieved;

    
    bool subStreamSubscribed;

    void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
      checkTimer();
    }

    void checkTimer() {
      using (TimedLock.Lock(SyncRoot)) {
        if (timer == null) {
          return;
        }
        // Example with curTimeGap 3000: after 1000 the timer waits the remaining 2000. After 3200,
        // newInterval is -200, the interval goes back to 3000, and a GetImage goes out if the
        // previous image arrived.
        var pastTime = (int)DateTime.Now.Subtract(timerStartTime).TotalMilliseconds;
        int newInterval = curTimeGap - pastTime;

        // не отправляем getImage слишком часто
        if (newInterval > 0) {
          timer.Interval = newInterval;
        } else if ( curTimeGap > ПорогПереходаНаGetImage){
          timer.Interval = curTimeGap;
        }

        bool canSend = imageRecieved && (newInterval <= 0);
        // Past five intervals without a reply (newInterval below -4 × curTimeGap, such as 15000 at
        // 3000), a request is sent even though no image arrived.
        bool случилосьЗависание = newInterval < -curTimeGap * 4;

        if (server.Connected && (canSend || случилосьЗависание)) {
          timerStartTime = DateTime.Now;
          string cmdStr;
          if (SubStream) {
            // Substream requests use sourceNo | 32 on protocol 0 and "sourceNo 1" otherwise.
            cmdStr = server.Version.ProtocolVersion == 0 ? (sourceNo | SubStreamBit).ToString() : String.Format("{0} 1", sourceNo);
          } else {
            cmdStr = sourceNo.ToString();
          }
          server.SendCommand(CommandAndNotifyCode.GetImage, cmdStr);
          imageRecieved = false;
        }
      }
    }

    /// <summary>
    /// Calls compile away unless VIDEO_SUBSCRIBE_LOG is defined.
    /// </summary>
    [System.Diagnostics.Conditional("VIDEO_SUBSCRIBE_LOG")]
    protected void log(string msg) {
      nlog.Debug(subscriber + " " + msg);
    }

    static readonly Logger nlog = LogManager.GetCurrentClassLogger();

    public string GetDiagnosticInfo() {
      return "прошлоВремениОтПоследнегоКадра = " + прошлоВремениОтПоследнегоКадра + ", подписаны = " + подписаны + ", допустимаяЗадержкаМеждуКадрами = " + допустимаяЗадержкаМеждуКадрами;
    }
  }

}
