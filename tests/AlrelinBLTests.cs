/*
 * Runs the business layer's database requests against a local server. Each database test rebuilds
 * a small schema through UseDatabase, calls the requesters, and checks what they read or wrote
 * with direct queries. The class derives from DBRequester, so SetOptions, ExecuteNonQueryCommand,
 * GetSqlCommand and CodeString, called unqualified from static methods, come from it. SetOptions
 * fixes the connection every later call uses, so the order UseDatabase keeps matters. Three tests
 * need no database: the realtime-port request against a server-side processor built by reflection,
 * the CodeString round trip, and the free-memory check.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Drawing;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Utils;
using Alrelin.BL.BD.Colors;
using Alrelin.BL.BD.Users;
using Alrelin.BL.BD.Requests;
using Devart.Data.MySql;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Parallelization is disabled for this collection, so its tests run one after another and
    /// apart from the parallel ones.
    /// </summary>
    [CollectionDefinition("AlrelinBL", DisableParallelization = true)]
    public class AlrelinBLCollection
    {
    }

    /// <summary>
    /// Alrelin.BL's DB requests against the MariaDB that .ci/setup.d/mariadb.sh starts on 127.0.0.1:3306,
    /// in a database of their own.
    /// Run on their own, after the parallel tests: their database connections take local ports that
    /// the tests which pick a free port for a stand-in server may have chosen.
    /// </summary>
    [Collection("AlrelinBL")]
    public class AlrelinBLTests : DBRequester
    {
        /// <summary>
        /// UseDatabase drops and recreates this database, so no test that calls it sees rows
        /// another one left.
        /// </summary>
        private const string Db = "alrelin_bl_test";
        // the account .ci/setup.d/alr2.sh creates (root's password is changed by the SQLSetup tests)
        private const string User = "alrelin_bl";
        private const string Pwd = "alrelin_bl";

        private static void UseDatabase()
        {
            // An empty database name connects without selecting one, since that database is about
            // to be dropped. The second SetOptions at the end points every later call at it.
            SetOptions("127.0.0.1", 3306, User, Pwd, "");
            // Version rows 3 and 7 let the check show that 7, not the first row's 3, is read. The
            // plates are the exact a123bc|77, near variants, one unrelated number, and
            // 'a12''bc|77', which SQL stores as a12'bc|77. default_policy is inserted first, so it
            // gets group id 1.
            ExecuteNonQueryCommand(new List<string>
            {
                "DROP DATABASE IF EXISTS " + Db,
                "CREATE DATABASE " + Db,
                "CREATE TABLE " + Db + ".version_number (number int unsigned not null)",
                "INSERT INTO " + Db + ".version_number VALUES (3), (7)",
                "CREATE TABLE " + Db + ".plates (carno varchar(64) not null)",
                "INSERT INTO " + Db + ".plates VALUES ('a123bc|77'), ('a124bc|77'), ('a123bc|99'), ('x999xx|77'), ('a12''bc|77')",
                // channels, servers, users and their channel rights as SQLSetup creates them
                "CREATE TABLE " + Db + ".channels (id_ch int unsigned primary key not null auto_increment, channel_index int not null, channel_name varchar(256) not null, host_ip varchar(256) not null, host_port int not null, cam_index int not null, app_key varchar(256) not null)",
                "CREATE TABLE " + Db + ".servers (id int unsigned primary key not null auto_increment, ip varchar(256) unique not null, outer_ip varchar(256) unique DEFAULT null, port int not null, app_key varchar(256) not null)",
                "CREATE TABLE " + Db + ".users (id_user int primary key not null auto_increment, name varchar(256) not null, password varchar(256) not null, flags int unsigned not null)",
                "CREATE TABLE " + Db + ".access (id_access int primary key not null auto_increment, channel_id int not null, user_id int not null, correction int unsigned not null, remote int unsigned not null, request int unsigned not null, parking int unsigned not null)",
                "CREATE TABLE " + Db + ".groups (id_group int unsigned primary key not null auto_increment, name_group varchar(256) not null, info varchar(4096) not null default '', save_image enum ('Y','N') not null default 'Y', access enum ('Y', 'N','I') not null default 'I' ,color bigint not null default -16777216, bleep varchar(1024) not null default '', macros varchar(1024) not null default '')",
                "INSERT INTO " + Db + ".groups(name_group) VALUES ('default_policy')",
                // the list colours as SQLSetup creates them (ids 0-6)
                "CREATE TABLE " + Db + ".color (id int not null primary key, color int not null)",
                "INSERT INTO " + Db + ".color VALUES (0, " + Color.White.ToArgb() + "), (1, " + Color.PaleGreen.ToArgb() + "), (2, " + Color.Azure.ToArgb()
                    + "), (3, " + Color.PaleTurquoise.ToArgb() + "), (4, " + Color.Bisque.ToArgb() + "), (5, " + Color.MistyRose.ToArgb() + "), (6, " + Color.PaleGoldenrod.ToArgb() + ")",
            });
            SetOptions("127.0.0.1", 3306, User, Pwd, Db);
        }

        /// <summary>
        /// Runs a raw WHERE fragment against plates and returns the numbers in ordinal order, so a
        /// test can compare them with a fixed list whatever order the server returns.
        /// </summary>
        private static List<string> Plates(string where)
        {
            var result = new List<string>();
            MySqlCommand cmd = GetSqlCommand();
            try
            {
                cmd.CommandText = "SELECT carno FROM plates WHERE " + where;
                using (MySqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        result.Add(r.GetString(0));
            }
            finally
            {
                // GetSqlCommand hands back a command whose connection is already open; closing it
                // in finally releases it even when the query throws.
                cmd.Connection.Close();
            }
            result.Sort(string.CompareOrdinal);
            return result;
        }

        [Fact]
        public void DatabaseCheckReadsTheSchemaVersionAndRefusesAnotherOne()
        {
            UseDatabase();
            Assert.Equal(7u, Version());
            Assert.Equal(DatabaseStatus.OK, CheckDatabase(7));
            // CheckDatabase compares the stored version with the one passed: 7 matches, and 8
            // gives WrongVersion.
            Assert.Equal(DatabaseStatus.WrongVersion, CheckDatabase(8));

            using (var helper = GetDBRequesterConnectionStringHelper())
            {
                // Nothing listens on port 1 of the loopback, so CheckDatabase reports NoLink and
                // Version falls back to 0 instead of throwing.
                SetOptions("127.0.0.1", 1, User, Pwd, Db);
                Assert.Equal(DatabaseStatus.NoLink, CheckDatabase(7));
                Assert.Equal(0u, Version());
            }
            // the helper put the working settings back
            Assert.Equal(DatabaseStatus.OK, CheckDatabase(7));

            // a database without the schema's version table (SQLSetup not run) is reported, not thrown
            ExecuteNonQueryCommand("DROP TABLE version_number");
            // With version_number gone no version can be read at all, so the answer is DamagedDB
            // rather than WrongVersion.
            Assert.Equal(DatabaseStatus.DamagedDB, CheckDatabase(7));
        }

        [Fact]
        public void SimilarNumbersDifferByOneSignAndKeepQuotesInsideTheLiteral()
        {
            UseDatabase();
            // Cyrillic letters are matched through their Latin look-alikes; the exact plate is excluded
            string similar = CreateRequestSimilarNumbers("А123ВС|77", true, "carno");
            // The list is in the ordinal order Plates sorts into: ' (0x27) comes before '3'
            // (0x33), and a123 before a124; x999xx|77 differs too much to match.
            Assert.Equal(new List<string> { "a12'bc|77", "a123bc|99", "a124bc|77" }, Plates(similar));

            // a quote in the typed number stays a character of the LIKE pattern
            string quoted = CreateRequestSimilarNumbers("а12'вс|77", false, "carno");
            // The pattern has _ in the first position and the typed quote doubled, so it matches
            // a12'bc|77 by its other characters.
            Assert.Contains("LIKE '_12''bc|77'", quoted);
            Assert.Contains("a12'bc|77", Plates(quoted));
        }

        [Fact]
        public void ListColoursAreReadAndAChangedOneIsKept()
        {
            UseDatabase();
            // Only the row with id 1 was seeded with PaleGreen, so RegCarColor is read from that
            // row.
            Assert.Equal(Color.PaleGreen.ToArgb(), ColorsRequester.GetColor(ColorEnum.RegCarColor).ToArgb());
            ColorsRequester.SetColor(ColorEnum.UnknownCarColor, Color.Red);
            Assert.Equal(Color.Red.ToArgb(), ColorsRequester.GetColor(ColorEnum.UnknownCarColor).ToArgb());
            // SetColor wrote UnknownCarColor's row, id 5, while id 0 still holds White.
            Assert.Equal(Color.Red.ToArgb(), StoredColor(5));
            Assert.Equal(Color.White.ToArgb(), StoredColor(0));
        }

        /// <summary>
        /// Reads the raw stored ARGB of one color row. Assert.True fails the test if the row does
        /// not exist, and the connection is closed in finally as in Plates.
        /// </summary>
        private static int StoredColor(int id)
        {
            MySqlCommand cmd = GetSqlCommand();
            try
            {
                cmd.CommandText = "SELECT color FROM color WHERE id = " + id;
                using (MySqlDataReader r = cmd.ExecuteReader())
                {
                    Assert.True(r.Read());
                    return r.GetInt32(0);
                }
            }
            finally
            {
                cmd.Connection.Close();
            }
        }

        [Fact]
        public void ChannelsOfAnApplicationAreStoredAndReadBack()
        {
            UseDatabase();
            // The second channel is empty (no address, port 0, no name, NoCamera). server-B's
            // channel must not appear among server-A's, which the count of 2 checks.
            ChannelsRequester.SetChannels(new[]
            {
                new ChannelDescription("127.0.0.1", 7000, 0, "Въезд \"север\" №1", 2),
                new ChannelDescription(null, 0, 1, null, ChannelDescription.NoCamera),
            }, "server-A");
            ChannelsRequester.SetChannels(new[] { new ChannelDescription("127.0.0.2", 7001, 0, "other", 0) }, "server-B");

            ChannelDescription[] channels = ChannelsRequester.GetChannels("server-A");
            Assert.Equal(2, channels.Length);
            // The name, with its quotes and the № sign, comes back unchanged from storage.
            Assert.Equal("Въезд \"север\" №1", channels[0].channelName);
            Assert.Equal("127.0.0.1", channels[0].ip);
            Assert.Equal(7000, channels[0].port);
            Assert.Equal(2, channels[0].camIndex);
            Assert.True(channels[0].Correct);
            // The empty channel is still read back but reported as not Correct, and its missing
            // name comes back as an empty string.
            Assert.False(channels[1].Correct);
            Assert.Equal(new[] { "Въезд \"север\" №1", "" }, ChannelsRequester.ChannelsNamesByAppKey("server-A"));
            // GetChannel looks a channel up by name alone and GetIdChannel by index and name; both
            // must land on the row GetChannels returned first.
            Assert.Equal(channels[0].ch_id, ChannelsRequester.GetChannel("Въезд \"север\" №1").ch_id);
            // the operator client maps a realtime passage's channel (index and name) to its id
            Assert.Equal(channels[0].ch_id, ChannelsRequester.GetIdChannel(0, "Въезд \"север\" №1"));
        }

        [Fact]
        public void AUserLogsInWithHisPasswordAndIsRefusedWithAnother()
        {
            UseDatabase();
            // Names are stored in CodeString form and passwords in Crypher's coded form, as the
            // requester reads them back. The user gets id 7 and one access row on channel 1.
            string coded = Crypher.Instance.CodeString("secret");
            ExecuteNonQueryCommand(new List<string>
            {
                "INSERT INTO users VALUES (7, '" + CodeString("оператор") + "', '" + coded + "', " + UserRights.DefaultFlags + ")",
                "INSERT INTO access VALUES (NULL, 1, 7, 0, 15, 9, 15)",
            });
            int id;
            // With false the plain password is passed, with true the already coded one; both are
            // accepted and give id 7. A password differing only in case gives WrongPassword, and
            // an unknown name gives UserNotExists.
            Assert.Equal(UserAuthorisationState.OK, UserRequester.GetAuthorisationState(new User("оператор", "secret"), false, out id));
            Assert.Equal(7, id);
            Assert.Equal(UserAuthorisationState.OK, UserRequester.GetAuthorisationState(new User("оператор", coded), true, out id));
            Assert.Equal(UserAuthorisationState.WrongPassword, UserRequester.GetAuthorisationState(new User("оператор", "Secret"), false, out id));
            Assert.Equal(UserAuthorisationState.UserNotExists, UserRequester.GetAuthorisationState(new User("гость", "secret"), false, out id));
        }

        [Fact]
        public void AClientAsksTheServerForItsRealtimePort()
        {
            // the server's service port: each accepted connection goes to a RequestProcessor
            // (as Server's listening thread hands it on), which answers one request
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var asm = typeof(Alrelin.BL.Net.Client).Assembly;
            var server = new Thread(() =>
            {
                Socket accepted = listener.AcceptSocket();
                // Both server-side types are reached by name through reflection. The accepted
                // socket goes to NetServiceEventSocket's constructor, and that wrapper goes to
                // RequestProcessor together with the realtime port.
                object sock = Activator.CreateInstance(asm.GetType("Alrelin.BL.Net.NetServiceEventSocket"), accepted);
                // The port is passed as ushort so that the constructor with that parameter type is
                // found. The thread ends once the constructor returns, and server.Join waits for
                // that.
                Activator.CreateInstance(asm.GetType("Alrelin.BL.Net.RequestProcessor"), sock, (ushort)3308);
            });
            server.Start();
            try
            {
                var service = new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                // The client connects to the service port, asks, and gets back an endpoint with
                // the server's port 3308 on the loopback address.
                IPEndPoint realtime = new Alrelin.BL.Net.Client().GetRealtimeConnPoint(service);
                Assert.NotNull(realtime);
                Assert.Equal(3308, realtime.Port);
                Assert.Equal(IPAddress.Loopback, realtime.Address);
                // The 5000 ms limit fails the test if the server thread is still stuck in its
                // request.
                Assert.True(server.Join(5000));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void OwnerGroupsAreReadWithTheirRulesAndTheDefaultPolicyShownByItsTitle()
        {
            UseDatabase();
            // The name is stored coded, and GroupsRequestor decodes it. save_image 'N' and access
            // 'Y' map to IsImageNeedSave false and Разрешен, and the colour is stored as its
            // signed ARGB value.
            ExecuteNonQueryCommand("INSERT INTO groups(name_group, info, save_image, access, color) VALUES ('" + CodeString("Сотрудники 'А'") + "', 'пропуск', 'N', 'Y', " + Color.Red.ToArgb() + ")");
            var groups = Alrelin.BL.BD.Requests.GroupsRequestor.GetAllDescription();
            Assert.Equal(2, groups.Length);
            // UseDatabase inserted default_policy first, so the new group is the second one read
            // back.
            var staff = groups[1];
            Assert.Equal("Сотрудники 'А'", staff.Name);
            Assert.Equal("пропуск", staff.Information);
            Assert.False(staff.IsImageNeedSave);
            Assert.Equal(Alrelin.BL.BD.Groups.VisibleAccess.Разрешен, staff.GroupAccess);
            Assert.Equal(Color.Red.ToArgb(), staff.GroupСolor.ToArgb());
            // default_policy kept the column default 'Y', so it saves images.
            Assert.True(groups[0].IsImageNeedSave);
            // GetGroupsNameEx shows default_policy under a bracketed title and decodes the other
            // names.
            Assert.Equal(new[] { "[политика по умолчанию]", "Сотрудники 'А'" }, Alrelin.BL.BD.Requests.GroupsRequestor.GetGroupsNameEx());
        }

        [Fact]
        public void CodedStringsHideQuotesAndComeBackWhole()
        {
            string text = "Канал №1 \"въезд\" 'A'";
            string coded = CodeString(text);
            // The coded form holds neither quote nor the № sign, and DecodeString restores the
            // exact text.
            Assert.DoesNotContain("'", coded);
            Assert.DoesNotContain("\"", coded);
            Assert.DoesNotContain("№", coded);
            Assert.Equal(text, DecodeString(coded));
        }

        [Fact]
        public void AnUnknownUserIsReportedNotMadeUp()
        {
            UseDatabase();
            // UseDatabase leaves users empty, so id 8 has no row and GetUser throws its own
            // exception.
            Assert.Throws<Alrelin.BL.Exeptions.UserNotExistsException>(() => UserRequester.GetUser(8));
        }

        [Fact]
        public void ServersAndTheirKeysAreReadWithoutKeepingAConnection()
        {
            UseDatabase();
            ExecuteNonQueryCommand(new List<string>
            {
                "INSERT INTO channels VALUES (1, 0, 'a', '127.0.0.1', 7000, 0, 'server-A')",
                "INSERT INTO servers VALUES (1, '127.0.0.1', NULL, 3307, 'server-A')",
                "INSERT INTO access VALUES (NULL, 1, 7, 0, 15, 9, 15)",
            });
            // a pool of its own: a connection a call keeps open makes the next call open a new session
            SetOptions("localhost", 3306, User, Pwd, Db);
            // Counts this account's sessions by rows of the server's process list, the counting
            // session included.
            Func<int> sessions = () =>
            {
                MySqlCommand cmd = GetSqlCommand();
                cmd.CommandText = "SELECT id FROM information_schema.PROCESSLIST WHERE user = '" + User + "'";
                int n = 0;
                using (MySqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        n++;
                cmd.Connection.Close();
                return n;
            };
            // Each round calls both requesters. If either left its connection open, the next call
            // would need a new session and the count after three rounds would exceed the one taken
            // here.
            int before = sessions();
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(new[] { "server-A" }, ServersRequester.GetAllKeys());
                Assert.Equal("server-A", Assert.Single(ServersRequester.GetServersByUserId(7)).AppKey);
            }
            // The lower bound 0 allows for sessions that closed meanwhile; only a rise fails the
            // test.
            Assert.InRange(sessions(), 0, before);
        }

        [Fact]
        public void TheAvailableMemoryIsTheSystemsFreeMemory()
        {
            // MemFree is given in kB, hence the factor 1024 to get bytes.
            long free = long.Parse(System.Text.RegularExpressions.Regex.Match(System.IO.File.ReadAllText("/proc/meminfo"), @"MemFree:\s+(\d+)").Groups[1].Value) * 1024;
            // Free memory moves between the two reads, so anything from half to twice MemFree
            // passes. Both bounds are capped at uint.MaxValue: with 10 GiB free, half is already
            // above about 4 GiB, so both bounds equal uint.MaxValue and only that exact value
            // passes.
            Assert.InRange((long)Alrelin.BL.WinApi.Memory.GetAvailMemory(), Math.Min(free / 2, uint.MaxValue), Math.Min(free * 2, uint.MaxValue));
        }
    }
}
