/*
 * Matches decoded frames to the clients that submitted them through a FIFO queue. Decode enqueues
 * the client before handing its output buffer to the base decoder. OnDataDecoded takes the oldest
 * client, fills its bitmap buffer with the frame, applies codec settings and the motion graph, and
 * raises OnPacketDecodeCallback. Clear drains the queue, releasing each client's output buffer and
 * unlocking its decoded buffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Connections;
using Codecs;
using vi;

namespace Decoders
{
	public class MPEG4SyncIFrameDecoder : MPEG4DecoderBase
	{
		public event TDecodeList.OnDecodeCallback OnPacketDecodeCallback;
		
		/// <summary>
		/// Guards the client queue, which Decode, OnDataDecoded and Clear all share.
		/// </summary>
		NamedObject очередьДекодируемыхКлиентов_SyncRoot = new NamedObject("MPEG4SyncIFrameDecoder.очередьДекодируемыхКлиентов_SyncRoot");
		Queue очередьДекодируемыхКлиентов = new Queue();

		public MPEG4SyncIFrameDecoder(uint playPort, int SourceBufferSize, ILogSystem logSystem)
			: base(playPort, SourceBufferSize, logSystem)
		{
		}

		public void Decode(TClient client)
		{
			using(vi.TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
			{
				очередьДекодируемыхКлиентов.Enqueue(client);
				// The client is queued before decoding, so a frame reported during this call finds
				// its client.
				Decode(client.OutBuffer.buffer, client.OutBuffer.DataSize);
			}
		}
		
		unsafe protected override void OnDataDecoded(IntPtr pBuf, int nSize, ref ProPlay4Lib.FRAME_INFO pFrameInfo)
		{
			TClient client = null;
			using(vi.TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
			{
				// A frame with no waiting client is dropped.
				if (очередьДекодируемыхКлиентов.Count == 0)
					return;
				
				client = (TClient) очередьДекодируемыхКлиентов.Dequeue();
			}
			
			var bmpBuf = client.InDecodedBuffer.BmpBuf;
			
			try
			{
				// The bitmap buffer is resized to each frame's dimensions before copying. If
				// allocation fails, the event is logged and no callback is raised.
				bmpBuf.SetResolution(pFrameInfo.nWidth, pFrameInfo.nHeight, J_COLOR_SPACE.JCS_YUVH2V2);
			}
			catch (OutOfMemoryException)
			{
				string s = "Ошибка декодирования MPEG4-потока : недостаточно памяти для создания буфера.";
				logSystem.log_добавитьСобытие(new Событие(s, ТипСобытияEnum.ОшибкаВСистеме));
				
				return;
			}
			
			// Pins the buffer so the native copy and the filters can write through a raw pointer.
			fixed(byte* yuvdata = &bmpBuf.data[0])
			{
				TJpeg.j_copy(yuvdata, pBuf.ToPointer(), nSize, 1, 0, 0, 1);
				applyCodecSettings(client, yuvdata, pFrameInfo.nWidth, pFrameInfo.nHeight);
				applyMotionGraph(client, yuvdata, pFrameInfo.nWidth, pFrameInfo.nHeight);
			}
			
			// The sender is null because the decode list substitutes itself when it forwards the
			// event.
			if (OnPacketDecodeCallback != null)
				OnPacketDecodeCallback(null, client);
		}

		public override void Clear()
		{
			using(vi.TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
			{
				while (очередьДекодируемыхКлиентов.Count > 0)
				{
					var client = (TClient) очередьДекодируемыхКлиентов.Dequeue();
					client.OutBuffer.Release("MPEG4SyncIFrameDecoder[" + Port + "].Clear()");
					client.InDecodedBuffer.Locked = false;
				}
				очередьДекодируемыхКлиентов.Clear();
			}
		}

	}
}
