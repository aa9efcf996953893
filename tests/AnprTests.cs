using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Alrelin.Auto.Controls.Lists;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Requests;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The recognition server's owners window (029): its cars are exported to a file and imported
    /// back into the owners' table, against the MariaDB account of the Alrelin.BL tests.
    /// </summary>
    [Collection("AlrelinBL")]
    public class AnprTests : DBRequester
    {
        private const string Db = "alrelin_bl_test";

        private static void UseDatabase()
        {
            SetOptions("127.0.0.1", 3306, "alrelin_bl", "alrelin_bl", "");
            ExecuteNonQueryCommand(new List<string>
            {
                "DROP DATABASE IF EXISTS " + Db,
                "CREATE DATABASE " + Db,
                // as SQLSetup's DBCreator creates them
                "CREATE TABLE " + Db + ".groups (id_group int unsigned primary key not null auto_increment, name_group varchar(256) not null, info varchar(4096) not null default '', save_image enum ('Y','N') not null default 'Y', access enum ('Y', 'N','I') not null default 'I' ,color bigint not null default -16777216, bleep varchar(1024) not null default '', macros varchar(1024) not null default '')",
                "INSERT INTO " + Db + ".groups(name_group) VALUES ('default_policy'), ('" + CodeString("Сотрудники") + "')",
                "CREATE TABLE " + Db + ".auto_owners (id int unsigned primary key not null auto_increment, carno varchar(128) not null unique, owner varchar(256), model varchar(256), mark varchar(256), group_id int unsigned not null, image longblob default null, color varchar(256) default null)",
            });
            SetOptions("127.0.0.1", 3306, "alrelin_bl", "alrelin_bl", Db);
        }

        private static void Accept(CarFileDialogBase dialog, string file)
        {
            dialog.FileName = file;
            dialog.Show();
            Application.DoEvents();
            ((Button)dialog.AcceptButton).PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void OwnersCarsExportedToAFileComeBackIntoTheOwnersTable()
        {
            UseDatabase();
            string file = Path.Combine(Path.GetTempPath(), "anpr-cars-" + Guid.NewGuid().ToString("N") + ".json");
            try
            {
                var owner = new AutoOwner(0, "а123вс|77", "Иванов", "Focus", "Ford", "Сотрудники", new byte[0], "синий");
                using (var export = new CarExportDialog(new[] { owner }))
                {
                    Accept(export, file);
                    Assert.Equal(DialogResult.OK, export.DialogResult);
                }
                Assert.True(CarOwnersRequester.GetOwner("а123вс|77").IsEmpty);

                using (var import = new CarImportDialog())
                {
                    Accept(import, file);
                    Assert.Equal(DialogResult.OK, import.DialogResult);
                }
                AutoOwner stored = CarOwnersRequester.GetOwner("а123вс|77");
                Assert.Equal("Иванов", stored.OwnerName);
                Assert.Equal("Ford", stored.Mark);
                Assert.Equal("Focus", stored.Model);
                Assert.Equal("Сотрудники", stored.Division);
                Assert.Equal("синий", stored.Color);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
