/*
 * Two tests of the client's handling of a cell's video, run through ClientStartTests' helpers. The
 * first points the user settings' snapshot folder at a new temp folder, selects the cell of camera
 * 1, clicks the snapshot button through the form's private toolbar handler and polls until a .jpg
 * there decodes as a JPEG of the server picture's size; the old folder is put back in finally. The
 * second freezes camera 0, waits for a matching entry in the client's log list, and then expects
 * new frames from that camera after it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.Net;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>The client's snapshot of a cell and its frozen-video watchdog, from the client's start against the stand-in.</summary>
    [Collection("packetConsts")]
    public class SnapshotTests
    {
        [Fact]
        public void TheSnapshotButtonSavesTheServersFrameOfTheSelectedCellAsJpeg()
        {
            // A unique folder per run, so no file left by another run can satisfy the poll.
            var папка = Path.Combine(Path.GetTempPath(), "snapshots-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(папка);
            try
            {
                СКлиентом("secret", (форма, адрес) =>
                {
                    var сервер = Готовый(форма);
                    // camera 1 sends frames on request: the snapshot asks the server for one
                    ((Видеовход)сервер.Видеоустройства[1]).ПолучатьКадрыПоЗапросу = true;
                    Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 1));
                    // The cell is selected only after the server finds a video client for camera
                    // 1.
                    Assert.True(ЖдатьПока(() => сервер.найтиВидеоКлиента(1) != null));
                    форма.VideoPanelsManager.SelectedCell = форма.VideoPanelsManager.Cells.First(c => c.SourceNo == 1);
                    var проект = форма.рабочийПроект;
                    var установки = проект.GetПользовательскиеУстановки();
                    // The old path is kept for finally; the changed settings take effect only once
                    // written back with SetПользовательскиеУстановки.
                    var было = установки.ПутьДляСнимков;
                    установки.ПутьДляСнимков = папка;
                    проект.SetПользовательскиеУстановки(установки);
                    try
                    {
                        // The button field and the click handler are private, so both are reached
                        // by name; the handler gets a null sender and the event arguments a click
                        // on that button would carry.
                        var кнопка = typeof(главнаяФорма).GetField("toolBarButton_Снимок", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(форма);
                        typeof(главнаяФорма).GetMethod("toolBar_ButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
                            .Invoke(форма, new object[] { null, new ToolBarButtonClickEventArgs((ToolBarButton)кнопка) });
                        (Guid формат, Size размер) снимок = default;
                        Assert.True(ЖдатьПока(() =>
                        {
                            // The file is read into memory first, so the Bitmap keeps no lock on
                            // it and the folder can be deleted later.
                            var файл = Directory.GetFiles(папка, "*.jpg").FirstOrDefault();
                            try
                            {
                                if (файл != null)
                                    using (var картинка = new Bitmap(new MemoryStream(File.ReadAllBytes(файл))))
                                        снимок = (картинка.RawFormat.Guid, картинка.Size);
                                return файл != null;
                            }
                            catch (ArgumentException)
                            {
                                return false; // still being written
                            }
                        }, 5000), "no snapshot file that decodes");
                        Assert.Equal(ImageFormat.Jpeg.Guid, снимок.формат);
                        // The saved picture must be exactly the server picture's width and height.
                        Assert.Equal(new Size(VideoServer.Картинка.Ширина, VideoServer.Картинка.Высота), снимок.размер);
                    }
                    finally
                    {
                        установки.ПутьДляСнимков = было;
                        проект.SetПользовательскиеУстановки(установки);
                    }
                });
            }
            finally
            {
                // Runs even if the client part fails.
                Directory.Delete(папка, true);
            }
        }

        [Fact]
        public void ACameraWhoseStreamStoppedIsSubscribedAgain()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                // The server is connected here, and Готовый then waits for it at this address.
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                var последнийКадр = DateTime.MinValue;
                // Records when the last video packet of source 0 arrived; other sources and packet
                // types are ignored.
                сервер.соединение.Server.OnImageReadCallback += (клиент, буфер) =>
                {
                    if (буфер.ImageHeader.source == 0 && packetParser.PacketTypeHelper.IsVideo(буфер.PacketType))
                        последнийКадр = DateTime.Now;
                };
                // Frames must be seen before the freeze, or a stream that never started would pass
                // for one that was noticed and restarted.
                Assert.True(ЖдатьПока(() => последнийКадр != DateTime.MinValue), "camera 0 sends no frames");
                стенд.ЗаморозитьКамеру(0);
                // The first ListView among the log control's descendant controls holds its
                // entries, and the fourth column (index 3) is searched.
                var список = Все(форма).OfType<ВидеоКлиент.utils.Log>().SelectMany(Все).OfType<ListView>().First();
                Assert.True(ЖдатьПока(() => список.Items.Cast<ListViewItem>().Any(i => i.SubItems[3].Text.Contains("Переподписка"))),
                    "the frozen camera was not noticed");
                // Only frames after the log entry was seen count, and they must come within 5 s.
                var переподписка = DateTime.Now;
                Assert.True(ЖдатьПока(() => последнийКадр > переподписка, 5000), "no frames after the resubscription");
            });
        }
    }
}
