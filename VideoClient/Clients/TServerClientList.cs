/*
 * Keeps the connected server clients and fans the newest live frame out to them. NewFrame swaps in
 * the newest packet under a writer lock, then offers it to every client under SyncRoot; a client
 * receives it only if it is subscribed, past its timegap and not already sending. When a send
 * completes, client_OnImageSend continues playback for player clients, or resends to live clients
 * if a newer frame arrived meanwhile. Subscribe notifications keep a subscriber count that raises
 * VideoRequest on the first and last subscriber, and timegap changes recompute the smallest gap
 * among subscribed clients.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using vi;
using packetParser;
using Connections;

namespace Clients
{
    public class TServerClientList
    {
        /// <summary>
        /// Raised with true when the subscriber count goes from 0 to 1, and with false when it
        /// returns to 0.
        /// </summary>
        public delegate void OnVideoRequestCallback(bool Request);
        public event OnVideoRequestCallback VideoRequest;

        public event TTCPClient.OnImageSendCallback OnImageSend;

        public delegate void TimegapChangedHandler(int timegap);
        public event TimegapChangedHandler TimegapChanged;

        /// <summary>
        /// Counts subscribed non-player clients only, and changes only under SyncRoot.
        /// </summary>
        private int SubscribeCount;

        private readonly NamedObject SyncRoot = new NamedObject("ServerClientList.SyncRoot");

        private ArrayList serverClients = new ArrayList();

        /// <summary>
        /// Holds one captured reference while it is the newest; that reference is released when the
        /// packet is replaced.
        /// </summary>
        private TPacket NewestPacket = null;
        private readonly NamedReaderWriterLock NewestPacket_SyncRoot = new NamedReaderWriterLock("ServerClientList.NewestPacket_SyncRoot");
        private DateTime NewestPacketTime = DateTime.MinValue;

        public TServerClientList()
        {
        }

        /// <summary>
        /// The disconnect handler is always attached; the other three only when
        /// packetConsts.HaspChecked is true, otherwise the list never learns of that client's
        /// subscriptions, completed sends or timegap changes.
        /// </summary>
        private void SetCallbacks(TServerClient client)
        {
            client.OnClientDisconnectedCallback += new TServerClient.OnDisconnectCallback(ServerClientOnDisconnected);
            if (!packetConsts.HaspChecked)
                return;
            client.OnClientSubscribeCallback += new TServerClient.OnSubscribeCallback(ServerClientOnSubscribed);
            client.OnImageSend += new TTCPClient.OnImageSendCallback(client_OnImageSend);
            client.TimegapChanged += new TServerClient.TimegapChangedHandler(client_TimegapChanged);
        }

        public void AddClient(TServerClient client)
        {
            using (TimedLock l = TimedLock.Lock(SyncRoot))
            {
                serverClients.Add(client);
                SetCallbacks(client);
            }
        }

        /// <summary>
        /// Unsubscribing a still-subscribed client here lets it decrement the count or destroy its
        /// storage before it is gone.
        /// </summary>
        private void ServerClientOnDisconnected(TServerClient client)
        {
            using (TimedLock l = TimedLock.Lock(SyncRoot))
            {
                serverClients.Remove(client);
                if (client.source > -1) client.command_unsubscribe();
            }
        }

        private void ServerClientOnSubscribed(TServerClient client)
        {
            using (TimedLock l = TimedLock.Lock(SyncRoot))
            {
                // Source -1 marks an unsubscribe notification; any other value marks a subscribe.
                if (client.source == -1)
                {
                    if (client.isPlayer)
                    {
                        if (client.Storage != null)
                        {
                            client.Storage.Destroy();
                            client.Storage = null;
                        }
                    }
                    else
                    {
                        SubscribeCount--;
                        if (SubscribeCount == 0)
                            if (VideoRequest != null)
                                VideoRequest(false);
                    }
                }
                else
                {
                    if (client.isPlayer)
                    {
                        // Each player subscription opens a reader on a fixed folder; an earlier
                        // reader is destroyed by the unsubscribe that precedes a resubscribe.
                        client.Storage = new FolderStorageReader("C:\\Storage");
                    }
                    else
                    {
                        SubscribeCount++;
                        if (SubscribeCount == 1)
                            if (VideoRequest != null)
                                VideoRequest(true);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores null. It returns the packet it replaced after releasing this list's reference to
        /// it.
        /// </summary>
        public TPacket NewFrame(TPacket packet, DateTime packetTime)
        {
            if (packet == null)
                return null;

            bool sended = false;

            TPacket previousPacket;
            // Packet and time change together under the writer lock, so readers in
            // client_SendImage never see one without the other.
            using (WriteLock l = WriteLock.Lock(NewestPacket_SyncRoot))
            {
                previousPacket = NewestPacket;
                if (previousPacket != null)
                    previousPacket.Release();

                NewestPacket = packet;
                NewestPacket.Capture();
                NewestPacketTime = packetTime;
            }

            using (TimedLock l = TimedLock.Lock(SyncRoot))
            {
                foreach(TServerClient client in serverClients)
                    sended |= client_SendImage(client);
            }

            return previousPacket;
        }

        /// <summary>
        /// Example: timegap 40, last send stamped t, newest frame at t+25 → span 25 &lt; 40, so
        /// nothing is sent; a frame at t+45 goes out.
        /// </summary>
        private bool client_SendImage(TServerClient client)
        {
            if (client.source < 0)
                return false;

            TPacket packet = null;
            DateTime packetTime = DateTime.MinValue;

            double span;

            using (ReadLock l = ReadLock.Lock(NewestPacket_SyncRoot))
            {
                span = (NewestPacketTime.Subtract(client.PrevPacketTime)).TotalMilliseconds;
                if (span < client.Timegap)
                {
                    return false;
                }

                packet = NewestPacket;
                packetTime = NewestPacketTime;
                // Captured under the read lock so a concurrent NewFrame cannot release the packet
                // before this send holds its own reference.
                packet.Capture();
            }

            using (TimedLock l = TimedLock.Lock(client.SendPacket_SyncRoot))
            {
                // A send is still pending, so this reference is dropped; the send-complete handler
                // catches up with the newest frame later.
                if (client.SendPacket != null)
                {
                    packet.Release();
                    return false;
                }
                // The frame's own time is stored, not the clock, so the gap is measured in frame
                // time.
                client.PrevPacketTime = packetTime;

                client.SendImageThreadUnsafe(packet);
            }

            return true;
        }

        /// <summary>
        /// The external OnImageSend handlers run first. A streaming player then pulls its next
        /// frame, and a stopped one is sent null.
        /// </summary>
        private void client_OnImageSend(TTCPClient client, TPacket SendedPacket)
        {
            if (OnImageSend != null)
                OnImageSend(client, SendedPacket);

            TServerClient sclient = (TServerClient)client;
            if (sclient.isPlayer)
            {
                if (sclient.FlowFlag)
                {
                    sclient.GetNextFrame();
                }
                else
                {
                    sclient.SendImageThreadUnsafe(null);
                }
                return;
            }

            // If a newer frame arrived while this client was busy, it is sent now instead of
            // waiting for the next NewFrame.
            using (ReadLock l = ReadLock.Lock(NewestPacket_SyncRoot))
                if (NewestPacket != SendedPacket)
                    client_SendImage(sclient);
        }

        /// <summary>
        /// Pushed as a reply packet to every connected client, subscribed or not.
        /// </summary>
        public void CaptionCahnged(string caption)
        {
            using (TimedLock l = TimedLock.Lock(SyncRoot))
            {
                foreach(TServerClient client in serverClients)
                    client.SendStringPacket(EPacketType.ptReply, "value server.caption.text=\"" + caption + "\"", 0);
            }
        }

        /// <summary>
        /// Starts at 1000, so the first computed minimum is reported unless it equals 1000.
        /// </summary>
        private int minTimegap = 1000;

        /// <summary>
        /// Takes the smallest Timegap among subscribed clients: gaps 40 and 100 give 40. With no
        /// subscriber the result stays -1 and nothing is raised.
        /// </summary>
        private void client_TimegapChanged(TServerClient sender, int timegap)
        {
            int denominator = -1;
            using (TimedLock l = TimedLock.Lock(SyncRoot))
            {
                foreach (TServerClient client in serverClients)
                {
                    if (client.source >= 0)
                    {
                        if (denominator < 0 || client.Timegap < denominator)
                        {
                            denominator = client.Timegap;
                        }
                    }
                }
            }

            if (denominator < 0 || denominator == minTimegap)
                return;

            minTimegap = denominator;
            if (TimegapChanged != null)
            {
                TimegapChanged(minTimegap);
            }
        }
    }
}
