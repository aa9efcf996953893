using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.AutoClient;
using Alrelin.BL;
using Alrelin.AutoClient.Options;
using Alrelin.AutoClient.Options.Config;
using Alrelin.BL.BaseControls;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.Net;
using Domination;
using Mirivio.Extentions.Configuration.Implimentation;
using Xunit;
using ВидеоКлиент.Imp;

namespace Tests
{
    /// <summary>
    /// The operator client's realtime list (Alrelin.AutoClient AutoClientLogic as FormMain builds it): after its Reconnect against the
    /// database SQLSetup installs, a passage stored by the recognition server comes over the realtime port into the
    /// list (plate, time, channel, the chosen group column) and, with "Всплывать при распознавании" on, the window is
    /// asked to pop up; the search by plate mask asks the server and lists the matching passages.
    /// </summary>
    [Collection("MariaDB")]
    public class AutoClientRealtimeTests
    {
        /// <summary>A passage the recognition server stores (under its own account: both share DBRequester in this process).</summary>
        static CarDescription Store(string carNo)
        {
            var conf = ConfigManager.Instance.Current;
            DBRequester.SetOptions("127.0.0.1", conf.DbPort, "root", conf.NewRootPassword, conf.DatabaseName);
            var car = new CarDescription
            {
                carNo = carNo, time = DateTime.Now, timeOnLocalComputer = DateTime.Now, channelName = "Въезд", channelIndex = 0,
                recognitionWeight = 90, speed = 20, groupDescription = RegCarsRequester.GetDescription(carNo),
            };
            car.access = car.groupDescription.Access;
            new DBCarDispatcher().AddLostCar1(car);
            car.Release();
            return car;
        }

        /// <summary>The server running, the client's logic connected to it; runs the job, stops both.</summary>
        static void WithClient(Action<AutoClientLogic, Form> job)
        {
            AlrelinSQLSetupTests.FreshDatabase();
            AnprAppUITests.NewServerRun();
            var conf = ConfigManager.Instance.Current;
            string key = conf.ApplicationKey;
            // the server's four channels (channel 0 named) and its address, as the server stores them; SQLSetup gave root their rights
            DBRequester.SetOptions("127.0.0.1", conf.DbPort, "root", conf.NewRootPassword, conf.DatabaseName);
            DBRequester.ExecuteNonQueryCommand(new System.Collections.Generic.List<string>
            {
                "INSERT INTO channels VALUES (1, 0, '" + DBRequester.CodeString("Въезд") + "', '127.0.0.1', 7000, 0, '" + key + "'), (2, 1, '', '', 0, -1, '" + key + "'), (3, 2, '', '', 0, -1, '" + key + "'), (4, 3, '', '', 0, -1, '" + key + "')",
                "INSERT INTO servers VALUES (1, '127.0.0.1', NULL, 3307, '" + key + "')",
                // the car is registered in a group that is refused entry
                "INSERT INTO groups(name_group, access) VALUES ('" + DBRequester.CodeString("Запрещённые") + "', 'N')",
                "INSERT INTO auto_owners(carno, owner, group_id) SELECT '" + DBRequester.StrToDataBaseStr("В777ОР|99") + "', 'Иванов', id_group FROM groups WHERE access = 'N'",
            });
            Server server = Server.Instance(null);
            // the client's database login (Программа -> Настройки)
            var auth = ProjectOptions.Instance.Authentication;
            auth.Host.IpAddress = "127.0.0.1";
            auth.Host.Port = conf.DbPort;
            auth.User.SetAutification(new User("root", "masterkey"), false);
            // "Всплывать при распознавании" on, and the group column chosen for the realtime list (Настройки -> Вид)
            DCRClientOptions.Instance.Options.ShowOnAlert = true;
            var columns = ProjectOptions.Instance.RealTimeTableColumnsViewOptions.Value;
            columns.Group = true;
            ProjectOptions.Instance.RealTimeTableColumnsViewOptions.Value = columns;
            // the embedded control's stored login ("Входить автоматически") under the program's name
            var settings = new Настройки(App.Name) { ПоследнийЛогин = "admin", ПоследнийПароль = "secret" };
            var host = new Form();
            var control = new DominationControl { Dock = DockStyle.Fill };
            host.Controls.Add(control);
            control.УправляемаяФорма = host;
            host.Show();
            // the client's boxes are closed
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (var f in Application.OpenForms.OfType<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
                    f.Close();
            };
            timer.Start();
            AutoClientLogic logic = null;
            try
            {
                logic = new AutoClientLogic(control, host);
                ConnectingState state = ConnectingState.notConnected;
                logic.ConnectingStateChanged += st => state = st;
                logic.Reconnect();
                Assert.Equal(ConnectingState.serverConnected, state);
                var clients = (System.Collections.ArrayList)typeof(DARTServer).GetProperty("SockList", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(DARTServer.Instance(null));
                Assert.True(ClientStartTests.ЖдатьПока(() => clients.Count > 0), "the client did not join the realtime port");
                job(logic, host);
            }
            finally
            {
                timer.Dispose();
                settings.ПоследнийПароль = null;
                columns.Group = false;
                ProjectOptions.Instance.RealTimeTableColumnsViewOptions.Value = columns;
                DCRClientOptions.Instance.Options.ShowOnAlert = false;
                logic?.FullStop();
                control.stop();
                host.Dispose();
                server.Stop();
                AnprAppUITests.NewServerRun();
            }
        }

        [Fact]
        public void APassageStoredByTheServerShowsInTheClientsRealtimeListAndPopsItUp()
        {
            WithClient((logic, host) =>
            {
                // FormMain shows the realtime list beside the control
                var list = (ListView)logic.RealtimeListViewControl;
                host.Controls.Add(list);
                int popups = 0;
                logic.NewCarsComing += () => popups++;
                CarDescription car = Store("В777ОР|99");

                // the passage's row, then the stored one in its place; each pops the window up
                // (the window pops up before the list takes the row)
                Assert.True(ClientStartTests.ЖдатьПока(() => popups >= 2 && list.Items.Count == 1 && list.Items[0].SubItems[1].Text == "в777ор|99"),
                    "the passage and then its stored row did not reach the client's list as one row");
                var row = Assert.Single(list.Items.Cast<ListViewItem>());
                Assert.Equal(new[] { "", "в777ор|99", car.time.ToString(), "Въезд", "неизвестно", "Запрещённые" },
                    row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text).ToArray());
                Assert.Equal(1, row.ImageIndex); // refused
                Assert.Equal(2, popups);
            });
        }

        [Fact]
        public void SearchByPlateMaskAsksTheServerAndListsTheMatchingPassages()
        {
            WithClient((logic, host) =>
            {
                Store("В777ОР|99");
                Store("А123ВС|77");
                // "поиск автомобилей": the filter dialog with the search by mask (its default) for today on all channels
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.OfType<RequestFilterForm>().FirstOrDefault(f => f.Visible);
                    if (form == null) return;
                    timer.Stop();
                    Field<TextBox>(form, "textBoxMask").Text = "В7*";
                    Field<Button>(form, "buttonOK").PerformClick();
                };
                timer.Start();
                try { logic.ShowFilterDialog(host); }
                finally { timer.Dispose(); }
                var found = ((ListView)logic.ArchiveListViewControl).Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text.ToLowerInvariant());
                Assert.Equal(new[] { "в777ор|99" }, found.ToArray());
            });
        }

        /// <summary>A server of a kind the options file does not know: writing it fails.</summary>
        public class OtherServer : RecognitionServer { }

        [Fact]
        public void ASaveThatFailsKeepsTheStoredSettings()
        {
            var file = System.IO.Path.GetTempFileName();
            Func<DCRClientOptions> load = () => (DCRClientOptions)Activator.CreateInstance(typeof(DCRClientOptions),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { file }, null);
            var options = load();
            options.Options.ShowOnAlert = true;
            options.Save();
            options.Options.RecognitionServers.Add(new OtherServer());
            options.Save();

            Assert.True(load().Options.ShowOnAlert);
        }

        [Fact]
        public void AUsersViewLinkLeavesAnotherUsersLinkOfTheSameView()
        {
            var config = new ClientConfig();
            config.AddCorrViewName("1.Въезд", "Вид", "admin");
            config.AddCorrViewName("2.Выезд", "Вид", "оператор");
            Assert.Equal(new[] { "admin", "оператор" }, config.ViewTable.Rows.Cast<System.Data.DataRow>().Select(r => (string)r[2]));
        }

        [Fact]
        public void AReconnectToTheSameDatabaseKeepsTheStoredPassages()
        {
            WithClient((logic, host) =>
            {
                var list = (ListView)logic.RealtimeListViewControl;
                host.Controls.Add(list);
                int popups = 0;
                logic.NewCarsComing += () => popups++;
                Store("В777ОР|99");
                Assert.True(ClientStartTests.ЖдатьПока(() => popups >= 2 && list.Items.Count == 1), "the stored passage did not reach the list");
                logic.Reconnect();
                Assert.Equal(1, list.Items.Count);
            });
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }
    }
}
