/*
 * Decodes MPEG4 video either frame by frame through pooled sync wrappers or through the base
 * asynchronous path, choosing per packet. While no delta frame has been seen, every packet gets a
 * pooled wrapper queued in arrival order, and getClientWrapper dequeues them in the same order.
 * After a delta frame, packets go through the base path until two I-frames in a row arrive with
 * the source buffer empty. workAsync marks that the queue ran dry in delta mode; the pool is
 * cleared at that moment, and the flag drops once delta mode ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Decoders;
using packetParser;
using Connections;
using vi;

namespace Decoders
{
	public class MPEG4AdaptiveVideoDecoder : MPEG4AsyncVideoDecoder, IDecoder
	{
		private NamedObject очередьДекодируемыхКлиентов_SyncRoot = new NamedObject("MPEG4AsyncIFramePlayerDecoder.очередьДекодируемыхКлиентов_SyncRoot");
		private Queue очередьДекодируемыхКлиентов = new Queue();
		private SyncClientDataMementoWrapperPool wrappersPool = new SyncClientDataMementoWrapperPool();
		private int IFrameSequenceCounter;
		private volatile bool wasDeltaFrame;
		private bool workAsync;

		public MPEG4AdaptiveVideoDecoder(uint port, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher) 
			: base(port, stopedDecodersController, logSystem, memoryWatcher)
		{
		}

		protected override ClientDataMemento acquireClientWrapper(EPacketType packetType, int sourceBufferRemain)
		{
			if (wasDeltaFrame)
			{
				if (packetType == EPacketType.ptPROIFrame)
					++IFrameSequenceCounter;
				else
					IFrameSequenceCounter = 0;
			}
			else
			{
				if (packetType == EPacketType.ptPRODeltaFrame)
					wasDeltaFrame = true;
			}

			if (wasDeltaFrame)
			{
				if (IFrameSequenceCounter < 2)
					return base.acquireClientWrapper(packetType, sourceBufferRemain);

				if (sourceBufferRemain > 0)
					return null;

				wasDeltaFrame = false;
				IFrameSequenceCounter = 0;
			}

			ClientDataMemento wrapper = wrappersPool.Get();
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
			{
				очередьДекодируемыхКлиентов.Enqueue(wrapper);
			}
			return wrapper;
		}

		protected override ClientDataMemento getClientWrapper()
		{
			// prevTimeStamp is zeroed when leaving async mode, so the next frame's time gap is
			// measured from zero.
			if (workAsync)
			{
				if (!wasDeltaFrame)
				{
					workAsync = false;
					prevTimeStamp = 0;
				}
				return base.getClientWrapper();
			}

			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
			{
				if (очередьДекодируемыхКлиентов.Count > 0)
					return (SyncClientDataMemento)очередьДекодируемыхКлиентов.Dequeue();
				if (wasDeltaFrame)
				{
					workAsync = true;
					wrappersPool.Clear();
				}
			}
			return base.getClientWrapper();
		}

		/// <summary>
		/// A wrapper goes back to the pool only outside delta mode and only once its out buffer has
		/// been read.
		/// </summary>
		void IDecoder.Resume(IStreamClient client)
		{
			if (wasDeltaFrame)
				return;

			SyncClientDataMemento wrapper = client as SyncClientDataMemento;
			if ((wrapper != null) && wrapper.OutDecodedBuffer.Readed)
				wrappersPool.Release(wrapper);
		}

		public override void Clear()
		{
			// The pool and the queue are emptied before base.Clear, and prevTimeStamp is reset
			// after it.
			wrappersPool.Clear();
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
			{
				очередьДекодируемыхКлиентов.Clear();
			}
			base.Clear();
			prevTimeStamp = 0;
		}

		public override string ToString() { return "HikVisionAdaptiveVideoDecoder " + Port; }
	}
}
