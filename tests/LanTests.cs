using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент.Imp;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// Server jobs of the client's menu against the video server stand-in: rename a server (the menu's
    /// "Переименовать", then the object tree's label edit), delete it (the menu's "Удалить"), connect a server found on the LAN.
    /// </summary>
    [Collection("packetConsts")]
    public class LanTests
    {
        static IEnumerable<TreeNode> Узлы(TreeNodeCollection узлы) =>
            узлы.Cast<TreeNode>().SelectMany(у => new[] { у }.Concat(Узлы(у.Nodes)));

        static void Команда(Сервер сервер, string название) =>
            сервер.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == название)
                .handler(new List<IОбъектВДереве> { сервер }.AsReadOnly(), new System.ComponentModel.CancelEventArgs());

        [Fact]
        public void ARenamedServerKeepsItsNewNameOnTheServer()
        {
            СКлиентом("secret", (форма, адрес) =>
            {
                var сервер = Готовый(форма);
                var инспектор = Все(форма).OfType<ВидеоКлиент.ИнспекторОбъектов>().First();
                var дерево = Все(инспектор).OfType<TreeView>().First();
                TreeNode узел = null;
                Assert.True(ЖдатьПока(() => (узел = Узлы(дерево.Nodes).FirstOrDefault(у => у.Tag == сервер)) != null), "the server has no node in the tree");
                дерево.SelectedNode = узел;
                Команда(сервер, "Переименовать");
                // the tree ends the edit with the typed name
                typeof(ВидеоКлиент.ИнспекторОбъектов).GetMethod("деревоОбъектов_AfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(инспектор, new object[] { дерево, new NodeLabelEditEventArgs(узел, "Склад") });
                Assert.Equal("Склад", сервер.Название);
                ЖдатьПока(() => false, 1000); // the change goes out before the link is dropped
                форма.ДиспетчерСерверов.отключить(сервер);
                форма.ДиспетчерСерверов.подключить(адрес);
                Assert.NotSame(сервер, сервер = Готовый(форма));
                Assert.Equal("Склад", сервер.Название);
            });
        }

        [Fact]
        public void ADeletedServerLeavesTheClient()
        {
            СКлиентом("secret", (форма, адрес) =>
            {
                var сервер = Готовый(форма);
                Команда(сервер, "Удалить");
                Assert.Null(форма.ДиспетчерСерверов.найти(адрес, СостоянияСерверов.Подключаемый | СостоянияСерверов.Подключённый));
                Assert.False(ЖдатьПока(() => форма.ДиспетчерСерверов.Подключённые.Any(), 3000), "the deleted server came back");
            });
        }

        /// <summary>A server added by hand answers the LAN search (the dispatcher gets its description as
        /// AutoSearchServersLogic hands on the UDP answer; the wire half is LanSearchTests') and is connected from the found list.</summary>
        [Fact]
        public void AServerFoundOnTheLanIsConnectedFromTheFoundList()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var диспетчер = форма.ДиспетчерСерверов;
                диспетчер.создатьНеподключённыйСервер(адрес);
                диспетчер.полученUDPпакет(new vi.ServerDescription(адрес, "000000000001", "Video server"));
                var найденный = Assert.Single(диспетчер.Найденные);
                Assert.Equal("000000000001", найденный.INN);
                диспетчер.подключить(найденный);
                Assert.Equal("Video server", Готовый(форма).Название);
                Assert.Empty(диспетчер.Найденные);
            });
        }
    }
}
