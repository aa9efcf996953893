/*
 * Integration tests that rebuild a MySQL/MariaDB schema and drive the car-recognition data path
 * against it: recognised plates buffered and flushed into driveway_events, operator corrections of
 * stored passages and parked cars, and realtime delivery of a stored car to a connected client.
 * Each test first calls UseDatabase, which resets the shared connection options and the logged-in
 * user, so tests depend on no order among themselves. Stored reads driveway_events back as one
 * space-separated string per row, so expectations compare whole rows at once. The WinForms tests
 * open forms, pump messages with DoEvents and invoke protected handlers through reflection, while
 * a timer records and closes any other form that appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Utils;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Groups;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.Net;
using Devart.Data.MySql;
using Mirivio.Extentions.Configuration.Implimentation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The recognition server's path of a recognised plate (Alrelin.Auto's Recognizer hands its cars to Alrelin.BL's
    /// DBCarDispatcher): the car is matched against the owners' groups, stored with the alert rule of
    /// the operator's channel settings, and sent on the realtime port to the operator client's
    /// receiver. Against the MariaDB account of the Alrelin.BL tests.
    /// </summary>
    [Collection("AlrelinBL")]
    public class AnprServerTests : DBRequester
    {
        /// <summary>
        /// Every test drops and recreates this database, so it must not hold data that anything
        /// else needs.
        /// </summary>
        private const string Db = "alrelin_bl_test";
        /// <summary>
        /// Used both as the user name stored in the users row and as the login name of the realtime
        /// client, so both sides name the same user.
        /// </summary>
        private const string Operator = "оператор";
        /// <summary>
        /// Read on each access rather than cached, so the channels and servers rows carry whatever
        /// application key the current configuration holds when the schema is built.
        /// </summary>
        private static string AppKey { get { return ConfigManager.Instance.Current.ApplicationKey; } }

        /// <summary>The tables of the path as SQLSetup creates them; the operator's channel 0 has the given correction flags.</summary>
        private static void UseDatabase(uint correction, string imageDir)
        {
            // The options point at the server with no default database, so the DROP and CREATE
            // that follow can run even when the test database does not exist yet.
            SetOptions("127.0.0.1", 3306, "alrelin_bl", "alrelin_bl", "");
            // Every statement qualifies tables with the database name because the connection has
            // no default database at this point; the inserts use fixed ids (channels 1–4, server
            // 1, user 7) that the tests below rely on.
            ExecuteNonQueryCommand(new List<string>
            {
                "DROP DATABASE IF EXISTS " + Db,
                "CREATE DATABASE " + Db,
                "CREATE TABLE " + Db + ".groups (id_group int unsigned primary key not null auto_increment, name_group varchar(256) not null, info varchar(4096) not null default '', save_image enum ('Y','N') not null default 'Y', access enum ('Y', 'N','I') not null default 'I' ,color bigint not null default -16777216, bleep varchar(1024) not null default '', macros varchar(1024) not null default '')",
                "CREATE TABLE " + Db + ".auto_owners (id int unsigned primary key not null auto_increment, carno varchar(128) not null unique, owner varchar(256), model varchar(256), mark varchar(256), group_id int unsigned not null, image longblob default null, color varchar(256) default null)",
                "CREATE TABLE " + Db + ".channels (id_ch int unsigned primary key not null auto_increment, channel_index int not null, channel_name varchar(256) not null, host_ip varchar(256) not null, host_port int not null, cam_index int not null, app_key varchar(256) not null)",
                "CREATE TABLE " + Db + ".servers (id int unsigned primary key not null auto_increment, ip varchar(256) unique not null, outer_ip varchar(256) unique DEFAULT null, port int not null, app_key varchar(256) not null)",
                "CREATE TABLE " + Db + ".users (id_user int primary key not null auto_increment, name varchar(256) not null, password varchar(256) not null, flags int unsigned not null)",
                "CREATE TABLE " + Db + ".access (id_access int primary key not null auto_increment, channel_id int not null, user_id int not null, correction int unsigned not null, remote int unsigned not null, request int unsigned not null, parking int unsigned not null)",
                "CREATE TABLE " + Db + ".options (id_opt bigint unsigned primary key not null auto_increment, name varchar(256) not null unique, value varchar(256) not null)",
                "CREATE TABLE " + Db + ".driveway_events (id bigint unsigned primary key not null auto_increment, carno_lost varchar(128) not null, first_time datetime not null, lost_time datetime not null, car_direction enum('up','down','unkn') not null, channel_index int not null, access enum('Y','N','I','U') not null default 'U', rec_weight int not null, speed int not null, correction_time datetime default null, correction_user_id int default null, alert enum('Y','N') not null default 'N')",
                "CREATE TABLE " + Db + ".cars_inside_parking (id int unsigned primary key not null auto_increment, id_drEv bigint unsigned not null, carno varchar(128) not null unique, time datetime not null, direction enum('up','down','unkn') not null, channel_index int not null, access enum('Y','N','I','U') not null default 'U', correction_time datetime default null, correction_user_id int default null)",
                "INSERT INTO " + Db + ".groups(name_group, access) VALUES ('default_policy', 'I'), ('" + CodeString("Запрещённые") + "', 'N')",
                "INSERT INTO " + Db + ".auto_owners(carno, owner, group_id) VALUES ('" + StrToDataBaseStr("А123ВС|77") + "', 'Иванов', 2)",
                // the server's four channels as ChannelsRequester.SetChannels stores them, each with the operator's rights
                "INSERT INTO " + Db + ".channels VALUES (1, 0, '" + CodeString("Въезд") + "', '127.0.0.1', 7000, 0, '" + AppKey + "'), (2, 1, '', '', 0, -1, '" + AppKey + "'), (3, 2, '', '', 0, -1, '" + AppKey + "'), (4, 3, '', '', 0, -1, '" + AppKey + "')",
                "INSERT INTO " + Db + ".servers VALUES (1, '127.0.0.1', NULL, 3307, '" + AppKey + "')",
                "INSERT INTO " + Db + ".users VALUES (7, '" + CodeString(Operator) + "', '" + Crypher.Instance.CodeString("secret") + "', " + Alrelin.BL.BD.Users.UserRights.DefaultFlags + ")",
                "INSERT INTO " + Db + ".access VALUES (NULL, 1, 7, " + correction + ", 15, 9, 15), (NULL, 2, 7, 0, 15, 9, 15), (NULL, 3, 7, 0, 15, 9, 15), (NULL, 4, 7, 0, 15, 9, 15)",
            });
            // From here on the test database is the default, so unqualified table names in Stored
            // and the tests' own SQL resolve to it.
            SetOptions("127.0.0.1", 3306, "alrelin_bl", "alrelin_bl", Db);
            // The trailing separator is appended here, so callers pass a bare directory path.
            OptionsRequester.ImagePath = imageDir + Path.DirectorySeparatorChar;
            // the operator has logged in (FormDAAuthorisation): his channel settings rule the alerts
            AuthUserHelper.Instance.UserRights = UserRequester.GetUser(7);
        }

        /// <summary>A car as Recognizer.LibRun makes it of a recognised plate: its group looked up by the number.</summary>
        private static CarDescription Recognised(string carNo)
        {
            // An unlisted number gets a group description as well: in the first test the stranger
            // ends up with access I, the default_policy value, while the listed owner gets group
            // 2's N.
            GroupDescription group = RegCarsRequester.GetDescription(carNo);
            return new CarDescription
            {
                carNo = carNo,
                time = DateTime.Now,
                timeOnLocalComputer = DateTime.Now,
                channelName = "Въезд",
                channelIndex = 0,
                carDirection = 0,
                recognitionWeight = 90,
                speed = 20,
                groupDescription = group,
                carInfo = group.Information,
                access = group.Access,
            };
        }

        /// <summary>
        /// Returns "carno channel access alert" per driveway_events row in id order, which is also
        /// insertion order on a freshly created table.
        /// </summary>
        private static List<string> Stored()
        {
            // A list rather than a lazy sequence, so every row is read before the connection
            // closes.
            var rows = new List<string>();
            MySqlCommand cmd = GetSqlCommand();
            try
            {
                cmd.CommandText = "SELECT carno_lost, channel_index, access, alert FROM driveway_events ORDER BY id";
                using (MySqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        rows.Add(r.GetString(0) + " " + r.GetInt32(1) + " " + r.GetString(2) + " " + r.GetString(3));
            }
            finally
            {
                // Closed in finally so that a failing read still releases the connection before
                // the assertion fails.
                cmd.Connection.Close();
            }
            return rows;
        }

        /// <summary>
        /// A fresh directory per call, named with a GUID in its 32-hex-digit "N" form, so
        /// concurrent or repeated runs never share image files.
        /// </summary>
        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "anpr-images-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void RecognisedPlatesAreStoredWithTheirGroupsAccessAndTheAlertOfTheChannelsRule()
        {
            // The images directory is deleted in the outer finally, whatever the database steps or
            // assertions do.
            string images = TempDir();
            try
            {
                // correction level "all but registered ones" (4) on the operator's channel
                UseDatabase(4 * 1024, images);
                // NewCarAdded is static, so the handler is removed in finally; left attached it
                // would keep counting cars in later tests.
                var added = new List<ulong>();
                DBCarDispatcher.NewCarAddedHandler onAdded = id => added.Add(id);
                DBCarDispatcher.NewCarAdded += onAdded;
                try
                {
                    // One dispatcher receives both sightings, so both sit in the same buffer until
                    // Flush.
                    var dispatcher = new DBCarDispatcher();
                    // Both cars are built after UseDatabase, so their group lookups see the
                    // freshly inserted groups and owners.
                    CarDescription owner = Recognised("А123ВС|77"), stranger = Recognised("В777ОР|99");
                    // Confirms the owner's lookup found the listed number before anything is
                    // dispatched, so a failure here points at the lookup rather than the
                    // dispatcher.
                    Assert.True(owner.groupDescription.Registed);
                    // sightings wait in the buffer; the recognizer's Flush writes them
                    dispatcher.AddCorrectionCar(ref owner);
                    // Cars are passed by ref; they are released only after Flush, once the
                    // dispatcher has written them.
                    dispatcher.AddCorrectionCar(ref stranger);
                    // Nothing may reach the table before Flush; a direct write on AddCorrectionCar
                    // would fail here.
                    Assert.Empty(Stored());
                    // Flush writes the two buffered cars in the order they were added, which the
                    // expected row order below depends on.
                    dispatcher.Flush();
                    owner.Release();
                    stranger.Release();

                    // the registered car keeps its group's refusal and raises no alert; the stranger does
                    Assert.Equal(new List<string> { "a123bc|77 1 N N", "b777op|99 1 I Y" }, Stored());
                    // One NewCarAdded per stored row: two sightings give 2.
                    Assert.Equal(2, added.Count);
                    // A one-bit mask with bit 0 set checks for alerts on channel index 0, the
                    // channel both cars were sighted on.
                    Assert.True(AlertDispather.Instance.AlertsExists(new System.Collections.BitArray(new[] { true })));
                }
                finally
                {
                    // The AlertDispather singleton keeps alerts across tests, so it is cleared
                    // along with the handler.
                    DBCarDispatcher.NewCarAdded -= onAdded;
                    AlertDispather.Instance.Clear();
                }
            }
            finally
            {
                // Recursive delete removes any image files the flush wrote into the directory.
                Directory.Delete(images, true);
            }
        }

        /// <summary>
        /// Correction value 0 on every channel, with two placeholder rows inserted directly.
        /// </summary>
        [Fact]
        public void TheOperatorsCorrectionNamesOnlyThePassageHeChose()
        {
            // The temp path itself serves as image directory here, since this test writes no
            // images and deletes nothing.
            UseDatabase(0, Path.GetTempPath());
            // Both rows get ids 1 and 2 in the freshly created table; access and alert take their
            // defaults, U and N.
            ExecuteNonQueryCommand("INSERT INTO driveway_events (carno_lost, first_time, lost_time, car_direction, channel_index, rec_weight, speed) VALUES ('|', NOW(), NOW(), 'unkn', 1, 0, 0), ('|', NOW(), NOW(), 'unkn', 1, 0, 0)");
            // the first unknown passage is named; the other one stays unknown
            DriveEventsRequester.UpdateCarNo(1, "А123ВС|77", 0);
            // Row 1 carries the new number in stored form and row 2 still holds the placeholder,
            // so the update matched by id and not by the shared number.
            Assert.Equal(new List<string> { "a123bc|77 1 U N", "| 1 U N" }, Stored());
        }

        [Fact]
        public void AnOperatorWithoutTheEditRightGetsNoCorrectionOfAnUnknownPassageByADoubleClickInTheReport()
        {
            // The access row gives request 9 on every channel, which the following assertion shows
            // does not include editing on channel 0.
            UseDatabase(0, Path.GetTempPath());
            ExecuteNonQueryCommand("INSERT INTO driveway_events (carno_lost, first_time, lost_time, car_direction, channel_index, rec_weight, speed) VALUES ('|', NOW(), NOW(), 'unkn', 1, 0, 0)");
            // the operator's report rights on the channel are the default ones: search, no editing
            Assert.False(AuthUserHelper.Instance.UserRights.RequestEditEnabld(0));
            // The filter spans one hour before and after now, so it includes the row inserted just
            // above.
            var filter = new RequestFilter { filterType = RequestFilter.FilterType.UnknCar, time_0 = DateTime.Now.AddHours(-1), time_k = DateTime.Now.AddHours(1) };
            var opened = new List<string>();
            // The timer closes any extra visible form and records its type, so a modal dialog
            // opened by the double click cannot block the test and still shows up in the
            // assertion.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            using (var report = new Alrelin.Auto.Controls.Lists.ReportForm(ref filter))
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the forms first, because closing a form changes
                    // Application.OpenForms while it is being enumerated.
                    foreach (var f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Visible && f != report).ToList())
                    {
                        opened.Add(f.GetType().Name);
                        f.Close();
                    }
                };
                report.Show();
                // Lets the shown report load its list before the private listView field is read.
                System.Windows.Forms.Application.DoEvents();
                // The list is a private field, so it is reached by reflection; a rename of
                // listView breaks this line.
                var list = (System.Windows.Forms.ListView)typeof(Alrelin.Auto.Controls.Lists.ReportForm).GetField("listView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(report);
                Assert.Equal(1, list.Items.Count);
                list.Items[0].Selected = true;
                // Started just before the double click, so only forms the click opens are
                // recorded.
                timer.Start();
                // OnDoubleClick is protected on Control, so it is invoked through reflection to
                // raise the list's DoubleClick as a user's click would.
                typeof(System.Windows.Forms.Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
                // Pumps messages so that a form opened by the click, and the timer's ticks, are
                // processed before the usings dispose.
                System.Windows.Forms.Application.DoEvents();
            }
            // No form appeared, and the passage row below is unchanged.
            Assert.Empty(opened);
            Assert.Equal(new List<string> { "| 1 U N" }, Stored());
        }

        [Fact]
        public void ADoubleClickOnThePlaceholderOfAnOwnerStoredWithoutAPhotoOpensNothing()
        {
            // The owner row inserted by UseDatabase has a null image column, which is the case
            // this test exercises.
            UseDatabase(0, Path.GetTempPath());
            var opened = new List<string>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            using (var form = new System.Windows.Forms.Form())
            {
                // the registration panel of the report and parking lists, showing Иванов's card (stored with no photo)
                var panel = new Alrelin.Auto.Controls.CarNoRegControl();
                // The panel is hosted on a plain form so it gets a handle and can be shown without
                // the report.
                form.Controls.Add(panel);
                timer.Tick += (s, e) =>
                {
                    foreach (var f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Visible && f != form).ToList())
                    {
                        opened.Add(f.GetType().Name);
                        f.Close();
                    }
                };
                form.Show();
                // Loads the owner's full description into the panel after the form is shown.
                panel.SetDescription(RegCarsRequester.GetCarDescriptionEx("А123ВС|77"));
                System.Windows.Forms.Application.DoEvents();
                timer.Start();
                // pictureBox1 is private to the panel, so it is read through reflection before its
                // protected double-click handler is invoked.
                var photo = panel.GetType().GetField("pictureBox1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel);
                typeof(System.Windows.Forms.Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(photo, new object[] { EventArgs.Empty });
                // The same pattern as the report test: pump messages, then expect no extra form.
                System.Windows.Forms.Application.DoEvents();
            }
            Assert.Empty(opened);
        }

        [Fact]
        public void AParkedCarWhoseDirectionIsCorrectedStaysOnTheLot()
        {
            // Correction value 0 on every channel; the parking row is inserted directly with
            // direction up.
            UseDatabase(0, Path.GetTempPath());
            // The number is written in the stored lowercase form, and the row gets id 1 in the
            // fresh table.
            ExecuteNonQueryCommand("INSERT INTO cars_inside_parking (id_drEv, carno, time, direction, channel_index) VALUES (1, 'a123bc|77', NOW(), 'up', 0)");
            // corrected under its own number
            ParkingRequester.Rename(1, "А123ВС|77", 1);
            MySqlCommand cmd = GetSqlCommand();
            try
            {
                cmd.CommandText = "SELECT carno, direction FROM cars_inside_parking";
                using (MySqlDataReader r = cmd.ExecuteReader())
                {
                    // Read must succeed, so the row is still there after the rename and was not
                    // removed.
                    Assert.True(r.Read());
                    Assert.Equal("a123bc|77 down", r.GetString(0) + " " + r.GetString(1));
                }
            }
            finally
            {
                // Closed in finally, as in Stored, so an assertion failure does not leak the
                // connection.
                cmd.Connection.Close();
            }
        }

        [Fact]
        public void ACarStoredByTheServerReachesTheOperatorClientOverTheRealtimePort()
        {
            // Every resource is created inside try and cleaned up in finally, with null checks for
            // whatever had not been created yet.
            string images = TempDir();
            Server server = null;
            RTClientMediator client = null;
            try
            {
                // Runs before UseDatabase so the server state is reset before the schema and the
                // logged-in user are set up.
                AnprAppUITests.NewServerRun();
                UseDatabase(0, images);
                // the server as FormMainBase starts it: its service and realtime ports on the address of the servers table
                server = Server.Instance(null);
                var user = new User(Operator, "secret");
                // the operator client (Alrelin.AutoClient AutoClientLogic.Connection) finds the servers of its user's channels
                // (the server has no outer address) and asks the service port for the realtime one
                RemoteServer found = Assert.Single(ServersRequester.GetServersByUserId(7));
                // The service endpoint is built first; the realtime endpoint is then asked from
                // it, so the server must already be listening.
                var service = new Client().ConstructEndPoint(found.Ip, found.Port);
                client = new RTClientMediator(ClientType.notConnected, user, found.Id)
                {
                    EndPointRT1 = new Client().GetRealtimeConnPoint(service),
                    ServiceEndPoint = service,
                };
                var came = new List<string>();
                // The handler runs on the client's receiving thread, so additions to the list are
                // locked against the test thread's reads.
                client.CarDetected += (ref CarDescription car, bool realAdded) =>
                {
                    lock (came)
                        came.Add(car.carNo + " " + car.channelName + " " + realAdded);
                };
                // Switching to fullRealtime sends the user packet that lets the server register
                // this client.
                client.SetMode(ClientType.fullRealtime, user);
                Assert.Equal(ClientType.fullRealtime, client.Type);
                // the server's listening thread takes the client in after its user packet
                var clients = (System.Collections.ArrayList)typeof(DARTServer).GetProperty("SockList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(DARTServer.Instance(null));
                // Polls up to 100 times at 50 ms, about 5 seconds, and stops as soon as a socket
                // is registered.
                for (int i = 0; i < 100 && clients.Count == 0; i++)
                    Thread.Sleep(50);

                CarDescription lost = Recognised("В777ОР|99");
                // AddLostCar1 stores the passage directly, with no Flush.
                new DBCarDispatcher().AddLostCar1(lost);
                lost.Release();

                // the passage itself, and the stored row the client reads back by its id
                for (int i = 0; i < 100 && came.Count < 2; i++)
                    Thread.Sleep(50);
                // Alert N here, in contrast to the first test, because the correction value on
                // channel 1 is 0.
                Assert.Equal(new List<string> { "b777op|99 1 I N" }, Stored());
                lock (came)
                {
                    // Arrival order between the two notifications is not fixed, so they are sorted
                    // by ordinal comparison before comparing.
                    came.Sort(string.CompareOrdinal);
                    // The sighted number arrives with realAdded False and the stored lowercase
                    // number with True, both carrying the channel name.
                    Assert.Equal(new List<string> { "В777ОР|99 Въезд False", "в777ор|99 Въезд True" }, came);
                }
            }
            finally
            {
                // Client stops before server, and alerts raised by the stored car are cleared for
                // later tests.
                client?.Stop();
                server?.Stop();
                AlertDispather.Instance.Clear();
                Directory.Delete(images, true);
            }
        }

        /// <summary>
        /// Two channels of the server (Alrelin.Auto's MyCell gives each a RecognizerThreading): while the first recognises a
        /// frame (its result handler still at work), a frame of the second channel is taken at once, not after it.
        /// </summary>
        [Fact]
        public void AChannelsFrameIsTakenWhileAnotherChannelRecognises()
        {
            // Uses the temp path as image directory, since no images are stored by this test.
            UseDatabase(0, Path.GetTempPath());
            // the buffer sizes come from the video control's image dispatcher (FormDominationBase sets it)
            var dispatcher = typeof(Alrelin.DominationWrapper.Codec).GetField("_imageDisp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            object given = dispatcher.GetValue(null);
            // GetUninitializedObject creates the instance without running any constructor.
            dispatcher.SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Domination.MiscUtils)));
            // Two recognizers for channel indexes 0 and 1, each with its own worker.
            var first = new Alrelin.Auto.Core.RecognizerThreading(new RecParams { channelIndex = 0 });
            var second = new Alrelin.Auto.Core.RecognizerThreading(new RecParams { channelIndex = 1 });
            var recognising = new ManualResetEvent(false);
            var release = new ManualResetEvent(false);
            // The first channel's handler signals that recognition has produced a result, then
            // blocks until release is set, so that channel stays busy.
            first.ResultCame += (ref Domination.ImageInfo2 image, Alrelin.Common.Core.RecogResultBase result) =>
            {
                recognising.Set();
                release.WaitOne();
            };
            // A 64×48 YUV H2V2 frame needs 64*48 luma bytes plus two 32×24 chroma planes: 3072 +
            // 1536 = 4608 bytes, which is 64*48*3/2.
            Domination.ImageInfo2 Frame() => new Domination.ImageInfo2 { width = 64, height = 48, pitch = 64, colorModel = Domination.ColorModel.YUV_H2V2, data = new byte[64 * 48 * 3 / 2] };
            try
            {
                // the first channel's camera sends its frames until one is recognised
                System.Threading.Tasks.Task.Run(() =>
                {
                    // Sends a new frame every 20 ms until the first handler signals.
                    while (!recognising.WaitOne(20))
                    {
                        var frame = Frame();
                        first.AddImage(ref frame);
                    }
                });
                // Fails if no frame of the first channel is recognised within 5 seconds.
                Assert.True(recognising.WaitOne(5000));
                // AddImage runs on its own task, so a blocking call shows up as a timeout rather
                // than hanging the test.
                var taken = System.Threading.Tasks.Task.Run(() =>
                {
                    var frame = Frame();
                    second.AddImage(ref frame);
                });
                // If the second channel's frame waited on the first channel's blocked handler,
                // this wait times out after 5 seconds.
                Assert.True(taken.Wait(5000), "the second channel's frame waited for the first channel's recognition");
            }
            finally
            {
                // Released before Stop, so the first channel's blocked handler can return and its
                // worker can end.
                release.Set();
                first.Stop();
                second.Stop();
                // Restores the saved dispatcher even when an assertion above failed.
                dispatcher.SetValue(null, given);
            }
        }

        /// <summary>The server's options (Программа → Настройки) on a database where no user is defined yet: the auto-login page opens with an empty user list.</summary>
        [Fact]
        public void TheAutoLoginOptionsOpenWhenNoUserIsDefined()
        {
            // Builds the full schema, then empties users, so no user rows exist when the page
            // loads.
            UseDatabase(0, Path.GetTempPath());
            // Removes user 7 as well, so the page loads its user list from an empty table.
            ExecuteNonQueryCommand("DELETE FROM users");
            using (var page = new Alrelin.Auto.Controls.OptionControls.AutoEnterOptionsControl(new User("admin", "secret")))
                Assert.Equal(0, AnprChannelsTests.Field<System.Windows.Forms.ComboBox>(page, "comboBoxUsers").Items.Count);
        }
    }
}
