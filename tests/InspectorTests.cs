/*
 * Drives the video client's main form through its own handlers, reaching private fields and
 * methods by reflection, and checks the results through the project and the server. The areas
 * covered are the inspector's PTZ calibration editor, the open view's events, timed view
 * switching, alarm views, dropping a camera on a view button and the user-actions observer logger.
 * Each test except the last runs its body inside СКлиентом, which shows the form, turns the
 * inspector on and connects the server manager before handing over the form and address. Views a
 * test adds to the shared working project are removed in finally blocks, and the switch-button
 * index is put back there too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.Net;
using Domination.VideoOutput;
using Xunit;
using static Tests.ClientStartTests;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Dialogs;

namespace Tests
{
    /// <summary>
    /// The object inspector of the client as its program starts it: a row's editor opened by the
    /// property grid's own button gets the form's services and its value reaches the server.
    /// </summary>
    [Collection("packetConsts")]
    public class InspectorTests
    {
        /// <summary>
        /// Walks a grid item tree depth-first, each item before its children; a null root gives an
        /// empty sequence, so a search made before the grid has built its items just finds nothing
        /// and the caller's polling goes on.
        /// </summary>
        static IEnumerable<GridItem> Строки(GridItem g) => g == null ? Enumerable.Empty<GridItem>() : new[] { g }.Concat(g.GridItems.Cast<GridItem>().SelectMany(Строки));
        /// <summary>
        /// Reads a non-public instance field declared on t itself, so t must be the declaring type,
        /// such as PropertyGrid or главнаяФорма, not a subclass; an unknown name makes GetField
        /// return null and the call throws.
        /// </summary>
        static object Поле(object o, Type t, string имя) => t.GetField(имя, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>The client (logged in as admin) shown with its inspector, against a stand-in server of its own.</summary>
        static void СКлиентом(Action<КлиентскаяФорма, IPAddress> работа) =>
            ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.УправляемаяФорма.Show();
                форма.установитьВидимостьИнспектора(true);
                // Only starts the connection; test bodies go through Готовый before they use the
                // server's devices.
                форма.ДиспетчерСерверов.подключить(адрес);
                работа(форма, адрес);
            });

        [Fact]
        public void ThePtzCalibrationRowsEditorOpenedByTheGridStoresTheChosenCalibrationOnTheServer()
        {
            // The calibration file goes in the folder the dialog lists, under a Guid name so runs
            // do not clash; the dialog's list is later searched by this file name.
            var каталог = Path.Combine(Helpers.AppDataPath, "Калибровка камер");
            Directory.CreateDirectory(каталог);
            var файл = Path.Combine(каталог, "insp-" + Guid.NewGuid().ToString("N") + ".cal");
            using (var w = new BinaryWriter(File.Create(файл)))
            {
                // Layout written: a count of 5, then 20.0, which comes back later as maxZoom, then
                // one triple per zoom of zoom, 60/zoom and 45/zoom; for zoom 5 that is 5, 12, 9.
                w.Write(5);
                w.Write(20.0);
                foreach (var zoom in new[] { 1.0, 5, 10, 15, 20 })
                {
                    w.Write(zoom);
                    w.Write(60.0 / zoom);
                    w.Write(45.0 / zoom);
                }
            }
            try
            {
                СКлиентом((форма, адрес) =>
                {
                    var камера = (Видеовход)Готовый(форма).Видеоустройства[0];
                    // Starting from an empty calibration makes the later non-empty check prove
                    // that the editor stored one.
                    Assert.True(камера.ПараметрыПоворотнойКамеры.Калибровка.IsEmpty);
                    var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                    var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
                    // Selecting the camera in the tree makes the grid show its properties; the
                    // rows appear later, so the next step polls for up to 5000 ms.
                    инспектор.отметитьВДереве(камера);
                    GridItem строка = null;
                    // The rows are found through the grid's private root item, because the grid
                    // exposes them only through it.
                    Assert.True(ClientStartTests.ЖдатьПока(() => (строка = Строки((GridItem)Поле(сетка, typeof(PropertyGrid), "root_grid_item"))
                        .FirstOrDefault(g => g.Label == "Параметры поворотной камеры")) != null, 5000), "the camera's PTZ row is not in the grid");

                    // The row's "..." button, as the grid's view handles its click.
                    сетка.SelectedGridItem = строка;
                    // Calls the grid view's private DialogButtonClicked handler with a null
                    // sender, as a click on the row's button does, so the editor is opened by the
                    // grid and not built by the test.
                    var вид = Поле(сетка, typeof(PropertyGrid), "property_grid_view");
                    вид.GetType().GetMethod("DialogButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(вид, new object[] { null, EventArgs.Empty });

                    // The editor opened its dialog beside the video through the form's dialog manager.
                    var диалог = Все(форма).OfType<ПараметрыПоворотнойКамерыДиалог>().Single();
                    var список = Все(диалог).OfType<ListView>().Single();
                    // Single throws if the written file is not listed, or is listed twice.
                    список.Items.Cast<ListViewItem>().Single(i => i.Text == Path.GetFileName(файл)).Selected = true;
                    Все(диалог).OfType<Button>().Single(b => b.Text == "Установить").PerformClick();

                    // Storing goes through the server, so the value is polled for up to 5000 ms.
                    Assert.True(ClientStartTests.ЖдатьПока(() => !камера.ПараметрыПоворотнойКамеры.Калибровка.IsEmpty, 5000), "the calibration was not stored");
                    // 20.0 is the second value written to the file.
                    Assert.Equal(20.0, камера.ПараметрыПоворотнойКамеры.Калибровка.maxZoom);
                    // and the server keeps it: a new connection reads it back
                    ClientStartTests.ЖдатьПока(() => false, 1000);
                    // Reconnecting builds the camera anew from what the server sends; NotSame
                    // shows the value below is not the cached object.
                    форма.ДиспетчерСерверов.отключить(камера.Сервер);
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var снова = (Видеовход)Готовый(форма).Видеоустройства[0];
                    Assert.NotSame(камера, снова);
                    Assert.Equal(20.0, снова.ПараметрыПоворотнойКамеры.Калибровка.maxZoom);
                });
            }
            finally
            {
                // Runs even when the client part fails, so no calibration file is left in the
                // listed folder.
                File.Delete(файл);
            }
        }

        [Fact]
        public void TheOpenViewTellsThePlugInsWhenACameraLeavesItAndWhenItClosesAndIsAPlayerInTheArchive()
        {
            СКлиентом((форма, адрес) =>
            {
                var сервер = Готовый(форма);
                ((IМенеджерВидов)форма).открытьВиртуальныйВид();
                // Camera 0 of the server goes into the virtual view opened just before, giving one
                // camera to remove.
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                var живой = форма.CurrentView;
                // The live view must not be a player; the last check shows the 1x1 view opened
                // afterwards is one.
                Assert.False(живой is CommonControls.Interfaces.IPlayerView);
                var ушли = new List<IВидеовход>();
                var закрыт = 0;
                // The handlers are attached after the camera is added, so only the removal and the
                // closing are recorded.
                живой.CameraRemoved += ушли.Add;
                живой.Closing += v => закрыт++;
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).убратьКамеруИзВида(адрес, 0));
                // Exactly one CameraRemoved, carrying the same device object the server holds at
                // index 0.
                Assert.Same(сервер.Видеоустройства[0], Assert.Single(ушли));
                ((IМенеджерВидов)форма).открытьВиртуальныйВид(new vi.ВидType(GridType.RowsByColumns, "", false, 1, 1));
                Assert.Equal(1, закрыт);
                Assert.IsAssignableFrom<CommonControls.Interfaces.IPlayerView>(форма.CurrentView);
            });
        }

        [Fact]
        public void TheTimerButtonMovesToTheNextLiveViewAfterTheHoldTimeAndStopsWhenReleased()
        {
            СКлиентом((форма, адрес) =>
            {
                var проект = форма.рабочийПроект;
                // Saved so the finally block can put the shared project's index back.
                var индекс = проект.ИндексКнопкиПереключенияВидов;
                // A fresh label keeps these view names apart from views left by other runs.
                var метка = Guid.NewGuid().ToString("N");
                // A hold time of 1 lets a single tick move on from the view.
                var a = new vi.ВидType(GridType.RowsByColumns, "A " + метка, true, 1, 1) { ВремяУдержания = 1 };
                var b = new vi.ВидType(GridType.RowsByColumns, "B " + метка, true, 1, 1) { ВремяУдержания = 1 };
                проект.SetView(a);
                проект.SetView(b);
                try
                {
                    // The index is set to the view count, which already includes A and B.
                    проект.ИндексКнопкиПереключенияВидов = проект.GetViewList(false).Count;
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги((string)a.имя);
                    Assert.Equal((string)a.имя, (string)форма.Вид.имя);
                    var таймер = Поле(форма, typeof(главнаяФорма), "секундныйТаймер");
                    // Calls the timer's protected OnTick directly, so a tick happens at once
                    // instead of after real time.
                    Action тик = () => таймер.GetType().GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(таймер, new object[] { EventArgs.Empty });
                    var кнопка = Поле(форма, typeof(главнаяФорма), "кнопкаПереключенияВидовПоТаймеру");
                    // Calls the toolbar's private click handler with the timer button, as a user's
                    // click does; each call toggles switching.
                    Action нажать = () => typeof(главнаяФорма).GetMethod("тулБарВидов_ButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(форма, new object[] { null, new ToolBarButtonClickEventArgs((ToolBarButton)кнопка) });
                    // The first press starts timed switching, and one tick leaves A.
                    нажать();
                    тик();
                    // the views of the profile before A (other runs') decide which one comes next: A is left
                    var следующий = (string)форма.Вид.имя;
                    Assert.NotEqual((string)a.имя, следующий);
                    // The second press stops it, so two more ticks leave the view unchanged.
                    нажать();
                    тик();
                    тик();
                    Assert.Equal(следующий, (string)форма.Вид.имя);
                }
                finally
                {
                    // Removing both views and restoring the index leaves the project as it was
                    // before the test.
                    проект.RemoveView((string)a.имя, индекс);
                    проект.RemoveView((string)b.имя, индекс);
                    проект.ИндексКнопкиПереключенияВидов = индекс;
                }
            });
        }

        [Fact]
        public void AnAlarmViewOfHigherPriorityTakesOverALowerOneWaitsAndTheTimerDoesNotSwitchAwayMeanwhile()
        {
            СКлиентом((форма, адрес) =>
            {
                var проект = форма.рабочийПроект;
                var индекс = проект.ИндексКнопкиПереключенияВидов;
                var метка = Guid.NewGuid().ToString("N");
                // Three views, N, T1 and T2, each with a hold time of 1, so an unheld view would
                // be left after one tick.
                var виды = new[] { "N ", "T1 ", "T2 " }.Select(n => new vi.ВидType(GridType.RowsByColumns, n + метка, true, 1, 1) { ВремяУдержания = 1 }).ToArray();
                foreach (var вид in виды)
                    проект.SetView(вид);
                try
                {
                    проект.ИндексКнопкиПереключенияВидов = проект.GetViewList(false).Count;
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги((string)виды[0].имя);
                    var таймер = Поле(форма, typeof(главнаяФорма), "секундныйТаймер");
                    Action тик = () => таймер.GetType().GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(таймер, new object[] { EventArgs.Empty });
                    // Timed switching is turned on here so the last ticks check that the alarm
                    // hold blocks it.
                    typeof(главнаяФорма).GetMethod("тулБарВидов_ButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(форма, new object[] { null, new ToolBarButtonClickEventArgs((ToolBarButton)Поле(форма, typeof(главнаяФорма), "кнопкаПереключенияВидовПоТаймеру")) });
                    var тревоги = (ДиспетчерОткрытияВидовПоТревоге)Поле(форма, typeof(главнаяФорма), "диспетчерОткрытияВидовПоТревоге");
                    // Builds hold arguments for view i with a 30-second hold and i as the third
                    // argument; the asserts below show index 2 taking over from 1 and 1 not taking
                    // over from 2.
                    Func<int, vi.АргументыУдержанияВида> тревога = i => new vi.АргументыУдержанияВида((string)виды[i].имя, TimeSpan.FromSeconds(30), i, false, false);

                    тревоги.открытьВид(null, тревога(1));
                    Assert.Equal((string)виды[1].имя, (string)форма.Вид.имя);
                    тревоги.открытьВид(null, тревога(2));
                    Assert.Equal((string)виды[2].имя, (string)форма.Вид.имя);
                    // A second T1 alarm while T2 is held must leave T2 on screen.
                    тревоги.открытьВид(null, тревога(1));
                    // Two ticks would switch away from an unheld view with hold time 1; T2 stays
                    // because its 30-second hold is still running.
                    тик();
                    тик();
                    Assert.Equal((string)виды[2].имя, (string)форма.Вид.имя);
                }
                finally
                {
                    foreach (var вид in виды)
                        проект.RemoveView((string)вид.имя, индекс);
                    проект.ИндексКнопкиПереключенияВидов = индекс;
                }
            });
        }

        [Fact]
        public void ACameraDroppedOnAViewButtonGoesIntoAFreeCellOfThatView()
        {
            СКлиентом((форма, адрес) =>
            {
                // Camera 1 is used and checked below as source 1 of the cell.
                var камера = Готовый(форма).Видеоустройства[1];
                var проект = форма.рабочийПроект;
                // An empty 2x2 view, so its first cell, 0, is free.
                var вид = new vi.ВидType(GridType.RowsByColumns, "V " + Guid.NewGuid().ToString("N"), true, 2, 2);
                проект.SetView(вид);
                try
                {
                    // Marking the view as a favourite gives it a toolbar button, which appears
                    // later, so the next step polls for up to 3000 ms.
                    ВидеоКлиент.UI.TreeOfViews.TreeOfViewsLogic.AddFavorite(вид);
                    var тулбар = ((MyMenu.ScrollableToolBox)Поле(форма, typeof(главнаяФорма), "тулБарВидов")).ToolBar;
                    ToolBarButton кнопка = null;
                    Assert.True(ClientStartTests.ЖдатьПока(() => (кнопка = тулбар.Buttons.Cast<ToolBarButton>()
                        .FirstOrDefault(b => (string)(b.Tag as vi.ВидType)?.имя == (string)вид.имя)) != null, 3000), "the view has no button");
                    форма.УправляемаяФорма.Show(); // the button where the user sees it
                    // A screen x one pixel inside the button's left edge, so the drop lands on
                    // this button and not on a neighbour.
                    var x = тулбар.PointToScreen(new System.Drawing.Point(кнопка.Rectangle.X + 1, 0)).X;
                    var данные = new DataObject(new ВидеоКлиент.utils.DragNDropData(камера, null));
                    // Calls Control's protected OnDragDrop on the toolbar with that point and the
                    // camera's drag data, as a real drop would.
                    typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(тулбар, new object[] { new DragEventArgs(данные, 0, x, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
                    // Cell 0 now holds the camera's host and source 1.
                    Assert.True(проект.GetCellAttributes((string)вид.имя, 0, out var ячейка));
                    Assert.Equal(камера.Host, ячейка.host);
                    Assert.Equal(1, ячейка.source);
                }
                finally
                {
                    проект.RemoveView((string)вид.имя, проект.ИндексКнопкиПереключенияВидов);
                }
            });
        }

        [Fact]
        public void AReportLostWhileNoObserverListensDoesNotStopTheLaterOnes()
        {
            // The logger is pointed at a free port on which no observer listens yet.
            var address = "http://127.0.0.1:" + ObserverTests.FreePort() + "/UsersActionsObserver";
            var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UsersActionsObserverLogger.ConfigFileName);
            var config = Path.Combine(Path.GetTempPath(), "insp-observer-" + Guid.NewGuid().ToString("N") + ".config");
            // Copies the shipped config and swaps its fixed observer address for the test's
            // address, so the shipped file is left as it is.
            File.WriteAllText(config, File.ReadAllText(shipped).Replace("http://127.0.0.1:8734/UsersActionsObserver", address));
            try
            {
                using (var logger = new UsersActionsObserverLogger(config))
                {
                    var вид = new vi.ВидType(GridType.RowsByColumns, "V", true, 1, 1);
                    // Both reports are made while nothing listens, so they are lost.
                    logger.Login("первый");
                    logger.OpenView(вид, () => Enumerable.Empty<IИсточникВидеоСигнала>());
                    // The observer starts only after the lost reports.
                    var host = ObserverTests.StartObserver(address, out _);
                    try
                    {
                        logger.Login("второй");
                        // The later login still arrives, as user name @ machine name, so the
                        // earlier failures did not stop the logger.
                        Assert.Equal("второй@" + Environment.MachineName, host.WaitLogin(out _));
                    }
                    finally { host.Stop(); }
                }
            }
            finally
            {
                // Deletes the temporary config whether or not the test passed.
                File.Delete(config);
            }
        }
    }
}
