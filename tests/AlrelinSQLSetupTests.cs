/*
 * Drives SQLSetup's database creation, upgrade, password change and image import against a local
 * server as root, then checks the outcome with its own queries. Most tests start with
 * FreshDatabase, which puts root back to an empty password, drops the database and resets the
 * Requester singleton before DBCreator.CreateDB rebuilds everything. Later queries log in with
 * Conf.NewRootPassword, the password that run leaves root with. SetRoot, Cs and Conf tie every
 * step to the shared ConfigManager settings. CloseMessageBoxes, or a RootPasswordForm timer,
 * answers the windows the setup code shows while it runs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alrelin.AppFramework.Utils;
using Alrelin.SQLSetup.Controls;
using Alrelin.SQLSetup.Sql;
using Devart.Data.MySql;
using Mirivio.Extentions.Configuration.Implimentation;
using Xunit;

namespace Tests
{
    /// <summary>The database tests change root's password and show SQLSetup's windows: they run alone.</summary>
    [CollectionDefinition("MariaDB", DisableParallelization = true)]
    public class MariaDBCollection { }

    /// <summary>
    /// SQLSetup's database job against the MariaDB of .ci/setup.d/mariadb.sh (127.0.0.1:3306).
    /// </summary>
    [Collection("MariaDB")]
    public class AlrelinSQLSetupTests
    {
        static Config Conf { get { return ConfigManager.Instance.Current; } }

        static string Cs(string pwd, string db = null)
        {
            // Pooling=false makes every Open a new login, so a changed root password takes effect
            // at once. With db null no database is selected, so the connection works even when the
            // database does not exist.
            return string.Format("Host=localhost;Port={0};Uid=root;Pwd={1};Pooling=false;", Conf.DbPort, pwd) + (db == null ? "" : "Database=" + db + ";");
        }

        /// <summary>Puts root's password back to a given one, whichever known one it has now.</summary>
        static void SetRoot(string pwd)
        {
            // The candidates are tried in order: no password, the two passwords setup uses, and
            // the one the wrong-password test sets. The first that logs in changes root to pwd,
            // and a failed login just moves on to the next.
            foreach (var p in new[] { "", Conf.NewRootPassword, Conf.RootPasswordOld, "unknown-to-setup" })
            {
                var cn = new MySqlConnection(Cs(p));
                try { cn.Open(); }
                catch (MySqlException) { continue; }
                // :p binds the password as a parameter, so a quote in it needs no escaping.
                var cmd = new MySqlCommand("SET PASSWORD FOR 'root'@'localhost' = PASSWORD(:p)", cn);
                cmd.Parameters.AddWithValue("p", pwd);
                cmd.ExecuteNonQuery();
                cn.Close();
                return;
            }
            throw new Exception("root password unknown");
        }

        static object Scalar(string sql)
        {
            var cn = new MySqlConnection(Cs(Conf.NewRootPassword, Conf.DatabaseName));
            cn.Open();
            try { return First(new MySqlCommand(sql, cn)); }
            finally { cn.Close(); }
        }

        static object First(MySqlCommand cmd)
        {
            // Only the first column of the first row is returned; when there is no row, the result
            // is null.
            using (var r = cmd.ExecuteReader())
                return r.Read() ? r.GetValue(0) : null;
        }

        /// <summary>A new run of SQLSetup: its Requester singleton is not made yet.</summary>
        static void NewRun()
        {
            // Clears the private static field holding the singleton, so the next
            // Requester.Instance call builds a new one, as a new process would.
            typeof(Requester).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>A new run on a fresh server (root without password, no database) that creates the database.</summary>
        internal static void FreshDatabase()
        {
            SetRoot("");
            // The database is dropped with root's empty password before the singleton is cleared,
            // so CreateDB starts from a server without it.
            var cn = new MySqlConnection(Cs(""));
            cn.Open();
            new MySqlCommand("DROP DATABASE IF EXISTS " + Conf.DatabaseName, cn).ExecuteNonQuery();
            cn.Close();
            NewRun();
            Assert.True(DBCreator.CreateDB(true));
        }

        static void Execute(string sql)
        {
            var cn = new MySqlConnection(Cs(Conf.NewRootPassword, Conf.DatabaseName));
            cn.Open();
            try { new MySqlCommand(sql, cn).ExecuteNonQuery(); }
            finally { cn.Close(); }
        }

        /// <summary>Answers the windows SQLSetup shows (its message boxes) with their default button.</summary>
        static Timer CloseMessageBoxes()
        {
            // A WinForms timer ticks on the UI thread, so it keeps firing inside a message box's
            // modal loop. The 50 ms interval lets the setup code go on almost at once.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // ToList copies the matching forms first, because closing one removes it from
                // Application.OpenForms while it is being enumerated.
                foreach (var f in Application.OpenForms.OfType<Form>().Where(f => f.Visible && f.GetType().Name.Contains("MessageBox")).ToList())
                    f.Close();
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void ChangesTheAdministratorsPassword()
        {
            FreshDatabase();
            // The new password contains a quote, and the stored value must be exactly Crypher's
            // coding of it. The guest row keeps the default guest password.
            Requester.Instance(true).ChangeRootPsw("new'psw", Conf.AdminName);
            Assert.Equal(Crypher.Instance.CodeString("new'psw"), Scalar("SELECT password FROM users WHERE name = 'root'"));
            Assert.Equal(Crypher.Instance.CodeString(Conf.GuestDefaultPassword), Scalar("SELECT password FROM users WHERE name = 'guest'"));
        }

        [Fact]
        public void ClientAccountReadsButIsRefusedWrites()
        {
            FreshDatabase();
            var cn = new MySqlConnection(string.Format("Host=localhost;Port={0};Uid={1};Pwd={2};Database={3};Pooling=false;",
                Conf.DbPort, Conf.UserClientName, Conf.UserClientPassword, Conf.DatabaseName));
            cn.Open();
            try
            {
                // A fresh database holds two users rows, root and guest, and the client account
                // may count them.
                Assert.Equal(2L, Convert.ToInt64(First(new MySqlCommand("SELECT count(*) FROM users", cn))));
                var refused = Assert.Throws<MySqlException>(() => new MySqlCommand("DELETE FROM users", cn).ExecuteNonQuery());
                // The server refuses the delete, and the MySqlException message says "denied".
                Assert.Contains("denied", refused.Message);
            }
            finally { cn.Close(); }
        }

        [Fact]
        public void ImportsCarImagesFromTheFolderIntoTheDatabase()
        {
            FreshDatabase();
            string root = Path.Combine(Path.GetTempPath(), "alrelin-images-" + Guid.NewGuid().ToString("N"));
            var lost = new DateTime(2026, 12, 13, 10, 20, 30);
            Execute("INSERT INTO driveway_events (id, carno_lost, first_time, lost_time, car_direction, channel_index, rec_weight, speed) VALUES (7, 'a123bc|77', '2026-12-13 10:20:00', '2026-12-13 10:20:30', 'up', 1, 90, 0)");
            Execute("INSERT INTO options (name, value) VALUES ('ImagesRootPath', '" + root + "')");
            // The importer looks for a car's pictures in a day folder named by the short date of
            // the row's lost_time, with dots turned into underscores, and in a file named after
            // the event id.
            string day = lost.ToShortDateString().Replace('.', '_');
            foreach (var kind in new[] { "car", "carno" })
            {
                string dir = Path.Combine(Path.Combine(Path.Combine(root, "img"), kind), day);
                Directory.CreateDirectory(dir);
                using (var bmp = new Bitmap(32, 24))
                    bmp.Save(Path.Combine(dir, "7.jpg"), ImageFormat.Jpeg);
            }

            // the same run goes on to the import, as DBCreator starts it after an upgrade from version 19
            var timer = CloseMessageBoxes();
            // The timer is stopped in finally so that it does not keep closing windows after Start
            // returns or throws.
            try { new ImprotCarImages(true).Start(true); }
            finally { timer.Stop(); }

            Assert.Equal(7, Convert.ToInt32(Scalar("SELECT car_id FROM car_images")));
            Assert.True(Convert.ToInt64(Scalar("SELECT length(car_image) FROM car_images WHERE car_id = 7")) > 0);
            Assert.True(Convert.ToInt64(Scalar("SELECT length(number_image) FROM car_images WHERE car_id = 7")) > 0);
            // A successful import removes the car folder; the test deletes root itself afterwards.
            Assert.False(Directory.Exists(Path.Combine(Path.Combine(root, "img"), "car")));
            Directory.Delete(root, true);
        }

        [Fact]
        public void ImportKeepsTheImageOfACarWhoseOtherImageIsMissing()
        {
            FreshDatabase();
            string root = Path.Combine(Path.GetTempPath(), "alrelin-images-" + Guid.NewGuid().ToString("N"));
            var lost = new DateTime(2026, 12, 13, 10, 20, 30);
            Execute("INSERT INTO driveway_events (id, carno_lost, first_time, lost_time, car_direction, channel_index, rec_weight, speed) VALUES (8, 'b456cd|77', '2026-12-13 10:20:00', '2026-12-13 10:20:30', 'up', 1, 90, 0)");
            Execute("INSERT INTO options (name, value) VALUES ('ImagesRootPath', '" + root + "')");
            // the car's picture is there, the picture of its plate is not
            string dir = Path.Combine(Path.Combine(Path.Combine(root, "img"), "car"), lost.ToShortDateString().Replace('.', '_'));
            Directory.CreateDirectory(dir);
            string kept = Path.Combine(dir, "8.jpg");
            using (var bmp = new Bitmap(32, 24))
                bmp.Save(kept, ImageFormat.Jpeg);

            var timer = CloseMessageBoxes();
            try { new ImprotCarImages(true).Start(true); }
            finally { timer.Stop(); }

            // With only one of the two pictures present, nothing is written to car_images and the
            // car picture stays on disk.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(*) FROM car_images")));
            Assert.True(File.Exists(kept));
            Directory.Delete(root, true);
        }

        [Fact]
        public void ImportStoresOrKeepsTheImagesOfEveryCar()
        {
            FreshDatabase();
            string root = Path.Combine(Path.GetTempPath(), "alrelin-images-" + Guid.NewGuid().ToString("N"));
            var lost = new DateTime(2026, 12, 13, 10, 20, 30);
            Execute("INSERT INTO options (name, value) VALUES ('ImagesRootPath', '" + root + "')");
            foreach (var id in new[] { 7, 8 })
            {
                Execute("INSERT INTO driveway_events (id, carno_lost, first_time, lost_time, car_direction, channel_index, rec_weight, speed) VALUES (" + id + ", 'a123bc|77', '2026-12-13 10:20:00', '2026-12-13 10:20:30', 'up', 1, 90, 0)");
                foreach (var kind in new[] { "car", "carno" })
                {
                    string dir = Path.Combine(Path.Combine(Path.Combine(root, "img"), kind), lost.ToShortDateString().Replace('.', '_'));
                    Directory.CreateDirectory(dir);
                    using (var bmp = new Bitmap(32, 24))
                        bmp.Save(Path.Combine(dir, id + ".jpg"), ImageFormat.Jpeg);
                }
            }

            // the run that created the database (and set root's password) goes on to the import, as DBCreator does
            var timer = CloseMessageBoxes();
            try { new ImprotCarImages(true).Start(true); }
            finally { timer.Stop(); }

            foreach (var id in new[] { 7, 8 })
            {
                string file = Path.Combine(Path.Combine(Path.Combine(Path.Combine(root, "img"), "car"), lost.ToShortDateString().Replace('.', '_')), id + ".jpg");
                // Each car passes with either exactly one stored row or its file still in place; a
                // car with neither fails, and the message names it.
                Assert.True(Convert.ToInt64(Scalar("SELECT count(*) FROM car_images WHERE car_id = " + id)) == 1 || File.Exists(file), "car " + id);
            }
            Directory.Delete(root, true);
        }

        [Fact]
        public void CreatesAndUpgradesDatabaseAndRefusesWrongRootPassword()
        {
            NewRun();
            // root has a password setup does not know: the typed wrong one is refused, then Cancel stops it
            SetRoot("unknown-to-setup");
            int shown = 0;
            var timer = new Timer { Interval = 50 };
            // Each tick looks for a visible RootPasswordForm. The first time it types a wrong
            // password and presses OK, the second time it cancels, and shown counts the prompts.
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<RootPasswordForm>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                shown++;
                if (shown == 1)
                {
                    form.Controls.OfType<TextBox>().First().Text = "wrong";
                    form.DialogResult = DialogResult.OK;
                }
                else
                    form.DialogResult = DialogResult.Cancel;
            };
            timer.Start();
            var refused = Assert.ThrowsAny<Exception>(() => DBCreator.CreateDB(true));
            timer.Stop();
            // Two prompts show the wrong password was refused and asked for again; the exception
            // thrown after Cancel names root.
            Assert.Equal(2, shown);
            Assert.Contains("root", refused.Message);

            // a fresh server: root without password; the database is created at the config's version
            FreshDatabase();
            Assert.Equal(Conf.DBVersionNumber, Convert.ToUInt32(Scalar("SELECT max(number) FROM version_number")));
            Assert.Equal(Crypher.Instance.CodeString(Conf.AdminDefaultPassword),
                Scalar("SELECT password FROM users WHERE name = 'root'"));
            // the main account was created with the demo password and can use the database
            var user = new MySqlConnection(string.Format("Host=localhost;Port={0};Uid={1};Pwd={2};Database={3};",
                Conf.DbPort, Conf.UserName, Conf.RootPasswordOld, Conf.DatabaseName));
            user.Open();
            // The main account sees four access rows with user_id 1, so CreateDB seeded those
            // rights.
            Assert.Equal(4L, Convert.ToInt64(First(new MySqlCommand("SELECT count(*) FROM access WHERE user_id = 1", user))));
            user.Close();

            // a version 22 database is upgraded by one step
            var cn = new MySqlConnection(Cs(Conf.NewRootPassword, Conf.DatabaseName));
            cn.Open();
            // Dropping second_flow and setting the version to 22 gives an older schema, so
            // CreateDB runs only the upgrade to 23, which brings the column back with 0 in row 1.
            new MySqlCommand("ALTER TABLE car_rec_param DROP second_flow", cn).ExecuteNonQuery();
            new MySqlCommand("UPDATE version_number SET number = 22", cn).ExecuteNonQuery();
            cn.Close();
            Assert.True(DBCreator.CreateDB(true));
            Assert.Equal(23u, Convert.ToUInt32(Scalar("SELECT max(number) FROM version_number")));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT second_flow FROM car_rec_param WHERE id = 1")));
        }
    }
}
