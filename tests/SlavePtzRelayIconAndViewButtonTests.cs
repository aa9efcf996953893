using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using vi;
using Domination.VideoOutput;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// Parts the client had and nothing joined, through its form and the video server stand-in: the camera's slave PTZ
    /// link in the inspector, a pin's icon on a cell opened after the pin was bound, a view button dragged on the views
    /// toolbar to where the user sees another.
    /// </summary>
    [Collection("packetConsts")]
    public class SlavePtzRelayIconAndViewButtonTests
    {
        static System.Collections.Generic.IEnumerable<GridItem> Строки(GridItem g) => g == null ? Enumerable.Empty<GridItem>() : new[] { g }.Concat(g.GridItems.Cast<GridItem>().SelectMany(Строки));
        static GridItem Строка(PropertyGrid сетка, string подпись) =>
            Строки((GridItem)typeof(PropertyGrid).GetField("root_grid_item", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(сетка)).FirstOrDefault(g => g.Label == подпись);

        /// <summary>The editor's drop-down tree answered by choosing the object.</summary>
        static void Выбрать(Control control, object объект)
        {
            var дерево = (TreeView)control;
            using (var окно = new Form())
            {
                окно.Controls.Add(дерево);
                окно.Show();
                дерево.SelectedNode = Узлы(дерево.Nodes).FirstOrDefault(у => у.Tag == объект);
                Application.DoEvents();
                окно.Controls.Remove(дерево);
            }
        }

        static System.Collections.Generic.IEnumerable<TreeNode> Узлы(TreeNodeCollection узлы) => узлы.Cast<TreeNode>().SelectMany(у => new[] { у }.Concat(Узлы(у.Nodes)));

        /// <summary>The slave camera's PTZ protocol is chosen in its row; the master camera's row "Управляемая камера" offers
        /// the server's cameras; then the row "Использовать управляемую камеру" turns the link on, and the calibration points'
        /// row comes; the server keeps them all.</summary>
        [Fact]
        public void TheSlavePtzCameraIsChosenInTheMastersRowAndKeptByTheServer()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.УправляемаяФорма.Show();
                форма.установитьВидимостьИнспектора(true);
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                Видеовход мастер = сервер.Видеоустройства[0], подчинённая = сервер.Видеоустройства[1];
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
                GridItem строка = null;
                сервер.PTZBaudrateWithoutRestartRequest = 9600; // the server's PTZ port (its QC row): the cameras' PTZ protocol rows show
                инспектор.отметитьВДереве(подчинённая);
                Assert.True(ЖдатьПока(() => (строка = Строка(сетка, "Протокол")) != null), "no PTZ protocol row of the slave camera");
                строка.PropertyDescriptor.SetValue(подчинённая, PTZ.ProtocolType.Panasonic_850);
                инспектор.отметитьВДереве(мастер);
                Assert.True(ЖдатьПока(() => (строка = Строка(сетка, "Управляемая камера")) != null && ((ITypeDescriptorContext)строка).Instance == мастер), "no row of the slave camera");
                var редактор = (System.Drawing.Design.UITypeEditor)строка.PropertyDescriptor.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
                var выбор = new ClientAlarmsAndViewsTests.Служба((ITypeDescriptorContext)строка, c => Выбрать(c, подчинённая));
                строка.PropertyDescriptor.SetValue(мастер, редактор.EditValue(выбор, выбор, строка.Value));
                Assert.True(ЖдатьПока(() => (строка = Строка(сетка, "Использовать управляемую камеру")) != null), "no row to use the slave camera");
                строка.PropertyDescriptor.SetValue(мастер, true);
                Assert.True(ЖдатьПока(() => Строка(сетка, "Точки соответствия") != null), "no calibration points row");

                ЖдатьПока(() => false, 1000); // the changes go out before the link is dropped
                форма.ДиспетчерСерверов.отключить(сервер);
                форма.ДиспетчерСерверов.подключить(адрес);
                Assert.NotSame(сервер, сервер = Готовый(форма, адрес));
                Assert.Equal(сервер.Видеоустройства[1].Маркер.Номер, сервер.Видеоустройства[0].УправляемаяPTZКамера.Номер);
                Assert.True(сервер.Видеоустройства[0].ИспользоватьУправляемуюPTZКамеру);
                Assert.Equal(PTZ.ProtocolType.Panasonic_850, сервер.Видеоустройства[1].PTZ_Протокол);
            });
        }

        /// <summary>A relay bound to a camera ("Отображать на") before the camera is put into a cell: the cell shows the
        /// relay's icon at once, with no change of the relay's state.</summary>
        [Fact]
        public void ACellOpenedAfterARelayWasBoundToItsCameraShowsTheRelay()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                int номер = стенд.ДобавитьIPКамеру(1);
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                GPIOOutPinBase выход = null;
                Assert.True(ЖдатьПока(() => (выход = (сервер.Видеоустройства.ElementAtOrDefault(номер) as IPКамера)?.GPIO.OutPins.FirstOrDefault() as GPIOOutPinBase) != null),
                    "the relay did not come");
                выход.Presenter = ((IОбъектСМаркером)сервер.Видеоустройства[0]).Маркер;
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                var ячейка = форма.VideoPanelsManager.Cells.First(c => c.Tag == сервер.Видеоустройства[0]);
                Assert.True(ЖдатьПока(() => ячейка.TitlesIcons.Select(т => т.Item1).SequenceEqual(new[] { выход.UnknowedImagePath }), 3000),
                    "the cell does not show the relay");
            });
        }

        /// <summary>A view's button dropped where the user sees another view's button (Mono's toolbar lays each button at the
        /// width of its text) goes there, and so does the carousel's timer button, which the user sees where it went; the
        /// order is the favourites' one when the client starts again.</summary>
        [Fact]
        public void AViewsButtonAndTheTimerButtonDroppedOnOthersGoThereAndStayThere()
        {
            var имена = new[] { "Улица", "Вход в здание", "Склад №3 (двор)" };
            Func<КлиентскаяФорма, string, object> поле = (ф, имя) => typeof(главнаяФорма).GetField(имя, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ф);
            Func<КлиентскаяФорма, string[]> порядок = ф => ((MyMenu.ScrollableToolBox)поле(ф, "тулБарВидов")).Buttons.Cast<ToolBarButton>()
                .Select(b => b == поле(ф, "кнопкаПереключенияВидовПоТаймеру") ? "таймер" : (string)(b.Tag as ВидType)?.имя).Where(и => и == "таймер" || имена.Contains(и)).ToArray();
            var ожидается = new[] { имена[0], имена[2], "таймер", имена[1] };
            СФормой(форма =>
            {
                foreach (var имя in форма.рабочийПроект.GetViewList(false).Select(в => (string)в.имя).Where(и => и != ПроектСТрВидом.ТРЕВОЖНЫЙ_ВИД).ToList())
                    форма.рабочийПроект.RemoveView(имя, 0);
                foreach (var имя in имена)
                {
                    var вид = new ВидType(GridType.RowsByColumns, имя, true, 1, 1);
                    форма.рабочийПроект.SetView(вид);
                    ВидеоКлиент.UI.TreeOfViews.TreeOfViewsLogic.AddFavorite(вид);
                }
                форма.УправляемаяФорма.Show();
                var тулбар = ((MyMenu.ScrollableToolBox)поле(форма, "тулБарВидов")).ToolBar;
                var таймер = (ToolBarButton)поле(форма, "кнопкаПереключенияВидовПоТаймеру");
                Func<string, ToolBarButton> кнопка = имя => тулбар.Buttons.Cast<ToolBarButton>().First(b => (b.Tag as ВидType)?.имя == имя);
                Action<ToolBarButton, ToolBarButton> бросить = (что, куда) =>
                {
                    var точка = тулбар.PointToScreen(new Point(куда.Rectangle.X + куда.Rectangle.Width / 2, куда.Rectangle.Y + куда.Rectangle.Height / 2));
                    typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(тулбар, new object[] {
                        new DragEventArgs(new DataObject(что), 0, точка.X, точка.Y, DragDropEffects.Move, DragDropEffects.Move) });
                };
                бросить(кнопка(имена[2]), кнопка(имена[1]));
                бросить(таймер, кнопка(имена[2]));
                Assert.Equal(ожидается, порядок(форма));
                Assert.True(ЖдатьПока(() => таймер.Rectangle.Width > 0 && таймер.Rectangle.X >= кнопка(имена[2]).Rectangle.Right, 2000),
                    "the timer button is not seen where it was dropped: " + таймер.Rectangle);
            });
            СФормой(форма =>
            {
                try
                {
                    Assert.Equal(ожидается, порядок(форма));
                }
                finally
                {
                    foreach (var имя in имена)
                        форма.рабочийПроект.RemoveView(имя, 0);
                }
            });
        }
    }
}
