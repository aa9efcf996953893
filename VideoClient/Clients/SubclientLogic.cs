/*
 * Switches a video client between streaming on its own and a "many delta" mode where two
 * subclients, one for key frames and one for delta frames, share a single muxer built on the
 * owner's buffer dispatcher. Public setters only record the requested state, and CheckState
 * applies it under syncRoot by creating or removing the subclients. It also pushes the substream
 * flag to whichever subclients exist. Suspend defers these checks, and Resume runs one if a
 * request arrived meanwhile. The owner's server client list, its lock and the callback delegates
 * are shared with the caller.
 */
using System;
using System.Collections.Generic;
using Clients;
using Connections;
using vi;

namespace Clients
{
    public class SubclientLogic
    {
        private readonly TVideoClient owner;
        private readonly TTCPClientList programClients;
        private readonly MemoryWatcher memoryWatcher;
        private readonly Action<TStreamClient> setCallbacks;
        private readonly Action<TStreamClient> removeCallbacks;
        private readonly NamedReaderWriterLock serverClientsSyncRoot;
        private readonly List<TStreamClient> serverClients;
        private readonly ILogSystem logSystem;
        private KeyFramesSubClientVideoConnection iFramesSubclient;
        private ManyDeltasSubClientVideoConnection deltaFramesSubclient;

        public SubclientLogic(TVideoClient owner, TTCPClientList programClients, MemoryWatcher memoryWatcher,
            Action<TStreamClient> setCallbacks, Action<TStreamClient> removeCallbacks,
            NamedReaderWriterLock serverClientsSyncRoot, List<TStreamClient> serverClients, ILogSystem logSystem)
        {
            syncRoot = new NamedObject(owner + ".SubclientLogic.syncRoot");
            this.owner = owner;
            this.programClients = programClients;
            this.memoryWatcher = memoryWatcher;
            this.setCallbacks = setCallbacks;
            this.removeCallbacks = removeCallbacks;
            this.serverClientsSyncRoot = serverClientsSyncRoot;
            this.serverClients = serverClients;
            this.logSystem = logSystem;
        }

        private readonly NamedObject syncRoot;
        private bool manyDelta;
        private bool manyDeltaRequired;
        private bool receiveSubstreamRequired;

        public bool ManyDelta
        {
            get { return manyDelta; }
            set
            {
                // The request is forced to false unless the owner's protocol version is 0, so
                // setting true on version 1 yields false.
                value &= owner.ProtocolVersion == 0;
                // Returns only when both the applied and the requested state already equal the
                // value.
                if (manyDelta == value && manyDeltaRequired == value)
                    return;
                manyDeltaRequired = value;
                CheckState();
            }
        }

        private void CheckState()
        {
            // While suspended, the request is only marked as pending for Resume.
            if (subscribeLogicSuspended)
            {
                stateChanged = true;
                return;
            }
            stateChanged = false;
            // A server protocol version above 0 leaves the mode and the substream flags untouched.
            if (owner.Server.Version.ProtocolVersion > 0)
                return;
            using (var lockVar = TimedLock.Lock(syncRoot))
            {
                if (!manyDelta && manyDeltaRequired)
                    CreateSubclients();
                else if (manyDelta && !manyDeltaRequired)
                    RemoveSubclients();
                // Stored after the transition, so the next check compares against the new mode.
                manyDelta = manyDeltaRequired;
                if (iFramesSubclient != null)
                    iFramesSubclient.SubscribeLogic.SubStream = receiveSubstreamRequired;
                if (deltaFramesSubclient != null)
                    deltaFramesSubclient.SubscribeLogic.SubStream = receiveSubstreamRequired;
            }
        }

        private void CreateSubclients()
        {
            // Returns if subclients already exist or the owner is disabled.
            if (iFramesSubclient != null || !owner.Enabled)
                return;
            // The owner stops streaming and leaves the program clients, so the subclients replace
            // it.
            owner.Enabled = false;
            programClients.RemoveClient(owner);
            if (owner.ServerDecoders != null)
                owner.ServerDecoders.Clear(owner.SourceNo);
            var manyDeltaBufferDispatcher = new ManyDeltaMuxer(owner.BufferDispatcher);
            iFramesSubclient = new KeyFramesSubClientVideoConnection(owner, memoryWatcher, logSystem);
            AddSubclient(iFramesSubclient, manyDeltaBufferDispatcher);
            deltaFramesSubclient = new ManyDeltasSubClientVideoConnection(owner, memoryWatcher, logSystem);
            AddSubclient(deltaFramesSubclient, manyDeltaBufferDispatcher);
            owner.Server.ReconnectClients();
        }

        private void AddSubclient(SubClientVideoConnectionBase subclient, ManyDeltaMuxer muxer)
        {
            // Each subclient copies the owner's time offset, uses the shared muxer and gets the
            // owner's callbacks.
            subclient.Enabled = true;
            subclient.TimeOffset = owner.TimeOffset;
            subclient.BufferDispatcher = muxer;
            setCallbacks(subclient);
            // The list is shared with the owner, so changes go through its write lock.
            using (WriteLock.Lock(serverClientsSyncRoot))
                serverClients.Add(subclient);
            subclient.SubscribeLogic.SubStream = receiveSubstreamRequired;
        }

        private void RemoveSubclients()
        {
            if (iFramesSubclient == null)
                return;
            // Captured first because both subclients share this dispatcher and the field is
            // cleared below.
            var bufferDispatcher = iFramesSubclient.BufferDispatcher;
            RemoveSubclient(iFramesSubclient);
            RemoveSubclient(deltaFramesSubclient);
            iFramesSubclient = null;
            bufferDispatcher.Clear();
            // The owner resumes streaming once both subclients are gone.
            owner.Enabled = true;
            owner.Server.ReconnectClients();
        }

        private void RemoveSubclient(SubClientVideoConnectionBase subclient)
        {
            // Unsubscribes before leaving the shared list and losing its callbacks.
            subclient.Unsubscribe();
            using (WriteLock.Lock(serverClientsSyncRoot))
                serverClients.Remove(subclient);
            removeCallbacks(subclient);
            programClients.RemoveClient(subclient);
        }

        public void Dispose()
        {
            // Runs through CheckState, so while suspended the subclients stay until Resume.
            ManyDelta = false;
        }

        public void ReceiveSubstream(bool receiveSubstream)
        {
            // The flag is kept even when no subclients exist and is applied when they are created.
            receiveSubstreamRequired = receiveSubstream;
            CheckState();
        }

        private bool subscribeLogicSuspended;
        private bool stateChanged;

        public void Suspend()
        {
            subscribeLogicSuspended = true;
        }

        public void Resume()
        {
            subscribeLogicSuspended = false;
            if (stateChanged)
                CheckState();
        }
    }
}
