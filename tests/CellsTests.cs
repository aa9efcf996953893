/*
 * Exercises video cells against the test video server and a bare panel manager. СВидом connects
 * the server, builds a two-cell view from the cells the test supplies, opens it and runs the body;
 * finally it removes the view and saves the profile. The tests check that two cells on one camera
 * both read its frames, and that a cell's saved interval and picture reach the camera. They also
 * check that a dropped camera is stored in the view with its speed and brightness, and that an old
 * primary panel is disposed only once stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Domination.VideoOutput;
using Domination.Net;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// The cells of a view and their camera's live video: the same camera in two cells, a cell's saved settings, against
    /// the video server stand-in.
    /// </summary>
    [Collection("packetConsts")]
    public class CellsTests
    {
        /// <summary>The stand-in's server connected and a new live view of two cells holding the given cells opened; the
        /// job gets the stand-in and the server; the view leaves the profile.</summary>
        static void СВидом(Action<КлиентскаяФорма, VideoServer.Сервер, Сервер> работа, Func<IPAddress, CellType[]> ячейки) =>
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                ((IViewManager)форма).добавитьКамеруВВид(адрес, 0, null, true, null); // connects the server
                var сервер = Готовый(форма, адрес);
                var имя = "cells-" + Guid.NewGuid().ToString("N");
                форма.рабочийПроект.SetView(new ВидType(GridType.Simple, имя, true, 1, 2));
                try
                {
                    // The cells come from the test's factory because they need the address, which
                    // exists only inside СоСтендом.
                    foreach (var ячейка in ячейки(адрес))
                        форма.рабочийПроект.SetCell(имя, ячейка);
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя);
                    работа(форма, стенд, сервер);
                }
                finally
                {
                    форма.рабочийПроект.RemoveView(имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
                    форма.Project.Save();
                }
            });

        [Fact]
        public void BothCellsShowingTheSameCameraGetItsLiveFrames()
        {
            СВидом((форма, стенд, сервер) =>
            {
                int кадров = 0, прочтений = 0;
                // The first sighting of a buffer hooks its Released event. Each later handing of
                // an already-seen buffer adds to кадров.
                var буферы = new HashSet<Buffers.TDecodedBuffer>();
                // runs after the form's handler has handed the frame to the cells; a cell that cannot draw (no DirectDraw
                // here) reads the frame at once: its setReaded raises the buffer's Released
                форма.СистемныеОбъекты.DecodersManager.ImageDecoded += (decoder, client, buffer) =>
                {
                    // Only decodes for source 1 count, the camera that both cells show.
                    if (!(client is Clients.IVideoClient в && в.SourceNo == 1))
                        return;
                    lock (буферы)
                        if (буферы.Add(buffer))
                            buffer.Released += (к, б) =>
                            {
                                // A release counts as a cell reading only when a TVideoCell method
                                // is on the call stack, which separates cell reads from other
                                // releases.
                                if (new System.Diagnostics.StackTrace().GetFrames().Any(f => f.GetMethod()?.DeclaringType == typeof(Cells.TVideoCell)))
                                    Interlocked.Increment(ref прочтений);
                            };
                        else
                            Interlocked.Increment(ref кадров);
                };
                Assert.True(ЖдатьПока(() => Volatile.Read(ref кадров) > 3), "the camera's live video was not decoded");
                int k = Volatile.Read(ref кадров), r = Volatile.Read(ref прочтений);
                // Two cells reading every frame should give at least twice as many readings as
                // frames; for example, 4 frames need 8 or more readings.
                Assert.True(r >= 2 * k, r + " readings by the cells of " + k + " frames");
            }, адрес => new[] { new CellType(0, адрес, 1, 0, false), new CellType(1, адрес, 1, 0, false) });
        }

        [Fact]
        public void ACellsSavedTimegapAndPictureReachTheCamerasStreamWhenTheViewOpens()
        {
            СВидом((форма, стенд, сервер) =>
            {
                // 500 ms a frame asks for key frames only (the delta frames come below 110 ms; the camera's own speed: 25)
                Assert.True(ЖдатьПока(() => стенд.ИнтервалыКамеры(1).SequenceEqual(new[] { 1000 })),
                    "camera 1 is sent at " + string.Join(",", стенд.ИнтервалыКамеры(1)) + " ms");
                // The brightness, contrast and gamma saved with the cell are expected on the video
                // client's codec settings.
                var кодек = сервер.найтиВидеоКлиента(1).CodecSetting;
                Assert.Equal((20, 10, 1.5), (кодек.Brightness, кодек.Contrast, кодек.Gamma));
            }, адрес => new[] { new CellType(0, адрес, 1, 500, false) { Яркость = 20, Контраст = 10, Гамма = 1.5 } });
        }

        [Fact]
        public void ACameraDroppedIntoACellOfTheOpenViewIsKeptWithItsSpeedAndPicture()
        {
            СВидом((форма, стенд, сервер) =>
            {
                var камера = (Видеовход)сервер.Видеоустройства[1];
                // Brightness is set on the camera before the drop so the test can see it copied
                // into the cell stored in the view.
                камера.НастройкиИзображения.ЯркостьДекодера = 20;
                форма.УправляемаяФорма.Show();
                var ячейка = форма.VideoPanelsManager.Cells.Last();
                // The cell has no size until the shown form lays it out; the drop point is then
                // the centre of its screen bounds.
                Assert.True(ЖдатьПока(() => ячейка.GetCellBoundsInScreenCoords(false).Width > 0), "the cell was not laid out");
                var r = ячейка.GetCellBoundsInScreenCoords(false);
                // Control.OnDragDrop is protected, so the drop is raised by reflection, with drag
                // data holding the camera and copy effects allowed.
                typeof(System.Windows.Forms.Control).GetMethod("OnDragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(форма.VideoPanelsManager.PrimaryVideoPanel, new object[] { new System.Windows.Forms.DragEventArgs(new System.Windows.Forms.DataObject(
                        new ВидеоКлиент.utils.DragNDropData(камера, null)), 0, r.X + r.Width / 2, r.Y + r.Height / 2, System.Windows.Forms.DragDropEffects.Copy, System.Windows.Forms.DragDropEffects.Copy) });
                Assert.True(форма.рабочийПроект.GetCellAttributes((string)форма.Вид.имя, 1, out var сохранённая), "the view kept no cell");
                // The stored cell is expected to hold source 1, the camera's viewing speed as its
                // timegap, and brightness 20.
                Assert.Equal((1, камера.Скорость_просмотра, (sbyte)20), (сохранённая.source, сохранённая.timegap, сохранённая.Яркость));
            }, адрес => new CellType[0]);
        }

        class Журнал : ILogSystem
        {
            public void log_добавитьСобытие(Событие событие) { }
            public void logException(Exception e, string actionDescription) { }
        }

        [Fact]
        public void TheOldPrimaryPanelIsDisposedOnlyAfterTheDrawThreadStoppedIt()
        {
            // A panel manager built with no form or server, started before any panel is made.
            var менеджер = new Cells.VideoPanelsManager(false, new Журнал(), new List<VideoDeviceInfoPattern>(), false);
            менеджер.Start();
            var контекст = System.Threading.SynchronizationContext.Current;
            try
            {
                var старая = (Cells.TVideoPanel)менеджер.CreatePrimaryPanel(null, SurfacesAllocation.SystemMemory);
                var состояние = new System.Collections.Concurrent.BlockingCollection<Cells.TVideoPanel.VideoPanelState>();
                // The state is read inside the Disposed handler, so the assert sees the state the
                // panel had when it was disposed.
                старая.Disposed += (s, e) => состояние.Add(старая.State);
                // the caller's thread here: a plain context, whose posts run on the pool
                System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());
                менеджер.CreatePrimaryPanel(null, SurfacesAllocation.SystemMemory); // a second call makes the primary panel again
                // Waits up to five seconds for the old panel to be disposed.
                Assert.True(состояние.TryTake(out var приDispose, 5000), "the old panel was not disposed");
                Assert.Equal(Cells.TVideoPanel.VideoPanelState.Stop, приDispose);
            }
            finally
            {
                // Restores the thread's original context so that the plain one set above does not
                // leak into later code on this thread.
                System.Threading.SynchronizationContext.SetSynchronizationContext(контекст);
                менеджер.Dispose();
            }
        }
    }
}
