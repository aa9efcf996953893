using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using packetParser;

namespace Codecs
{
	public partial class CompressionManager
	{
		/// <summary>
		/// The grabbed picture (compressBmp, RGB32) as a JPEG packet for the clients of the
		/// pseudo-server: image header (speed holds the frames a second, time the time index),
		/// then the JPEG. Null when there is nothing to send.
		/// </summary>
		private unsafe TPacket createPacketWithScreenShot(DateTime now, int captureSpeed)
		{
			int width = compressBmp.Width, height = compressBmp.Height;
			if (width == 0 || height == 0 || jpegEncoderInfo == null)
				return null;

			if (jpgStream == null)
				jpgStream = new MemoryStream();
			jpgStream.SetLength(0);
			fixed (byte* p = compressBmp.data)
			using (var bitmap = new Bitmap(width, height, width * 4, PixelFormat.Format32bppRgb, (IntPtr)p))
			using (vi.TimedLock.Lock(jpegEncoder_SyncRoot))
				bitmap.Save(jpgStream, jpegEncoderInfo, jpegEncoderParams);

			int jpegSize = (int)jpgStream.Length;
			TPacket packet = packetPool.acquirePacket(jpegSize);
			if (packet == null)
				return null;
			int header = packetConsts.PHEADERSIZE;
			packet.buffer[header + 6] = (byte)Math.Min(captureSpeed, byte.MaxValue);
			BitConverter.GetBytes((uint)global::Utils.TimeConverter.time2timeIndex(now)).CopyTo(packet.buffer, header + 8);
			Array.Copy(jpgStream.GetBuffer(), 0, packet.buffer, header + packetConsts.PIMAGEHEADERSIZE, jpegSize);
			return packet;
		}
	}
}
