using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.Net;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>Logging in again after a server refused the password.</summary>
    [Collection("packetConsts")]
    public class LoginAfterRefusalTests
    {
        [Fact]
        public void ACorrectedPasswordAfterARefusalShowsTheServerAndItsCamerasInTheTree()
        {
            // Port 0 lets the system pick the TCP port, read back as стенд.Порт; 7002 is the UDP
            // port the client's LAN search sends to.
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 7002, "admin", "secret", 1);
            стенд.Запустить();
            var адрес = new IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
            try
            {
                СФормой(форма =>
                {
                    try
                    {
                        форма.УправляемаяФорма.Show();
                        // the found server's "Подключить", refused: the server keeps trying
                        IНайденныйСервер найденный = null;
                        Assert.True(ЖдатьПока(() => (найденный = форма.ДиспетчерСерверов.Найденные.FirstOrDefault(н => н.Host.Equals(адрес))) != null), "the server was not found");
                        var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                        инспектор.отметитьВДереве((IОбъектВДереве)найденный);
                        // The grid is a private field, read by reflection so the test can check
                        // its selection before and after the login.
                        var сетка = (PropertyGrid)typeof(ИнспекторОбъектов).GetField("панельСвойств", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(инспектор);
                        Assert.True(ЖдатьПока(() => сетка.SelectedObject != null), "the found server was not selected");
                        инспектор.ПолучитьКонтекстноеменю(new[] { (IОбъектВДереве)найденный }).MenuItems.Cast<MenuItem>().Single(i => i.Text == "Подключить").PerformClick();
                        var список = Все(форма).OfType<ВидеоКлиент.utils.Log>().SelectMany(Все).OfType<ListView>().First();
                        // The refusal shows up only in the log list's fourth column (SubItems[3]),
                        // so the test waits on that text.
                        Assert.True(ЖдатьПока(() => список.Items.Cast<ListViewItem>().Any(i => i.SubItems[3].Text.Contains("не принял имя пользователя или пароль"))), "the login was not refused");
                        форма.relogin("admin", "secret");
                        var сервер = Готовый(форма, адрес);
                        var дерево = (TreeView)typeof(ИнспекторОбъектов).GetField("деревоОбъектов", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(инспектор);
                        Assert.True(ЖдатьПока(() => дерево.Nodes.Cast<TreeNode>().Any(n => n.Tag == сервер && n.Nodes.Cast<TreeNode>().Any(к => к.Tag == сервер.Видеоустройства[1]))),
                            "the tree does not show the server and its camera");
                        Assert.Null(сетка.SelectedObject); // the refused server left the grid with its node
                    }
                    finally
                    {
                        // Runs even when an assertion above fails, so the server does not stay in
                        // the profile for later starts.
                        форма.рабочийПроект?.RemoveServer(адрес);
                    }
                }, "wrong");
            }
            finally
            {
                стенд.Остановить();
            }
        }
    }
}
