/*
 * Exercises the client's handling of removable disks, local storages and server disks, mostly by
 * building real files in temporary folders and comparing what is left afterwards. Two helpers
 * build those folders: one writes records through StorageWriter, and the other lays out an archive
 * disk of date folders holding hex-named segment files and their index files. The copy, move and
 * delete mechanisms are then run against these folders, and the results are judged by sorted
 * file-name lists. The remaining facts drive the client form through the ClientStartTests helpers,
 * find dialogs by control type or name, and click buttons either directly or through reflection.
 * Every fact removes its temporary folders or files in a finally block. The "packetConsts"
 * collection keeps these tests from running in parallel with the others in it, because
 * papkaSZapisyami changes the static packetConsts state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Buffers;
using Clients;
using Domination.Net;
using packetParser;
using vi;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.Логика.ПодключениеВинта;
using ВидеоКлиент.utils.Convertors;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Removable disks and local storages: the records' copy, move and delete, the index rebuild, the format tools
    /// (diskpart, mke2fs: stand-ins in stubs/disktools) and the hot-swap wizard against the video server stand-in.
    /// </summary>
    [Collection("packetConsts")]
    public class DiskTests
    {
        /// <summary>
        /// Handed to packetConsts.Deserialize before any record is built, so that
        /// packetConsts.magic and PIMAGEHEADERSIZE used below are set from it.
        /// </summary>
        private static readonly byte[] Block =
        {
            0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88,
            16, 0, 0, 0, 12, 0, 0, 0, 0, 0, 8, 0,
        };

        /// <summary>
        /// Log sink that keeps each event or exception as a string, so a test can check that
        /// nothing was logged or that a given message appeared; the lock lets calls from other
        /// threads add entries safely.
        /// </summary>
        private class Журнал : ILogSystem
        {
            public readonly List<string> Записи = new List<string>();
            public void log_добавитьСобытие(Событие событие) { lock (Записи) Записи.Add(событие.ToString()); }
            public void logException(Exception e, string actionDescription) { lock (Записи) Записи.Add(actionDescription + ": " + e.Message); }
        }

        /// <summary>
        /// The moment that every record, segment and copy or delete interval below is placed
        /// against.
        /// </summary>
        private static readonly DateTime День = new DateTime(2026, 3, 14, 10, 0, 0);

        /// <summary>A folder of records as the storage writer makes it: cameras 0 and 1 for the seconds given, segments of 5 s.</summary>
        private static string папкаСЗаписями(int секунд)
        {
            // Must run before packetConsts.magic and PIMAGEHEADERSIZE are read below.
            packetConsts.Deserialize(Block);
            var folder = Path.Combine(Path.GetTempPath(), "disk-test-" + Guid.NewGuid().ToString("N"));
            // Each written second s is stamped t0 + s, so one step of the time index is one second
            // here.
            uint t0 = (uint)ВремяConverter.time2timeIndex(День);
            // The last argument is the 5-second segment length given in the summary.
            var writer = new StorageWriter(new PathString(folder), new Журнал(), 5);
            // Two packets per second, one per camera: 10 seconds give 20 writes.
            for (uint s = 0; s < секунд; s++)
                for (int camera = 0; camera < 2; camera++)
                {
                    var buffer = new TBuffer("disk test");
                    // Packet header: magic at offset 0, packet type at offset 8, and at offset 12
                    // the size, which is the image header plus the 3 data bytes.
                    packetConsts.magic.CopyTo(buffer.pheader, 0);
                    BitConverter.GetBytes((int)EPacketType.ptJpeg).CopyTo(buffer.pheader, 8);
                    BitConverter.GetBytes(packetConsts.PIMAGEHEADERSIZE + 3).CopyTo(buffer.pheader, 12);
                    // Byte 4 of the image header is the camera number and bytes 8 onward are the
                    // time index; the storage later reads the cameras and times from these fields.
                    buffer.pimageheader[4] = (byte)camera;
                    BitConverter.GetBytes(t0 + s).CopyTo(buffer.pimageheader, 8);
                    buffer.PacketType = EPacketType.ptJpeg;
                    buffer.DataSize = 3;
                    // A false return from Write fails the test at the write that was refused.
                    Assert.True(writer.Write(buffer));
                }
            // The writer is ended before the folder is handed to the client, which reads it as a
            // storage.
            writer.Destroy();
            return folder;
        }

        /// <summary>
        /// Bare file names from every subfolder, sorted, without the description file and "index",
        /// so that comparisons ignore folder layout and rebuilt descriptions; a missing folder
        /// gives an empty array.
        /// </summary>
        private static string[] файлы(string папка) =>
            Directory.Exists(папка) ? Directory.GetFiles(папка, "*", SearchOption.AllDirectories).Select(Path.GetFileName).Where(f => f != StorageRecInfo.ИМЯ_ФАЙЛА && f != "index").OrderBy(f => f).ToArray() : new string[0];

        /// <summary>
        /// Runs the job with its await continuations sent to the client form's thread, as the program's UI thread has
        /// them (xunit's context sends them to its busy workers; Mono's WindowsFormsSynchronizationContext to the first
        /// thread that made a window in this process, and a window made puts that one back unless told not to); the
        /// waits pump this thread.
        /// </summary>
        private static void вКонтекстеОкон(Control окно, Action работа)
        {
            // The current context is kept and restored in the finally block, so later tests on
            // this thread see the context they had before.
            var был = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(new КонтекстОкна(окно));
            // Without this, a window created during the job would reinstall
            // WindowsFormsSynchronizationContext over the one just set.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            try
            {
                работа();
            }
            finally
            {
                WindowsFormsSynchronizationContext.AutoInstall = true;
                System.Threading.SynchronizationContext.SetSynchronizationContext(был);
            }
        }

        /// <summary>
        /// Posts go through BeginInvoke and sends through Invoke on the given control, so
        /// continuations run on the thread that owns it. CreateCopy returns the same instance
        /// because the only state it holds is the control.
        /// </summary>
        private class КонтекстОкна : System.Threading.SynchronizationContext
        {
            private readonly Control окно;
            public КонтекстОкна(Control окно) { this.окно = окно; }
            public override void Post(System.Threading.SendOrPostCallback d, object state) => окно.BeginInvoke(d, state);
            public override void Send(System.Threading.SendOrPostCallback d, object state) => окно.Invoke(d, state);
            public override System.Threading.SynchronizationContext CreateCopy() => this;
        }

        /// <summary>A click on a button of a form that is not on the screen (PerformClick needs a shown button).</summary>
        private static void нажать(Control кнопка) =>
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(кнопка, new object[] { EventArgs.Empty });

        /// <summary>
        /// Ten seconds of records are attached as a storage that has no description yet, the
        /// storage's "Построить описание" command is run, and the rebuilt description is then
        /// checked.
        /// </summary>
        [Fact]
        public void TheStoragesContextMenuRebuildsItsIndexFromTheRecords()
        {
            var folder = папкаСЗаписями(10);
            try
            {
                ClientStartTests.СФормой(форма =>
                {
                    var путь = new PathString(folder);
                    форма.ДиспетчерХранилищ.подключитьХранилище(путь);
                    var хранилище = (Хранилище)форма.ДиспетчерХранилищ.Найти(путь);
                    // The description is read only after the storage reports itself ready, so the
                    // null check tests a storage that has really been opened.
                    Assert.True(ClientStartTests.ЖдатьПока(() => хранилище.Готов, 10000));
                    Assert.Null(StorageRecInfo.загрузить(путь));

                    var команда = Assert.Single(хранилище.ПолучитьКомандыДляКонтекстногоМеню(), к => к.название == "Построить описание");
                    // The menu handler is called directly, with a null sender and a fresh
                    // CancelEventArgs.
                    команда.handler(null, new System.ComponentModel.CancelEventArgs());
                    var диалог = ClientStartTests.Все(форма).OfType<ВидеоКлиент.utils.Dialogs.ПостроитьОписаниеХранилищаДиалог>().Single();
                    // Clicked through OnClick because the dialog is never shown on screen.
                    нажать(ClientStartTests.Все(диалог).OfType<Button>().Single(b => b.Name == "button_Построить"));

                    var info = StorageRecInfo.загрузить(путь);
                    Assert.NotNull(info);
                    // The cameras are read through IЗаглушка to get their ordinal numbers, which
                    // are expected to be the two camera bytes written, 0 and 1.
                    Assert.Equal(new[] { 0, 1 }, info.Камеры.Cast<ВидеоКлиент.Imp.Hardware.IЗаглушка>().Select(к => к.ПорядковыйНомер).OrderBy(n => n));
                    Assert.Equal(new[] { День, День.AddSeconds(5) }, new[] { info.Начало, info.Конец });
                    // The storage is expected to reopen after the build, so its camera count
                    // reaching 2 shows that it read the new description.
                    Assert.True(ClientStartTests.ЖдатьПока(() => хранилище.DevicesInfo.Камеры.Count == 2), "the storage did not read its new description"); // reopened after the build
                });
            }
            finally
            {
                // A failed cleanup is ignored so it cannot hide the test's own result.
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        /// <summary>
        /// A server's archive disk as the client reads it (yyyy/MM/dd, a data file and its index file "_" a segment,
        /// version-1 names: the start's time index in 8 hex digits first), with segments starting at the times given.
        /// </summary>
        private static string папкаВинта(params DateTime[] начала)
        {
            var folder = Path.Combine(Path.GetTempPath(), "disk-test-" + Guid.NewGuid().ToString("N"));
            foreach (var начало in начала)
            {
                // Segments go under year/month/day folders of their start time, which is the
                // layout the disk mechanisms scan.
                var день = Path.Combine(folder, начало.ToString("yyyy"), начало.ToString("MM"), начало.ToString("dd"));
                Directory.CreateDirectory(день);
                // Name: the start's time index as 8 hex digits followed by the fixed tail; the
                // index file is the same name with "_" appended.
                var имя = ВремяConverter.time2timeIndex(начало).ToString("x8") + "0000000000000000f";
                // Each data file gets distinct content tied to its start time.
                File.WriteAllText(Path.Combine(день, имя), "data " + начало.ToString("T"));
                File.WriteAllText(Path.Combine(день, имя + "_"), "index");
            }
            return folder;
        }

        /// <summary>
        /// Builds the same names as papkaVinta, so expected lists can be written in terms of start
        /// times.
        /// </summary>
        private static string имя(DateTime начало, bool индекс) =>
            ВремяConverter.time2timeIndex(начало).ToString("x8") + "0000000000000000f" + (индекс ? "_" : "");

        /// <summary>
        /// Five starts placed around the interval from День to День plus 30 s: 6 minutes before it,
        /// 4 minutes before it, two inside it, and one 6 minutes after it.
        /// </summary>
        private static readonly DateTime[] Сегменты =
        {
            День.AddMinutes(-6), День.AddMinutes(-4), День.AddSeconds(10), День.AddSeconds(20), День.AddMinutes(6),
        };

        /// <summary>Copy from the disk of 10:00:00-10:00:30: the two segments in it and the one begun up to 5 minutes before.</summary>
        private static string[] Скопированные =>
            new[] { Сегменты[1], Сегменты[2], Сегменты[3] }.SelectMany(t => new[] { имя(t, false), имя(t, true) }).OrderBy(f => f).ToArray();

        /// <summary>
        /// Gives each job a fresh disk holding the five segments, an empty target folder and an
        /// empty log, then deletes both folders.
        /// </summary>
        private static void сДиском(Action<string, string, Журнал> работа)
        {
            var диск = папкаВинта(Сегменты);
            var куда = Path.Combine(Path.GetTempPath(), "disk-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(куда);
            try
            {
                работа(диск, куда, new Журнал());
            }
            finally
            {
                foreach (var d in new[] { диск, куда })
                    try { Directory.Delete(d, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void CopyFromTheDiskTakesTheIntervalsSegmentsAndLeavesTheDiskAsItWas()
        {
            сДиском((диск, куда, журнал) =>
            {
                var было = файлы(диск);
                // The first constructor argument is null in all three mechanism tests.
                new МеханизмКопированияСВинта(null, журнал, new PathString(диск)).копирование(куда, День, День.AddSeconds(30));
                Assert.Equal(Скопированные, файлы(куда));
                // The disk's file list must be unchanged, because a copy only reads from it.
                Assert.Equal(было, файлы(диск));
                Assert.Empty(журнал.Записи);
            });
        }

        [Fact]
        public void MoveFromTheDiskCopiesTheSegmentsThenRemovesThemFromTheDisk()
        {
            сДиском((диск, куда, журнал) =>
            {
                // Over the same interval as the copy, the target must receive the same files,
                // while the disk keeps only the segments 6 minutes before and 6 minutes after.
                new МеханизмПеремещенияСВинта(null, журнал, new PathString(диск)).перемещение(куда, День, День.AddSeconds(30));
                Assert.Equal(Скопированные, файлы(куда));
                Assert.Equal(new[] { Сегменты[0], Сегменты[4] }.SelectMany(t => new[] { имя(t, false), имя(t, true) }).OrderBy(f => f),
                    файлы(диск));
            });
        }

        [Fact]
        public void DeleteOnTheDiskRemovesOnlyTheIntervalsSegmentsAndAMissingTargetFolderStopsACopy()
        {
            сДиском((диск, куда, журнал) =>
            {
                // 10:00:10 began less than 5 minutes before the interval: it goes too
                new МеханизмУдаленияНаВинте(null, журнал, new PathString(диск)).удаление(День.AddSeconds(15), День.AddMinutes(10));
                Assert.Equal(new[] { Сегменты[0], Сегменты[1] }.SelectMany(t => new[] { имя(t, false), имя(t, true) }).OrderBy(f => f),
                    файлы(диск));

                // The target folder does not exist, so the copy is expected to log a "не
                // существует" entry rather than throw.
                new МеханизмКопированияСВинта(null, журнал, new PathString(диск)).копирование(Path.Combine(куда, "нет"), День, День.AddSeconds(30));
                Assert.Contains(журнал.Записи, з => з.Contains("не существует"));
            });
        }

        /// <summary>stubs/disktools of the checkout the tests run from.</summary>
        private static string Инструменты()
        {
            // Walks up from the test binaries' folder until a folder holding stubs/disktools is
            // found, and throws if the filesystem root is passed without one.
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "stubs", "disktools")))
                    return Path.Combine(d.FullName, "stubs", "disktools");
            throw new DirectoryNotFoundException("stubs/disktools");
        }

        [Fact]
        public void TheFormatToolsRunWithTheScriptAndDriveTheClientBuildsAndReportTheirEnd()
        {
            // diskpart is found on the PATH, mke2fs beside the client's library (as DiskFormat looks for it)
            var инструменты = Инструменты();
            var путь = Environment.GetEnvironmentVariable("PATH");
            // Prepended so the diskpart in the tools folder is found before any other on the PATH;
            // the old value is restored in the finally block.
            Environment.SetEnvironmentVariable("PATH", инструменты + Path.PathSeparator + путь);
            var mke2fs = Path.Combine(Path.GetDirectoryName(typeof(DiskFormat).Assembly.Location), "mke2fs.exe");
            // Overwrites any earlier copy beside the library, and chmod then marks the copy
            // executable.
            File.Copy(Path.Combine(инструменты, "mke2fs.exe"), mke2fs, true);
            System.Diagnostics.Process.Start("chmod", "+x \"" + mke2fs + "\"").WaitForExit();
            var консоль = new Консоль();
            // The console gets its control created before the tools start writing output to it.
            консоль.CreateControl();
            try
            {
                var diskPart = new DiskPart(консоль);
                bool создан = false;
                diskPart.EndProcess += (s, e) => создан = true;
                // Disk 3 is partitioned. The wait ends on the EndProcess event, and the console's
                // text is the failure message, so a failed run shows what the tool printed.
                diskPart.createPartition(3);
                Assert.True(ClientStartTests.ЖдатьПока(() => создан, 10000), консоль.Text);
                Assert.True(diskPart.РазделСоздан);
                Assert.Contains("Disk 3 is now the selected disk.", консоль.Text);
                Assert.Contains("succeeded in cleaning disk 3", консоль.Text);
                Assert.Contains("creating partition 1 on disk 3", консоль.Text);
                Assert.Contains("Создание раздела закончено.", консоль.Text);

                var diskFormat = new DiskFormat(консоль);
                bool отформатирован = false;
                diskFormat.EndFormat += (s, e) => отформатирован = true;
                // Formats drive E as ext2 and checks that the tool was given "E" plus the
                // platform's volume separator as its target.
                diskFormat.FormatExt2('E');
                Assert.True(ClientStartTests.ЖдатьПока(() => отформатирован, 10000), консоль.Text);
                Assert.Equal('E', diskFormat.Disk);
                Assert.Contains("Creating filesystem on E" + Path.VolumeSeparatorChar, консоль.Text);
                Assert.Contains("Форматирование закончено.", консоль.Text);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", путь);
                консоль.Dispose();
            }
        }

        [Fact]
        public void TheHotSwapWizardOfTheDiskListSwitchesTheServersDiskOffAndShowsItsBay()
        {
            // The wizard runs in a modal loop that blocks the menu click, so a WinForms timer
            // ticking on the same thread drives its pages while it is open.
            ClientStartTests.СКлиентом("secret", (форма, адрес) =>
            {
                var сервер = ClientStartTests.Готовый(форма);
                // the server's disk list (its "Список носителей" row), then its details
                сервер.ПоказатьДиалогНосителей();
                var список = ClientStartTests.Все(форма).OfType<ВидеоКлиент.utils.Dialogs.ВинтыРасширенныйViewer>().Single();
                нажать(ClientStartTests.Все(список).OfType<Button>().Single(b => b.Name == "button_Advanced"));
                ВидеоКлиент.utils.Dialogs.РасширеннаяИнфаОВинтахДиалог подробно = null;
                Assert.True(ClientStartTests.ЖдатьПока(() => (подробно = ClientStartTests.Все(форма).OfType<ВидеоКлиент.utils.Dialogs.РасширеннаяИнфаОВинтахДиалог>().FirstOrDefault()) != null, 10000));
                var винты = ClientStartTests.Все(подробно).OfType<ListView>().Single();
                Assert.Equal(3, винты.Items.Count);
                винты.CreateControl();
                // Reading Handle confirms the list view got its window before items are selected
                // and its context menu is used.
                Assert.NotEqual(IntPtr.Zero, винты.Handle);

                // the system disk (numbered -1) cannot be placed in a bay: no wizard
                винты.Items[0].Selected = true;
                винты.ContextMenu.MenuItems[0].PerformClick();
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is WizardForm);

                // the first archive disk: start, "switch off" (the server is told, then asked until the disk is off)
                винты.Items[0].Selected = false;
                винты.Items[1].Selected = true;
                var кадры = new List<string>();
                int шаг = 0, тиков = 0;
                // Ticks every 100 ms. After 300 ticks, about 30 s, a stuck wizard is disposed so
                // the modal loop ends and the frame assertion reports how far it got.
                var таймер = new Timer { Interval = 100 };
                таймер.Tick += (s, e) =>
                {
                    var мастер = Application.OpenForms.OfType<WizardForm>().FirstOrDefault();
                    if (++тиков > 300)
                        мастер?.Dispose(); // 30 s: the wizard is stuck, end its modal loop (the frames then tell)
                    // A tick does nothing until a visible, enabled "Далее" button exists, so each
                    // page is recorded only once it can move on.
                    var далее = мастер == null ? null : ClientStartTests.Все(мастер).OfType<Button>().FirstOrDefault(b => b.Visible && b.Enabled && b.Text == "Далее");
                    if (далее == null)
                        return;
                    // The bold label is taken as the page's title. The first two pages are
                    // advanced and the third is closed, so three titles are expected.
                    кадры.Add(ClientStartTests.Все(мастер).OfType<Label>().First(l => l.Font.Bold).Text);
                    if (шаг++ < 2)
                        далее.PerformClick();
                    else
                        мастер.Close();
                };
                таймер.Start();
                // Run under вКонтекстеОкон so the wizard's await continuations come back to the
                // form's thread while its modal loop is running.
                вКонтекстеОкон(форма, () => винты.ContextMenu.MenuItems[0].PerformClick());
                таймер.Dispose();

                Assert.Equal(new[] { "", "Отключение диска.", "Жесткий диск отключен." }, кадры);
                // Item 1 is the server's disk with Index 0, so only that disk ends switched off
                // and the disk with Index 1 stays on.
                Assert.Equal(0, сервер.DiskInfo.Single(d => d.Index == 0).Enabled);
                Assert.Equal(1, сервер.DiskInfo.Single(d => d.Index == 1).Enabled);
            });
        }

        /// <summary>A camera catalogue beside the client's library (where the client reads it at start) with a Dahua encoder and its channel.</summary>
        private const string КаталогDahua =
            "<ipcams ver=\"5\"><types/><models><brand Название=\"Dahua\">" +
            "<cam Номер=\"8285\" Название=\"Encoder\" MediaType=\"RTSP_H264\" PortRTSP=\"554\" URL=\"/enc\"/>" +
            "<cam Номер=\"8314\" Название=\"Encoder channel\" MediaType=\"RTSP_H264\" PortRTSP=\"554\"><urls>" +
            "<url value=\"/ch0\" desc=\"1\"/><url value=\"/ch1\" desc=\"2\"/><url value=\"/ch2\" desc=\"3\"/><url value=\"/ch3\" desc=\"4\"/>" +
            "</urls></cam></brand></models><OldModels/></ipcams>";

        [Fact]
        public void ADahuaEncoderModelChosenForAnIPCameraMapsTheFollowingChannelsToItAndLeavingItLetsThemGo()
        {
            // The catalogue is written before the client starts, because the client reads it at
            // start, and it is deleted in the finally block.
            var каталог = Path.Combine(Path.GetDirectoryName(typeof(главнаяФорма).Assembly.Location), "ipcams.desc");
            File.WriteAllText(каталог, КаталогDahua);
            try
            {
                ClientStartTests.СКлиентом("secret", (форма, адрес) =>
                {
                    var сервер = ClientStartTests.Готовый(форма);
                    // a server with room for 4 IP cameras after its 2 board inputs, all 4 in use
                    сервер.соединение.изменитьНастройку("video.inputs", 6);
                    сервер.ЧислоIPКамер = 4;
                    Assert.True(ClientStartTests.ЖдатьПока(() => сервер.Видеоустройства.OfType<IPКамера>().Count() == 4, 10000));
                    var энкодер = (IPКамера)сервер.Видеоустройства[2];
                    энкодер.IPDirectly = System.Net.IPAddress.Loopback;

                    // the encoder's model in the camera's row: the setup dialog offers channels 2-5 of the server
                    энкодер.Model = IPCamModelType.DahuaEncoder;
                    var диалог = ClientStartTests.Все(форма).OfType<ВидеоКлиент.utils.Dialogs.DahuaEncoderSetupDialog>().Single();
                    Assert.Contains("Будет использовано 4 канала", диалог.resumeLabel.Text);
                    // what its "add" button hands the manager (the button's own method names WPF's MessageBox, which Mono
                    // has not: it cannot be compiled here)
                    Func<string, object> поле = имя => typeof(ВидеоКлиент.utils.Dialogs.DahuaEncoderSetupDialog)
                        .GetField(имя, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(диалог);
                    вКонтекстеОкон(форма, () =>
                    {
                        ((Delegate)поле("_addEncoder")).DynamicInvoke(диалог, поле("_countOfAddedCameras"), поле("_channelsCountToBeUsed"),
                            поле("_firstChannelNumber"), "admin", "pass", "127.0.0.1");
                        // The confirmation text is awaited under the form's context, so the add
                        // step's continuations can run while the wait pumps the thread.
                        Assert.True(ClientStartTests.ЖдатьПока(() => диалог.resumeLabel.Text == "Энкодер включен!", 10000), диалог.resumeLabel.Text);
                    });

                    // Devices 3 to 5 follow the encoder at device 2. They are expected to take the
                    // channel model, URLs /ch1 to /ch3 and the encoder's loopback address.
                    var каналы = Enumerable.Range(3, 3).Select(i => (IPКамера)сервер.Видеоустройства[i]).ToList();
                    Assert.Equal(IPCamModelType.DahuaEncoder, энкодер.Model);
                    Assert.Equal("/enc", энкодер.URL);
                    Assert.All(каналы, к => Assert.Equal(IPCamModelType.DahuaEncoderChannel, к.Model));
                    Assert.Equal(new[] { "/ch1", "/ch2", "/ch3" }, каналы.Select(к => к.URL));
                    Assert.All(каналы, к => Assert.Equal(System.Net.IPAddress.Loopback, к.IP));
                    // The manager maps devices 2, 3, 4 and 5 to channels 0, 1, 2 and 3.
                    Assert.Equal(new[] { 0, 1, 2, 3 }, Enumerable.Range(2, 4).Select(сервер.DahuaEncoderManager.GetChannelNumber));
                    Assert.NotNull(сервер.DahuaEncoderManager.GetRegistratorManager(4));

                    // a channel taken off the encoder's models lets the whole group go
                    каналы[1].Model = IPCamModelType.Auto;
                    Assert.Null(сервер.DahuaEncoderManager.GetRegistratorManager(2));
                    Assert.All(Enumerable.Range(2, 4), i => Assert.Equal(IPCamModelType.Auto, ((IPКамера)сервер.Видеоустройства[i]).Model));
                });
            }
            finally
            {
                File.Delete(каталог);
            }
        }

        [Fact]
        public void GarnelioParametersSetOnACameraAreKeptByTheServerAndReadBackOnTheNextConnection()
        {
            ClientStartTests.СКлиентом("secret", (форма, адрес) =>
            {
                var сервер = ClientStartTests.Готовый(форма);
                // Three inputs with one IP camera put that camera at device 2.
                сервер.соединение.изменитьНастройку("video.inputs", 3);
                сервер.ЧислоIPКамер = 1;
                Assert.True(ClientStartTests.ЖдатьПока(() => сервер.Видеоустройства[2] is IPКамера, 10000));
                var камера = (IPКамера)сервер.Видеоустройства[2];
                камера.Model = IPCamModelType.Garnelio_Vision;
                // not reported by the camera yet: the read asks the server for it
                Assert.Throws<InvalidOperationException>(() => камера.ПараметрыGarnelio.Автоэкспозиция);

                // what the tuning dialog sets through the parameters' descriptors
                var параметры = камера.ПараметрыGarnelio;
                параметры.Автоэкспозиция = true;
                параметры.Компенсация_засветки = ПараметрыGarnelio.BLCType.по_области;
                параметры.BLC_WINDOW = new System.Drawing.Rectangle(16, 8, 320, -5);
                параметры.РазмерЗоныДД = 32;
                // A one-second pause lets the changes reach the server before the link is dropped.
                ClientStartTests.ЖдатьПока(() => false, 1000); // the changes go out before the link is dropped
                форма.ДиспетчерСерверов.отключить(сервер);
                форма.ДиспетчерСерверов.подключить(адрес);
                // The old server object is evaluated as the first argument before the assignment
                // replaces it, so this checks that the reconnection produced a new object.
                Assert.NotSame(сервер, сервер = ClientStartTests.Готовый(форма));

                var прочитанные = ((IPКамера)сервер.Видеоустройства[2]).ПараметрыGarnelio;
                Assert.True(прочитанные.Автоэкспозиция);
                Assert.Equal(ПараметрыGarnelio.BLCType.по_области, прочитанные.Компенсация_засветки);
                // The window was set with a height of -5 and is expected back as (16, 8, 320, 0):
                // the negative height returns as zero.
                Assert.Equal(new System.Drawing.Rectangle(16, 8, 320, 0), прочитанные.BLC_WINDOW);
                Assert.Equal(32, прочитанные.РазмерЗоныДД);
            });
        }
    }
}
