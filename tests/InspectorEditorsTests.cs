using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Domination.Net;
using Xunit;
using Xunit.Abstractions;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// Every row of the object inspector that carries an editor (a server, its camera and IP camera, a
    /// local storage) opened as the grid opens it: the editor gets the row as its context and the
    /// grid's services, its dialog is shown and closed (its drop-down gets a control), and what it
    /// returns is set back on the row.
    /// </summary>
    [Collection("packetConsts")]
    public class InspectorEditorsTests
    {
        private readonly ITestOutputHelper вывод;
        private readonly List<string> открыто = new List<string>();
        public InspectorEditorsTests(ITestOutputHelper вывод) { this.вывод = вывод; }

        /// <remarks>A Garnelio camera's parameters are not opened: their values are the camera's answers, asked at the first read
        /// (the row can stand for a moment while the IP camera's model changes).</remarks>
        internal static IEnumerable<GridItem> Строки(GridItem g) => g == null ? Enumerable.Empty<GridItem>() : new[] { g }.Concat(g.PropertyDescriptor?.Name == "ПараметрыGarnelio"
            ? Enumerable.Empty<GridItem>() : g.GridItems.Cast<GridItem>().SelectMany(Строки));
        static string Путь(GridItem g) => g.Parent == null ? "" : Путь(g.Parent) + "/" + g.Label;
        internal static object Вызвать(object o, string метод, params object[] args) =>
            o.GetType().GetMethod(метод, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        /// <summary>The grid's row as the editor's context and its services (as Mono's GridEntry.EditValue gives them,
        /// its view's editor service in place): a service asked and not given is a fault of the row.</summary>
        internal sealed class Службы : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            readonly ITypeDescriptorContext строка;
            readonly ServiceContainer службы;
            readonly Action<string> сбой;
            readonly Action<Control> ответ;
            public readonly List<string> Показано = new List<string>();

            public Службы(GridItem строка, Action<string> сбой, Action<Control> ответ)
            {
                this.строка = (ITypeDescriptorContext)строка;
                this.сбой = сбой;
                this.ответ = ответ;
                службы = new ServiceContainer(this.строка.GetService(typeof(IServiceContainer)) as IServiceContainer);
                службы.AddService(typeof(IWindowsFormsEditorService), this);
            }

            public object Instance => строка.Instance;
            public IContainer Container => строка.Container;
            public PropertyDescriptor PropertyDescriptor => строка.PropertyDescriptor;
            public bool OnComponentChanging() => строка.OnComponentChanging();
            public void OnComponentChanged() => строка.OnComponentChanged();
            public object GetService(Type тип)
            {
                var служба = службы.GetService(тип);
                if (служба == null)
                    сбой("no service " + тип.Name);
                return служба;
            }
            public IServiceProvider Провайдер => new Провайдер(this);

            public void CloseDropDown() { }
            public void DropDownControl(Control control)
            {
                if (control == null)
                {
                    сбой("DropDownControl got no control");
                    return;
                }
                Показано.Add(control.GetType().Name);
                using (var окно = new Form())
                {
                    окно.Controls.Add(control);
                    окно.Show();
                    Application.DoEvents();
                    ответ(control);
                    окно.Controls.Remove(control);
                }
            }
            public DialogResult ShowDialog(Form dialog)
            {
                Показано.Add(dialog.GetType().Name);
                dialog.Show();
                Application.DoEvents();
                dialog.Close();
                return DialogResult.Cancel;
            }
        }

        sealed class Провайдер : IServiceProvider
        {
            readonly Службы службы;
            public Провайдер(Службы службы) { this.службы = службы; }
            public object GetService(Type тип) => службы.GetService(тип);
        }

        /// <summary>The row's editor opened as the grid opens it, with those services; what it returns is set on the row at once.
        /// The grid's error when it was not set, else null.</summary>
        internal static string Редактировать(GridItem строка, UITypeEditor ред, Службы службы, out object значение)
        {
            var args = new object[] { ред.EditValue(службы, службы.Провайдер, строка.Value), null };
            значение = args[0];
            return (bool)Вызвать(строка, "SetValue", args) ? null : args[1]?.ToString();
        }

        /// <summary>Opens the editor of each row of the object shown in the grid (its drop-down control and the dialogs it
        /// shows beside the video get the answer, then the dialogs are closed); the faults go to the list.</summary>
        void ОткрытьРедакторы(КлиентскаяФорма форма, PropertyGrid сетка, string имя, List<string> сбои, Action<Control> ответ)
        {
            Func<IEnumerable<GridItem>> строки = () => Строки((GridItem)typeof(PropertyGrid)
                .GetField("root_grid_item", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(сетка));
            // the rows the grid opens the client's editors on: writable ones, and read-only ones whose dialog edits the object in place
            Func<GridItem, UITypeEditor> редактор = g =>
            {
                var р = g.PropertyDescriptor == null ? null : (UITypeEditor)Вызвать(g, "GetEditor");
                return р != null && р.GetType().Assembly == typeof(ИнспекторОбъектов).Assembly && (!(bool)g.GetType().GetProperty("IsReadOnly").GetValue(g)
                    || р.GetEditStyle((ITypeDescriptorContext)g) == UITypeEditorEditStyle.Modal) ? р : null;
            };
            var пути = строки().Where(g => редактор(g) != null).Select(Путь).Distinct().ToList();
            вывод.WriteLine(имя + ": " + string.Join(" | ", пути));
            foreach (var путь in пути)
            {
                var строка = строки().FirstOrDefault(g => Путь(g) == путь);
                if (строка == null)
                    continue;
                var где = имя + путь;
                var службы = new Службы(строка, s => сбои.Add(где + ": " + s), ответ);
                var ред = редактор(строка);
                var стиль = ред.GetEditStyle(службы);
                if (стиль == UITypeEditorEditStyle.None)
                    continue;
                if (службы.Instance == null)
                    сбои.Add(где + ": no instance");
                var диалоги = Все(форма).OfType<CommonControls.Dialogs.IДиалог>().ToList();
                try
                {
                    // as the grid does: what the editor returns is set on the row at once (a dialog beside the video answers later)
                    var было = строка.Value;
                    var ошибка = Редактировать(строка, ред, службы, out var значение);
                    if (ошибка != null)
                        сбои.Add(где + ": the value was not set: " + ошибка);
                    Application.DoEvents();
                    var новые = Все(форма).OfType<CommonControls.Dialogs.IДиалог>().Except(диалоги).ToList();
                    службы.Показано.AddRange(новые.Select(d => d.GetType().Name));
                    новые.OfType<Control>().ToList().ForEach(ответ);
                    // showing nothing is the editor's own choice only when it had its object and kept the value
                    if (службы.Показано.Count == 0 && !(Equals(значение, было) && строка.PropertyDescriptor.ComponentType.IsInstanceOfType(службы.Instance)))
                        сбои.Add(где + ": the editor showed nothing");
                    форма.закрытьДиалогСбоку();
                    форма.закрытьДиалог();
                    Application.DoEvents();
                }
                catch (Exception e)
                {
                    сбои.Add(где + ": " + (e is TargetInvocationException ? e.InnerException : e));
                }
                открыто.Add(где);
                вывод.WriteLine(где + " (" + ред.GetType().Name + ", " + стиль + "): " + string.Join(", ", службы.Показано));
            }
        }

        [Fact]
        public void EveryEditorOfTheInspectorsRowsOpensWithTheGridsServices()
        {
            var папка = Path.Combine(Path.GetTempPath(), "eds-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(папка);
            // modal windows the editors open themselves (message boxes, dialogs) are closed as they come
            var модальные = new List<string>();
            var закрыватель = new Timer { Interval = 300 };
            закрыватель.Tick += (s, e) =>
            {
                foreach (var окно in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    модальные.Add(окно.GetType().Name + " " + окно.Text);
                    окно.DialogResult = DialogResult.Cancel;
                    окно.Close();
                }
            };
            try
            {
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    стенд.ДобавитьIPКамеру(1);
                    форма.УправляемаяФорма.Show();
                    форма.установитьВидимостьИнспектора(true);
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var сервер = Готовый(форма);
                    // a time zone switched on: the cameras get their work mode in it (recording, quality, detectors)
                    сервер.Временные_зоны[0].Включена = true;
                    Assert.True(ЖдатьПока(() => ((Видеовход)сервер.Видеоустройства[0]).РежимыРаботы.Length == 1, 5000), "the time zone was not switched on");
                    // an IP camera's connection settings are edited while it is off
                    var ipКамера = сервер.Видеоустройства.OfType<IPКамера>().Single();
                    ipКамера.Состояние = ВидеоКлиент.utils.ВклВыклType.Выкл;
                    Assert.True(ЖдатьПока(() => ipКамера.Состояние == ВидеоКлиент.utils.ВклВыклType.Выкл, 5000), "the IP camera was not switched off");
                    var путь = new PathString(папка);
                    форма.ДиспетчерХранилищ.подключитьХранилище(путь);
                    var хранилище = форма.ДиспетчерХранилищ.Найти(путь);
                    var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                    var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
                    закрыватель.Start();
                    var сбои = new List<string>();
                    vi.IPCamModelType? модель = null;
                    var объекты = new IОбъектВДереве[] { сервер, сервер.Видеоустройства[0], ipКамера, (IОбъектВДереве)сервер.Аудиоустройства[0], хранилище };
                    // live, then as the archive view shows them (the objects in the player)
                    foreach (var архив in new[] { false, true })
                    {
                        if (архив)
                        {
                            // an archive view with the camera: the server is shown as its player
                            ((ВидеоКлиент.Логика.IМенеджерВидов)форма).открытьВиртуальныйВид(new vi.ВидType(Domination.VideoOutput.GridType.RowsByColumns, "", false, 1, 1));
                            ((IViewManager)форма).добавитьКамеруВВид(адрес, 0);
                            Assert.True(ЖдатьПока(() => сервер.ОбъектВПлеере is Плеер, 5000), "the archive view made no player");
                        }
                        инспектор.ВключенАрхивныйВид = архив;
                        foreach (var объект in объекты)
                        {
                            инспектор.отметитьВДереве(объект);
                            var показан = архив ? объект.ОбъектВПлеере : объект.ОбъектВРеале;
                            Assert.True(ЖдатьПока(() => ВидеоКлиент.utils.ОбъектСоСлужбами.Снять(сетка.SelectedObject) == показан, 5000), показан + " is not shown");
                            // the storage's export folder chosen in its dialog (OK), another model picked for the IP camera
                            ОткрытьРедакторы(форма, сетка, показан.GetType().Name, сбои, диалог =>
                            {
                                if (диалог is TreeView модели && показан == ipКамера && !архив && модель == null)
                                {
                                    var узел = модели.Nodes.Cast<TreeNode>().SelectMany(у => new[] { у }.Concat(у.Nodes.Cast<TreeNode>()))
                                        .First(у => у.Tag is vi.IPCamDescription d && d.Index != (int)ipКамера.Model && !vi.IPCamModelHelper.IsInternal((vi.IPCamModelType)d.Index)
                                        && !vi.IPCamModelHelper.IsGarnelio((vi.IPCamModelType)d.Index)); // (a Garnelio camera's parameter rows read what the camera answers, which can come after the rows are walked)
                                    модель = (vi.IPCamModelType)((vi.IPCamDescription)узел.Tag).Index;
                                    модели.SelectedNode = узел;
                                }
                                if (диалог is ВидеоКлиент.utils.Dialogs.ВыборПутиЭкспортаДиалог выбор && показан == хранилище)
                                {
                                    выбор.Путь = папка;
                                    Все(выбор).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                                }
                            });
                        }
                    }
                    вывод.WriteLine("modal: " + string.Join(", ", модальные));
                    Assert.True(сбои.Count == 0, string.Join("\n", сбои));
                    Assert.Equal(new PathString(папка).ToString(), хранилище.ПутьЭкспорта?.ToString());
                    Assert.True(модель != null && ЖдатьПока(() => ipКамера.Model == модель, 5000), "the IP camera's model was not stored");
                    // the camera's work mode in the time zone is among the rows
                    Assert.Contains(открыто, где => где.StartsWith("Видеовход/Режим работы/Режимы записи/"));
                });
            }
            finally
            {
                закрыватель.Dispose();
                try { Directory.Delete(папка, true); } catch (IOException) { }
            }
        }
    }
}
