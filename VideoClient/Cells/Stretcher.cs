/*
 * Resizes a raw image with DirectDraw surfaces and writes the result into a caller buffer. The
 * work loads the source into baseSurface, blits it at the new size into middleSurface, copies that
 * into resultSurface, then reads resultSurface into destBuffer. When the panel needs draw-thread
 * invocation, Stretch queues a call to itself on the draw thread and copies its temporary buffer
 * back on success. The three surfaces are cached across calls.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using Codecs;
using commonUtils;
using DirectDrawUtils;
using NLog;

namespace Cells
{
	public class Stretcher : IStretcher
	{
		private readonly TVideoPanel videoPanel;

		private Surface baseSurface;
		private Surface middleSurface;
		private Surface resultSurface;

		private uint errorCounter;

		public Stretcher(TVideoPanel videoPanel)
		{
			this.videoPanel = videoPanel;
		}

		public bool Stretch(int width, int height, int sourcePitch, J_COLOR_SPACE colorSpace, byte[] sourceData,
			int newWidth, int newHeigth, byte[] destBuffer)
		{
			// When invocation is needed but the panel is not running, returns false without
			// queuing work.
			if (videoPanel.DrawThreadNeedInvoke)
			{
				if (videoPanel.State != TVideoPanel.VideoPanelState.Run)
				{
					return false;
				}
				// The draw thread writes into tempBuffer, so destBuffer changes only after a
				// successful call that finished within the wait.
				var tempBuffer = new byte[destBuffer.Length];
				var done = new ManualResetEvent(false);
				var result = false;
				videoPanel.beginInvokeFromDrawThread(
					new StretchHadler((w, h, p, c, s, nw, nh, d) =>
					{
						try
						{
							return result = Stretch(w, h, p, c, s, nw, nh, d);
						}
						finally
						{
							// Signalled in finally, so the waiting caller wakes even if the
							// stretch throws.
							done.Set();
						}
					}),
					new object[] { width, height, sourcePitch, colorSpace, sourceData, newWidth, newHeigth, tempBuffer });
				// Waits at most 500 ms; on timeout or failure false is returned and destBuffer
				// is left untouched.
				if (!done.WaitOne(500) || !result)
				{
					return false;
				}
				Buffer.BlockCopy(tempBuffer, 0, destBuffer, 0, destBuffer.Length);
				return true;
			}

			try
			{
				return stretchInteral(width, height, sourcePitch, sourceData, newWidth, newHeigth, destBuffer, colorSpace);
			}
			catch(Exception)
			{
				return false;
			}
		}

		private bool stretchInteral(int width, int height, int sourcePitch,
			byte[] sourceData, int newWidth, int newHeigth, byte[] destBuffer, J_COLOR_SPACE colorSpace)
		{
			// These four colour spaces set isYuv12, which picks YUV surfaces for every stage and
			// also chooses the output format and pitch.
			var isYuv12 =
				colorSpace == J_COLOR_SPACE.JCS_YUVH2V1 ||
				colorSpace == J_COLOR_SPACE.JCS_YUVH2V2 ||
				colorSpace == J_COLOR_SPACE.JCS_IYUV ||
				colorSpace == J_COLOR_SPACE.JCS_GRAYSCALE;

			checkSurfaceSize(ref baseSurface, width, height, true, isYuv12);
			if (baseSurface == null)
			{
				return false;
			}

			var locked = baseSurface.LockWriteOnly();
			// The unlock and the handle free run on leaving the block even if grabImageData
			// throws; pinning keeps sourceData at a fixed address while its pointer is used.
			using (baseSurface.WhenOutOfScope(surface => surface.Unlock()))
			using (var pinnedArray = GCHandle.Alloc(sourceData, GCHandleType.Pinned).WhenOutOfScope(h => h.Free()))
			{
				var ptr = Marshal.UnsafeAddrOfPinnedArrayElement(sourceData, 0);
				TVideoCell.grabImageData(
					new LockedData(ptr, sourcePitch, width, height),
					colorSpace,
					locked,
					isYuv12,
					false);
			}

			checkSurfaceSize(ref middleSurface, newWidth, newHeigth, true, isYuv12);
			if (middleSurface == null)
			{
				return false;
			}
			// растягиваем на видео памяти
			middleSurface.Draw(new Rectangle(0, 0, newWidth, newHeigth),
				baseSurface, new Rectangle(0, 0, width, height), false);

			// копирование в обычную память
			checkSurfaceSize(ref resultSurface, newWidth, newHeigth, false, isYuv12);
			if (resultSurface == null)
			{
				return false;
			}
			resultSurface.Draw(new Rectangle(0, 0, newWidth, newHeigth),
				middleSurface, new Rectangle(0, 0, newWidth, newHeigth), false);
			var locked2 = resultSurface.LockReadOnly();
			using (resultSurface.WhenOutOfScope(surface => surface.Unlock()))
			using (var pinnedArray = GCHandle.Alloc(destBuffer, GCHandleType.Pinned).WhenOutOfScope(h => h.Free()))
			{
				var ptr2 = Marshal.UnsafeAddrOfPinnedArrayElement(destBuffer, 0);
				// Pitch is newWidth bytes for YUV output and newWidth*4 for RGB32, so newWidth 320
				// gives 320 or 1280.
				var destLock = new LockedData(ptr2, isYuv12 ? newWidth : newWidth*4, newWidth, newHeigth);
				TVideoCell.grabImageData(locked2,
					isYuv12 ? J_COLOR_SPACE.JCS_YUVH2V1 : J_COLOR_SPACE.JCS_RGB32,
					destLock,
					isYuv12,
					false);
			}

			return true;
		}

		/// <summary>
		/// Recreates the surface only when it is missing or smaller in either dimension: a 640×480
		/// surface asked for 800×400 becomes 800×400, while a request for 320×240 reuses it.
		/// Failures bump errorCounter and leave the surface null, which callers check.
		/// </summary>
		private void checkSurfaceSize(ref Surface surface, int width, int height, bool videoMemory, bool yuv)
		{
			if (surface == null || surface.Width < width || surface.Height < height)
			{
				if (surface != null)
				{
					try
					{
						surface.Dispose();
					}
					catch
					{
						errorCounter++;
					}
					surface = null;
				}

				if (videoPanel.DirectDraw != null)
				{
					try
					{
						surface = new Surface(videoPanel.DirectDraw, width, height, ref videoMemory, yuv);
					}
					catch
					{
						errorCounter++;
					}
				}
			}
		}

		private delegate bool StretchHadler(int width, int height, int sourcePitch, J_COLOR_SPACE colorSpace,
			byte[] sourceData, int newWidth, int newHeigth, byte[] dstBuffer);
	}
}
