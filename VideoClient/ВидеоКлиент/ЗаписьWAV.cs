/*
 * Writes 16-bit mono PCM audio into a WAV file through SoundHelpers.WaveFileWrapper. The file is
 * opened on the first PushWave call, using the sample rate passed in; later calls append raw
 * bytes. PushWave and закончить share the lock on waveFile_SyncRoot. After закончить the wrapper
 * is null, so further pushes return silently. Open, write and close errors are thrown as
 * exceptions that name the file.
 */
using System;
using vi;

namespace ВидеоКлиент
{
	public class ЗаписьWAV
	{
		unsafe public struct WAVEFORMATEX
		{
			public ushort wFormatTag;
  
			public ushort nChannels;

			public uint nSamplesPerSec;

			public uint nAvgBytesPerSec;

			public ushort nBlockAlign;

			public ushort wBitsPerSample;

			public ushort cbSize;
		}

		public const ushort WAVE_FORMAT_PCM = 1;

		WAVEFORMATEX format;
		SoundHelpers.WaveFileWrapper waveFile;
		string имяФайла;
		bool заголовокЗаписан; // и оно же инициализировано.

		NamedObject waveFile_SyncRoot = new NamedObject("waveFile_SyncRoot");

		public ЗаписьWAV(string имяФайла)
		{
			this.имяФайла = имяФайла;

			if (имяФайла == string.Empty || имяФайла == null)
				throw new ArgumentException("Имя файла не задано");

			format.nChannels = 1;
			format.wBitsPerSample = 16;
			format.nSamplesPerSec = 16000;
			format.wFormatTag = WAVE_FORMAT_PCM;
			// One channel at 16 bits gives 2-byte blocks, so at 16000 Hz that is 32000 bytes per
			// second.
			format.nBlockAlign = (ushort) (format.wBitsPerSample * format.nChannels / 8);
			format.nAvgBytesPerSec = format.nSamplesPerSec*format.nBlockAlign;
			format.cbSize = 0;

			waveFile = new SoundHelpers.WaveFileWrapper();
		}

		unsafe void начать()
		{
			try
			{
				// fixed pins format so the pointer stays valid while Open reads it.
				fixed (WAVEFORMATEX * pwfx = &format)
					waveFile.Open(имяФайла, (SoundHelpers.tWAVEFORMATEX*)(pwfx), 0x00000002);
			}
			catch (Exception e)
			{
				throw new Exception("Ошибка открытия файла \"" + имяФайла + "\" : " + e.Message, e);
			}
		}

		public unsafe void PushWave(void* data, uint size, uint time, uint samplesPerSec)
		{
			using (TimedLock.Lock(waveFile_SyncRoot))
			{
				if (waveFile == null)
					return;

				if (!заголовокЗаписан)
				{
					// The sample rate from the first chunk replaces the constructor's 16000 before
					// the header is written.
					format.nSamplesPerSec = samplesPerSec;
					начать();
					заголовокЗаписан = true;
				}

				uint res = 0;
				waveFile.Write(size, (byte*) data, ref res);
				// Write reports the byte count through res; a short write throws an exception.
				if (size != res)
					throw new Exception("Ошибка записи в файл \"" + имяФайла + "\" : записаны не все данные.");
			}
		}

		public void закончить()
		{
			using (TimedLock.Lock(waveFile_SyncRoot))
			{
				try
				{
					waveFile.Close();
				}
				catch (Exception e)
				{
					throw new Exception("Ошибка закрытия файла \"" + имяФайла + "\" : " + e.Message, e);
				}
				finally
				{
					waveFile = null;
					заголовокЗаписан = false;
				}
			}
		}
	}
}
