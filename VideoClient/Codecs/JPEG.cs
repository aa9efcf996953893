/*
 * Wraps native jpeglib.dll routines for JPEG decoding and for pixel-format conversion. TJpeg owns
 * one native decompression state, which its constructor creates and Dispose frees once. Decode
 * fills that state with pinned pointers to the compressed data, the optional motion graph, the
 * target bitmap and the histogram, under a lock, and has the library write YUV H2V2 output into
 * the bitmap. YUV2ColorConverter offers conversions both as native calls and as managed loops that
 * read and write unmanaged memory byte by byte through Marshal. The loops produce 4-byte B, G, R,
 * alpha pixels or planar YUV with chroma halved both ways.
 */
namespace Codecs
{
	using System;
	using System.Diagnostics;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Threading;
	using System.Drawing.Imaging;
	using System.Drawing;
	using Buffers;
	using vi;
	
	public class TJpeg : IDisposable
	{
		[DllImport("jpeglib.dll")]
		internal unsafe static extern int j_create(ref decompress_struct my_info);

		[DllImport("jpeglib.dll")]
		internal unsafe static extern int j_free(ref decompress_struct my_info);

		[DllImport("jpeglib.dll")]
		private unsafe extern static int j_header(ref decompress_struct my_info);

		[DllImport("jpeglib.dll")]
		private unsafe static extern int j_motionGraph(ref decompress_struct my_info);

		[DllImport("jpeglib.dll")]
		private unsafe static extern int j_output(ref decompress_struct my_info);

		[DllImport("jpeglib.dll")]
		public unsafe static extern int j_copy(void* outbuf, void* inbuf, int bytes_in_row, int rows, int pitch_out,
			int pitch_in, int scalefator);

		[DllImport("jpeglib.dll")]
		public static extern int j_copy(IntPtr outbuf, IntPtr inbuf, int bytes_in_row, int rows, int pitch_out,
			int pitch_in, int scalefator);

		/// <summary>
		/// Copies bytes as one row.
		/// </summary>
		public unsafe static int j_copy(void* outbuf, void* inbuf, int bytes)
		{
			// A single row of bytes: pitches are unused and the scale factor is 1.
			return j_copy(outbuf, inbuf, bytes, 1, 0, 0, 1);
		}

		[DllImport("jpeglib.dll")]
		internal unsafe static extern int j_yuv_output(IntPtr input_buf, IntPtr output_buf, int use_width,
			int use_height, int real_height, int inpitch, int outpitch, int scalefactor);
		
		[DllImport("jpeglib.dll")]
		internal unsafe static extern int j_yuv_output_invC(IntPtr input_buf, IntPtr output_buf, int width,
			int height, int inpitch, int outpitch, int scalefactor);

        [DllImport("jpeglib.dll")]
		internal unsafe static extern int j_yuv_output_h2v1(
			IntPtr input_buf,
			IntPtr output_buf,
			int width,
			int height,
			int inpitch,
			int outpitch);
		
		[DllImport("jpeglib.dll")]
		internal unsafe static extern int j_gray_output(
			IntPtr input_buf,
			IntPtr output_buf,
			int width,
			int height,
			int inpitch,
			int outpitch);
			
		[DllImport("jpeglib.dll")]
		public static extern int j_fill(IntPtr destBase, int destOffset, int count, byte value);
		[DllImport("jpeglib.dll")]
		public unsafe static extern int j_fill(void* destBase, int destOffset, int count, byte value);

		[DllImport("jpeglib.dll")]
		public static extern int j_yuv_invert(IntPtr input_buf, int width, int height, int inpitch);
		
		[DllImport("jpeglib.dll")]
		public static extern void j_copy_h2v2_and_swap_CrCb(IntPtr outbuf, IntPtr inbuf, int width, int height, int pitch_out, int pitch_in);
		
		static byte GetCPUInfo()
		{
			return (byte) 1;
		}

		private readonly NamedObject                       SyncRoot = new
			NamedObject("Jpeg.SyncRoot");
		/// <summary>
		/// Native decoder state shared by all calls on this instance. It holds raw pointers that
		/// are valid only inside the fixed blocks of Decode.
		/// </summary>
		decompress_struct my_info;

		public bool ColorOutput;
		
		/// <summary>
		/// Size of the last frame applied to a bitmap, starting at 768x576; a frame of a different
		/// size triggers SetResolution.
		/// </summary>
		Rectangle rect;

		ILogSystem logSystem;
        MemoryWatcher memoryWatcher;

		public TJpeg(ILogSystem logSystem, MemoryWatcher memoryWatcher)
		{
			this.logSystem = logSystem;
			this.memoryWatcher = memoryWatcher;
			ColorOutput = true;
			
			rect = new Rectangle(0, 0, 768, 576);
			j_create(ref my_info);
		}

		bool disposed;

		public unsafe void Decode(byte[] data, int datasize, TBitmapBuffer InBmp, ICodecSetting codecSetting)
			{
            byte[] motionGraphData;
            // The motion graph is taken and cleared under the setting's own lock, so each graph is
            // passed to the decoder once.
            using(TimedLock.Lock(codecSetting.MotionGraph_SyncRoot))
            {
				motionGraphData = codecSetting.MotionGraph;
				if (motionGraphData != null)
				{
					codecSetting.MotionGraph = null;
				}
            }

			// Serializes use of my_info, whose fields are overwritten on every call.
			using(TimedLock.Lock(SyncRoot))
			{
				if (motionGraphData != null)
				{
					fixed (byte* motionGraph = motionGraphData)
					{
						// The pointer stays pinned only inside this block, so the native call must
						// be made here.
						my_info.motionGraph = motionGraph;
						j_motionGraph(ref my_info);
					}
				}

			int width, height;

			fixed (byte* p_data = data)
				{
					my_info.input_buf = p_data;
					my_info.datasize = datasize;

					#region Decoding

					// A negative result means no JPEG header was found; the method returns and
					// leaves the bitmap untouched.
					if (j_header(ref my_info) < 0)
					{
						// Oops! Header not found
						return;
					}
					else
					{
						width = my_info.image_width;
						height = my_info.image_height;
						if (rect.Width != width
							|| rect.Height != height
						)
						{
							try
							{
								// rect is updated only after SetResolution succeeds, so a failed
								// resize is retried on the next frame of that size.
								InBmp.SetResolution(width, height, my_info.jpeg_color_space);
								rect.Width = width;
								rect.Height = height;
							} catch(OutOfMemoryException)
							{
                                memoryWatcher.OnOutOfMemoryException();
								string msg = "Ошибка декодирования JPEG-потока : недостаточно памяти для создания буфера.";
								logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
								return;
							}
						}

						fixed (byte* p_bits = InBmp.data)
							{
								my_info.output_buf = p_bits;
								my_info.out_color_space = J_COLOR_SPACE.JCS_YUVH2V2;

								my_info.brightness = codecSetting.Brightness;

								my_info.contrast = codecSetting.Contrast;

								// A gamma of 0 is treated as unset and replaced by 1.0.
								if (codecSetting.Gamma != 0)
								{
									my_info.output_gamma = codecSetting.Gamma;
								}
								else
								{
									my_info.output_gamma = 1.0;
								}

								// The histogram array is pinned for j_output; without one, a null
								// pointer is passed.
								if (codecSetting.Gistogram != null)
								{
									fixed (int* p_gist = codecSetting.Gistogram)
									{
										my_info.gistogram = p_gist;
										j_output(ref my_info);
									}
								}
								else
								{
									my_info.gistogram = null;
									j_output(ref my_info);
								}
							}
					}

					#endregion
				}
			}
		}


		public void Dispose()
		{
			// The flag makes j_free run once even if Dispose is called again.
			if (!disposed)
			{
				j_free(ref my_info);
				disposed = true;
			}
		}
	}

	[ComVisible(true)]
	public class YUV2ColorConverter
	{
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public static void ConvertH2V2(IntPtr data, int use_width, int use_height, int real_height,
			int inpitch, IntPtr outptr, int outpitch, int scalefactor)
		{
			TJpeg.j_yuv_output(data, outptr,
				use_width,
				use_height,
				real_height,
				inpitch,
				outpitch,
				scalefactor);
		}

		public static void ConvertH2V2Safe(IntPtr data, int use_width, int use_height, int real_height,
			int inpitch, IntPtr outptr, int outpitch, int scalefactor)
		{
			// Planar layout: the luma plane is real_height rows of inpitch bytes, and each chroma
			// plane is a quarter of that, placed one after the other.
			IntPtr inU = data + real_height * inpitch;
			IntPtr inV = inU + real_height * inpitch/4;
			ConvertH2V2Safe(data, inV, inU, use_width, use_height, inpitch, outptr, outpitch);
		}


		public static void ConvertH2V2Safe(
			IntPtr inY,
			IntPtr inU,
			IntPtr inV,
			int use_width,
			int use_height,
			int inpitch,
			IntPtr outptr,
			int outpitch,
			byte alphaValue = 0
		)
		{
			for (int y = 0; y < use_height; y++)
			{
				int out_offset = y*outpitch;
				for (int x = 0; x < use_width; x++)
				{

					byte Y = Marshal.ReadByte(inY, y * inpitch + x);
					// Chroma is halved in both directions: rows use half the pitch and pixel (x,
					// y) reads chroma entry (y/2, x/2). For inpitch 640 and pixel (5, 3), the
					// index is 1*640/2 + 2 = 322.
					byte U = Marshal.ReadByte(inU, y/2 * inpitch/2 + x/2);
					byte V = Marshal.ReadByte(inV, y/2 * inpitch/2 + x/2);

					byte R, G, B;
					DirectDrawUtils.Surface.YUVToRGB(Y, U, V, out R, out G, out B);

					// Each output pixel is 4 bytes in B, G, R, alpha order, and every row starts
					// at y*outpitch.
					Marshal.WriteByte(outptr, out_offset++, B);
					Marshal.WriteByte(outptr, out_offset++, G);
					Marshal.WriteByte(outptr, out_offset++, R);
					Marshal.WriteByte(outptr, out_offset++, alphaValue);
				}
			}
		}

		public static void ConvertIYUV(IntPtr data, int width, int height, int inpitch, IntPtr outptr, int outpitch,
		                               int scalefactor)
		{
			TJpeg.j_yuv_output_invC(data, outptr, width, height, inpitch, outpitch, scalefactor);
		}

		public static void ConvertIYUVSafe(IntPtr data, int width, int height, int inpitch, IntPtr outptr, int outpitch) 
		{
			IntPtr inU = data + height * inpitch;
			IntPtr inV = inU + height * inpitch / 4;

			for (int y = 0; y < height; y++)
			{
				int out_offset = y * outpitch;
				for (int x = 0; x < width; x++)
				{
					byte Y = Marshal.ReadByte(data, y * inpitch + x);
					// U is read from the second plane and V from the first, and each is inverted
					// around 255 (200 becomes 55) before conversion.
					byte U = Marshal.ReadByte(inV, y/2 * inpitch/2 + x/2);
					byte V = Marshal.ReadByte(inU, y/2 * inpitch/2 + x/2);

					U = (byte)(255 - U);
					V = (byte)(255 - V);

					byte R, G, B;
					DirectDrawUtils.Surface.YUVToRGB(Y, U, V, out R, out G, out B);
					Marshal.WriteByte(outptr, out_offset++, B);
					Marshal.WriteByte(outptr, out_offset++, G);
					Marshal.WriteByte(outptr, out_offset++, R);
					Marshal.WriteByte(outptr, out_offset++, 0);
				}
			}
		}

		public static void ConvertGrayscale(IntPtr data, int width, int height, int inpitch, IntPtr outptr, int outpitch)
		{
			TJpeg.j_gray_output(data, outptr, width, height, inpitch, outpitch);
		}

        public static void ConvertH2V1(IntPtr data, int width, int height, int inpitch, IntPtr outptr, int outpitch)
        {
            TJpeg.j_yuv_output_h2v1(data, outptr, width, height, inpitch, outpitch);
        }

		/// <summary>
		/// In H2V1 the chroma is halved only horizontally, so the chroma row index is y itself, not
		/// y/2. Each chroma plane therefore holds height*pitch/2 bytes.
		/// </summary>
		public static void ConvertH2V1Safe(IntPtr data, int width, int height, int inpitch, IntPtr outptr, int outpitch)
		{
			IntPtr inU = data + height * inpitch;
			IntPtr inV = inU + height * inpitch / 2;
			for (int y = 0; y < height; y++)
			{
				int out_offset = y * outpitch;

				for (int x = 0; x < width; x++)
				{
					byte Y = Marshal.ReadByte(data, y * inpitch + x);
					byte U = Marshal.ReadByte(inV, y * inpitch / 2 + x / 2);
					byte V = Marshal.ReadByte(inU, y * inpitch / 2 + x / 2);

					byte R, G, B;
					DirectDrawUtils.Surface.YUVToRGB(Y, U, V, out R, out G, out B);
					Marshal.WriteByte(outptr, out_offset++, B);
					Marshal.WriteByte(outptr, out_offset++, G);
					Marshal.WriteByte(outptr, out_offset++, R);
					Marshal.WriteByte(outptr, out_offset++, 0);
				}
			}
		}


		/// <summary>
		/// Source pixels are 4 bytes with the colour in bytes 1 to 3, the layout RGB24ToRGB32
		/// writes. Luma uses the BT.601 studio-range weights, so white 255,255,255 gives
		/// 859*255/1000 + 16 = 235.
		/// </summary>
		public static void RGBToGrayscale(IntPtr sourceData, int width, int height, int sourcePitch, IntPtr destData, int destPitch)
		{
			IntPtr iPtr = sourceData;
			IntPtr dPtr = destData;

			for (int j = 0; j < height; j++)
			{
				for (int i = 0; i < width; i++)
				{
					byte R = Marshal.ReadByte(iPtr, i*4 + 1);
					byte G = Marshal.ReadByte(iPtr, i*4 + 2);
					byte B = Marshal.ReadByte(iPtr, i*4 + 3);
					byte Y = (byte)Math.Min((257*R + 504*G + 98*B)/1000 + 16, 255);
					Marshal.WriteByte(dPtr, i, Y);
				}
				iPtr = iPtr + sourcePitch;
				dPtr = dPtr + destPitch;
			}
		}
        
        /// <summary>
        /// Compiled in only when YUVCONVERTERLOG is defined.
        /// </summary>
        [Conditional("YUVCONVERTERLOG")]
        internal static void log_Debug(string msg)
        {
            log.Debug(msg);
        }
        public static void RGB24ToRGB32(IntPtr sourceData, int width, int height, int sourcePitch, IntPtr destData, int destPitch)
		{
			IntPtr iPtr = sourceData;
			IntPtr dPtr = destData;

			for (int j = 0; j < height; j++)
			{
				for (int i = 0; i < width; i++)
				{
					byte R = Marshal.ReadByte(iPtr, i*3);
					byte G = Marshal.ReadByte(iPtr, i*3 + 1);
					byte B = Marshal.ReadByte(iPtr, i*3 + 2);
					// Byte 0 of each output pixel is 0, followed by R, G and B in source order.
					Marshal.WriteByte(dPtr, i*4, 0);
					Marshal.WriteByte(dPtr, i*4 + 1, R);
					Marshal.WriteByte(dPtr, i*4 + 2, G);
					Marshal.WriteByte(dPtr, i*4 + 3, B);
				}
				iPtr = iPtr + sourcePitch;
				dPtr = dPtr + destPitch;
			}
		}

		/// <summary>
		/// Writes planar YUV with a full-size Y plane followed by U and V planes a quarter of its
		/// size. Chroma is taken only from even rows, and since pixels 2k and 2k+1 both write entry
		/// k, the odd pixel's value is the one that remains.
		/// </summary>
		public static void RGB24ToYUV(IntPtr sourceData, int width, int height, int sourcePitch, IntPtr destData, int destPitch)
		{
			IntPtr iPtr = sourceData;
			IntPtr dPtr = destData;
			IntPtr uPtr = destData + height*destPitch;
			IntPtr vPtr = destData + height*destPitch + height*destPitch/4;

			for (int j = 0; j < height; j++)
			{
				for (int i = 0; i < width; i++)
				{
					byte R = Marshal.ReadByte(iPtr, i*3);
					byte G = Marshal.ReadByte(iPtr, i*3 + 1);
					byte B = Marshal.ReadByte(iPtr, i*3 + 2);

					byte Y, U, V;

					DirectDrawUtils.Surface.RGBToYUV(R, G, B, out Y, out U, out V);

					Marshal.WriteByte(dPtr, i, Y);

					if (j%2 == 0)
					{
						Marshal.WriteByte(uPtr, i/2, U);
						Marshal.WriteByte(vPtr, i/2, V);
					}

				}
				iPtr = iPtr + sourcePitch;
				dPtr = dPtr + destPitch;
				// Chroma pointers move by half a pitch once per pair of rows, after the even row
				// has been written.
				if (j%2 == 0)
				{
					uPtr = uPtr + destPitch/2;
					vPtr = vPtr + destPitch/2;
				}
			}
		}

		/// <summary>
		/// Same plane layout and chroma subsampling as RGB24ToYUV, but it reads 4-byte source
		/// pixels with the colour in bytes 1 to 3.
		/// </summary>
		public static void RGB32ToYUV(IntPtr sourceData, int width, int height, int sourcePitch, IntPtr destData, int destPitch)
		{
			IntPtr iPtr = sourceData;
			IntPtr dPtr = destData;
			IntPtr uPtr = destData + height * destPitch;
			IntPtr vPtr = destData + height * destPitch + height * destPitch / 4;

			for (int j = 0; j < height; j++)
			{
				for (int i = 0; i < width; i++)
				{
					byte R = Marshal.ReadByte(iPtr, i * 4 + 1);
					byte G = Marshal.ReadByte(iPtr, i * 4 + 2);
					byte B = Marshal.ReadByte(iPtr, i * 4 + 3);

					byte Y, U, V;

					DirectDrawUtils.Surface.RGBToYUV(R, G, B, out Y, out U, out V);

					Marshal.WriteByte(dPtr, i, Y);

					if (j % 2 == 0)
					{
						Marshal.WriteByte(uPtr, i / 2, U);
						Marshal.WriteByte(vPtr, i / 2, V);
					}

				}
				iPtr = iPtr + sourcePitch;
				dPtr = dPtr + destPitch;
				if (j % 2 == 0)
				{
					uPtr = uPtr + destPitch / 2;
					vPtr = vPtr + destPitch / 2;
				}
			}
		}
	}

}
