using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using vi.VideoPanel.Titles;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// A relay output of an IP camera switched from the client's menu ("Замкнуть"/"Разомкнуть" send "signal camIO=…")
    /// against the video server stand-in: the pin, its node in the object tree and the titles of the cell it is shown on follow the state the server reports back.
    /// </summary>
    [Collection("packetConsts")]
    public class RelayTests
    {
        static IEnumerable<TreeNode> Узлы(TreeNodeCollection узлы) =>
            узлы.Cast<TreeNode>().SelectMany(у => new[] { у }.Concat(Узлы(у.Nodes)));

        static void Команда(IОбъектВДереве объект, string название) =>
            объект.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == название)
                .handler(new List<IОбъектВДереве> { объект }.AsReadOnly(), new System.ComponentModel.CancelEventArgs());

        [Fact]
        public void ARelayOfAnIPCameraIsClosedAndOpenedFromItsMenu()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                int номер = стенд.ДобавитьIPКамеру(2);
                ((IViewManager)форма).добавитьКамеруВВид(адрес, 0, null, true, null);
                var камера = Assert.IsType<IPКамера>(Готовый(форма).Видеоустройства[номер]);
                var дерево = Все(Все(форма).OfType<ИнспекторОбъектов>().First()).OfType<TreeView>().First();
                TreeNode узел = null;
                Assert.True(ЖдатьПока(() => (узел = Узлы(дерево.Nodes).Where(у => у.Tag is GPIOOutPinBase).ElementAtOrDefault(1)) != null),
                    "the camera's second relay has no node in the tree");
                var выход = (GPIOOutPinBase)узел.Tag;
                Assert.Same(камера.GPIO.OutPins[1], выход);
                // "Отображать на": the relay's state in the titles of camera 1's cell
                выход.Presenter = ((IОбъектСМаркером)камера.Сервер.Видеоустройства[0]).Маркер;
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                var ячейка = форма.VideoPanelsManager.Cells.First(c => c.SourceNo == 0);
                Func<IconKey, bool> вТитрах = значок => ячейка.TitlesIcons.Select(т => т.Item1).SequenceEqual(new[] { значок });
                Команда(выход, "Замкнуть");
                Assert.True(ЖдатьПока(() => выход.State == true && узел.ImageIndex == (int)PictureIndex.Reds && вТитрах(выход.ConnectedImagePath)),
                    "the relay did not close");
                Assert.Null(камера.GPIO.OutPins[0].State);
                Команда(выход, "Разомкнуть");
                Assert.True(ЖдатьПока(() => выход.State == false && узел.ImageIndex == (int)PictureIndex.Greens && вТитрах(выход.DisconnectedImagePath)),
                    "the relay did not open");
            });
        }
    }
}
