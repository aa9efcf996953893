/*
 * Frames from a drawing surface are copied into one bitmap buffer on the caller's thread, and a
 * background thread builds packets from them and hands them to serverClientCommonList. AddFrame
 * and compressProc hand off through readyToGrab and frameGrabbedEvent, so a new frame is dropped
 * until the background thread has taken the previous one. The two TBitmapBuffer objects swap roles
 * on every frame, so the grabbing side and the compressing side never write the same buffer.
 * Packets that NewFrame returns, or that a client has finished sending, go back to packetPool.
 * JpegQuality is applied both to jpegCompressor and to the encoder parameters built by
 * jpegEncoderInfo.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Diagnostics;

using NLog;
using commonUtils;

using packetParser;
using Buffers;
using DirectDrawUtils;
using vi;
using Connections;
using Clients;


namespace Codecs
{
	public partial class CompressionManager: IDisposable
	{
		protected static readonly Logger log = LogManager.GetCurrentClassLogger();
		private ServerClientCommonList serverClientCommonList;
		bool Enabled = true;

		PacketPool packetPool;
		DateTime captureFramesLastMeasuring = DateTime.MinValue;
		int captureSpeed, captureFrames;

		TrackedThread compressThread;
		AutoResetEvent frameGrabbedEvent = new AutoResetEvent(false);
		/// <summary>
		/// Two threads write this flag: AddFrame sets it false after a copy, and compressProc sets
		/// it true after the swap.
		/// </summary>
		volatile bool readyToGrab = true;
		TBitmapBuffer grabingBmp;
		TBitmapBuffer compressBmp;
		vi.ILogSystem logSystem;

		#region jpeg depencies
		#region jpegEncoderInfo
		ImageCodecInfo _jpegEncoderInfo = null;
		System.Drawing.Imaging.Encoder _jpegEncoder = null;
		EncoderParameters jpegEncoderParams = null;
		EncoderParameter _jpegEncoderParam = null;

		vi.NamedObject jpegEncoder_SyncRoot = new vi.NamedObject("jpegEncoder_SyncRoot");

		ImageCodecInfo jpegEncoderInfo
		{
			// The encoder is found by a case-insensitive MIME type match. The early return happens
			// only after a match, so if no encoder matches, the search runs again on every read.
			get {
				if (_jpegEncoderInfo != null)
					return _jpegEncoderInfo;

				foreach (ImageCodecInfo codecInfo in ImageCodecInfo.GetImageEncoders()) {
					if (codecInfo.MimeType.ToUpper() == "IMAGE/JPEG") {
						_jpegEncoderInfo = codecInfo;
						break;
					}
				}

				_jpegEncoder = System.Drawing.Imaging.Encoder.Quality;
				jpegEncoderParams = new EncoderParameters(1);
				// This shares its lock with the JpegQuality setter, so the parameter in slot 0 is
				// not replaced while the setter is swapping it.
				using (var lk = vi.TimedLock.Lock(jpegEncoder_SyncRoot)) {
					_jpegEncoderParam = new EncoderParameter(_jpegEncoder, (long)this.JpegQuality);
					jpegEncoderParams.Param[0] = _jpegEncoderParam;
				}

				return _jpegEncoderInfo;
			}
		}

		int jpegQuality = 75;

		public int JpegQuality {
			get {return jpegQuality;}
			// An unchanged value does nothing. Otherwise the value goes to jpegCompressor. The
			// encoder parameter is rebuilt only if jpegEncoderInfo has already been read; if not,
			// the getter picks up the new value later. For example, setting 90 over 75 disposes
			// the old parameter and puts a new one with 90 into slot 0.
			set {
				if (jpegQuality == value)
					return;
				jpegQuality = value;
				if (jpegCompressor != null)
					jpegCompressor.Quality = jpegQuality;
				using (var lk = vi.TimedLock.Lock(jpegEncoder_SyncRoot)) {
					if (_jpegEncoderInfo == null)
						return;
					if (_jpegEncoderParam != null)
						_jpegEncoderParam.Dispose();
					_jpegEncoderParam = new EncoderParameter(_jpegEncoder, (long)this.JpegQuality);
					jpegEncoderParams.Param[0] = _jpegEncoderParam;
				}
			}
		}

		/// <summary>
		/// _jpegEncoderInfo stays cached; only the parameter objects are disposed.
		/// </summary>
		void destroyJpegEncoderInfo() {
			if (jpegEncoderParams != null) {
				jpegEncoderParams.Dispose();
				jpegEncoderParams = null;
			}
			if (_jpegEncoderParam != null) {
				_jpegEncoderParam.Dispose();
				_jpegEncoderParam = null;
			}
		}
		#endregion jpegEncoderInfo
		MemoryStream jpgStream;
		IJLCompressor jpegCompressor;
		#endregion jpeg depencies

		public CompressionManager(ServerClientCommonList serverClientCommonList, int jpegQuality, vi.ILogSystem logSystem) {
			this.serverClientCommonList = serverClientCommonList;
			this.logSystem = logSystem;
			serverClientCommonList.OnImageSend += serverClientCommonList_OnImageSend;
			packetPool = new PacketPool();

			grabingBmp = new TBitmapBuffer();
			compressBmp = new TBitmapBuffer();

			// The field is set directly, not through the setter, so nothing is pushed to the
			// encoder objects at construction.
			this.jpegQuality = jpegQuality;

			compressThread = new TrackedThread(compressProc, "CompressionManager", ThreadPriority.Normal);
			compressThread.Start();
		}

		/// <summary>
		/// Enabled is cleared and the event is signalled so that compressProc wakes from WaitOne
		/// and leaves its loop. The join waits at most 200 ms before the shared objects are
		/// released.
		/// </summary>
		public void Dispose() {
			Enabled = false;
			frameGrabbedEvent.Set();
			compressThread.Join(200);
			
			serverClientCommonList.OnImageSend -= serverClientCommonList_OnImageSend;
			destroyJpegEncoderInfo();
			if (jpegCompressor != null) {
				jpegCompressor.Dispose();
				jpegCompressor = null;
			}
			packetPool.Dispose();
			
			frameGrabbedEvent.Close();
		}
		
		/// <summary>
		/// A resolution or lock failure drops the frame silently. Each row copied is Width*4 bytes,
		/// and data.Pitch is passed as the source row stride.
		/// </summary>
		public unsafe void AddFrame(DirectDrawUtils.Surface virtualSurface, Size virtualSurfaceSize) {
			if (!readyToGrab)
				return;
			
			LockedData data;
			try {
				grabingBmp.SetResolution(virtualSurfaceSize.Width, virtualSurfaceSize.Height, J_COLOR_SPACE.JCS_RGB);
				data = virtualSurface.LockReadOnly();
			} catch {
				return;
			}
			
			fixed (byte* p_data = grabingBmp.data)
				TJpeg.j_copy(p_data, data.Data.ToPointer(), virtualSurface.Width*4, virtualSurface.Height, grabingBmp.Width*4, data.Pitch, 1);

			// The surface is unlocked before the compress thread is woken.
			virtualSurface.Unlock();
			
			readyToGrab = false; // запрет повторных попыток граббинга до окончания компресии
			frameGrabbedEvent.Set();
		}

		private void compressProc(InvokationList invokationList) {
			if (!Enabled)
				return;

			while(true) {
				invokationList.Process();
				// Queued invocations run before each wait, so they are handled only once a frame
				// or Dispose signals the event.
				frameGrabbedEvent.WaitOne();
				if (!Enabled)
					break;
				
				// замена ссылок с сохранением владельцев
				var emp = compressBmp;
				compressBmp = grabingBmp;
				grabingBmp = emp;
				// This is set only after the swap, so AddFrame writes into the former compressBmp
				// while this thread works on the fresh frame.
				readyToGrab = true;
				
				DateTime now = DateTime.Now;
				
				double mesuring_time = now.Subtract(captureFramesLastMeasuring).TotalMilliseconds;
				// The rate counts the frames in a window longer than 1000 ms. For example, 25
				// frames over 1250 ms gives 25/1.25 = 20. On the first frame the window starts at
				// DateTime.MinValue, so captureSpeed becomes 0 and a new window begins.
				if (mesuring_time > 1000) {
					captureSpeed = (int)(captureFrames / (mesuring_time/1000));
					captureFramesLastMeasuring = now;
					captureFrames = 0;
				}
				captureFrames++;
				
				TPacket sendPacket = createPacketWithScreenShot(now, captureSpeed);

				if (sendPacket != null) {
					// NewFrame may hand back a packet it no longer needs, and that packet is
					// returned to the pool.
					var releasePacket = serverClientCommonList.NewFrame(sendPacket, now);
					if (releasePacket != null)
						packetPool.releasePacket(releasePacket);
				}
			}
		}

		void serverClientCommonList_OnImageSend(TTCPClient client, TPacket SendedPacket) {
			// Once a client has sent an image, its previous packet is released and returned to the
			// pool.
			if (client.prevSendedPacket != null) {
				client.prevSendedPacket.Release();
				packetPool.releasePacket(client.prevSendedPacket);
			}
		}

	}
}
