/*
 * Tests the export writers without a server. The AVI writer is fed frames through a fake
 * videopanel surface that raises its invalidation event on each Draw; the WAV writer gets raw
 * sample buffers; the RAW and H264 writers get TBuffer packets. Each test writes to a unique temp
 * file, reads the bytes back, deletes the file and checks headers, sizes and contents; Log
 * collects the events a writer reports, and Find locates a four-letter chunk id.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using ExportPanel.ExportPanel.Logic;
using Xunit;

namespace Tests
{
    public class ExportTests
    {
        /// <summary>The renderer's virtual surface (a device): frames are handed to the writer as the panel draws them.</summary>
        class Surface : ЗаписьAVI.IVideopanelService
        {
            /// <summary>
            /// Starts true; the AVI test checks it is true again once writing has finished.
            /// </summary>
            public bool EnableWaiting { get; set; } = true;
            public bool UseSystemMemory { get; set; }
            public long VirtualSurfaceTime { get; set; }
            public Size Created;
            /// <summary>
            /// Keeps the size the writer asked for, and destroy resets it to Size.Empty, so the
            /// test can see that начать created the surface.
            /// </summary>
            public void createVirtualSurface(bool forServer, Size resolution) { Created = resolution; }
            public event Action<IntPtr, int> VirtualSurfaceInvalidated;
            public void ResetVirtualSurfaceTime() { }
            public void destroyVirtualSurface() { Created = Size.Empty; }
            /// <summary>
            /// The writer has to have subscribed to VirtualSurfaceInvalidated before Draw is
            /// called, or raising the event throws a NullReferenceException.
            /// </summary>
            public void Draw(long time, IntPtr data, int pitch) { VirtualSurfaceTime = time; VirtualSurfaceInvalidated(data, pitch); }
        }

        static string Temp(string ext) { return Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ext); }

        [Fact]
        public void AviExportWritesAnIndexedFileAt25FramesASecondWithGapsPadded()
        {
            string file = Temp(".avi");
            var surface = new Surface();
            var avi = new ЗаписьAVI(surface);
            // Uses the first installed codec filter, or an empty CodecInfo with a zero handle when
            // there is none, so the test runs either way.
            var codecs = ЗаписьAVI.GetFilters(true);
            avi.начать(file, codecs.Count > 0 ? (CodecInfo)codecs[0] : new CodecInfo("", IntPtr.Zero), new Size(8, 6));
            Assert.Equal(new Size(8, 6), surface.Created);
            // 8 by 6 pixels of 4 bytes each: 192 bytes, with a pitch of 32 per row.
            IntPtr frame = Marshal.AllocHGlobal(8 * 4 * 6);
            try
            {
                Marshal.WriteInt32(frame, 0x00FF0000); // top-left pixel red
                surface.Draw(1000, frame, 8 * 4);
                surface.Draw(1040, frame, 8 * 4);
                surface.Draw(1170, frame, 8 * 4); // a 130 ms gap is filled with repeats
            }
            finally { Marshal.FreeHGlobal(frame); }
            avi.закончить();
            Assert.True(surface.EnableWaiting);

            byte[] b = File.ReadAllBytes(file);
            File.Delete(file);
            Assert.Equal("RIFF", Encoding.ASCII.GetString(b, 0, 4));
            Assert.Equal("AVI ", Encoding.ASCII.GetString(b, 8, 4));
            // The RIFF size counts every byte after its own 8-byte header.
            Assert.Equal(b.Length - 8, BitConverter.ToInt32(b, 4));
            int avih = Find(b, "avih");
            // The avih data starts 8 bytes after its id (id and size); its first field is
            // microseconds per frame, and 40000 µs gives 25 frames a second.
            Assert.Equal(40000, BitConverter.ToInt32(b, avih + 8)); // 25 frames a second
            // Offset 16 of the avih data is the total frame count; offsets 32 and 36 are the width
            // and the height.
            int frames = BitConverter.ToInt32(b, avih + 8 + 16);
            Assert.Equal(avi.FramesWrittenInFileCount, frames);
            Assert.Equal(6, frames); // 1 + 2 + 3: 240 ms of video
            Assert.Equal(8, BitConverter.ToInt32(b, avih + 8 + 32));
            Assert.Equal(6, BitConverter.ToInt32(b, avih + 8 + 36));
            int idx1 = Find(b, "idx1");
            // Each idx1 entry is 16 bytes, so 6 frames give a 96-byte index.
            Assert.Equal(frames * 16, BitConverter.ToInt32(b, idx1 + 4));
            // the first frame's chunk: bottom row first, so the red pixel is in the last row
            int movi = Find(b, "movi");
            // The first entry's offset field (8 bytes into the entry) counts from the position of
            // the "movi" id.
            int chunk = movi + BitConverter.ToInt32(b, idx1 + 8 + 8);
            Assert.Equal("00db", Encoding.ASCII.GetString(b, chunk, 4));
            // Frame data starts after the chunk's 8-byte header; row 5, the last of the six,
            // starts 5 × 8 × 4 = 160 bytes in, because rows are stored bottom-up.
            Assert.Equal(0x00FF0000, BitConverter.ToInt32(b, chunk + 8 + 5 * 8 * 4));
        }

        [Fact]
        public unsafe void WavExportWritesPcmAtTheRateOfTheFirstSound()
        {
            string file = Temp(".wav");
            var wav = new ЗаписьWAV(file);
            byte[] samples = new byte[8000];
            fixed (byte* p = samples)
            {
                wav.PushWave(p, 8000, 0, 8000);
                // The fourth argument differs between the calls (8000, then 16000); the header
                // keeps 8000 from the first, and both buffers still go into the data.
                wav.PushWave(p, 8000, 500, 16000);
            }
            wav.закончить();
            byte[] b = File.ReadAllBytes(file);
            File.Delete(file);
            Assert.Equal("RIFF", Encoding.ASCII.GetString(b, 0, 4));
            Assert.Equal("WAVE", Encoding.ASCII.GetString(b, 8, 4));
            Assert.Equal(b.Length - 8, BitConverter.ToInt32(b, 4));
            // Fixed offsets of the 44-byte PCM header: channels at 22, sample rate at 24, bits per
            // sample at 34, the "data" chunk at 36 with its size at 40.
            Assert.Equal(1, BitConverter.ToInt16(b, 22)); // mono
            Assert.Equal(8000, BitConverter.ToInt32(b, 24));
            Assert.Equal(16, BitConverter.ToInt16(b, 34));
            Assert.Equal("data", Encoding.ASCII.GetString(b, 36, 4));
            int data = BitConverter.ToInt32(b, 40);
            Assert.Equal(16000, data);
            // 16000 bytes of 16-bit mono at 8000 samples a second is exactly one second.
            Assert.Equal(1.0, data / (8000.0 * 2)); // seconds
        }

        class Log : vi.ILogSystem
        {
            public readonly System.Collections.Generic.List<vi.Событие> События = new System.Collections.Generic.List<vi.Событие>();
            public void log_добавитьСобытие(vi.Событие событие) { События.Add(событие); }
            public void logException(Exception e, string actionDescription) { }
        }

        [Fact]
        public void RawExportKeepsTheStreamPacketsAsTheyCameAndLogsAFileItCannotCreate()
        {
            string file = Temp(".raw");
            var log = new Log();
            var raw = new ЗаписьRAW(file, log);
            Assert.True(raw.начать());
            var packet = new Buffers.TBuffer(5, "test");
            Buffer.BlockCopy(new byte[] { 0, 0, 0, 1, 0x67 }, 0, packet.buffer, 0, 5);
            raw.записать(packet);
            raw.записать(packet);
            Assert.True(raw.закончить());
            byte[] b = File.ReadAllBytes(file);
            File.Delete(file);
            // Both packets are written back to back with nothing added between them.
            Assert.Equal(new byte[] { 0, 0, 0, 1, 0x67, 0, 0, 0, 1, 0x67 }, b);
            Assert.Empty(log.События);

            // A path inside a folder that does not exist: начать returns false, and once записать
            // has also been called the log holds exactly one event.
            var bad = new ЗаписьRAW(Path.Combine(Temp(""), "no-such-folder", "x.raw"), log);
            Assert.False(bad.начать());
            bad.записать(packet);
            Assert.Single(log.События);
        }

        [Fact]
        public void H264ExportOfADahuaCameraWhoseSizeChangesGoesOnInTheNextFile()
        {
            // The next file keeps the folder and extension, and "_2" is added to the base name.
            string file = Temp(".264"), next = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + "_2.264");
            Func<packetParser.EPacketType, byte, byte, Buffers.TBuffer> кадр = (тип, ширина, высота) =>
            {
                var b = new Buffers.TBuffer(8, "test") { PacketType = тип };
                b.buffer[6] = ширина; // the size in units of 8 pixels
                b.buffer[7] = высота;
                return b;
            };
            var h264 = new ЗаписьH264(file, new Log());
            Assert.True(h264.начать());
            h264.записать(кадр(packetParser.EPacketType.ptDahuaIFrame, 88, 72));   // 704x576
            h264.записать(кадр(packetParser.EPacketType.ptDahuaIFrame, 44, 36));   // 352x288: a new file
            h264.записать(кадр(packetParser.EPacketType.ptDahuaDeltaFrame, 0, 0));
            Assert.True(h264.закончить());
            byte[] первый = File.ReadAllBytes(file), второй = File.ReadAllBytes(next);
            File.Delete(file);
            File.Delete(next);
            // Each packet is 8 bytes: the first file holds the first I-frame, the second holds the
            // resized I-frame and the delta frame after it.
            Assert.Equal(8, первый.Length);
            Assert.Equal(16, второй.Length); // the I-frame that changed the size and the frame after it
            Assert.Equal(44, второй[6]);
        }

        /// <summary>
        /// Returns the index of the first occurrence of a four-letter id, or -1; i + 4 &lt;= Length
        /// keeps b[i + 3] in range, and an id shorter than four letters throws.
        /// </summary>
        static int Find(byte[] b, string id)
        {
            byte[] f = Encoding.ASCII.GetBytes(id);
            for (int i = 0; i + 4 <= b.Length; i++)
                if (b[i] == f[0] && b[i + 1] == f[1] && b[i + 2] == f[2] && b[i + 3] == f[3]) return i;
            return -1;
        }
    }
}
