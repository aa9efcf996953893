/*
 * Shared lifecycle for per-source video subscriptions. The constructor hooks the subscriber's
 * login and access-denied events. Subscribe and Unsubscribe take SyncRoot and delegate to the
 * subclass, and each login clears state and resubscribes. Dispose clears state and unhooks both
 * events.
 */
using vi;

namespace Clients {
  public abstract class VideoClientSubscribeLogicBase {

    public bool SubStream {
      get { return subStreamRequested; }
      // Stores the value before calling CheckSubstreamSubscribe, so the subclass sees the new
      // SubStream while handling it.
      set {
        subStreamRequested = value;
        CheckSubstreamSubscribe(subStreamRequested);
      }
    }
    bool subStreamRequested;

    public const int EvveDexIFramesLimit = 8;
    public const int FullStreamTimegapMin = 110;

    public abstract void Clear();

    protected  abstract void UnsubscribeInternal();
    protected  abstract void SubscribeInternal();
    protected abstract void CheckSubstreamSubscribe(bool subStreamRequested);


    protected VideoClientSubscribeLogicBase(int sourceNo, ISubscriber subscriber, ICommander server, ILogSystem logSystem) {
      this.sourceNo = sourceNo;
      this.subscriber = subscriber;
      this.server = server;
      this.logSystem = logSystem;

      subscriber.OnClientLogin += subscriber_OnClientLogin;
      subscriber.OnAccessDeniedCallback += subscriber_OnAccessDeniedCallback;
    }

    public void Dispose() {
      Clear();
      subscriber.OnClientLogin -= subscriber_OnClientLogin;
      subscriber.OnAccessDeniedCallback -= subscriber_OnAccessDeniedCallback;
    }

    public void Subscribe() {
      using (TimedLock.Lock(SyncRoot)) {

        // Does nothing until connected, logged in, and with a non-negative source.
        if (!subscriber.Connected || !subscriber.LoggedIn || sourceNo < 0) {
          return;
        }

        SubscribeInternal();

        прошлоВремениОтПоследнегоКадра = 0;

      }
    }

    public void Unsubscribe() {
      using (TimedLock.Lock(SyncRoot)) {
        UnsubscribeInternal();
      }
    }

    protected void subscriber_OnClientLogin(Connections.TTCPClient sender) {
      using (TimedLock.Lock(SyncRoot)) {
        // Clear runs first so state left from the previous session does not make the subclass skip
        // resubscribing.
        Clear();
        SubscribeInternal();
      }
    }

    protected void subscriber_OnAccessDeniedCallback(Connections.TTCPClient sender) {
      logSystem.log_добавитьСобытие(new Событие("Недостаточно прав для подключения к камере " + sender, ТипСобытияEnum.ОшибкаВСистеме, null, null));
    }

    protected NamedObject SyncRoot = new NamedObject("VideoClientSubscribeLogic_SyncRoot");

    /// <summary>
    /// int.MaxValue keeps stall detection silent until a subclass sets a limit.
    /// </summary>
    protected int допустимаяЗадержкаМеждуКадрами = int.MaxValue;



    protected ISubscriber subscriber;
    protected ICommander server;
    protected int sourceNo;
    protected ILogSystem logSystem;

    protected int прошлоВремениОтПоследнегоКадра;


  }

}
