/*
 * Subscribes one source to a continuous delta-frame video stream, on either the main stream or the
 * substream, with a fixed stall limit of 1000. Protocol version 0 sends start and stop commands
 * that carry sourceNo OR'd with a stream bit. Protocol version 1 sends a channel filter built by
 * VideoClientSubscribeLogic.SendRealTimeFilter. subscribedStreamBit records which bit is live,
 * with 0 meaning none, and CheckSubstreamSubscribe compares it with the requested bit to decide
 * whether to resubscribe.
 */
using System;
using packetParser;
using vi;

namespace Clients {
  public class ManyDeltaVideoClientSubscribeLogic : VideoClientSubscribeLogicBase, IVideoClientSubscribeLogic{

    public ManyDeltaVideoClientSubscribeLogic(int sourceNo, ISubscriber subscriber, ICommander server, ILogSystem logSystem) : base(sourceNo, subscriber, server, logSystem) {
      допустимаяЗадержкаМеждуКадрами = 1000;
    }

    public bool RequestedStreamVideo {
      get { return true; }
    }

    /// <summary>
    /// Always reports 1 and ignores assignments, so the interval-driven polling of the other
    /// subscribe class never applies to this one.
    /// </summary>
    public int Timegap {
      get { return 1; }
      set { }
    }

    public void SendIFrameAck(uint iFrameNum) {
      if (subscriber.Connected && subscriber.LoggedIn && subscriber.Version.ProtocolVersion == 0) {
        subscriber.SendCommand(CommandAndNotifyCode.IFrameAck, iFrameNum.ToString());
      }
    }

    public void OnПолучилиКадр(Buffers.TBuffer buffer) {
    }

    public void OnGettingAnyData() {
      прошлоВремениОтПоследнегоКадра = 0;
    }

    /// <summary>
    /// Adds tick to the time since data last arrived, which OnGettingAnyData resets. With the limit
    /// of 1000 set in the constructor, ticks of 300 report a stall on the fourth call (1200).
    /// </summary>
    public bool Зависли(int tick) {
      прошлоВремениОтПоследнегоКадра += tick;
      return прошлоВремениОтПоследнегоКадра > допустимаяЗадержкаМеждуКадрами;
    }

    public string GetDiagnosticInfo() {
      return "прошлоВремениОтПоследнегоКадра = " + прошлоВремениОтПоследнегоКадра;
    }


    /// <summary>
    /// Only forgets the stream bit; no stop command is sent.
    /// </summary>
    public override void Clear() {
      using (TimedLock.Lock(SyncRoot)) {
        subscribedStreamBit = 0;
      }
    }

    protected override  void UnsubscribeInternal() {
      // Protocol versions other than 0 and 1 match no case, so nothing is sent.
      switch (subscriber.Version.ProtocolVersion) {
        case 0:
          UnsubscribeInternalV1();
          break;
        case 1:
          UnsubscribeInternalV2();
          break;
      }
    }

    protected void UnsubscribeInternalV1() {
      // Skips the stop when nothing is subscribed. Otherwise it reuses the bit sent on start, so
      // source 5 on the main stream sends 69 (5 | 64) and on the substream 1029 (5 | 1024).
      if (subscribedStreamBit != 0) {
        subscriber.SendCommand(CommandAndNotifyCode.СтопВидео, (sourceNo | subscribedStreamBit).ToString());
        subscribedStreamBit = 0;
      }
    }

    protected void UnsubscribeInternalV2() {
      VideoClientSubscribeLogic.SendRealTimeFilter(RealtimeFilterChannelMode.None, sourceNo, subscriber);
      subscribedStreamBit = 0;
    }

    protected override void SubscribeInternal() {
      switch (subscriber.Version.ProtocolVersion) {
        case 0:
          SubscribeInternalV1( SubStream ? ManyDeltaSubStream: ManyDeltaMainStream);
          break;
        case 1:
          SubscribeInternalV2(SubStream);
          break;
      }
    }

    private void SubscribeInternalV1(int requestedStreamBit) {
      subscriber.SendCommand(CommandAndNotifyCode.ПускВидео, (sourceNo | requestedStreamBit).ToString());
      subscribedStreamBit = requestedStreamBit;
    }

    private void SubscribeInternalV2(bool subStream) {
      RealtimeFilterChannelMode mode = RealtimeFilterChannelMode.None;
      if (subStream) {
        mode |= RealtimeFilterChannelMode.SubVideoDeltaFrames;
        subscribedStreamBit = ManyDeltaSubStream;
      }
      else {
        mode |= RealtimeFilterChannelMode.MainVideoDeltaFrames;
        subscribedStreamBit = ManyDeltaMainStream;
      }

      VideoClientSubscribeLogic.SendRealTimeFilter(mode, sourceNo, subscriber);
    }

    protected override void CheckSubstreamSubscribe(bool subStreamRequested) {
      using (TimedLock.Lock(SyncRoot)) {
        if (subscriber.Connected && subscriber.LoggedIn && sourceNo >= 0) {
          // Resubscribes only when the wanted bit differs from the live one, so repeating the same
          // request sends nothing.
          int newStreamBit = subStreamRequested ? ManyDeltaSubStream : ManyDeltaMainStream;
          if (newStreamBit != subscribedStreamBit) {
            UnsubscribeInternal();
            SubscribeInternal();
          }
        }
      }
    }

    public const int ManyDeltaMainStream = 64;
    public const int ManyDeltaSubStream = 1024;

    int subscribedStreamBit;
    
  }
}
