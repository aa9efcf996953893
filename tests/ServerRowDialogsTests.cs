/*
 * Drives the dialogs reached from a server's or a camera's rows in the object inspector, reaching
 * their private fields and handlers through reflection. Each test then checks the result on a new
 * Сервер object read over a new connection. СИнспектором shows the client with its inspector,
 * connects it to a local VideoServer.Сервер and hands the ready server to each test. ОткрытьСтроку
 * and ОткрытьРедактор choose a row and press its "..." through the grid's private view, and Снова
 * drops and re-establishes the connection. Tests on the video panel place a camera in a cell with
 * Ячейка and call the form's private mouse handlers with panel-relative points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.Net;
using packetParser;
using Xunit;
using static Tests.ClientStartTests;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils.Dialogs;

namespace Tests
{
    /// <summary>
    /// Dialogs opened from a server's rows in the client's object inspector (the grid's own "..."
    /// button): what they edit is stored on the video server and a new connection reads it back.
    /// </summary>
    [Collection("packetConsts")]
    public class ServerRowDialogsTests
    {
        /// <summary>
        /// Pre-order walk of a grid item and all items under it; a null root gives an empty
        /// sequence, so a poll before the grid has a root simply finds nothing.
        /// </summary>
        static IEnumerable<GridItem> Строки(GridItem g) => g == null ? Enumerable.Empty<GridItem>() : new[] { g }.Concat(g.GridItems.Cast<GridItem>().SelectMany(Строки));
        /// <summary>
        /// Reads a private instance field by name from the object's runtime type; a wrong name
        /// makes GetField return null and the GetValue call throw, which fails the test.
        /// </summary>
        static object Поле(object o, string имя) => o.GetType().GetField(имя, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        /// <summary>
        /// Calls a private instance method, here the dialogs' event handlers, with the sender and
        /// event arguments a control would pass.
        /// </summary>
        static void Вызвать(object o, string метод, params object[] аргументы) =>
            o.GetType().GetMethod(метод, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, аргументы);

        /// <summary>The client shown with its inspector and connected to the stand-in; the job gets the ready server.</summary>
        internal static void СИнспектором(Action<КлиентскаяФорма, IPAddress, Сервер> работа) => СИнспектором((форма, адрес, сервер, стенд) => работа(форма, адрес, сервер));

        /// <summary>
        /// The job runs inside СоСтендом, which supplies the form, the address and the video
        /// server, and pro is passed on to it. The window is shown and the inspector made visible
        /// before connecting, and the job starts only once Готовый has found the server ready. The
        /// shorter overload above drops the video server for jobs that do not look at it.
        /// </summary>
        internal static void СИнспектором(Action<КлиентскаяФорма, IPAddress, Сервер, VideoServer.Сервер> работа, bool pro = false) =>
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.УправляемаяФорма.Show();
                форма.установитьВидимостьИнспектора(true);
                форма.ДиспетчерСерверов.подключить(адрес);
                работа(форма, адрес, Готовый(форма), стенд);
            }, pro);

        /// <summary>Chooses the object's row with this label in the inspector's grid; gives the grid.</summary>
        internal static PropertyGrid ОткрытьСтроку(КлиентскаяФорма форма, IОбъектВДереве объект, string подпись)
        {
            var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
            var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
            // Marking the object makes the grid show its rows; they arrive after this call, hence
            // the poll.
            инспектор.отметитьВДереве(объект);
            GridItem строка = null;
            // The root is re-read on each poll and every level is searched, so rows nested under
            // categories or expanded parents are found as well.
            Assert.True(ЖдатьПока(() => (строка = Строки((GridItem)typeof(PropertyGrid).GetField("root_grid_item", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(сетка))
                .FirstOrDefault(g => g.Label == подпись)) != null), подпись + " is not in the grid");
            // The selected row is what the "..." press in ОткрытьРедактор and the tests' reads of
            // the edit box act on.
            сетка.SelectedGridItem = строка;
            return сетка;
        }

        /// <summary>Presses the "..." button of the object's row with this label, as the grid's view handles its click.</summary>
        static void ОткрытьРедактор(КлиентскаяФорма форма, IОбъектВДереве объект, string подпись)
        {
            var вид = typeof(PropertyGrid).GetField("property_grid_view", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ОткрытьСтроку(форма, объект, подпись));
            // DialogButtonClicked is the view's handler for the "..." button; a null sender and
            // empty arguments imitate a click on the row chosen just before.
            вид.GetType().GetMethod("DialogButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(вид, new object[] { null, EventArgs.Empty });
        }

        /// <summary>The camera put into a cell of the view, the cells placed as the panel's layout places them.</summary>
        static Cells.TVideoCell Ячейка(КлиентскаяФорма форма, IPAddress адрес, Видеовход камера)
        {
            ((IViewManager)форма).добавитьКамеруВВид(адрес, камера.ПорядковыйНомер, null, true, null);
            Cells.TVideoCell ячейка = null;
            // The cell is found by its Tag being the camera object itself.
            Assert.True(ЖдатьПока(() => (ячейка = форма.VideoPanelsManager.Cells.OfType<Cells.TVideoCell>().FirstOrDefault(c => c.Tag == камера)) != null), "the camera is not in a cell");
            // Laying the panel out gives the cell the bounds that GetCurrentBounds returns, which
            // the mouse tests turn into click points.
            ячейка.ParentPanel.CalculateBounds();
            return ячейка;
        }

        /// <summary>The server again over a new connection.</summary>
        internal static Сервер Снова(КлиентскаяФорма форма, IPAddress адрес, Сервер сервер)
        {
            ЖдатьПока(() => false, 1000); // what was sent goes out before the link is dropped
            // Dropping the server makes the later Готовый find the new connection's object rather
            // than the old one.
            форма.ДиспетчерСерверов.отключить(сервер);
            if (форма.ДиспетчерСерверов.Find(адрес, СостоянияСерверов.Подключённый | СостоянияСерверов.Подключаемый) == null) // a view's cell may connect it by itself
                форма.ДиспетчерСерверов.подключить(адрес);
            // This is the server object built from what the video server sends over the new
            // connection.
            var снова = Готовый(форма);
            // A different object proves that what the tests check next was read back from the
            // video server.
            Assert.NotSame(сервер, снова);
            return снова;
        }

        /// <summary>Answers each question Yes and keeps its caption.</summary>
        class Вопросы : CommonControls.Dialogs.IMessageBoxManager
        {
            /// <summary>
            /// The captions of the questions in the order they were asked, so a test can require
            /// exactly one question.
            /// </summary>
            public readonly List<string> Заданы = new List<string>();
            /// <summary>
            /// Answers Yes to every question, so closing a changed dialog saves rather than
            /// discards.
            /// </summary>
            public DialogResult Question(string message, string caption, MessageBoxButtons buttons) { Заданы.Add(caption); return DialogResult.Yes; }
            public DialogResult Question(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => Question(message, caption, buttons);
            /// <summary>
            /// The callback runs at once, so a question asked asynchronously is answered before
            /// Закрыть returns.
            /// </summary>
            public void QuestionAsync(string message, string caption, MessageBoxButtons buttons, Action<DialogResult> callback) => callback(Question(message, caption, buttons));
        }

        /// <summary>The server's "Список событий" opened and filled; gives the dialog.</summary>
        static СписокСобытийДиалог СписокСобытий(КлиентскаяФорма форма, Сервер сервер)
        {
            ОткрытьРедактор(форма, сервер, "Список событий");
            var диалог = Все(форма).OfType<СписокСобытийДиалог>().Single();
            // The poll waits until the timers list's EmptyMessage is empty, which the test takes
            // to mean that the server's list has come.
            Assert.True(ЖдатьПока(() => ((ListViewEx.ListViewEx)Поле(диалог, "listView_списокТаймеров")).EmptyMessage == string.Empty), "the server's event list did not come");
            return диалог;
        }

        /// <summary>A new row in the tab, as its "Новое событие" button adds it; gives the row's event.</summary>
        static T Новое<T>(СписокСобытийДиалог диалог, string закладка, string список)
        {
            ((TabControl)Поле(диалог, "tabControl")).SelectedTab = (TabPage)Поле(диалог, закладка);
            // The tab is switched first so that the toolbar's New button adds the event to that
            // tab's list.
            Вызвать(диалог, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs((ToolBarButton)Поле(диалог, "toolBarButton_New")));
            // The new event is taken as the last item of type T in the given list, which is where
            // the button adds it.
            return ((ListViewEx.ListViewEx)Поле(диалог, список)).Items.Cast<object>().OfType<T>().Last();
        }

        /// <summary>The texts of a tab's rows, cell by cell.</summary>
        static string[] Строки(СписокСобытийДиалог диалог, string список) =>
            ((ListViewEx.ListViewEx)Поле(диалог, список)).ListViewItems.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();

        [Fact]
        public void EventsSavedInTheEventListDialogAreShownAgainAndAChangeThenIsAskedAboutAndStored()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                var диалог = СписокСобытий(форма, сервер);
                // A user event set to queue; after reopening, its row must read "Ставить в
                // очередь".
                Новое<ПользовательскоеСобытие>(диалог, "tabPage_Пользовательские", "listView_списокПользовательских").Поведение = EEventBehaviour.ebQueue;
                // A timer every 4 days, shown after reopening as "раз в 4 дн.".
                Новое<СобытиеПоТаймеру>(диалог, "tabPage_Таймеры", "listView_списокТаймеров").Период = 4;
                Вызвать(диалог, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs((ToolBarButton)Поле(диалог, "toolBarButton_Save")));
                // Закрыть returning true means the dialog closed; with nothing unsaved, no
                // question is needed.
                Assert.True(диалог.Закрыть());

                диалог = СписокСобытий(форма, сервер); // the server holds no presenter links
                Assert.Contains("Ставить в очередь", Assert.Single(Строки(диалог, "listView_списокПользовательских")));
                Assert.Contains("раз в 4 дн.", Assert.Single(Строки(диалог, "listView_списокТаймеров")));
                // The general list holds both the user event and the timer.
                Assert.Equal(2, Строки(диалог, "listView_ОбщийСписок").Length); // "Все"
                var сохранить = (ToolBarButton)Поле(диалог, "toolBarButton_Save");
                // A freshly loaded list has nothing to save, so the button starts disabled.
                Assert.False(сохранить.Enabled);
                Новое<СобытиеПоТаймеру>(диалог, "tabPage_Таймеры", "listView_списокТаймеров").Период = 2;
                // Adding a row must mark the list changed, or closing would not ask and the row
                // would be lost.
                Assert.True(сохранить.Enabled, "the new row is not flagged");
                var вопросы = new Вопросы();
                диалог.MessageBoxManager = вопросы;
                Assert.True(диалог.Закрыть());
                // Exactly one question, the save prompt, and Вопросы answers Yes to it.
                Assert.Equal(new[] { "Сохранить изменения?" }, вопросы.Заданы);

                // After the reconnect there are three events: the user event and the two timers,
                // listed in the order they were made (4 days, then 2).
                диалог = СписокСобытий(форма, Снова(форма, адрес, сервер));
                Assert.Contains("Ставить в очередь", Assert.Single(Строки(диалог, "listView_списокПользовательских")));
                Assert.Equal(3, Строки(диалог, "listView_ОбщийСписок").Length);
                Assert.Collection(Строки(диалог, "listView_списокТаймеров"), с => Assert.Contains("раз в 4 дн.", с), с => Assert.Contains("раз в 2 дн.", с));
            });
        }

        [Fact]
        public void AUserEventLinkedToACameraIsInItsMenuAfterAReconnectAndItsClickRunsItOnTheServer()
        {
            СИнспектором((форма, адрес, сервер, стенд) =>
            {
                var диалог = СписокСобытий(форма, сервер);
                var событие = Новое<ПользовательскоеСобытие>(диалог, "tabPage_Пользовательские", "listView_списокПользовательских");
                // The event's Presenter is set to the first device's Маркер, linking it to camera
                // 1 only.
                событие.Presenter = сервер.Видеоустройства[0].Маркер;
                событие.Права = 5; // under the admin's 11
                Вызвать(диалог, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs((ToolBarButton)Поле(диалог, "toolBarButton_Save")));
                Assert.True(диалог.Закрыть());

                сервер = Снова(форма, адрес, сервер);
                // The reconnected server's event list arrives after it is ready, so the poll waits
                // for it before menus are built.
                Assert.True(ЖдатьПока(() => сервер.СписокСобытий.Any()), "the server's event list did not come");
                var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                Func<int, List<MenuItem>> меню = i => инспектор.ПолучитьКонтекстноеменю(new[] { (IОбъектВДереве)сервер.Видеоустройства[i] }).MenuItems.Cast<MenuItem>().ToList();
                var пункты = меню(0);
                Assert.Equal(new[] { "-", "Макрос №-1" }, пункты.Skip(пункты.Count - 2).Select(i => i.Text)); // the event has no macro
                // The second camera was not linked, so its menu has no such item.
                Assert.DoesNotContain(меню(1), i => i.Text == "Макрос №-1");
                // The last item of the first camera's menu is the event's item, so its click
                // should make the video server run the event.
                пункты.Last().PerformClick();
                // The video server's record of run events is read under a lock on that list.
                Assert.True(ЖдатьПока(() => { lock (стенд.ЗапущенныеСобытия) return стенд.ЗапущенныеСобытия.Contains("0"); }), "the server did not run the user event");
                // The user event's row names the camera it was linked to.
                Assert.Contains("Video server.Камера 1", Assert.Single(Строки(СписокСобытий(форма, сервер), "listView_списокПользовательских")));
            });
        }

        [Fact]
        public void AUserEventsRightsChosenInItsCellAreStoredOnTheServer()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                var диалог = СписокСобытий(форма, сервер);
                var событие = Новое<ПользовательскоеСобытие>(диалог, "tabPage_Пользовательские", "listView_списокПользовательских");
                var список = (ListViewEx.ListViewEx)Поле(диалог, "listView_списокПользовательских");
                // The column's index among the headers is found by its PropertyName, and the same
                // index later picks the field out of the row's "|"-joined text.
                int колонка = список.Columns.Cast<ListViewEx.ColumnHeaderEx>().ToList().FindIndex(c => c.PropertyName == "Права");
                // a click on the cell: its drop-down of levels, the fifth chosen, the edit ended as Enter ends it
                var таймер = new Timer { Interval = 100 };
                // The edit is finished from the timer's Tick, and the assert after the click
                // expects the new value. The test therefore relies on OnSubItemClicked keeping
                // messages flowing until the edit ends. The timer stops on the first tick that
                // finds the combo box in use.
                таймер.Tick += (s, e) =>
                {
                    var выбор = typeof(ListViewEx.ListViewEx).GetField("_editingControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(список) as ComboBox;
                    if (выбор == null)
                        return;
                    таймер.Stop();
                    // Index 4, the fifth level, is expected to be stored as Права 5.
                    выбор.SelectedIndex = 4;
                    список.EndEditing(true);
                };
                таймер.Start();
                список.OnSubItemClicked((ListViewEx.ListViewExItem)список.ListViewItems[0], колонка);
                таймер.Dispose();
                Assert.Equal(5, событие.Права);
                Вызвать(диалог, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs((ToolBarButton)Поле(диалог, "toolBarButton_Save")));
                Assert.True(диалог.Закрыть());

                диалог = СписокСобытий(форма, Снова(форма, адрес, сервер));
                // After the reconnect the row's rights column reads "5", so the value was stored
                // on the video server.
                Assert.Equal("5", Assert.Single(Строки(диалог, "listView_списокПользовательских")).Split('|')[колонка]);
            });
        }

        [Fact]
        public void ACamerasContextMenuOpensOnAServerWithoutPresenterLinks()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                // Only one item is looked for; building the menu without presenter links on the
                // server is what matters.
                Assert.Contains(инспектор.ПолучитьКонтекстноеменю(new[] { (IОбъектВДереве)сервер.Видеоустройства[0] }).MenuItems.Cast<MenuItem>(), i => i.Text == "Добавить камеру в вид");
            });
        }

        [Fact]
        public void AMacroMadeInTheMacrosDialogIsStoredOnTheServerWithItsCommand()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                // The "Макросы" row opens a combined dialog, and its macros tab holds the list
                // dialog used below.
                ОткрытьРедактор(форма, сервер, "Макросы");
                var внешний = Все(форма).OfType<МакросыИСобытияДиалог>().Single();
                ((TabControl)Поле(внешний, "tabControl")).SelectedTab = (TabPage)Поле(внешний, "tabPage_Макросы");
                var диалог = (СписокМакросовДиалог)Поле(внешний, "списокМакросов");
                var список = (ListViewEx.ListViewEx)Поле(диалог, "listView_Макросы");
                // An empty EmptyMessage is taken as the sign that the server's macro list has
                // come.
                Assert.True(ЖдатьПока(() => список.EmptyMessage == string.Empty), "the server's macro list did not come");
                Action<string> кнопка = имя => Вызвать(диалог, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs((ToolBarButton)Поле(диалог, имя)));
                кнопка("toolBarButton_НовыйМакрос");
                кнопка("toolBarButton_НоваяКоманда"); // a pause, the default command
                // Saving sends the new macro with its one command to the video server.
                кнопка("toolBarButton_Save");

                var снова = Снова(форма, адрес, сервер);
                // The list is asked for explicitly on the new connection, and the poll waits for
                // it.
                снова.получитьСписокМакросов();
                Assert.True(ЖдатьПока(() => снова.СписокМакросов.Any()), "the macro list did not come back");
                var заголовок = Assert.Single(снова.СписокМакросов);
                Assert.Equal("Новый макрос 1", заголовок.caption);
                // A non-negative id is taken as the sign that the server gave the new macro its
                // own id.
                Assert.True(заголовок.macros_id >= 0, "the new macro was stored under id " + заголовок.macros_id);
                macros.TMacros макрос = null;
                // ПолилиМакрос is raised when a full macro arrives; the handler keeps it for the
                // checks that follow.
                снова.ПолучилиМакрос += m => макрос = m;
                снова.получитьМакрос(заголовок.macros_id);
                Assert.True(ЖдатьПока(() => макрос != null), "the macro did not come back");
                Assert.Equal(заголовок.macros_id, макрос.macros_id);
                Assert.Single(макрос.CommandList);
            });
        }

        [Fact]
        public void TwoMacrosOpenedBeforeTheFirstReplyBothLoad()
        {
            СИнспектором((форма, адрес, сервер, стенд) =>
            {
                // Two macros are saved straight through МакросДокумент, so the dialog's list shows
                // two.
                new ВидеоКлиент.Imp.Макросы.МакросДокумент(сервер, "A", -1).Save();
                new ВидеоКлиент.Imp.Макросы.МакросДокумент(сервер, "B", -1).Save();
                ОткрытьРедактор(форма, сервер, "Макросы");
                var внешний = Все(форма).OfType<МакросыИСобытияДиалог>().Single();
                ((TabControl)Поле(внешний, "tabControl")).SelectedTab = (TabPage)Поле(внешний, "tabPage_Макросы");
                var диалог = (СписокМакросовДиалог)Поле(внешний, "списокМакросов");
                var список = (ListViewEx.ListViewEx)Поле(диалог, "listView_Макросы");
                Assert.True(ЖдатьПока(() => список.Items.Count == 2), "the server's macro list did not come");
                // the replies held by the stand-in until both are asked for; the dialog takes the first before the second comes
                Clients.MacrosChangedHandler поОчереди = m => форма.Invoke((Action)(() => { }));
                // The video server's private lock object inside its СобытияИМакросы, found by
                // reflection, is held while both macros are opened and the handler is attached.
                lock (Поле(typeof(VideoServer.Сервер).GetProperty("СобытияИМакросы", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(стенд), "замок"))
                {
                    foreach (var макрос in список.Items.Cast<object>().ToList())
                    {
                        список.SelectedObject = макрос;
                        // A double-click opens the selected macro in a tab of its own and asks the
                        // server for it.
                        Вызвать(диалог, "listView_Макросы_DoubleClick", null, EventArgs.Empty);
                    }
                    сервер.ПолучилиМакрос += поОчереди;
                }
                // Each tab's Tag is its macro's view, used to watch both lists finish loading.
                var вкладки = ((TabControl)Поле(диалог, "tabControl")).TabPages.Cast<TabPage>().Select(p => (ВидеоКлиент.utils.Dialogs.Макросы.МакросView)p.Tag).ToList();
                Assert.Equal(2, вкладки.Count);
                // Both command lists must leave their loading message behind, or one macro's reply
                // was lost to the other.
                Assert.True(ЖдатьПока(() => вкладки.All(v => v.listView_команды.EmptyMessage == "")), "a macro stayed loading");
                // The handler is removed so it does not hold later replies.
                сервер.ПолучилиМакрос -= поОчереди;
            });
        }

        [Fact]
        public void ADetectorFieldClickedInTheCameraCellWhileItsRowIsChosenIsStoredOnTheServer()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                // the night zone on: the cameras' work mode in it
                сервер.установитьВременныеЗоны(new ВременныеЗоныCollection(Enumerable.Range(0, 4).Select(i => (IВременнаяЗона)new ЛокальнаяВременнаяЗона(i, TimeSpan.Zero, i == 3))));
                Assert.True(ЖдатьПока(() => сервер.Временные_зоны[3].Включена), "the time zone was not set");
                var камера = (Видеовход)сервер.Видеоустройства[0];
                var ячейка = Ячейка(форма, адрес, камера);
                var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
                инспектор.отметитьВДереве(камера);
                GridItem строка = null;
                Func<IEnumerable<GridItem>> строки = () => Строки((GridItem)typeof(PropertyGrid).GetField("root_grid_item", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(сетка));
                Assert.True(ЖдатьПока(() => строки().Any(g => g.Label == "Режим работы")), "the camera has no work mode row");
                // Three passes: each expands the collapsed rows found under "Режим работы", and
                // rows revealed by one pass are only found by the next walk.
                for (int i = 0; i < 3; i++) // the work mode, its zone, its detectors
                    foreach (var g in Строки(строки().First(x => x.Label == "Режим работы")).Where(x => x.Expandable && !x.Expanded).ToList())
                        g.Expanded = true;
                // The detector row is the one whose Value is a Детектор and whose label is
                // "Тревога".
                Assert.True(ЖдатьПока(() => (строка = строки().FirstOrDefault(g => g.Value is Детектор && g.Label == "Тревога")) != null, 5000),
                    "no detector row in " + string.Join("|", строки().Select(g => g.Label)));
                // The detectors are kept so the mask can be checked later without going through
                // the grid.
                var детекторы = ((Детектор)строка.Value).ДваДетектора;
                сетка.SelectedGridItem = строка;
                // Choosing the detector row must make the cell show the detector fields, or the
                // click below would not edit them.
                Assert.True(ячейка.ShowMask, "the cell does not show the detector's field");

                // a click in a field at the cell's left edge, as the video panel hands it to the form
                var панель = ячейка.ParentPanel;
                var границы = ячейка.GetCurrentBounds();
                // A point 2 px inside the cell's left edge at its vertical middle, in screen
                // coordinates; bounds with Left 100, Top 50 and Height 200 give (102, 150).
                var точка = new System.Drawing.Point(границы.Left + 2, границы.Top + границы.Height / 2); // on the screen
                // The field index is taken from the screen point before it is made panel-relative,
                // since GetDetectorZone is given the cell's screen coordinates.
                int поле = ячейка.GetDetectorZone(точка.X, точка.Y);
                // Moves the point into the panel's coordinates, the ones VideoPanel_MouseDown
                // receives.
                точка.Offset(-панель.PointToScreen(System.Drawing.Point.Empty).X, -панель.PointToScreen(System.Drawing.Point.Empty).Y);
                typeof(главнаяФорма).GetMethod("VideoPanel_MouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(форма, new object[] { панель, new MouseEventArgs(MouseButtons.Left, 1, точка.X, точка.Y, 0) });
                Assert.True(ячейка.AlarmMask[поле], "the click did not fill the field");
                сетка.SelectedGridItem = строки().First(g => g.Label == "Яркость"); // another row: the field is kept
                // The clicked field must have its 0x80 bit set in the detectors' mask.
                Assert.Equal(0x80, детекторы.Маска[поле] & 0x80);

                var снова = Снова(форма, адрес, сервер);
                var маска = ((Видеовход)снова.Видеоустройства[0]).РежимыРаботы.Single().Детекторы.Маска;
                // The mask is re-read on every poll from the new server's single work mode, until
                // the clicked field comes back set.
                Assert.True(ЖдатьПока(() => (маска = ((Видеовход)снова.Видеоустройства[0]).РежимыРаботы.Single().Детекторы.Маска)[поле] != 0, 5000),
                    "the field did not come back from the server");
                // Exactly one field is set, so the click filled only the one field it hit.
                Assert.Equal(1, маска.Count(b => b != 0));
            });
        }

        [Fact]
        public void APrivacyZoneDrawnInTheCameraCellWhileItsRowIsChosenIsStoredOnTheServer()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                сервер.изменитьНастройку("isDH", 1); // the server's boards: the privacy zone is theirs
                Assert.True(ЖдатьПока(() => сервер.Версия.IsDahua), "the server is not a Dahua one");
                var камера = (Видеовход)сервер.Видеоустройства[0];
                var ячейка = Ячейка(форма, адрес, камера);
                ОткрытьСтроку(форма, камера, "Зона приватности");

                // a drag from the cell's middle to its bottom right quarter, as the video panel hands it to the form
                var границы = ячейка.GetCurrentBounds(); // on the screen
                // The cell's screen bounds are shifted into the panel's coordinates so the mouse
                // arguments below are panel-relative.
                границы.Offset(-ячейка.ParentPanel.PointToScreen(System.Drawing.Point.Empty).X, -ячейка.ParentPanel.PointToScreen(System.Drawing.Point.Empty).Y);
                Action<string, int, int> мышь = (метод, x, y) => typeof(главнаяФорма).GetMethod(метод, BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(форма, new object[] { ячейка.ParentPanel, new MouseEventArgs(MouseButtons.Left, 1, границы.Left + x, границы.Top + y, 0) });
                // A drag in cell coordinates: for a 400×300 cell, down at (200, 150), then move
                // and release at (300, 225).
                мышь("VideoPanel_MouseDown", границы.Width / 2, границы.Height / 2);
                мышь("VideoPanel_MouseMove", границы.Width * 3 / 4, границы.Height * 3 / 4);
                мышь("VideoPanel_MouseUp", границы.Width * 3 / 4, границы.Height * 3 / 4);
                var зона = камера.PrivacyZone.PrivacyRectangle;
                // The zone is re-read on every poll until it is not empty.
                Assert.True(ЖдатьПока(() => !(зона = камера.PrivacyZone.PrivacyRectangle).IsEmpty), "the zone was not stored");
                // Because the drag starts mid-cell, the stored zone must have a positive size and
                // a positive X.
                Assert.True(зона.Width > 0 && зона.Height > 0 && зона.X > 0, зона.ToString());

                var снова = Снова(форма, адрес, сервер);
                // The new connection must read back the same rectangle that was stored before it.
                Assert.Equal(зона, ((Видеовход)снова.Видеоустройства[0]).PrivacyZone.PrivacyRectangle);
            });
        }

        [Fact]
        public void APrivacyZoneStoredOnADahuaNewServerIsReadBackWhereItWasPut()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                // The test needs a server whose version reports Поддерживаем_DahuaNew.
                Assert.True(сервер.Версия.Поддерживаем_DahuaNew, "the server does not take the DahuaNew zone");
                // The rectangle is written straight through the property, with no drawing in the
                // panel.
                var зона = new System.Drawing.Rectangle(40, 30, 100, 80);
                ((Видеовход)сервер.Видеоустройства[0]).PrivacyZone.PrivacyRectangle = зона;
                var снова = Снова(форма, адрес, сервер);
                Assert.Equal(зона, ((Видеовход)снова.Видеоустройства[0]).PrivacyZone.PrivacyRectangle);
            });
        }

        [Fact]
        public void ATimeZoneAddedInTheTimeZonesDialogIsStoredOnTheServer()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                // The first zone starts off, so the check after the reconnect shows that the
                // dialog turned it on.
                Assert.False(сервер.Временные_зоны[0].Включена);
                ОткрытьРедактор(форма, сервер, "Временные зоны");
                var диалог = Все(форма).OfType<ВременнаяЗонаDialog>().Single();
                ((NumericUpDown)Поле(Все(диалог).OfType<ВременнаяЗонаControl>().Single(), "числоЗон")).Value = 2;
                Все(диалог).OfType<Button>().Single(b => b.Text == "OK").PerformClick();

                var снова = Снова(форма, адрес, сервер);
                Assert.True(снова.Временные_зоны[0].Включена, "the morning zone is not on");
                Assert.True(снова.Временные_зоны[3].Включена, "the night zone is not on");
            });
        }

        [Fact]
        public void TimeZonesConfirmedUnchangedInTheTimeZonesDialogStayAsTheServerHadThem()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                var начала = new[] { TimeSpan.FromHours(6), TimeSpan.FromHours(12), TimeSpan.Zero, TimeSpan.FromHours(22) };
                // Zones starting at 6 h, 12 h, 0 h and 22 h, with only zone 2 off.
                сервер.установитьВременныеЗоны(new ВременныеЗоныCollection(Enumerable.Range(0, 4).Select(i => (IВременнаяЗона)new ЛокальнаяВременнаяЗона(i, начала[i], i != 2))));
                // The poll on zone 1 waits until the zones set on the server are back on the
                // client before the dialog opens.
                Assert.True(ЖдатьПока(() => сервер.Временные_зоны[1].Включена), "the time zones were not set");
                ОткрытьРедактор(форма, сервер, "Временные зоны");
                var диалог = Все(форма).OfType<ВременнаяЗонаDialog>().Single();
                // OK is pressed without any change, so the zones must come back as they were set.
                Все(диалог).OfType<Button>().Single(b => b.Text == "OK").PerformClick();

                var снова = Снова(форма, адрес, сервер);
                Assert.True(снова.Временные_зоны[0].Включена && снова.Временные_зоны[1].Включена, "a zone that was on is off");
                // The start times must survive as well as the on states.
                Assert.Equal(TimeSpan.FromHours(12), снова.Временные_зоны[1].Начало);
                Assert.Equal(TimeSpan.FromHours(22), снова.Временные_зоны[3].Начало);
            });
        }

        [Fact]
        public void AUsersRightChangedInTheSecurityPolicyDialogIsStoredOnTheServer()
        {
            СИнспектором((форма, адрес, сервер) =>
            {
                // A user to edit, so the admin's own rights stay untouched.
                сервер.добавитьПользователя("operator", "1", 5);
                Assert.True(ЖдатьПока(() => сервер.Пользователи.Any(п => п.Имя == "operator")), "the user was not added");
                ОткрытьРедактор(форма, сервер, "Политика безопасности");
                var диалог = Все(форма).OfType<ПолитикаБезопасностиСервераДиалог>().Single();
                Пользователь п = null;
                Assert.True(ЖдатьПока(() => (п = диалог.Пользователи.Cast<Пользователь>().FirstOrDefault(x => x.Имя == "operator")) != null), "the user is not in the dialog");
                // Choosing the user fills the dialog's permission rows for that user.
                диалог.ВыбранныйПользователь = п; // chosen in the dialog's list of users
                // The first permission row must be the one for the server itself.
                var строка = Assert.IsType<ПолитикаБезопасностиОбъектаДляСервера>(диалог.Разрешения[0]);
                Assert.True(строка.Воспроизведение_Архива);
                строка.Воспроизведение_Архива = false;
                // The save handler is called directly, as the Save button's click would call it.
                Вызвать(диалог, "button_Save_Click", null, EventArgs.Empty);

                var снова = Снова(форма, адрес, сервер);
                var пользователь = снова.Пользователи.Single(п => п.Имя == "operator");
                // The user's policy for the server is rebuilt from the reconnected user and the
                // server version, and archive playback must now be off.
                Assert.False(new ПолитикиБезопасности(пользователь, снова.Версия).политикаНа(снова).Воспроизведение_Архива);
            });
        }
    }
}
