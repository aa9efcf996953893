/*
 * Saves a view into the profile, logs the client in again and reopens the view, then checks that
 * settings kept with the view reach the test video server's cameras. СВидом adds the server and a
 * two-cell view to the profile and runs the test body with the view's name. In a finally, it
 * removes both and saves the profile, so later tests do not meet them. ОткрытьСнова saves, logs in
 * again, waits for a ready server and switches to the view.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Domination.Net;
using Domination.VideoOutput;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// A view's saved settings reach the cameras when the view opens: a cell's frames on request, the view's sound.
    /// Each view is saved in the profile, the client logs in again (the view closes, the profile is read again) and the
    /// view is opened again, against the video server stand-in.
    /// </summary>
    [Collection("packetConsts")]
    public class CellOptionsTests
    {
        /// <summary>A new live view of two cells and the stand-in's server in the profile; the job runs; both leave the profile.</summary>
        static void СВидом(КлиентскаяФорма форма, IPAddress адрес, Action<string> работа)
        {
            // A GUID in the name keeps this run's view apart from any view already in the profile.
            var имя = "cellopt-" + Guid.NewGuid().ToString("N");
            форма.рабочийПроект.SetServer(new ServerAttributes(адрес, true, PathString.Empty, false));
            форма.рабочийПроект.SetView(new ВидType(GridType.Simple, имя, true, 1, 2));
            try
            {
                работа(имя);
            }
            finally
            {
                форма.рабочийПроект.RemoveView(имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
                форма.рабочийПроект.RemoveServer(адрес);
                // Saving after the removals writes the cleaned profile back, because the test body
                // may have saved it with the view still in it.
                форма.Project.Save();
            }
        }

        static void ОткрытьСнова(КлиентскаяФорма форма, string имя)
        {
            // Saving must come first: after relogin the view is rebuilt from the profile, so
            // unsaved changes would be lost.
            форма.Project.Save();
            форма.relogin("admin", "secret");
            Готовый(форма);
            ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя);
        }

        [Fact]
        public void ACellThatTakesFramesOnRequestStopsItsCamerasStreamWhenTheSavedViewOpensAgain()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                ((IViewManager)форма).добавитьКамеруВВид(адрес, 0, null, true, null); // connects the server
                Готовый(форма);
                СВидом(форма, адрес, имя =>
                {
                    форма.рабочийПроект.SetCell(имя, new CellType(0, адрес, 0, 0, false));
                    // Cell 1 takes frames on request (last argument true) and cell 0 streams
                    // normally, which is why the frame counters are kept per source.
                    форма.рабочийПроект.SetCell(имя, new CellType(1, адрес, 1, 0, true));
                    форма.Project.Save();
                    форма.relogin("admin", "secret");
                    var сервер = Готовый(форма);
                    var кадры = new int[2];
                    сервер.соединение.Server.OnImageReadCallback += (клиент, буфер) =>
                    {
                        // Counts JPEG frames per source; source & 1 maps sources 0 and 1 to their
                        // own counter slots.
                        if (буфер.PacketType == packetParser.EPacketType.ptMSJpeg)
                            кадры[буфер.ImageHeader.source & 1]++;
                    };
                    // camera 1 streams in another view first
                    ((IМенеджерВидов)форма).открытьВиртуальныйВид();
                    Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 1));
                    // Camera 1 must already be streaming before the view opens. Only then does its
                    // count staying flat afterwards show that the view stopped that stream.
                    Assert.True(ЖдатьПока(() => кадры[1] > 0), "camera 1 sends no stream");

                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя);
                    var камера = сервер.Видеоустройства[1];
                    Assert.True(камера.ПолучатьКадрыПоЗапросу);
                    Assert.True(сервер.найтиВидеоКлиента(1)?.ПолучаемКадрыПоЗапросу);
                    // Waits 300 ms with no condition, so frames already under way arrive before
                    // the counts are taken.
                    ЖдатьПока(() => false, 300); // frames under way
                    int было0 = кадры[0], было1 = кадры[1];
                    Assert.True(ЖдатьПока(() => кадры[0] >= было0 + 3), "camera 0 of the view sends no stream");
                    // Camera 0 gains at least three frames in the same window in which camera 1's
                    // count must not move.
                    Assert.Equal(было1, кадры[1]);
                });
            });
        }

        [Fact]
        public void TheSoundAddedToAViewIsChosenAgainWhenTheSavedViewOpensAgain()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                ((IViewManager)форма).добавитьКамеруВВид(адрес, 0, null, true, null); // connects the server
                var сервер = Готовый(форма);
                СВидом(форма, адрес, имя =>
                {
                    форма.рабочийПроект.SetCell(имя, new CellType(0, адрес, 0, 0, false));
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя);
                    var звук = сервер.Аудиоустройства.OfType<IАудиоустройство>().First();
                    // The sound is added by calling the context-menu command's handler directly
                    // with the sound as the only selected object.
                    звук.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Добавить звук в вид")
                        .handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { звук }), new CancelEventArgs());

                    ОткрытьСнова(форма, имя);
                    var новый = форма.ДиспетчерСерверов.Подключённые.OfType<Сервер>().Single(с => с.Готов);
                    // Relogin makes a new server object, so the sound found chosen on it must come
                    // from the saved view.
                    Assert.NotSame(сервер, новый);
                    Assert.Same(новый.Аудиоустройства[0], новый.СистемныеОбъекты.SoundManager.АктивныйАудиоКанал);
                    Assert.Same(новый.Аудиоустройства[0], новый.СистемныеОбъекты.SoundManager.ЗвукВВиде);
                });
            });
        }
    }
}
