/*
 * Writes a stream of video packets to a file, putting a header that carries the frame resolution
 * before the frame data. записать drops packets until a key frame has been seen in the current
 * file, and rewrites the header whenever a key frame's resolution changes. Once the size cap would
 * be passed, it rolls over to a numbered file, but only at a VideoI packet. начать must be called
 * before writing. закончить, or any header or write error, leaves fileStream null, so later writes
 * are ignored; errors are logged, not thrown.
 */
using System;
using System.IO;
using vi;
using Decoders;

namespace ВидеоКлиент
{
	/// <summary>
	/// Пишет IFrame-ы и PFrame-ы в файл.
	/// </summary>
	public class ЗаписьH264
	{
		const ulong МБ = 1048576;  // 1024*1024
		/// <summary>
		/// The check comes before each packet, but rollover waits for a VideoI packet, so P frames
		/// keep being appended past the cap.
		/// </summary>
		const ulong МаксимальныйРазмерФайла = 679477248; // 648 МБ

		private ILogSystem logSystem;
		string имяФайла;
		FileStream fileStream;
		/// <summary>
		/// This is the suffix for the next rollover file; it starts at 2 because the first file
		/// uses the plain name.
		/// </summary>
		int индексФайла = 2;
		ulong bytesWrited = 0;
		bool былIFrame = false;
		/// <summary>
		/// The -1 values never match a real resolution, so the first key frame always gets a header
		/// before its data.
		/// </summary>
		int prevIFrameHeight = -1;
		int prevIFrameWidth = -1;

		public ЗаписьH264(string имяФайла, ILogSystem logSystem)
		{
			this.имяФайла = имяФайла;
			this.logSystem = logSystem;
		}

		bool переходНаНовыйФайл()
		{
			закончить();

			string dir = Path.GetDirectoryName(имяФайла);
			string name = Path.GetFileNameWithoutExtension(имяФайла);
			string ext = Path.GetExtension(имяФайла);

			// For example, cam.h264 becomes cam_2.h264. The index grows only after a successful
			// create, so a failed create reuses the same name next time.
			string newFilename = Path.Combine(dir, name + '_' + индексФайла + ext);
			if (!начать(newFilename))
				return false;

			индексФайла++;

			return true;
		}

		bool записатьЗаголовок(int width, int height)
		{
			try
			{
				// Cloning leaves the shared template unchanged. Width and height are stored
				// little-endian in two bytes each: width 704 (0x2C0) gives bytes 0xC0 and 0x02.
				byte[] headerWithResolution = (byte[]) ProPlay4Lib.header.Clone();
				headerWithResolution[ProPlay4Lib.ResolutionOffsetInHeader] = (byte) (width & 255);
				headerWithResolution[ProPlay4Lib.ResolutionOffsetInHeader + 1] = (byte) ((width >> 8) & (255));
				headerWithResolution[ProPlay4Lib.ResolutionOffsetInHeader + 2] = (byte) (height & 255);
				headerWithResolution[ProPlay4Lib.ResolutionOffsetInHeader + 3] = (byte) ((height >> 8) & (255));
				fileStream.Write(headerWithResolution,0,headerWithResolution.Length);
				bytesWrited = (ulong) headerWithResolution.Length;
			}
			catch (Exception e)
			{
				string message = "Ошибка записи заголовка файла \"" + имяФайла + "\" : " + e.Message;
				logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Error));	
				закончить();			
				return false;
			}
			return true;
		}

		public void записать(Buffers.TBuffer buffer)
		{
			if (fileStream == null)
				return;

			if ((ulong)((long)bytesWrited + buffer.DataSize) > МаксимальныйРазмерФайла)
			{
				if (buffer.PacketType == packetParser.EPacketType.VideoI)
				{
					if (!переходНаНовыйФайл())
						return;
				}
			}

			// A VideoP that arrives before any key frame in this file is handled as one.
			// извлечьРазрешение then returns 0 by 0 for it.
			bool этоIFrame = buffer.PacketType == packetParser.EPacketType.VideoI || (buffer.PacketType == packetParser.EPacketType.VideoP && !былIFrame);

			if (этоIFrame)
			{
				int width;
				int height;
				извлечьРазрешение(buffer, out width, out height);
				if (prevIFrameHeight != height || prevIFrameWidth != width)
				{
					if (!записатьЗаголовок(width, height))
						return;
					prevIFrameHeight = height;
					prevIFrameWidth = width;
				}
				былIFrame = true;
			}
			else
			{
				// Non-key frames that come before the first key frame are dropped.
				if (!былIFrame)
					return;
			}

			try
			{
				fileStream.Write(buffer.buffer, 0, buffer.DataSize);
				bytesWrited += (ulong) buffer.DataSize;
			}
			catch (Exception e)
			{
				string message = "Ошибка записи файла \"" + имяФайла + "\" : " + e.Message;
				logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Error));
				закончить();
			}
		}

		public bool начать()
		{
			if (fileStream != null)
				закончить();

			return начать(имяФайла);
		}

		bool начать(string имяФайла)
		{
			bytesWrited = 0;
			былIFrame = false;
			// Resetting the resolution to -1 forces a fresh header at the start of every new file.
			prevIFrameHeight = prevIFrameWidth = -1;

			try
			{
				fileStream = File.Create(имяФайла);
			}
			catch (Exception e)
			{
				string message = "Ошибка создания файла \"" + имяФайла + "\" : " + e.Message;
				logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Error));
				return false;
			}
			return true;
		}

		public bool закончить()
		{
			if (fileStream == null)
				return true;

			try
			{
				fileStream.Close();
			}
			catch (Exception e)
			{
				string message = "Ошибка закрытия файла \"" + имяФайла + "\" : " + e.Message;
				logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Error));
				return false;
			}
			finally
			{
				// These are cleared even when Close throws, so the writer always ends up closed.
				fileStream = null;
				былIFrame = false;
			}

			return true;
		}


		/// <summary>
		/// Example: if the low bits of byte 21 are 2, the width is 704. Byte 22 = 64 is
		/// non-negative, so the PAL branch gives colh = 2 and height 576. Byte 22 = 0xE0 reads as
		/// -32, so the NTSC branch gives colh = 2 and height 480. Non-VideoI packets yield 0 by 0.
		/// </summary>
		void извлечьРазрешение(Buffers.TBuffer buffer, out int width, out int height)
		{
			if (buffer.PacketType != packetParser.EPacketType.VideoI)
			{
				width = 0;
				height = 0;
				return;
			}

			// Извлекаем ширину
			int w = buffer.buffer[21] & 3; // два младших бита - это ширину кадра (352 * w)

			width = 352 * w;

			int h = 0; // высота кадра
			int colh = 0; // количество рядов мультипликации

			sbyte colw = (sbyte)(buffer.buffer[22]);
			if (colw < 0)
			{ /* NTSC */
				h = 240;
				colh = -colw/16;
			}
			else
			{ /* PAL */
				h = 288;
				colh = colw/32;
			}

			height = h * colh;
		}
	}
}
