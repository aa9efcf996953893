using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;
using vi;
using Domination.VideoOutput;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Dialogs.События;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// The client's alarms, view carousel, view buttons and I/O contacts, through the client's form and the
    /// video server stand-in: the alarm's sound, the timer button's place, a camera dropped on a view button, the board's
    /// contacts in the object tree, a relay shown on a cell, an e-mail rule's recipients typed into its cell.
    /// </summary>
    [Collection("packetConsts")]
    public class ClientAlarmsAndViewsTests
    {
        static object Поле(object o, string имя) => typeof(главнаяФорма).GetField(имя, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        static void Вызвать(object o, Type тип, string метод, params object[] args) =>
            тип.GetMethod(метод, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        static IEnumerable<TreeNode> Узлы(TreeNodeCollection узлы) => узлы.Cast<TreeNode>().SelectMany(у => new[] { у }.Concat(Узлы(у.Nodes)));
        /// <summary>A point on the button, on the screen, where the user sees it (no button: past the last one).</summary>
        static System.Drawing.Point Точка(ToolBar тулбар, ToolBarButton кнопка) => тулбар.PointToScreen(new System.Drawing.Point(
            (кнопка?.Rectangle.X ?? тулбар.Buttons.Cast<ToolBarButton>().Max(b => b.Rectangle.Right)) + 2, 2));
        static TreeView Дерево(КлиентскаяФорма форма) => Все(Все(форма.УправляемаяФорма).OfType<ИнспекторОбъектов>().First()).OfType<TreeView>().First();

        /// <summary>Runs the job while a window of the type is open (a modal dialog): the answer is given to it there.</summary>
        static void СДиалогом<T>(Action<T> ответ, Action работа) where T : Form
        {
            var таймер = new Timer { Interval = 100 };
            таймер.Tick += (s, e) =>
            {
                var окно = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (окно == null)
                    return;
                таймер.Stop();
                ответ(окно);
            };
            таймер.Start();
            try { работа(); }
            finally { таймер.Dispose(); }
        }

        /// <summary>The action makes the program play the sound file, a FIFO: its opening by the winmm stand-in
        /// (sndPlaySound reads the file's head) is seen here.</summary>
        internal static void Звучит(string fifo, Action действие, string сообщение)
        {
            var услышан = Task.Run(() =>
            {
                using (var f = new FileStream(fifo, FileMode.Open, FileAccess.Write))
                    f.Write(System.Text.Encoding.ASCII.GetBytes("RIFF\0\0\0\0WAVE"), 0, 12);
            });
            try
            {
                действие();
                Assert.True(ЖдатьПока(() => услышан.IsCompleted), сообщение);
            }
            finally
            {
                if (!услышан.IsCompleted)
                    using (new FileStream(fifo, FileMode.Open, FileAccess.Read)) { }
            }
        }

        /// <summary>A board contact closes: its alarm plays the sound chosen in the project's properties. The sound file is a
        /// FIFO, so its opening by the winmm stand-in (sndPlaySound reads the file's head) is seen here.</summary>
        [Fact]
        public void AContactsAlarmPlaysTheSoundChosenInTheProjectsProperties()
        {
            var звук = Path.Combine(Path.GetTempPath(), "alarm-" + Guid.NewGuid().ToString("N") + ".wav");
            Process.Start("mkfifo", звук).WaitForExit();
            try
            {
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    СДиалогом<ВидеоКлиент.utils.Dialogs.СвойстваПроекта>(д =>
                    {
                        Все(д).OfType<GroupBox>().Single(g => g.Text == "Сигнал тревоги").Controls.OfType<TextBox>().Single().Text = звук;
                        Все(д).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                    }, () => Вызвать(форма, typeof(главнаяФорма), "menuItem_СвойстваПроекта_Click", null, EventArgs.Empty));
                    Assert.Equal(звук, форма.рабочийПроект.GetПользовательскиеУстановки().ЗвукТревоги);
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var сервер = Готовый(форма);
                    Assert.True(ЖдатьПока(() => сервер.IODevices?.Контакты.Count == 1 && ((Контакт)сервер.IODevices.Контакты[0]).State == false),
                        "the contacts' state did not come");
                    Звучит(звук, () => стенд.Контакты(1), "the alarm's sound was not played");
                });
            }
            finally
            {
                File.Delete(звук);
            }
        }

        /// <summary>The timer button dragged onto the second of three new views (the toolbar's own drag and drop puts it
        /// after that one): the carousel turns the views before it, and the button stays there after the client starts again.</summary>
        [Fact]
        public void TheCarouselTurnsTheViewsBeforeTheTimerButtonWhosePlaceSurvivesARestart()
        {
            var метка = Guid.NewGuid().ToString("N");
            var имена = new[] { "1 " + метка, "2 " + метка, "3 " + метка };
            Func<КлиентскаяФорма, ToolBar> панель = ф => ((MyMenu.ScrollableToolBox)Поле(ф, "тулБарВидов")).ToolBar;
            Func<КлиентскаяФорма, ToolBarButton> кнопкаТаймера = ф => (ToolBarButton)Поле(ф, "кнопкаПереключенияВидовПоТаймеру");
            int место = -1;
            СФормой(форма =>
            {
                // other tests' views left in the shared profile are dropped (the carousel goes through the project's views in order)
                foreach (var имя in форма.рабочийПроект.GetViewList(false).Select(в => (string)в.имя).Where(и => и != ПроектСТрВидом.ТРЕВОЖНЫЙ_ВИД).ToList())
                    форма.рабочийПроект.RemoveView(имя, 0);
                foreach (var имя in имена)
                {
                    var вид = new ВидType(GridType.RowsByColumns, имя, true, 1, 1) { ВремяУдержания = 1 };
                    форма.рабочийПроект.SetView(вид);
                    ВидеоКлиент.UI.TreeOfViews.TreeOfViewsLogic.AddFavorite(вид);
                }
                форма.УправляемаяФорма.Show();
                var тулбар = панель(форма);
                Assert.Equal(0, тулбар.Buttons.IndexOf(кнопкаТаймера(форма)));
                var вторая = тулбар.Buttons.Cast<ToolBarButton>().First(b => (b.Tag as ВидType)?.имя == имена[1]);
                var точка = Точка(тулбар, вторая);
                Вызвать(тулбар, typeof(Control), "OnDragDrop", new DragEventArgs(new DataObject(кнопкаТаймера(форма)), 0, точка.X, точка.Y, DragDropEffects.Move, DragDropEffects.Move));
                место = тулбар.Buttons.IndexOf(кнопкаТаймера(форма));
                var перед = тулбар.Buttons.Cast<ToolBarButton>().Take(место).Select(b => (string)(b.Tag as ВидType)?.имя).ToList();
                Assert.Equal(new[] { имена[0], имена[1] }, перед.Skip(перед.Count - 2));

                ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имена[0]);
                Вызвать(форма, typeof(главнаяФорма), "тулБарВидов_ButtonClick", null, new ToolBarButtonClickEventArgs(кнопкаТаймера(форма)));
                var открыты = new HashSet<string>();
                ЖдатьПока(() => { открыты.Add((string)форма.Вид.имя); return false; }, 1000 * (перед.Count + 2));
                Assert.Equal(перед.OrderBy(и => и), открыты.OrderBy(и => и));
            });
            СФормой(форма =>
            {
                try
                {
                    Assert.Equal(место, панель(форма).Buttons.IndexOf(кнопкаТаймера(форма)));
                }
                finally
                {
                    foreach (var имя in имена)
                        форма.рабочийПроект.RemoveView(имя, 0);
                }
            });
        }

        /// <summary>A view dragged from the views tree onto the views toolbar gets its button; a camera dragged from the object
        /// tree and dropped on that button goes into a free cell of the view.</summary>
        [Fact]
        public void ACameraDroppedOnAViewsButtonGoesIntoThatView()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.ДиспетчерСерверов.подключить(адрес);
                var камера = Готовый(форма).Видеоустройства[1];
                var вид = new ВидType(GridType.RowsByColumns, "Стоянка " + Guid.NewGuid().ToString("N"), true, 2, 2);
                форма.рабочийПроект.SetView(вид);
                try
                {
                    форма.УправляемаяФорма.Show();
                    var тулбар = ((MyMenu.ScrollableToolBox)Поле(форма, "тулБарВидов")).ToolBar;
                    Action<object, DragDropEffects> бросить = (что, можно) =>
                    {
                        // as the drag goes: the toolbar takes it (or refuses it) when it enters, the drop follows only where taken
                        var точка = Точка(тулбар, тулбар.Buttons.Cast<ToolBarButton>().FirstOrDefault(b => (b.Tag as ВидType)?.имя == вид.имя));
                        var вход = new DragEventArgs(new DataObject(что), 0, точка.X, точка.Y, можно, DragDropEffects.None);
                        Вызвать(тулбар, typeof(Control), "OnDragEnter", вход);
                        Assert.NotEqual(DragDropEffects.None, вход.Effect & вход.AllowedEffect);
                        Вызвать(тулбар, typeof(Control), "OnDragDrop", new DragEventArgs(new DataObject(что), 0, точка.X, точка.Y, можно, вход.Effect));
                    };
                    // the views tree's window (its toolbar button) shows the saved profile's views: the view's node dragged from there
                    Вызвать(форма, typeof(главнаяФорма), "Сохранить_Click", null, EventArgs.Empty);
                    ВидеоКлиент.UI.TreeOfViews.TreeOfViewsLogic.ShowTree(форма, true);
                    var узел = Узлы(Все(форма.УправляемаяФорма).OfType<ВидеоКлиент.UI.TreeOfViews.TreeOfViewsUI>().Single().Controls.OfType<TreeView>().Single().Nodes)
                        .Single(у => у.Text == (string)вид.имя);
                    бросить(узел, DragDropEffects.Move);
                    Assert.Single(тулбар.Buttons.Cast<ToolBarButton>(), b => (b.Tag as ВидType)?.имя == вид.имя);
                    бросить(new ВидеоКлиент.utils.DragNDropData(камера, Все(форма.УправляемаяФорма).OfType<ИнспекторОбъектов>().First()), DragDropEffects.Move);
                    Assert.True(форма.рабочийПроект.GetCellAttributes((string)вид.имя, 0, out var ячейка) && ячейка.source == 1 && Equals(ячейка.host, адрес),
                        "the camera is not in the view");
                }
                finally
                {
                    форма.рабочийПроект.RemoveView((string)вид.имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
                }
            });
        }

        /// <summary>The board's contacts are under the server's "Ввод/Вывод" in the object tree, with their state's icons.</summary>
        [Fact]
        public void TheBoardsContactsAreInTheObjectTreeWithTheirState()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.ДиспетчерСерверов.подключить(адрес);
                Готовый(форма);
                var дерево = Дерево(форма);
                Func<List<TreeNode>> контакты = () => Узлы(дерево.Nodes).Where(у => у.Tag is Контакт к && Equals(к.Host, адрес)).ToList();
                Assert.True(ЖдатьПока(() => контакты().Select(у => у.ImageIndex).SequenceEqual(new[] { 13 })),
                    "the contacts are not in the tree with their state: " + string.Join(", ", контакты().Select(у => у.Text + " " + у.ImageIndex)));
                Assert.All(контакты(), у => Assert.IsType<IODevices>(у.Parent.Tag));
                стенд.Контакты(1);
                Assert.True(ЖдатьПока(() => контакты().Select(у => у.ImageIndex).SequenceEqual(new[] { 14 })), "the contact's new state is not shown");
            });
        }

        /// <summary>The editor of a relay's row "Отображать на" (the inspector's grid) offers the server's cameras: the one
        /// chosen shows the relay's state in its cell's titles.</summary>
        [Fact]
        public void ARelayIsShownOnTheCellOfTheCameraChosenInItsRow()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                int номер = стенд.ДобавитьIPКамеру(1);
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма);
                GPIOOutPinBase выход = null;
                Assert.True(ЖдатьПока(() => (выход = (сервер.Видеоустройства.ElementAtOrDefault(номер) as IPКамера)?.GPIO.OutPins.FirstOrDefault() as GPIOOutPinBase) != null
                    && выход.управлениеОтображением != null), "the relay is not in the tree");
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                var ячейка = форма.VideoPanelsManager.Cells.First(c => c.SourceNo == 0);
                форма.УправляемаяФорма.Show();
                форма.установитьВидимостьИнспектора(true);
                var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                инспектор.отметитьВДереве(выход);
                var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
                GridItem строка = null;
                Assert.True(ЖдатьПока(() => (строка = Строки((GridItem)typeof(PropertyGrid).GetField("root_grid_item", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(сетка)).FirstOrDefault(g => g.Label == "Отображать на")) != null, 5000), "no row Отображать на");
                var камера = (IОбъектВДереве)сервер.Видеоустройства[0];
                var предложено = new List<string>();
                var служба = new Служба((ITypeDescriptorContext)строка, дерево =>
                {
                    var узлы = Узлы(((TreeView)дерево).Nodes).ToList();
                    предложено.AddRange(узлы.Select(у => у.Text));
                    using (var окно = new Form())
                    {
                        окно.Controls.Add(дерево);
                        окно.Show();
                        ((TreeView)дерево).SelectedNode = узлы.FirstOrDefault(у => у.Tag == камера);
                        Application.DoEvents();
                        окно.Controls.Remove(дерево);
                    }
                });
                var редактор = (System.Drawing.Design.UITypeEditor)строка.PropertyDescriptor.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
                выход.Presenter = (МаркерИсточника)редактор.EditValue(служба, служба, строка.Value);
                Assert.True(Equals(((IОбъектСМаркером)камера).Маркер, выход.Presenter), "the camera was not offered: " + string.Join(", ", предложено));
                Assert.True(ЖдатьПока(() => ячейка.TitlesIcons.Select(т => т.Item1).SequenceEqual(new[] { выход.UnknowedImagePath })), "the relay is not shown on the cell");
            });
        }

        static IEnumerable<GridItem> Строки(GridItem g) => g == null ? Enumerable.Empty<GridItem>() : new[] { g }.Concat(g.GridItems.Cast<GridItem>().SelectMany(Строки));

        /// <summary>The grid row's context and services, the drop-down answered by the test.</summary>
        internal sealed class Служба : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            readonly ITypeDescriptorContext строка;
            readonly Action<Control> ответ;
            public Служба(ITypeDescriptorContext строка, Action<Control> ответ) { this.строка = строка; this.ответ = ответ; }
            public object Instance => строка.Instance;
            public IContainer Container => строка.Container;
            public PropertyDescriptor PropertyDescriptor => строка.PropertyDescriptor;
            public bool OnComponentChanging() => строка.OnComponentChanging();
            public void OnComponentChanged() => строка.OnComponentChanged();
            public object GetService(Type тип) => тип == typeof(IWindowsFormsEditorService) ? this : строка.GetService(тип);
            public void CloseDropDown() { }
            public void DropDownControl(Control control) => ответ(control);
            public DialogResult ShowDialog(Form dialog) => DialogResult.Cancel;
        }

        /// <summary>A mail rule's recipients typed into its "Адресаты" cell (its editor, opened by a click on the cell)
        /// receive the notice of the camera's motion.</summary>
        [Fact]
        public void AMailRulesRecipientsTypedIntoItsCellReceiveTheNotice()
        {
            using (var почтовый = new ПочтовыйСервер())
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var камера = Готовый(форма).Видеоустройства[0];
                    var инспектор = Все(форма.УправляемаяФорма).OfType<ИнспекторОбъектов>().First();
                    инспектор.ПоказатьЭлементВДереве(камера.Маркер);
                    Assert.True(ЖдатьПока(() => инспектор.ВыбранныйОбъект == камера), "the camera was not chosen in the inspector");
                    форма.УправляемаяФорма.Show();
                    Вызвать(форма, typeof(главнаяФорма), "menuItem_ЛокСобытия_Click", null, EventArgs.Empty);
                    var диалог = Все(форма.УправляемаяФорма).OfType<СписокЛокСобытийДиалог>().Single();
                    var закладки = Все(диалог).OfType<TabControl>().First();
                    Func<string, TabPage> закладка = текст => закладки.TabPages.Cast<TabPage>().First(t => t.Text == текст);
                    var настройки = (EmailSettings)Все(закладка("E-mail")).OfType<PropertyGrid>().Single().SelectedObject;
                    настройки.Host = "127.0.0.1";
                    настройки.Port = почтовый.Порт;
                    настройки.From = "client@localhost";
                    закладки.SelectedTab = закладка("E-mail оповещения");
                    var панель = Все(диалог).OfType<ToolBar>().First();
                    Вызвать(панель, typeof(ToolBar), "OnButtonClick", new ToolBarButtonClickEventArgs(панель.Buttons.Cast<ToolBarButton>().First(b => b.ToolTipText == "Новое событие")));
                    var список = Все(закладки.SelectedTab).OfType<ListViewEx.ListViewEx>().Single();
                    var правило = (СобытиеТревогиEmail)список.Items.Cast<object>().Last();
                    // the cell clicked: its editor's text box takes the addresses, Enter ends the edit
                    var таймер = new Timer { Interval = 100 };
                    таймер.Tick += (s, e) =>
                    {
                        var поле = typeof(ListViewEx.ListViewEx).GetField("_editingControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(список) as TextBox;
                        if (поле == null)
                            return;
                        таймер.Stop();
                        поле.Text = "guard@localhost";
                        список.EndEditing(true);
                    };
                    таймер.Start();
                    var строка = (ListViewEx.ListViewExItem)список.ListViewItems[список.ListViewItems.Count - 1];
                    список.OnSubItemClicked(строка, список.Columns.Cast<ListViewEx.ColumnHeaderEx>().ToList().FindIndex(c => c.PropertyName == "Адресаты"));
                    таймер.Dispose();
                    Assert.Equal("guard@localhost", правило.Адресаты);
                    диалог.Закрыть();

                    var почта = Поле(форма, "почта");
                    var отправка = (System.Timers.Timer)typeof(EmailSystem).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(почта);
                    try
                    {
                        отправка.Interval = 200;
                        стенд.Детектор(0, 0x1, движение: true);
                        Assert.True(ЖдатьПока(() => { lock (почтовый.Письма) return почтовый.Письма.Count > 0; }), "no mail reached the SMTP server");
                    }
                    finally
                    {
                        отправка.Stop();
                    }
                    Assert.Contains("To: guard@localhost", почтовый.Письма.Single());
                });
        }
    }
}
