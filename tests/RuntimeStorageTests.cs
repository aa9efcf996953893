/*
 * Round trips of the local storage: frames built by frame() go through a StorageWriter into a
 * temporary folder and are read back, either through the client's storage manager and player or
 * directly through a FolderStorageReader or a StoragePlayer. Each test first loads the wire
 * constants from Block, because frame() and the writer depend on packetConsts, and the class joins
 * the "packetConsts" collection so no other test changes them meanwhile. Every test works in its
 * own folder named with a fresh GUID and deletes it in finally, ignoring an IOException. Messages
 * of the writer and reader are gathered by a Журнал, and failing waits print them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Buffers;
using Clients;
using Connections;
using Domination.Net;
using packetParser;
using vi;
using ВидеоКлиент;
using ВидеоКлиент.Логика;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Convertors;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The local storage: what the storage writer writes into a folder comes back through the
    /// client's storage (a folder attached as ХранилищеИзПапки, its reader and player).
    /// </summary>
    [Collection("packetConsts")]
    public class RuntimeStorageTests
    {
        /// <summary>
        /// Constant block handed to packetConsts.Deserialize before any frame is built; its bytes
        /// are the same as RuntimeTests.Block, so both classes load one set of constants whichever
        /// runs first.
        /// </summary>
        private static readonly byte[] Block =
        {
            0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88,
            16, 0, 0, 0, 12, 0, 0, 0, 0, 0, 8, 0,
        };

        /// <summary>
        /// Listener the storage calls with each played frame; it keeps the camera, the time and a
        /// copy of the payload.
        /// </summary>
        private class Collector : OnImageListener
        {
            public readonly List<Tuple<int, uint, byte[]>> Frames = new List<Tuple<int, uint, byte[]>>();

            public void OnImage(TClient sender, TBuffer buffer)
            {
                // Adds are locked so that calls from another thread don't interleave, and only the
                // first DataSize bytes are copied because only they belong to the frame.
                lock (Frames)
                    Frames.Add(Tuple.Create((int)buffer.ImageHeader.source, buffer.ImageHeader.time, buffer.buffer.Take(buffer.DataSize).ToArray()));
            }
        }

        /// <summary>
        /// Builds a JPEG packet in the layout the writer reads: the magic at offset 0, the packet
        /// type at 8 and the size (image header plus payload) at 12 of the packet header; the
        /// camera in byte 4 and the time at offset 8 of the image header. For a 3-byte payload the
        /// size field is PIMAGEHEADERSIZE + 3, which is 15 with the constants of Block.
        /// </summary>
        internal static TBuffer frame(int camera, uint time, byte[] data)
        {
            var buffer = new TBuffer("storage test");
            packetConsts.magic.CopyTo(buffer.pheader, 0);
            BitConverter.GetBytes((int)EPacketType.ptJpeg).CopyTo(buffer.pheader, 8);
            BitConverter.GetBytes(packetConsts.PIMAGEHEADERSIZE + data.Length).CopyTo(buffer.pheader, 12);
            buffer.pimageheader[4] = (byte)camera;
            BitConverter.GetBytes(time).CopyTo(buffer.pimageheader, 8);
            // PacketType and DataSize are set on the buffer object as well as in the raw header
            // bytes.
            buffer.PacketType = EPacketType.ptJpeg;
            buffer.DataSize = data.Length;
            data.CopyTo(buffer.buffer, 0);
            return buffer;
        }

        [Fact]
        public void FragmentWrittenToAStorageFolderIsPlayedBackByTheClientsStorage()
        {
            // The constants must be loaded before frame() reads packetConsts.magic and the header
            // sizes.
            packetConsts.Deserialize(Block);
            var folder = Path.Combine(Path.GetTempPath(), "storage-test-" + Guid.NewGuid().ToString("N"));
            var log = new List<string>();
            var журнал = new Журнал(log);
            var date = new DateTime(2026, 3, 14, 10, 0, 0);
            // t0 is the time index of the start; the frames below are stamped t0 + second.
            uint t0 = (uint)ВремяConverter.time2timeIndex(date);
            try
            {
                // ten seconds of two cameras, in segments of five seconds (the export's writer)
                var writer = new StorageWriter(new PathString(folder), журнал, 5);
                // Twenty frames: for each second 0..9, one of camera 0 and one of camera 1, each
                // carrying its camera, its second and 0xAB so that it can be told apart on
                // playback.
                for (uint s = 0; s < 10; s++)
                    for (int camera = 0; camera < 2; camera++)
                        Assert.True(writer.Write(frame(camera, t0 + s, new byte[] { (byte)camera, (byte)s, 0xAB })));
                // The writer is ended before the folder is attached in the client.
                writer.Destroy();

                // the folder attached in the client (as its "connect a local storage" button does)
                ClientStartTests.СФормой(форма =>
                {
                    var путь = new PathString(folder);
                    форма.ДиспетчерХранилищ.подключитьХранилище(путь);
                    var хранилище = (Хранилище)форма.ДиспетчерХранилищ.Найти(путь);
                    // Opening runs in the background; the wait gives up after 10 s and shows the
                    // log gathered so far.
                    Assert.True(ClientStartTests.ЖдатьПока(() => хранилище.Готов, 10000), "the storage did not open: " + string.Join("; ", log));
                    проиграть(хранилище, date, t0);
                });
            }
            finally
            {
                // A folder that can't be deleted is left behind instead of failing the test.
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        /// <summary>
        /// Drives the player of an opened storage in three steps: the list of days, the segments of
        /// that day, then playback from t0 + 2 to the end.
        /// </summary>
        private static void проиграть(Хранилище хранилище, DateTime date, uint t0)
        {
                // Set by the storage's list events, which the test thread waits on.
                var дни = new ManualResetEventSlim();
                var день = new ManualResetEventSlim();
                хранилище.ПолучениеСпискаДнейСЗаписями += p => дни.Set();
                хранилище.ПолучениеСпискаЗаписейДня += p => день.Set();
                // Switching to record view makes the storage deliver its list of days, which sets
                // дни.
                хранилище.включитьПросмотрЗаписи(false);
                Assert.True(ClientStartTests.ЖдатьПока(() => дни.IsSet, 5000));

                IПлеер плеер = хранилище.Плеер;
                var запись = Assert.Single(плеер.DaysList.Cast<StorageItemRecord>());
                Assert.Equal(ВремяConverter.date2dayIndex(date.Date), запись.Index);
                // RecordMask 3 has bits 0 and 1 set: both written cameras have records on that
                // day.
                Assert.Equal(3u, запись.RecordMask);

                плеер.GetDayList(запись.Index);
                Assert.True(ClientStartTests.ЖдатьПока(() => день.IsSet, 5000));
                var сегменты = плеер.DayList.Cast<StorageItemRecord>().ToList();
                // Ten seconds in segments of five give two segments, starting at t0 and t0 + 5.
                Assert.Equal(new[] { (int)t0, (int)t0 + 5 }, сегменты.Select(r => r.Index));
                Assert.All(сегменты, r => Assert.Equal(5, r.Duration));

                // played from the third second without decoding (as the export reads it): the frames of
                // both cameras in time order, then the stop
                var collector = new Collector();
                // Frames are delivered still encoded, so their payloads can be compared byte for
                // byte with what was written.
                плеер.NeedDecode = false;
                var стоп = new ManualResetEventSlim();
                хранилище.setOnImageListener(collector);
                ((IPlayer)плеер).OnPlayerPosCallback += (p, pos) => { if (pos == 0) стоп.Set(); };
                плеер.SelectCamera(0, true, false, false, false);
                плеер.SelectCamera(1, true, false, false, false);
                плеер.SetFilter();
                // Starting at t0 + 2 leaves seconds 2..9: eight seconds of two cameras, 16 frames.
                плеер.Rewind((int)t0 + 2);
                плеер.Play(3, false);
                Assert.True(ClientStartTests.ЖдатьПока(() => стоп.IsSet, 10000), "the player did not stop at the end: " + collector.Frames.Count + " frames");

                var кадры = collector.Frames;
                Assert.Equal(16, кадры.Count);
                // Frames come in time order, with both cameras of one second before the next:
                // t0+2, t0+2, t0+3, t0+3 and so on up to t0+9.
                Assert.Equal(Enumerable.Range(2, 8).SelectMany(s => new[] { t0 + (uint)s, t0 + (uint)s }), кадры.Select(f => f.Item2));
                // Each payload equals what frame() was given: its camera, its second counted from
                // t0, and 0xAB.
                Assert.All(кадры, f => Assert.Equal(new byte[] { (byte)f.Item1, (byte)(f.Item2 - t0), 0xAB }, f.Item3));
                Assert.Equal(8, кадры.Count(f => f.Item1 == 1));
        }

        [Fact]
        public void StoragePlaysBackwardFromARewindAndTheWriterRefusesWhatItDoesNotKeep()
        {
            packetConsts.Deserialize(Block);
            var folder = Path.Combine(Path.GetTempPath(), "storage-test-" + Guid.NewGuid().ToString("N"));
            var log = new List<string>();
            var журнал = new Журнал(log);
            const uint t0 = 1773482400;
            StorageReader reader = null;
            try
            {
                // A writer with its default segment length.
                var writer = new StorageWriter(new PathString(folder), журнал);
                for (uint s = 0; s < 6; s++)
                    Assert.True(writer.Write(frame(0, t0 + s, new byte[] { (byte)s })));
                // a settings reply is no record: the writer reports it once and goes on
                var reply = frame(0, t0 + 6, new byte[] { 6 });
                // The same kind of frame, with the packet type in its header changed to ptReply.
                BitConverter.GetBytes((int)EPacketType.ptReply).CopyTo(reply.pheader, 8);
                // Write still returns true for the unknown packet; writing it twice checks that
                // the log message appears only once.
                Assert.True(writer.Write(reply));
                Assert.True(writer.Write(reply));
                writer.Destroy();
                Assert.Single(log, m => m.Contains("неизвестного типа"));

                // The reader is opened directly, without the client; Acquire is waited for with
                // .Result.
                var storageFolder = new StorageFolderManager(журнал).Acquire(new PathString(folder)).Result;
                reader = new FolderStorageReader(new PathString(folder), storageFolder, журнал);
                // Bit 0 of cammask selects camera 0, the only camera written.
                var filter = new SStorageFilter { cammask = 1 };
                reader.SetFilter(ref filter);
                // Backward play from t0 + 4 with direction -3: each frame's position counted from
                // t0 gives 4, 3, 2, 1, 0.
                reader.Rewind((int)t0 + 4);
                reader.SetDirection(-3);
                var times = new List<int>();
                var header = new byte[packetConsts.PHEADERSIZE + packetConsts.PIMAGEHEADERSIZE];
                IntPtr data = IntPtr.Zero;
                byte stop = 0;
                int position = 0;
                // GetNewFrame returns a count above zero while frames remain, and writes the
                // frame's time into position.
                while (reader.GetNewFrame(header, ref data, ref stop, ref position) > 0)
                    times.Add(position - (int)t0);
                Assert.Equal(new[] { 4, 3, 2, 1, 0 }, times);
                // The call that ends the walk leaves position at 0, not at t0.
                Assert.Equal(0, position);
            }
            finally
            {
                if (reader != null)
                    reader.Destroy();
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void WalkFromAStartWithinADayTakesThatMonthAndDay()
        {
            // the date check of a disk's delete or move from 10 o'clock on the 14th
            var checker = new vi.Storage.DateChecker(new DateTime(2026, 3, 14, 10, 0, 0));
            // Starting at 10 o'clock on day 14 of month 3, that year and that month pass; an
            // earlier day fails, while the start day and a later day pass.
            Assert.True(checker.CheckYear(2026));
            Assert.True(checker.CheckMonth(3));
            Assert.False(checker.CheckDay(13));
            Assert.True(checker.CheckDay(14));
            Assert.True(checker.CheckDay(15));
        }

        /// <summary>
        /// A player over a storage of camera 20 answers CameraSelected for a camera number above
        /// 15.
        /// </summary>
        [Fact]
        public void AStoragePlayerTellsACameraAbove15AsSelected()
        {
            packetConsts.Deserialize(Block);
            var folder = Path.Combine(Path.GetTempPath(), "storage-test-" + Guid.NewGuid().ToString("N"));
            var журнал = new Журнал(new List<string>());
            StoragePlayer player = null;
            try
            {
                // a storage of a server's camera 20 (the player selects cameras 0..31)
                var writer = new StorageWriter(new PathString(folder), журнал);
                // A single frame of camera 20.
                Assert.True(writer.Write(frame(20, 1773482400, new byte[] { 20 })));
                writer.Destroy();

                var storageFolder = new StorageFolderManager(журнал).Acquire(new PathString(folder)).Result;
                player = new StoragePlayer(new PathString(folder), new FolderStorageReader(new PathString(folder), storageFolder, журнал), null, журнал);
                player.SelectCamera(20, true, false, false, false);
                // Selecting 20 sets only that camera: its neighbour 19 stays unselected.
                Assert.True(player.CameraSelected(20));
                Assert.False(player.CameraSelected(19));
            }
            finally
            {
                if (player != null)
                    player.Destroy();
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        /// <summary>
        /// ILogSystem that gathers event descriptions and exception texts into the list it is
        /// given; adds are locked so that calls from other threads don't interleave.
        /// </summary>
        private class Журнал : ILogSystem
        {
            private readonly List<string> messages;
            public Журнал(List<string> messages) { this.messages = messages; }
            public void log_добавитьСобытие(Событие событие) { lock (messages) messages.Add(событие.Описание); }
            /// <summary>
            /// An exception is kept as the action's description and the exception's message joined
            /// by ": ".
            /// </summary>
            public void logException(Exception e, string actionDescription) { lock (messages) messages.Add(actionDescription + ": " + e.Message); }
        }
    }
}
