/*
 * Keeps image subscriptions on the control's image dispatcher for cameras, either live or archive
 * as fixed in the constructor. Callers add or refuse cameras; the ServerManagerBase base class
 * calls back DoSubscribe, DoResubscribe, OnValDisconnected and OnValRefused with the stored
 * HostAndCam, and these subscribe, resubscribe or unsubscribe the camera and raise the matching
 * camera events. Each subscribe or unsubscribe is followed 1.5 seconds later by a substream switch
 * on a background task.
 */
using System.Collections;
using Alrelin.AppFramework;
using Domination;

namespace Alrelin.DominationWrapper
{
    public class Subscriber : ServerManagerBase, ISubscriber
    {
        /// <summary>
        /// Image time unit: 10,000,000 ticks of 100 ns make one second.
        /// </summary>
        public const long TicksPerSecInImageInfo = 10000000;
        public const int MinFps = 1;
        public const int MaxFps = 25;
        private const ServerAction SERVER_ACTION_CONNECTED_REALTIME = ServerAction.ConnectionComplete;
        /// <summary>
        /// Archive subscribers treat PlayerConnected as their connected event instead of ConnectionComplete.
        /// </summary>
        private const ServerAction SERVER_ACTION_CONNECTED_ARCHIVE = ServerAction.PlayerConnected;
        private const int WrongSpeed = -1;

        private IDominationControl idomControl;
        private IImageDispatcher6 iimageDisp;

        public event CameraDescriptionHandler CameraConnected;
        public event CameraDescriptionHandler CameraDisconnected;
        public event CameraDescriptionHandler CameraRestore;
        private readonly bool _realtime;

        public Subscriber(IDominationControl domControl, bool realtime) : base(domControl, realtime ? SERVER_ACTION_CONNECTED_REALTIME : SERVER_ACTION_CONNECTED_ARCHIVE)
        {
            idomControl = domControl;
            iimageDisp = (IImageDispatcher6)(idomControl.ImageDispatcher);
            _realtime = realtime;
        }

        protected override void DoResubscribe(IHasHost val)
        {
            HostAndCam ha = (HostAndCam)val;
            Subscribe(ha);
            if (CameraRestore != null)
                CameraRestore(ha.camHost, ha.camIndex);
        }

        protected override void DoSubscribe(IHasHost val)
        {
            HostAndCam ha = (HostAndCam)val;
            Subscribe(ha);
            if (CameraConnected != null)
                CameraConnected(ha.camHost, ha.camIndex);
        }

        protected override void OnValDisconnected(IHasHost val)
        {
            HostAndCam ha = (HostAndCam)val;
            if (CameraDisconnected != null)
                CameraDisconnected(ha.camHost, ha.camIndex);
        }

        protected override void OnValRefused(IHasHost val)
        {
            Refuse((HostAndCam)val);
        }

        /// <summary>
        /// Archive cameras always get MaxFps; live speeds outside 1..25 become 25. Example: 30 or 0
        /// becomes 25, 10 stays 10.
        /// </summary>
        public void AddCam(HOST camHost, int camIndex, int speed)
        {
            if (!_realtime)
                speed = MaxFps;
            else if (speed < MinFps || speed > MaxFps)
                speed = MaxFps;
            Add(new HostAndCam(camHost, camIndex, _realtime, speed));
        }

        public void AddCam(ChannelDescription channel, int speed)
        {
            if (!_realtime)
                speed = MaxFps;
            else if (speed < MinFps || speed > MaxFps)
                speed = MaxFps;
            Add(new HostAndCam(channel, _realtime, speed));
        }

        public void RefuseCam(HOST camHost, int camIndex)
        {
            // Speed is passed as 0; HostAndCam.IsFullEqual ignores speed.
            base.Refuse(new HostAndCam(camHost, camIndex, _realtime, 0));
        }

        public void RefuseCam(ChannelDescription channel)
        {
            base.Refuse(new HostAndCam(channel, _realtime, 0));
        }

        /// <summary>
        /// Compares with entries already subscribed for the same host, camera and mode. None:
        /// subscribe and set this speed. Matches but none faster: set this speed. A faster existing
        /// entry keeps its speed and nothing is sent. Example: existing 25 and new 10 sends
        /// nothing; existing 5 and new 10 sets 10.
        /// </summary>
        private void Subscribe(HostAndCam h)
        {
            IEnumerator enumVal = GetSubscribedVal();
            bool have = false;
            int needSpeed = WrongSpeed;
            while (enumVal.MoveNext())
            {
                HostAndCam el = (HostAndCam)enumVal.Current;
                if (el.IsFullEqual(h))
                {
                    have = true;
                    if (el.speed > h.speed)
                        needSpeed = el.speed;
                }
            }
            if (!have)
            {
                iimageDisp.subscribeImage(h.camHost, h.camIndex, true, h.realTime);
                iimageDisp.setSpeed(h.camHost, h.camIndex, h.speed);
                SetSubsetream(h);
            }
            else if (needSpeed == WrongSpeed)
            {
                iimageDisp.setSpeed(h.camHost, h.camIndex, h.speed);
                SetSubsetream(h);
            }
        }

        private void SetSubsetream(HostAndCam h)
        {
            // Waits 1.5 s on a background task, then turns the substream off for the camera; the
            // caller returns at once.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(1500);
                iimageDisp.SetSubstream(h.camHost, h.camIndex, false);
            });
        }

        private void Refuse(HostAndCam h)
        {
            // Unsubscribes with the same live or archive flag used to subscribe.
            iimageDisp.subscribeImage(h.camHost, h.camIndex, false, h.realTime);
            SetSubsetream(h);
        }

        /// <summary>
        /// One requested camera: host, camera index, live or archive mode, and frame speed.
        /// </summary>
        private class HostAndCam : IHasHost
        {
            public HOST camHost;
            public int camIndex;
            public bool realTime;
            public int speed;

            public HostAndCam(HOST camHost, int camIndex, bool realTime, int speed)
            {
                this.camHost = camHost;
                this.camIndex = camIndex;
                this.realTime = realTime;
                this.speed = speed;
            }

            public HostAndCam(ChannelDescription channel, bool realTime, int speed) : this(ChannelHelper.GetHost(channel), channel.camIndex, realTime, speed) { }

            public override string ToString()
            {
                return string.Format("HostAndCam: host {0}, camIndex {1}, realTime {2}, speed {3}",
                    camHost, camIndex, realTime, speed);
            }

            public HOST GetHost()
            {
                return camHost;
            }

            public bool IsHostEqual(HOST val)
            {
                return camHost.ip == val.ip && camHost.port == val.port;
            }

            public bool IsHostEqual(IHasHost val)
            {
                return IsHostEqual(val.GetHost());
            }

            /// <summary>
            /// Equal when the other is a HostAndCam with the same ip, port, camera index and mode;
            /// speed is not compared, so requests at different speeds count as the same camera.
            /// </summary>
            public bool IsFullEqual(IHasHost val)
            {
                HostAndCam hc = val as HostAndCam;
                if (hc == null || !IsHostEqual(val))
                    return false;
                return camIndex == hc.camIndex && realTime == hc.realTime;
            }
        }
    }
}
