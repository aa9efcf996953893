/*
 * Exercises dialogs and drop-down editors without a running client. Small classes implement what
 * the controls ask for: zone names, an editor service, a type descriptor context, hot keys, a log,
 * export and alarm objects, and a project of fixed views. Protected handlers such as OnClick,
 * OnKeyDown and OnMouseClick are raised by reflection. EditorService runs the test's action on the
 * control an editor drops down, so each editor test sets values inside that action and checks what
 * EditValue returns. A second class logs a hand-built project server in to a local test video
 * server and checks the connected-clients and users dialogs against it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Domination.Net;
using Domination.VideoOutput;
using vi;
using ВидеоКлиент;
using ВидеоКлиент.utils.Dialogs;
using System.Windows.Forms.Design;
using Xunit;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Dialogs.События;
using ВидеоКлиент.utils.Editors;
using ВидеоКлиент.utils.Editors.События;

namespace Tests
{
    /// <summary>Controls of the client's dialogs and property editors, used as the first commit's editors and dialogs use them.</summary>
    [Collection("ListViewEx")]
    public class DialogControlsTests
    {
        private class Названия : IНазванияЗонДетектора
        {
            /// <summary>
            /// Index 0 gives "Зона 1" and index 2 gives "Зона 3".
            /// </summary>
            public string this[int i] { get { return "Зона " + (i + 1); } }
            public int Count { get { return 3; } }
        }

        /// <summary>Plays the user in a drop-down editor: acts on the control the editor shows.</summary>
        private class EditorService : IWindowsFormsEditorService, IServiceProvider
        {
            /// <summary>
            /// The action plays the user on the dropped-down control.
            /// </summary>
            private readonly Action<Control> user;
            public EditorService(Action<Control> user) { this.user = user; }
            public TProject Project;
            /// <summary>
            /// Returns itself for IWindowsFormsEditorService and Project for TProject; any other
            /// service is null.
            /// </summary>
            public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : serviceType == typeof(TProject) ? Project : null; }
            /// <summary>
            /// Runs the action synchronously, so the user's changes are already made when EditValue
            /// reads the control afterwards.
            /// </summary>
            public void DropDownControl(Control control) { user(control); }
            public void CloseDropDown() { }
            /// <summary>
            /// Any modal dialog an editor opens is answered with Cancel.
            /// </summary>
            public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }
        }

        [Fact]
        public void ВремяEditor_returns_the_time_set_in_its_drop_down()
        {
            var editor = new ВремяEditor();
            var service = new EditorService(control =>
            {
                var time = (TimeControl)control;
                // 90 minutes reaches the control as 01:30:00.
                Assert.Equal(TimeSpan.FromMinutes(90), time.Value);
                time.Часы = 23;
                time.Секунды = 15;
            });
            // Setting hours to 23 and seconds to 15 keeps the 30 minutes, giving 23:30:15.
            Assert.Equal(new TimeSpan(23, 30, 15), editor.EditValue(null, service, TimeSpan.FromMinutes(90)));
        }

        [Fact]
        public void Camera_event_keeps_the_zones_given_and_takes_a_zone_the_user_checks()
        {
            using (var dialog = new АргументыСобытияДляКамерыДиалог(new Названия()))
            {
                // Zones are a bit mask: 5 sets bits 0 and 2, zones 1 and 3.
                dialog.Зоны = 5;
                Assert.Equal(5u, dialog.Зоны);
                var picker = (ВыборЗонДетектораДиалог)FindPicker(dialog);
                uint reported = 0;
                picker.ЗоныИзменены += (sender, зоны) => reported = зоны;
                // Checking item 1 adds bit 1, so 5 becomes 7, both in the event and in the
                // dialog's own value.
                picker.SetItemChecked(1, true);
                Assert.Equal(7u, reported);
                Assert.Equal(7u, dialog.Зоны);
            }
        }

        private static object FindPicker(Control dialog)
        {
            // Only the dialog's direct children are searched; the picker is the combo box's Хрень,
            // and no such box throws.
            foreach (Control c in dialog.Controls)
                if (c is ComboBoxСЛюбойХренью)
                    return ((ComboBoxСЛюбойХренью)c).Хрень;
            throw new InvalidOperationException("no zone box");
        }

        private static void Raise(Control control, string method, EventArgs args)
        {
            // Looks the method up on the control's runtime type with NonPublic, so inherited
            // protected handlers are found. The single argument must match the handler's EventArgs
            // type.
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
        }

        [Fact]
        public void Titles_place_editor_returns_the_quadrant_clicked()
        {
            var editor = new ПоложениеТитровEditor();
            var service = new EditorService(control =>
            {
                var grid = (ВыборКвадранта)control;
                // The value TopLeft reaches the grid as quadrant 0.
                Assert.Equal(0, grid.ВыбранныйКвадрант);
                // A left click 5 pixels in from the bottom-right corner lies in the bottom-right
                // quadrant, which EditValue must return.
                Raise(grid, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, grid.Width - 5, grid.Height - 5, 0));
            });
            Assert.Equal(ПоложениеТитровType.BottomRight, editor.EditValue(null, service, ПоложениеТитровType.TopLeft));
        }

        private class Context : ITypeDescriptorContext
        {
            private readonly object service;
            public Context(object service) { this.service = service; }
            public IContainer Container { get { return null; } }
            public object Instance { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
            /// <summary>
            /// Returns the held object only when it is of the requested type; a null held object
            /// makes every request return null.
            /// </summary>
            public object GetService(Type serviceType) { return serviceType.IsInstanceOfType(service) ? service : null; }
        }

        private class HotKeys : IHotKeysManager
        {
            public Keys GetHotKey(NetAddress host, int id) { return Keys.None; }
            public void SetHotKey(NetAddress host, int id, Keys oldKey, Keys newKey) { }
            public void RemoveHotKey(NetAddress host, int id, Keys key) { }
            /// <summary>
            /// F5 is the only key reported as already bound.
            /// </summary>
            public ICollection<Keys> СписокГорячихКлавиш { get { return new[] { Keys.F5 }; } }
        }

        [Fact]
        public void Hot_key_editor_refuses_a_key_bound_to_another_event()
        {
            var editor = new КлавишаEditor();
            var service = new EditorService(control =>
            {
                // F5 is refused as bound elsewhere, Ctrl+F6 is taken, and the second F5 is refused
                // again, so the value stays Ctrl+F6.
                Raise(control, "OnKeyDown", new KeyEventArgs(Keys.F5));
                Raise(control, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.F6));
                Raise(control, "OnKeyDown", new KeyEventArgs(Keys.F5));
            });
            Assert.Equal(Keys.Control | Keys.F6, editor.EditValue(new Context(new HotKeys()), service, Keys.None));
        }

        private class Log : ILogSystem
        {
            /// <summary>
            /// Collects every logged event so a test can count them.
            /// </summary>
            public readonly List<Событие> События = new List<Событие>();
            public void log_добавитьСобытие(Событие событие) { События.Add(событие); }
            public void logException(Exception e, string actionDescription) { }
        }

        private class Player : ВидеоКлиент.Imp.IОбъектСПутёмЭкспорта
        {
            public PathString ПутьЭкспорта { get; set; }
            /// <summary>
            /// The accessors do nothing, so the dialog can subscribe without effect.
            /// </summary>
            public event ВидеоКлиент.Imp.IОбъектСПутёмЭкспортаHandler ПутьЭкспортаИзменён { add { } remove { } }
        }

        [Fact]
        public void Export_folder_goes_to_every_selected_player_only_when_it_exists()
        {
            var log = new Log();
            var players = new ArrayList { new Player(), new Player() };
            // The trailing separator is trimmed so the path stored later compares equal to this
            // string.
            var folder = Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar);
            using (var dialog = new ВыборПутиЭкспортаДиалог(players, log))
            {
                Button ok = null;
                foreach (Control c in dialog.Controls)
                    if (c is Button && c.Text == "OK")
                        ok = (Button)c;
                // A random folder name that does not exist: OK must leave the players untouched
                // and log exactly one event.
                dialog.Путь = Path.Combine(folder, "no such folder " + Guid.NewGuid());
                Raise(ok, "OnClick", EventArgs.Empty);
                Assert.Null(((Player)players[0]).ПутьЭкспорта);
                Assert.Single(log.События);
                // The second press, with an existing folder, sets it on both players.
                dialog.Путь = folder;
                Raise(ok, "OnClick", EventArgs.Empty);
            }
            foreach (Player player in players)
                Assert.Equal(folder, player.ПутьЭкспорта.ToString());
        }

        private class Оповещатель : ВидеоКлиент.Imp.IОбъектСОповещением
        {
            /// <summary>
            /// Only this property is read back; the other members return fixed values.
            /// </summary>
            public string СигналTревоги { get; set; }
            public event ВидеоКлиент.Imp.ТревогаHandler Тревога { add { } remove { } }
            public event ВидеоКлиент.Imp.ТревогаHandler ТревогаДляActiveX { add { } remove { } }
            public event ВидеоКлиент.Imp.IОбъектСОповещениемHandler ОповещениеОТревогахИзменено { add { } remove { } }
            public event ВидеоКлиент.Imp.IОбъектСОповещениемHandler ЗвукТревогиИзменён { add { } remove { } }
            public string Сообщение { get { return string.Empty; } }
            public void очиститьСписокЛокСобытий() { }
            public void добавитьЛокСобытие(ВидеоКлиент.Imp.События.LocalEvent локСобытие) { }
            public ТипСобытияEnum УровеньТревоги { get; set; }
            public int ПорядковыйНомер { get { return 0; } }
            public Host Host { get { return null; } }
            public ТипИсточникаEnum Категория { get { return ТипИсточникаEnum.video; } }
            public ВидеоКлиент.Imp.IСервер Сервер { get { return null; } }
            public МаркерИсточника Маркер { get { return null; } }
            public int CompareTo(object obj) { return 0; }
        }

        private class ВыборЗвука : ВыборСигналаТревогиДиалог
        {
            public readonly Log Журнал;
            public ВыборЗвука(ArrayList объекты, Log журнал) : base(объекты, журнал) { Журнал = журнал; }
            /// <summary>
            /// Exposes the protected list, action button and OnOK to the test.
            /// </summary>
            public ListView Список { get { return listView; } }
            public void Play() { Raise(button_Action, "OnClick", EventArgs.Empty); }
            public void Ok() { OnOK(); }
        }

        [Fact]
        public void Alarm_sound_dialog_lists_the_folders_wav_files_and_gives_the_one_chosen_to_every_object()
        {
            var folder = Path.Combine(Path.GetTempPath(), "dlg-sounds-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var wav = Path.Combine(folder, "alarm.wav");
                // A 44-byte file with only the RIFF and WAVEfmt markers written and the rest left
                // zero.
                var header = new byte[44];
                System.Text.Encoding.ASCII.GetBytes("RIFF").CopyTo(header, 0);
                System.Text.Encoding.ASCII.GetBytes("WAVEfmt ").CopyTo(header, 8);
                File.WriteAllBytes(wav, header);
                // A file of another kind in the same folder must stay out of the list.
                File.WriteAllText(Path.Combine(folder, "notes.txt"), "x");
                var объекты = new ArrayList { new Оповещатель(), new Оповещатель() };
                using (var dialog = new ВыборЗвука(объекты, new Log()))
                {
                    // The list selects only with its window made (as in the side panel).
                    Assert.NotEqual(IntPtr.Zero, dialog.Список.Handle);
                    // Setting InitialDirectory fills the list with the folder's entries.
                    dialog.InitialDirectory = folder;
                    var files = new List<string>();
                    foreach (ListViewItem item in dialog.Список.Items)
                        files.Add(item.Text);
                    Assert.Contains("alarm.wav", files);
                    Assert.DoesNotContain("notes.txt", files);
                    dialog.FileName = wav;
                    // Listening to it first: the sound plays, nothing goes to the log.
                    dialog.Play();
                    Assert.Empty(dialog.Журнал.События);
                    // OnOK hands the chosen file to each object in the list.
                    dialog.Ok();
                }
                foreach (Оповещатель объект in объекты)
                    Assert.Equal(wav, объект.СигналTревоги);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>A project of the views given.</summary>
        private class Views : TProject
        {
            private readonly ВидType[] views;
            /// <summary>
            /// The base project gets null; only the view list is overridden.
            /// </summary>
            public Views(params ВидType[] views) : base(null) { this.views = views; }
            public override System.Collections.ObjectModel.ReadOnlyCollection<ВидType> GetViewList(bool вошлиАнонимно) { return Array.AsReadOnly(views); }
        }

        [Fact]
        public void View_editor_without_archive_views_preselects_the_current_view_past_an_archive_view()
        {
            // The archive view comes first in the list, so a preselected Живой shows the editor
            // skipped past it to the current value.
            var service = new EditorService(control => Assert.Equal("Живой", ((ComboBox)control).SelectedItem.ToString()))
                { Project = new Views(new ВидType(GridType.Simple, "Архив", false, 1, 1), new ВидType(GridType.Simple, "Живой", true, 1, 1)) };
            Assert.Equal("Живой", new ИмяВидаСВиртуальнымБезАрхивныхEditor().EditValue(new Context(null), service, "Живой"));
        }

        [Fact]
        public void View_editor_lists_the_views_when_no_view_is_set()
        {
            // With one view in the project, index 1 being Живой means the list has one entry ahead
            // of the project's views.
            var service = new EditorService(control => ((ComboBox)control).SelectedIndex = 1) { Project = new Views(new ВидType(GridType.Simple, "Живой", true, 1, 1)) };
            Assert.Equal("Живой", new ИмяВидаEditor().EditValue(new Context(null), service, null));
        }

        [Fact]
        public void Hold_time_cell_of_a_rule_shows_the_drop_down_button_of_its_time_editor()
        {
            using (var form = new Form())
            {
                // A details-view ListViewEx with one column bound to the property Удержание.
                var list = new ListViewEx.ListViewEx { Dock = DockStyle.Fill, View = View.Details };
                list.Columns.Add(new ListViewEx.ColumnHeaderEx { Text = "Удержание", PropertyName = "Удержание", Width = 100 });
                form.Controls.Add(list);
                form.Show();
                list.Items.Add(new ВидеоКлиент.Imp.События.СобытиеОткрытияВидаПоТаймеру());
                // The first cell of the first row must offer a drop-down button.
                Assert.True(((ListViewEx.ListViewExItem)list.ListViewItems[0]).SubItems[0].ShowDropDownButton);
            }
        }

        [Fact]
        public void Time_of_day_outside_a_day_is_refused()
        {
            var time = new TimeControl();
            // 25 hours is past a day, so the setter throws and the value stays zero.
            Assert.Throws<ArgumentOutOfRangeException>(() => time.Value = TimeSpan.FromHours(25));
            Assert.Equal(TimeSpan.Zero, time.Value);
        }
    }
}

namespace Tests
{
    /// <summary>The connected-clients dialog of a project server logged in to the video server stand-in.</summary>
    [Collection("VideoServer")]
    public class ProjectServerDialogsTests
    {
        private class Журнал : vi.ILogSystem
        {
            /// <summary>
            /// Every event and exception is dropped.
            /// </summary>
            public void log_добавитьСобытие(vi.Событие событие) { }
            public void logException(Exception e, string actionDescription) { }
        }

        private class Клиенты : ВидеоКлиент.utils.Dialogs.ConnectedClients2Dialog
        {
            public Клиенты() : base(true) { }
            /// <summary>
            /// Exposes the dialog's protected list.
            /// </summary>
            public ListView Список { get { return listView; } }
        }

        /// <summary>A project server logged in to a video server stand-in of its own.</summary>
        private static void НаСервере(Action<ВидеоКлиент.Imp.Сервер> проверка)
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var журнал = new Журнал();
            // The server needs its client list, decoders manager, server list and system objects
            // made by hand; all share one silent log.
            var клиенты = new Connections.TTCPClientList(журнал, false);
            var декодеры = new Decoders.DecodersManager(new Decoders.DecodersFactory(журнал, new vi.MemoryWatcher(), new vi.Таймер { Interval = 1000 }, 0), журнал, () => false);
            var серверы = new Clients.TServerList(журнал);
            var системные = new ВидеоКлиент.Imp.СистемныеОбъекты { logSystem = журнал, DecodersManager = декодеры, ObjectsFactory = new ВидеоКлиент.Imp.ObjectsFactory() };
            // Built with the test server's loopback address and port and the admin login.
            var сервер = new ВидеоКлиент.Imp.Сервер(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт), "admin", "secret",
                декодеры, системные, клиенты, серверы, new ВидеоКлиент.Imp.ДиспетчерСерверов(null, null), null, null, null, false);
            try
            {
                var готов = new System.Threading.ManualResetEventSlim();
                сервер.СерверПодключён += s => готов.Set();
                сервер.подключиться();
                // The event set by СерверПодключён is awaited for at most ten seconds.
                Assert.True(готов.Wait(10000), "the server did not become ready");
                проверка(сервер);
            }
            finally
            {
                // Teardown runs in order: disconnect, abort both lists, dispose the decoders, stop
                // the test server.
                сервер.отключиться();
                серверы.Abort();
                клиенты.Abort();
                декодеры.Dispose();
                стенд.Остановить();
            }
        }

        [Fact]
        public void Connected_clients_dialog_lists_the_servers_clients_with_their_user_and_address()
        {
            НаСервере(сервер =>
            {
                using (var dialog = new Клиенты())
                {
                    dialog.Bind(сервер);
                    // Polls for up to ten seconds until the list shows any row.
                    var until = DateTime.Now.AddSeconds(10);
                    while (dialog.Список.Items.Count == 0 && DateTime.Now < until)
                        System.Threading.Thread.Sleep(50);
                    // Exactly one row has sub-item 2 equal to Клиент; its user and address columns
                    // are checked next.
                    var строка = Assert.Single(dialog.Список.Items.Cast<ListViewItem>().Where(i => i.SubItems[2].Text == "Клиент"));
                    Assert.Equal("admin", строка.SubItems[0].Text);
                    Assert.StartsWith("127.0.0.1:", строка.SubItems[1].Text);
                }
            });
        }

        private static T Найти<T>(Control родитель, Func<T, bool> условие) where T : Control
        {
            // First throws when no child matches; c => true takes the first child of that type.
            return родитель.Controls.OfType<T>().First(условие);
        }

        [Fact]
        public void Users_dialog_adds_a_user_to_the_server_refuses_a_taken_name_and_removes_the_user()
        {
            НаСервере(сервер =>
            {
                using (var dialog = new ВидеоКлиент.utils.Dialogs.ПользователиDialog(сервер, new Журнал()))
                {
                    var список = Найти<ListView>(dialog, c => true);
                    // The dialog's and the list's windows made (as in the side panel): the list selects only
                    // with its window, and the server's changes come to the dialog's thread, not the connection's.
                    Assert.NotEqual(IntPtr.Zero, dialog.Handle);
                    Assert.NotEqual(IntPtr.Zero, список.Handle);
                    Func<string[]> имена = () => список.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    Assert.Contains("admin", имена());
                    // The login box is the text box without the password character, and the
                    // password box is the one with it.
                    Найти<TextBox>(dialog, c => !c.UseSystemPasswordChar).Text = "oper";
                    Найти<TextBox>(dialog, c => c.UseSystemPasswordChar).Text = "pass";
                    Найти<NumericUpDown>(dialog, c => true).Value = 5;
                    var добавить = Найти<Button>(dialog, c => c.Text == "Добавить");
                    // The second press reuses a name already taken and must not make a second row.
                    добавить.PerformClick();
                    добавить.PerformClick();
                    Assert.Equal(1, имена().Count(n => n == "oper"));
                    // The access level set in the numeric box reaches the server's user list.
                    Assert.Equal(5, сервер.Пользователи.Single(u => u.Имя == "oper").Уровень_доступа);
                    // Selection works here because the list's handle was made above.
                    список.Items.Cast<ListViewItem>().Single(i => i.Text == "oper").Selected = true;
                    Найти<Button>(dialog, c => c.Text == "Удалить").PerformClick();
                    // the server's settings may still list the user (and the dialog show it) until the removal has gone round; the
                    // settings' echo of the addition may come after the local removal, so the wait takes a second at least
                    for (var часы = System.Diagnostics.Stopwatch.StartNew(); (имена().Contains("oper") || сервер.Пользователи.Any(u => u.Имя == "oper") || часы.ElapsedMilliseconds < 1000) && часы.ElapsedMilliseconds < 5000; Application.DoEvents())
                        System.Threading.Thread.Sleep(20);
                    Assert.DoesNotContain("oper", имена());
                    Assert.DoesNotContain(сервер.Пользователи, u => u.Имя == "oper");
                }
            });
        }
    }
}
