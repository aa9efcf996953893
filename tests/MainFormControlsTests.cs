/*
 * UI tests that drive the main form against a local video server run by the shared fixtures
 * СоСтендом and СКлиентом. Each test connects the form, waits for the server with Готовый, then
 * acts through the form's own controls. Private fields are read with Поле, and toolbar clicks are
 * raised with Нажать, neither going through real input. Results are polled with ЖдатьПока rather
 * than awaited. The Clear test adds a uniquely named view to the form's working project and
 * removes it in a finally block, so the project is left as it was found. The calibration test
 * walks the inspector's PropertyGrid through its private root item.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
    /// The main form's controls against the video server stand-in: the view menu's Clear, the toolbar's sound and play
    /// buttons, and the slave PTZ camera's calibration points set with the mouse on the master camera's cell.
    /// (The main menu bar is reached through its items' handlers: its click fails under Mono for now.)
    /// </summary>
    [Collection("packetConsts")]
    public class MainFormControlsTests
    {
        /// <summary>
        /// Reads an instance field, public or not, by name from the object's runtime type; a
        /// missing name makes GetField return null and GetValue throw, and a wrong T fails the
        /// cast.
        /// </summary>
        internal static T Поле<T>(object o, string имя) =>
            (T)o.GetType().GetField(имя, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        /// <summary>A toolbar button pressed, as the toolbar reports its click.</summary>
        internal static void Нажать(ToolBarButton кнопка) => PtzTests.Raise(кнопка.Parent, "OnButtonClick", new ToolBarButtonClickEventArgs(кнопка));

        /// <summary>
        /// Fills a view with two cameras, clears it from the View menu, saves, and checks that the
        /// saved view has no cells and reopens empty.
        /// </summary>
        [Fact]
        public void ClearInTheViewMenuEmptiesTheViewAndItsSavedCells()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                // The server must be connected before Готовый can return it.
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                // A Guid-suffixed name keeps this view apart from views already saved in the
                // profile by earlier runs.
                var имя = "cleared-view-" + Guid.NewGuid().ToString("N");
                форма.рабочийПроект.SetView(new ВидType(GridType.RowsByColumns, имя, true, 2, 2));
                // The view is removed in finally even when an assertion fails, so it is not left
                // in the project.
                try
                {
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя);
                    var дерево = Поле<ToolBarButton>(форма, "toolBarButton_ViewsTree");
                    Нажать(дерево); // the views tree shown and closed: the views are read anew from the profile
                    Нажать(дерево);
                    // Each of the first two cameras is added through the same context-menu command
                    // the tree offers, with a one-item selection; Single throws if the command is
                    // missing or appears twice.
                    foreach (IВидеовход камера in сервер.Видеоустройства.Take(2))
                        камера.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Добавить камеру в вид")
                            .handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { камера }), new CancelEventArgs());
                    Assert.Equal(2, форма.VideoPanelsManager.Cells.Count(c => !c.IsEmpty));
                    var очистить = Поле<MenuItem>(форма, "menuItem_Вид_Очистить");
                    Assert.True(очистить.Enabled, "Вид → Очистить is disabled");
                    // PerformClick runs the menu item's handler directly, which the class summary
                    // gives as the way to reach the menu bar.
                    очистить.PerformClick();
                    Assert.All(форма.VideoPanelsManager.Cells, c => Assert.True(c.IsEmpty));
                    Поле<MenuItem>(форма, "menuItem_Сохранить").PerformClick();
                    // The name is built from hex digits only, so it cannot break the quoted XPath
                    // literal.
                    var сохранённый = форма.Project.Document.SelectSingleNode($"//view[@name='{имя}']");
                    Assert.NotNull(сохранённый);
                    Assert.Empty(сохранённый.SelectNodes("cell").Cast<System.Xml.XmlNode>());
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя); // opened again
                    Assert.All(форма.VideoPanelsManager.Cells, c => Assert.True(c.IsEmpty));
                }
                finally
                {
                    // RemoveView takes the view-switch button index from the same project.
                    форма.рабочийПроект.RemoveView(имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
                }
            });
        }

        /// <summary>
        /// Adds a sound to the view, then checks that the toolbar's sound button silences the
        /// output buffer and that a second press restores the user's volume.
        /// </summary>
        [Fact]
        public void TheSoundButtonMutesTheViewsSoundAndTurnsItBackOn()
        {
            СКлиентом("secret", (форма, адрес) =>
            {
                var сервер = Готовый(форма, адрес);
                var кнопка = Поле<ToolBarButton>(форма, "toolBarButton_Sound");
                Assert.False(кнопка.Enabled); // no sound in the view yet
                var звук = сервер.Аудиоустройства.OfType<IАудиоустройство>().First();
                звук.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Добавить звук в вид")
                    .handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { звук }), new CancelEventArgs());
                DirectSound.DirectSoundBuffer устройство = null;
                // The buffer is assigned inside the polled lambda, so once the wait succeeds it
                // holds the output that appeared.
                Assert.True(ЖдатьПока(() => (устройство = SoundTests.Устройство(сервер)) != null), "no sound reached the output");
                Assert.True(кнопка.Enabled, "the sound button is disabled while a sound plays");
                Нажать(кнопка);
                Assert.Equal(-10000, устройство.Volume); // DirectSound's silence
                Нажать(кнопка);
                Assert.Equal(форма.рабочийПроект.GetПользовательскиеУстановки().Громкость, устройство.Volume);
                // Guards against a user volume that is itself silence, which would let the
                // previous assertion pass without the button doing anything.
                Assert.NotEqual(-10000, устройство.Volume);
            });
        }

        /// <summary>
        /// Opens an archive view with camera 0 and checks that Play moves play time forward and
        /// PlayBack moves it backward. A second PlayBack press stops the playback, and both buttons
        /// are disabled again in a live view.
        /// </summary>
        [Fact]
        public void TheToolbarsPlayAndPlayBackButtonsPlayTheArchiveView()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var play = Поле<ToolBarButton>(форма, "toolBarButton_Play");
                var назад = Поле<ToolBarButton>(форма, "toolBarButton_PlayBack");
                ((IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(GridType.RowsByColumns, "Архив", false, 1, 1));
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                // Camera 0 of the server at адрес is put into the archive view opened above.
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                Assert.True(ЖдатьПока(() => сервер.Плеер is Clients.IPlayer п && п.ReadyToPlay), "the player did not get its records");
                var сейчас = DateTime.Now;
                var панель = Все(форма).OfType<ПанельПроигрывателя>().Single();
                // Truncates now to the hour and steps back 30 minutes; for example, 14:47 becomes
                // 13:30.
                панель.установитьДату(new DateTime(сейчас.Year, сейчас.Month, сейчас.Day, сейчас.Hour, 0, 0).AddMinutes(-30)); // the stand-in's recorded hour
                var плееры = Поле<Clients.TPlayerList>(форма, "players");
                Assert.True(play.Enabled && назад.Enabled, "the toolbar's play buttons are disabled in an archive view");

                Нажать(play);
                Assert.True(панель.IsPlaying);
                var было = плееры.PlayTime;
                // Play time must grow by more than 1 unit, so one small tick is not enough to
                // count as playing.
                Assert.True(ЖдатьПока(() => плееры.PlayTime > было + 1), "the archive did not play forward");
                Нажать(назад);
                Assert.True(панель.IsPlayingBack && !панель.IsPlaying);
                было = плееры.PlayTime;
                // Reversed condition: play time has to fall by more than 1 unit below its value
                // when PlayBack was pressed.
                Assert.True(ЖдатьПока(() => плееры.PlayTime + 1 < было), "the archive did not play back");
                Нажать(назад);
                Assert.False(панель.IsPlayingBack);

                ((IМенеджерВидов)форма).открытьВиртуальныйВид(); // a live view: nothing to play
                Assert.False(play.Enabled || назад.Enabled);
            });
        }

        /// <summary>
        /// Links camera 1 as the PTZ slave of camera 0 and sets three calibration points by
        /// clicking on the master's cell. Before each point is stored the slave is turned, and the
        /// test then checks that the points persist and that a click between them turns the slave
        /// to an interpolated position.
        /// </summary>
        [Fact]
        public void CalibrationPointsSetWithTheMouseAreKeptAndAClickOnTheMasterCellTurnsTheSlaveCamera()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                // The form is shown and the inspector made visible, so the cell bounds and the
                // inspector's grid used below are available.
                форма.УправляемаяФорма.Show();
                форма.установитьВидимостьИнспектора(true);
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                // The master is camera 0 and the slave camera 1, matching the indices 0 and 1
                // passed to the test server's PTZ calls.
                Видеовход мастер = сервер.Видеоустройства[0], подчинённая = сервер.Видеоустройства[1];
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                // the slave's set-up, as the existing slave PTZ test gives it (set directly; SlavePtzRelayIconAndViewButtonTests sets the link through its rows)
                подчинённая.PTZ_Протокол = PTZ.ProtocolType.Panasonic_850;
                подчинённая.изменитьНастройку("ptz.control.calibration1", "0;40;0;0;40;0");
                подчинённая.изменитьНастройку("ptz.control.maxzoom", "20");
                мастер.УправляемаяPTZКамера = подчинённая.Маркер;
                мастер.ИспользоватьУправляемуюPTZКамеру = true;
                // All four conditions are awaited together, because the settings come back from
                // the server asynchronously.
                Assert.True(ЖдатьПока(() => подчинённая.IsPTZ && мастер.ИспользоватьУправляемуюPTZКамеру && подчинённая.МожемУправлять
                    && !подчинённая.ПараметрыПоворотнойКамеры.Калибровка.IsEmpty), "the slave PTZ settings were not taken");

                var ячейка = форма.VideoPanelsManager.Cells.First(c => c.Tag == мастер);
                var панель = (Control)форма.VideoPanelsManager.PrimaryVideoPanel;
                Assert.True(ЖдатьПока(() => ячейка.GetCellBoundsInScreenCoords(false).Width > 0), "the cell was not laid out");
                var r = ячейка.GetCellBoundsInScreenCoords(false);
                // Maps fractions of the cell to a panel point. For example, fx 0.25 on a cell at
                // screen X 100 with width 400 gives screen X 200, which is then converted to panel
                // client coordinates. Mouse down and up are raised there.
                Action<double, double> щёлкнуть = (fx, fy) =>
                {
                    var т = панель.PointToClient(new Point(r.X + (int)(r.Width * fx), r.Y + (int)(r.Height * fy)));
                    PtzTests.Raise(панель, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, т.X, т.Y, 0));
                    PtzTests.Raise(панель, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, т.X, т.Y, 0));
                };

                // the points row of the master camera in the inspector: its buttons come to the command panel
                var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
                инспектор.отметитьВДереве(мастер);
                // Searches every row of the grid, nested ones included, so the points row is found
                // wherever it sits.
                Func<string, GridItem> строка = подпись => СтрокиСетки(сетка).FirstOrDefault(g => g.Label == подпись);
                Assert.True(ЖдатьПока(() => строка("Точки соответствия") != null), "no calibration points row: " + string.Join(", ", СтрокиСетки(сетка).Select(g => g.Label)));
                сетка.SelectedGridItem = строка("Точки соответствия");
                // Finds a button anywhere on the form by its text; Single fails if the text is
                // missing or shared.
                Func<string, Button> кнопка = текст => Все(форма).OfType<Button>().Single(b => b.Text == текст);
                var точки = мастер.ТочкиСоответствияСPTZКамерой;
                // Three points, at the top-left, top-right and bottom-left quarters of the cell,
                // each with the pan and tilt the slave is turned to for it.
                foreach (var (fx, fy, пан, тилт) in new[] { (0.25, 0.25, 10.0, 20.0), (0.75, 0.25, 30.0, 20.0), (0.25, 0.75, 10.0, 40.0) })
                {
                    PtzTests.Raise(кнопка("Новая"), "OnClick", EventArgs.Empty);
                    щёлкнуть(fx, fy); // the current point goes where the mouse clicked
                    стенд.ПовернутьPTZ(1, пан, тилт); // the slave camera turned onto that spot
                    PtzTests.Raise(кнопка("Задать"), "OnClick", EventArgs.Empty);
                    // A point counts as taken once no unset points remain and the last stored
                    // slave position has the pan just applied.
                    Assert.True(ЖдатьПока(() => точки.НетНеЗаданныхТочек && точки.получитьПоложенияПоворотнойКамеры().Cast<ПоложениеПоворотнойКамеры>().LastOrDefault().pan == пан),
                        "the slave camera's position was not taken for the point");
                }
                Assert.Equal(0, стенд.PTZ(0).ПакетовКоманд); // the clicks placed points: the master is not steered
                // The condition is never true, so this only waits 1.5 s; its result is
                // deliberately ignored.
                ЖдатьПока(() => false, 1500); // the grid refreshes the camera's rows after its changes: the row stays
                Assert.NotNull(строка("Точки соответствия"));
                сетка.SelectedGridItem = строка("Название"); // another row: the editing ends, the points are read from the server
                Assert.True(ЖдатьПока(() => точки.Count == 3), "the points were not kept: " + точки);
                var места = точки.получитьТочкиСтационарнойКамеры().Cast<Point>().ToArray();
                // The points sit at 0.25 and 0.75 of the cell, half a width apart, which is about
                // 2047; the range allows for pixel rounding.
                Assert.InRange(места[1].X - места[0].X, 1900, 2200); // a half of the cell's 4095
                Assert.InRange(места[2].Y - места[0].Y, 1900, 2200);
                Assert.Equal(new[] { 10.0, 30.0, 10.0 }, точки.получитьПоложенияПоворотнойКамеры().Cast<ПоложениеПоворотнойКамеры>().Select(п => п.pan));

                // The cell centre lies between the points, so the expected slave position is pan
                // 20 (between 10 and 30) and tilt 30 (between 20 and 40), each within 1.
                щёлкнуть(0.5, 0.5); // between the points: the slave turns there
                Assert.True(ЖдатьПока(() => Math.Abs(стенд.PTZ(1).ПоложениеПан - 20) < 1 && Math.Abs(стенд.PTZ(1).ПоложениеТилт - 30) < 1, 5000),
                    $"the slave camera was not turned: pan {стенд.PTZ(1).ПоложениеПан}, tilt {стенд.PTZ(1).ПоложениеТилт}");
            });
        }

        /// <summary>
        /// Flattens a grid item depth-first, the item before its children; null yields an empty
        /// sequence.
        /// </summary>
        static System.Collections.Generic.IEnumerable<GridItem> Строки(GridItem g) => g == null ? Enumerable.Empty<GridItem>() : new[] { g }.Concat(g.GridItems.Cast<GridItem>().SelectMany(Строки));
        /// <summary>
        /// Starts from PropertyGrid's private root item field; if that field does not exist,
        /// GetField returns null and the call throws.
        /// </summary>
        static System.Collections.Generic.IEnumerable<GridItem> СтрокиСетки(PropertyGrid сетка) =>
            Строки((GridItem)typeof(PropertyGrid).GetField("root_grid_item", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(сетка));
    }
}
