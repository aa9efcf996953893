/*
 * Writes 16-bit mono PCM samples into a WAV file through WaveFileWrapper. The file is opened on
 * the first PushWave with that chunk's sample rate, and later chunks are appended as they are.
 * закончить closes the file, and a lock on one shared object serializes opening, writing and
 * closing.
 */
using System;
using System.Runtime.InteropServices;
using SoundHelpers;
using ВидеоКлиент;
using vi;

namespace ExportPanel.ExportPanel.Logic
{
    public unsafe class ЗаписьWAV : IЗаписьWAV
    {       
        public const ushort WAVE_FORMAT_PCM = 1;

        const uint OF_CREATE = 2;

        string имяФайла;

        /// <summary>
        /// Pack = 2 gives the 18-byte layout of the Windows WAVEFORMATEX, which matters because the
        /// struct is passed by pointer as tWAVEFORMATEX.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct WAVEFORMATEX
        {
            public ushort wFormatTag;
            public ushort nChannels;
            public uint nSamplesPerSec;
            public uint nAvgBytesPerSec;
            public ushort nBlockAlign;
            public ushort wBitsPerSample;                           
            public ushort cbSize;
        }        

        WAVEFORMATEX format;
        WaveFileWrapper waveFile;
        NamedObject waveFile_SyncRoot = new NamedObject("waveFile_SyncRoot");
        /// <summary>
        /// Set once the first open succeeds and never reset, so chunks pushed after закончить are
        /// dropped.
        /// </summary>
        bool заголовокЗаписан = false;

        public ЗаписьWAV(string имяФайла) { // 16-bit mono
            this.имяФайла = имяФайла;
            if (String.IsNullOrEmpty(имяФайла)) throw new ArgumentException("Имя файла не задано");
        }

        void начать(uint samplesPerSec) {
            using (var l = TimedLock.Lock(waveFile_SyncRoot)) {  
                waveFile = new WaveFileWrapper();
                format.nChannels = 1;
                format.wBitsPerSample = 16;
                format.nSamplesPerSec = samplesPerSec;
                format.wFormatTag = WAVE_FORMAT_PCM;
                // 16 bits and 1 channel give 2 bytes per sample; at 8000 Hz that is 16000 bytes
                // per second.
                format.nBlockAlign = (ushort)(format.wBitsPerSample * format.nChannels / 8);
                format.nAvgBytesPerSec = format.nSamplesPerSec * format.nBlockAlign;
                format.cbSize = 0;
                try {
                    fixed (WAVEFORMATEX* pFormat = &format) {
                        waveFile.Open(имяФайла, (tWAVEFORMATEX*)pFormat, OF_CREATE);
                    }
                } catch(Exception ex) {
                    // A failed open leaves the header flag unset, so the next PushWave tries to
                    // open the file again.
                    waveFile = null;                    
                    throw new Exception("Ошибка открытия файла \"" + имяФайла + "\" : " + ex.Message, ex);
                }
            }
        }

        public void PushWave(void* data, uint size, uint time, uint samplesPerSec) {
            using (var l = TimedLock.Lock(waveFile_SyncRoot)) {
                if (!заголовокЗаписан) {
                    начать(samplesPerSec);
                    заголовокЗаписан = true;
                }
                if (waveFile == null) return;

                uint realWrited = 0;
                waveFile.Write(size, (byte*)data, ref realWrited);
                // Throws when fewer bytes are stored than were given.
                if (size != realWrited) throw new Exception("Ошибка записи в файл \"" + имяФайла + "\" : записаны не все данные.");
            }
        }

        public void закончить() {
            using (var l = TimedLock.Lock(waveFile_SyncRoot)) {
                // A no-op if the file was never opened or is already closed; the wrapper is
                // dropped even when Close throws.
                if (waveFile == null) return;
                try {
                    waveFile.Close();
                } catch (Exception ex) {
                    throw new Exception("Ошибка закрытия файла \"" + имяФайла + "\" : " + ex.Message, ex);
                } finally {
                    waveFile = null;
                }
            }
        }
    }
}
