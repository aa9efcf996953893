/*
 * Tests what the client restores when a user logs in again. The first test writes a view into the
 * project with camera 1 of the server in cell 1 and its sound 0, makes it the active view, and
 * logs in again. Once the server is ready, cell 1 must hold that camera, frames must arrive and
 * sound 0 must be the active channel. The second test checks that logging in again gives a new
 * server object for the same address. In finally both remove what they added and save the project,
 * so later tests start from the same project.
 */
using System;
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
    /// What the client opens at its login: the last view (opened before its server is ready) and the servers
    /// connected from the client, against the video server stand-in.
    /// </summary>
    [Collection("packetConsts")]
    public class StartViewTests
    {
        [Fact]
        public void TheLastViewOpenedAtLoginGetsItsCameraAndSoundOnceItsServerIsReady()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                // A unique view name, so it cannot clash with views saved by other runs.
                var имя = "startview-" + Guid.NewGuid().ToString("N");
                форма.рабочийПроект.SetServer(new ServerAttributes(адрес, true, PathString.Empty, false));
                форма.рабочийПроект.SetView(new ВидType(GridType.Simple, имя, true, 1, 2));
                // Cell index 1 shows camera 1 of the address; the next line gives the view sound
                // channel 0 of that address.
                форма.рабочийПроект.SetCell(имя, new CellType(1, адрес, 1, 0, false));
                форма.рабочийПроект.SetSound(имя, адрес, 0);
                try
                {
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя); // the last active view
                    форма.relogin("admin", "secret"); // the view opens again while its server connects
                    var сервер = Готовый(форма);
                    int кадров = 0;
                    // Only frames of source 1 are counted; more than two show a running stream,
                    // not a single frame.
                    сервер.соединение.Server.OnImageReadCallback += (клиент, буфер) => кадров += буфер.ImageHeader.source == 1 ? 1 : 0;
                    // The cell's Tag must be the very device object of the server made after the
                    // login.
                    Assert.True(ЖдатьПока(() => форма.VideoPanelsManager.Cells.ElementAt(1).Tag == сервер.Видеоустройства[1] && кадров > 2),
                        "the view's cell did not get its camera's video");
                    Assert.Same(сервер.Аудиоустройства[0], сервер.СистемныеОбъекты.SoundManager.АктивныйАудиоКанал);
                }
                finally
                {
                    // RemoveView also takes the project's view switch button index.
                    форма.рабочийПроект.RemoveView(имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
                    форма.рабочийПроект.RemoveServer(адрес);
                    форма.Project.Save();
                }
            });
        }

        [Fact]
        public void AServerConnectedFromTheClientIsConnectedAgainAfterLoggingInAgain()
        {
            СКлиентом("secret", (форма, адрес) =>
            {
                try
                {
                    var сервер = Готовый(форма);
                    форма.relogin("admin", "secret");
                    // The server ready after the new login is a different object from the one
                    // before it.
                    Assert.NotSame(сервер, Готовый(форма));
                }
                finally
                {
                    форма.рабочийПроект.RemoveServer(адрес);
                    форма.Project.Save();
                }
            });
        }
    }
}
