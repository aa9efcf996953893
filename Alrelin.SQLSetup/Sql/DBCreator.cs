/*
 * Creates the application's MySQL/MariaDB database or upgrades an installed one, then rebuilds its
 * accounts and grants, by building one list of SQL statements and running it in a single call.
 * Settings come from the configuration manager's current settings, the installed version from the
 * requester, default row colours from DefColors, and stored application passwords are first
 * encoded by Crypher. Upgrade steps are chained: each step raises the working version so the next
 * matching step runs in the same call. The version row, accounts, grants and server settings are
 * then appended on every run, and a car image import follows only when the batch crossed version
 * 19 to 20.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.Extentions.Loging;
using Alrelin.SQLSetup.Services;
using Alrelin.SQLSetup.Colors;
using Alrelin.AppFramework.Utils;

namespace Alrelin.SQLSetup.Sql
{
    /// <summary>
    /// Static-only class; its single entry point is CreateDB, and Escape is the helper for every
    /// configured value placed inside a quoted SQL literal.
    /// </summary>
    public class DBCreator
    {
        /// <summary>
        /// Makes a value usable inside a single-quoted SQL literal by doubling backslashes first
        /// and then single quotes, so a'b becomes a''b and a\b becomes a\\b; the backslash pass
        /// must come first or it would double the backslashes it did not add. Null is returned as
        /// null, which String.Format writes as an empty string.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Returns true only after the whole batch (and any image import) has finished; every
        /// failure leaves by an exception, so callers never see false. demoMode picks the
        /// requester, skips the user-data check and switches the main account and root passwords to
        /// the old root password.
        /// </summary>
        public static bool CreateDB(bool demoMode)
        {
            // The same Current settings are read through two interfaces: database settings for
            // names, passwords and versions, server settings only for the application key used in
            // the 19 to 20 step.
            IConfigManager cm = ConfigManager.Instance;
            IDbConfig dbConfig = cm.Current;
            IServerConfig serverConfig = cm.Current;

            // Outside demo mode the run stops before touching the server when the stored
            // administrator or client password data is absent.
            if (!demoMode)
            {
                if (!cm.IsExistUserData())
                    throw new Exception("Нет данных о пароле администратора или клиента");
            }

            // The same requester reads the installed version here and executes the finished batch
            // at the end.
            Requester req = Requester.Instance(demoMode);

            // The installed version drives everything below; any value under 11 is handled as a
            // fresh install.
            int prevVersion = req.GetVersionNumber();
            DefColors colors = new DefColors();
            // Refuses a downgrade: with a configured version of 23 and an installed version of 24
            // this throws before any statement is built. An equal version passes and only rewrites
            // the version row and accounts.
            if (dbConfig.DBVersionNumber < prevVersion)
                throw new Exception(String.Format("Устанавливаемая база данных (версия {0}) старее уже установленной (версия {1})", dbConfig.DBVersionNumber, prevVersion));

            // Set only by the 19 to 20 step, because that step creates the car_images table the
            // import fills after the batch has run.
            bool importImages = false;
            List<string> commands = new List<string>();
            // Versions below 11 are dropped and rebuilt; -1 matches none of the upgrade steps and
            // sends control to the full create block near the end. Example: an installed 5 becomes
            // -1, skips every step and ends as 23.
            if (prevVersion < 11)
            {
                commands.Add("drop database if exists " + dbConfig.DatabaseName);
                prevVersion = -1;
                InstallLog.AddLog("команда - удаление предыдущей БД, если она существует");
            }
            else if (prevVersion == 11)
            {
                InstallLog.AddLog("Обновление БД с 11 до 12 версии");
                // Each step begins with its own use statement because it may be the first step in
                // the batch.
                commands.Add("use " + dbConfig.DatabaseName);
                commands.Add("alter table auto_owners add image varchar(256) default null, add color varchar(256) default null");
                commands.Add("drop view if exists auto_owners_internal");
                commands.Add("drop view if exists driveway_persons");

                // The order matters: user_id is added and filled from users by matching on
                // user_name, and only then is user_name dropped; dropping it earlier would leave
                // nothing to match on.
                commands.Add("alter table access drop index user_name");
                commands.Add("alter table access add user_id int not null");
                commands.Add("update access a set user_id = (select id_user from users u where u.name = a.user_name)");
                commands.Add("create table cars_inside_parking(id int unsigned primary key not null auto_increment, id_drEv bigint unsigned not null, carno varchar(128) not null unique, time datetime not null,  direction enum('up','down','unkn') not null, channel_index int not null, access enum ('Y','N','I','U') not null default 'U')");
                commands.Add("alter table access drop user_name");
                commands.Add("alter table access add index (user_id, channel_id)");
                commands.Add("drop table car_image");

                // Raising the working version here is what lets the 12 to 13 step run in the same
                // call.
                prevVersion = 12;
            }
            if (prevVersion == 12)
            {
                InstallLog.AddLog("Обновление БД с 12 до 13 версии");
                commands.Add("use " + dbConfig.DatabaseName);
                commands.Add("alter table driveway_events add correction_time datetime default null");
                commands.Add("alter table cars_inside_parking add correction_time datetime default null");

                commands.Add("drop view if exists cartimes");
                // The view is dropped and recreated so it includes the correction_time column
                // added just above.
                commands.Add("create view cartimes as select id, carno_lost car, first_time time, car_direction direction, d.channel_index, channel_name channel, access, rec_weight, speed, correction_time from driveway_events d, channels c where d.channel_index = c.channel_index");

                // Colour rows are keyed by id, so the insert order (0, 2, 3, 1, 6, 4, 5) does not
                // matter; ToArgb gives a signed 32-bit value that fits the int column.
                commands.Add("create table color (id int not null primary key, color int not null)");
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 0, colors.StandartColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 2, colors.UserAddColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 3, colors.UserAddRegCarColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 1, colors.RegCarColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 6, colors.DeletedCarColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 4, colors.UncorrectCarColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 5, colors.UnknownCarColor.ToArgb()));
                
                prevVersion = 13;
            }
            if(prevVersion == 13)
            {
                InstallLog.AddLog("Обновление БД с 13 до 14 версии");
                commands.Add("use " + dbConfig.DatabaseName);
                // Both tables are emptied, so every existing account and its rights are lost; only
                // the administrator and guest are recreated below, and the message box further
                // down tells the operator.
                commands.Add("truncate table users");
                commands.Add("truncate table access");

                commands.Add("alter table users drop index name");
                commands.Add("alter table users add flags int unsigned not null");
                commands.Add("alter table access drop realtime");
                commands.Add("alter table access drop archive");
                commands.Add("alter table access add correction int unsigned not null");
                commands.Add("alter table access add remote int unsigned not null");
                commands.Add("alter table access add request int unsigned not null");
                commands.Add("alter table access add parking int unsigned not null");

                commands.Add("alter table driveway_events add correction_user_id int default null");
                commands.Add("alter table cars_inside_parking add correction_user_id int default null");

                // The password is encoded before it is stored in users, and the encoded text is
                // escaped because it goes into a quoted literal.
                string pass = Crypher.Instance.CodeString(dbConfig.AdminDefaultPassword);
                commands.Add(String.Format("insert into users values (null, '{0}', '{1}', {2})", Escape(dbConfig.AdminName), Escape(pass), dbConfig.DefaultAdminFlag));
                // The user id is found by a subquery on the name just inserted, so the insert must
                // come first. Channel ids 0 to 3 are used here; the 19 to 20 step later adds 1,
                // giving the same 1 to 4 as a fresh install.
                commands.Add(String.Format("replace access (user_id, channel_id, correction, remote, request, parking) values ( (select id_user from users where name = '{0}'), 0, 0, 3, 7, 15)", Escape(dbConfig.AdminName)));
                commands.Add(String.Format("replace access (user_id, channel_id, correction, remote, request, parking) values ( (select id_user from users where name = '{0}'), 1, 0, 3, 7, 15)", Escape(dbConfig.AdminName)));
                commands.Add(String.Format("replace access (user_id, channel_id, correction, remote, request, parking) values ( (select id_user from users where name = '{0}'), 2, 0, 3, 7, 15)", Escape(dbConfig.AdminName)));
                commands.Add(String.Format("replace access (user_id, channel_id, correction, remote, request, parking) values ( (select id_user from users where name = '{0}'), 3, 0, 3, 7, 15)", Escape(dbConfig.AdminName)));

                pass = Crypher.Instance.CodeString(dbConfig.GuestDefaultPassword);
                commands.Add(String.Format("insert into users values (null, '{0}', '{1}', {2})", Escape(dbConfig.GuestName), Escape(pass), dbConfig.DefaultGuestFlag));
                // The guest gets the same four channels with the last two rights columns at 0,
                // where the administrator has 7 and 15.
                commands.Add(String.Format("replace access (user_id, channel_id, correction, remote, request, parking) values ( (select id_user from users where name = '{0}'), 0, 0, 3, 0, 0)", Escape(dbConfig.GuestName)));
                commands.Add(String.Format("replace access (user_id, channel_id, correction, remote, request, parking) values ( (select id_user from users where name = '{0}'), 1, 0, 3, 0, 0)", Escape(dbConfig.GuestName)));
                commands.Add(String.Format("replace access (user_id, channel_id, correction, remote, request, parking) values ( (select id_user from users where name = '{0}'), 2, 0, 3, 0, 0)", Escape(dbConfig.GuestName)));
                commands.Add(String.Format("replace access (user_id, channel_id, correction, remote, request, parking) values ( (select id_user from users where name = '{0}'), 3, 0, 3, 0, 0)", Escape(dbConfig.GuestName)));

                // Removes two stored option rows by name before the step completes.
                commands.Add("delete from options where name = 'auto_mlServerlogin'");
                commands.Add("delete from options where name = 'auto_mlServerPassword'");

                prevVersion = 14;
                // The message box appears while the list is still being built, before any
                // statement has run, so it is shown even if execution later fails.
                MessageBox.Show("Настройки всех пользователей были сброшены.\r\nИмя и пароль администратора - root, masterkey.\r\nИмя и пароль гостя - guest, guest.",
                    "Установка базы данных", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            if (prevVersion == 14)
            {
                InstallLog.AddLog("Обновление БД с 14 до 15 версии");
                commands.Add("use " + dbConfig.DatabaseName);
                commands.Add("alter table driveway_events add alert enum('Y', 'N') not null default 'N'");
                prevVersion = 15;
            }
            // This step and the 16 to 17 step only select the database and raise the version
            // number.
            if (prevVersion == 15)
            {
                InstallLog.AddLog("Обновление БД с 15 до 16 версии");
                commands.Add("use " + dbConfig.DatabaseName);

                prevVersion = 16;
            }
            if (prevVersion == 16)
            {
                InstallLog.AddLog("Обновление БД с 16 до 17 версии");
                commands.Add("use " + dbConfig.DatabaseName);

                prevVersion = 17;
            }
            if (prevVersion == 17)
            {
                InstallLog.AddLog("Обновление БД с 17 до 18 версии");
                commands.Add("use " + dbConfig.DatabaseName);

                // These views are created here and all dropped again by the 21 to 22 step, so both
                // an upgraded database and a fresh one end at version 23 without them.
                commands.Add("create view sdk_event as select id, carno_lost carno, first_time, lost_time, car_direction direction, channel_index, access, correction_time, correction_user_id from driveway_events");
                commands.Add("create view sdk_car as select id, carno, owner, model mark, mark model, group_id, color, image from auto_owners");
                commands.Add("create view sdk_group as select id_group id, name_group name, info, access, save_image, color, bleep, macros from groups");
                commands.Add("create view sdk_user as select id_user id, name from users");
                commands.Add("create view sdk_channel as select id_ch, channel_index, channel_name name, host_ip, host_port, cam_index from channels");

                prevVersion = 18;
            }

            if (prevVersion == 18)
            {
                InstallLog.AddLog("Обновление БД с 18 до 19 версии");
                commands.Add("use " + dbConfig.DatabaseName);
                prevVersion = 19;

            }

            // This step issues no use of its own and relies on the database selected by an earlier
            // step in the same batch.
            if(prevVersion == 19)
            {
                importImages = true;
                commands.Add("CREATE TABLE servers (id int unsigned primary key not null auto_increment, ip varchar(256) unique not null, outer_ip varchar(256) unique DEFAULT null, port int not null, app_key varchar(256) not null)");
                commands.Add("CREATE TABLE car_images (id int unsigned primary key not null auto_increment, date datetime not null, car_id int not null, car_image longblob, number_image longblob)");
                commands.Add("CREATE INDEX car_id ON car_images(car_id);");
                // Channel numbers are shifted by one in every table that stores them: access,
                // cars_inside_parking, car_rec_param and driveway_events.
                commands.Add("ALTER TABLE access DROP INDEX channel");
                commands.Add("ALTER TABLE access CHANGE channel channel_id int not null");
                commands.Add("ALTER TABLE access DROP INDEX user_id");
                commands.Add("UPDATE access SET channel_id = channel_id + 1");
                commands.Add("UPDATE cars_inside_parking SET channel_index = channel_index + 1;");
                // The unique index is dropped before the +1 shift and uniqueness is restored by
                // the CHANGE below, so a row moving to a number another row still holds cannot
                // collide during the update.
                commands.Add("ALTER TABLE car_rec_param DROP INDEX channel_index");
                commands.Add("UPDATE car_rec_param SET channel_index = channel_index + 1");
                // The row with id 1 is set to -1 after the shift, matching the -1 row that a fresh
                // install inserts into car_rec_param.
                commands.Add("UPDATE car_rec_param SET channel_index = -1 WHERE id = 1");
                commands.Add("ALTER TABLE car_rec_param CHANGE channel_index channel_index int not null unique");
                commands.Add("UPDATE car_rec_param SET fps = 25");
                commands.Add("ALTER TABLE car_rec_param ADD COLUMN rec_interval int not null default 0 AFTER fps");
                commands.Add("UPDATE driveway_events SET channel_index = channel_index + 1");
                commands.Add("ALTER TABLE channels DROP INDEX channel_index");
                commands.Add("ALTER TABLE channels DROP INDEX channel_name");
                // The application key becomes the column default, so every existing channel row
                // receives it when the column is added.
                commands.Add(String.Format("ALTER TABLE channels ADD app_key varchar(256) not null DEFAULT '{0}'", Escape(serverConfig.ApplicationKey)));
                // The image column changes type by being dropped and re-added rather than altered,
                // so any existing values in it are discarded.
                commands.Add("ALTER TABLE auto_owners DROP image");
                commands.Add("ALTER TABLE auto_owners ADD image longblob default null");
                commands.Add("CREATE INDEX group_id ON auto_owners(group_id);");
                // Both views are recreated after the table changes above so they are built against
                // the new columns.
                commands.Add("DROP VIEW sdk_channel");
                commands.Add("CREATE VIEW sdk_channel AS SELECT id_ch, channel_index, channel_name name, host_ip, host_port, cam_index FROM channels");
                commands.Add("DROP VIEW sdk_car");
                commands.Add("CREATE VIEW sdk_car AS SELECT id, carno, owner, model mark, mark model, group_id, color, image FROM auto_owners");

                prevVersion = 20;
            }
            if (prevVersion == 20)
            {
                // Adds colour ids 7 to 12, the same six rows the fresh-install block inserts after
                // ids 0 to 6.
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 7, colors.PaleVioletRed.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 8, colors.LightGray.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 9, colors.LightCoral.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 10, colors.LightBlue.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 11, colors.LightGreen.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 12, colors.LightSlateGray.ToArgb()));

                prevVersion = 21;
            }
            if (prevVersion == 21)
            {
                commands.Add("use " + dbConfig.DatabaseName);
                commands.Add("DROP VIEW sdk_event");
                commands.Add("DROP VIEW sdk_car");
                commands.Add("DROP VIEW sdk_group");
                commands.Add("DROP VIEW sdk_user");
                commands.Add("DROP VIEW sdk_channel");
                prevVersion = 22;
            }
            if (prevVersion == 22)
            {
                // second_flow is placed after rec_interval, which the 19 to 20 step added; the
                // fresh-install block ends with the same statement, so both paths reach version 23
                // with the same columns.
                commands.Add("ALTER TABLE car_rec_param ADD second_flow int not null DEFAULT 0 AFTER rec_interval");

                prevVersion = 23;
            }

            // Reached only when a version below 11 was replaced by -1; it builds the full schema
            // directly at 23 instead of replaying the upgrade steps.
            if (prevVersion == -1)
            {
                commands.Add(String.Format("create database {0} DEFAULT CHARACTER SET koi8r COLLATE koi8r_general_ci", dbConfig.DatabaseName));
                commands.Add("use " + dbConfig.DatabaseName);
                commands.Add("create table version_number ( number int unsigned primary key not null )");
                commands.Add("create table channels (id_ch int unsigned primary key not null auto_increment, channel_index int not null, channel_name varchar(256) not null, host_ip varchar(256) not null, host_port int not null, cam_index int not null, app_key varchar(256) not null)");
                commands.Add("create table users (id_user int primary key not null auto_increment, name varchar(256) not null, password varchar(256) not null, flags int unsigned not null )");
                commands.Add("create table access (id_access int primary key not null auto_increment, channel_id int not null, user_id int not null, correction int unsigned not null, remote int unsigned not null, request int unsigned not null, parking int unsigned not null)");
                string pass = Crypher.Instance.CodeString(dbConfig.AdminDefaultPassword);
                // The administrator and guest are the first two inserts into the freshly created
                // users table, so auto_increment gives them ids 1 and 2, which the access rows
                // below use directly.
                commands.Add(String.Format("insert into users values (null, '{0}', '{1}', {2})", Escape(dbConfig.AdminName), Escape(pass), dbConfig.DefaultAdminFlag));
                // Value order is id_access, channel_id, user_id, correction, remote, request,
                // parking, so this row gives user 1 channel 1 with rights 0, 3, 7, 15.
                commands.Add("INSERT INTO access VALUES (null, 1, 1, 0, 3, 7, 15)");
                commands.Add("INSERT INTO access VALUES (null, 2, 1, 0, 3, 7, 15)");
                commands.Add("INSERT INTO access VALUES (null, 3, 1, 0, 3, 7, 15)");
                commands.Add("INSERT INTO access VALUES (null, 4, 1, 0, 3, 7, 15)");
                pass = Crypher.Instance.CodeString(dbConfig.GuestDefaultPassword);
                commands.Add(String.Format("insert into users values (null, '{0}', '{1}', {2})", Escape(dbConfig.GuestName), Escape(pass), dbConfig.DefaultGuestFlag));
                commands.Add("INSERT INTO access VALUES (null, 1, 2, 0, 3, 0, 0)");
                commands.Add("INSERT INTO access VALUES (null, 2, 2, 0, 3, 0, 0)");
                commands.Add("INSERT INTO access VALUES (null, 3, 2, 0, 3, 0, 0)");
                commands.Add("INSERT INTO access VALUES (null, 4, 2, 0, 3, 0, 0)");
                commands.Add("create table driveway_events (id bigint unsigned primary key not null auto_increment, carno_lost varchar(128) not null, first_time datetime not null, lost_time datetime not null, car_direction enum('up','down','unkn') not null, channel_index int not null, access enum ('Y','N','I','U') not null default 'U', rec_weight int not null, speed int not null, correction_time datetime default null, correction_user_id int default null, alert enum('Y', 'N') not null default 'N', KEY (first_time, carno_lost))");
                commands.Add("create table car_rec_param (id int unsigned primary key not null auto_increment, channel_index int not null unique, zone_thr int not null, car_thr int not null, horizont_thr int not null, vert_thr int not null, binariz_lvl int not null, min_pl_w int not null, max_pl_w int not null, carno_size_flags int not null, borders_size varchar(256) not null, fps int not null, rec_interval int not null default 0)");
                // Inserts the car_rec_param row with channel_index -1, the same row the upgrade
                // path produces by setting id 1 to -1.
                commands.Add("insert into car_rec_param values(null, -1, 168, 200, 193, 205, 136, 0, 100, 3, '15,10,15,10', 25, 0)");
                commands.Add("create table options (id_opt bigint unsigned primary key not null auto_increment, name varchar(256) unique not null, value varchar(256) not null)");
                // The configured option flag name is seeded with the value 0.
                commands.Add(String.Format("insert into options values(null, '{0}', '0')", Escape(dbConfig.OptionFlagName)));
                commands.Add("CREATE TABLE servers (id int unsigned primary key not null auto_increment, ip varchar(256) unique not null, outer_ip varchar(256) unique DEFAULT null, port int not null, app_key varchar(256) not null)");
                commands.Add("CREATE TABLE car_images (id int unsigned primary key not null auto_increment, date datetime not null, car_id int not null, car_image longblob, number_image longblob)");
                commands.Add("CREATE INDEX car_id ON car_images(car_id);");
                commands.Add("CREATE TABLE groups (id_group int unsigned primary key not null auto_increment, name_group varchar(256) not null, info varchar(4096) not null default '', save_image enum ('Y','N') not null default 'Y', access enum ('Y', 'N','I') not null default 'I' ,color bigint not null default -16777216, bleep varchar(1024) not null default '', macros varchar(1024) not null default '')");
                // Inserts one group under the configured default name; every other column takes
                // its table default.
                commands.Add(string.Format("insert into groups(name_group) values ('{0}')", Escape(dbConfig.DefaultPolicyName)));
                commands.Add(string.Format("CREATE TABLE auto_owners (id int unsigned primary key not null auto_increment, carno varchar(128) not null unique, owner varchar(256), model varchar(256), mark varchar(256), group_id int unsigned not null, image longblob default null, color varchar(256) default null)"));
                commands.Add("CREATE INDEX group_id ON auto_owners(group_id);");
                commands.Add("create table cars_inside_parking(id int unsigned primary key not null auto_increment, id_drEv bigint unsigned not null, carno varchar(128) not null unique, time datetime not null,  direction enum('up','down','unkn') not null, channel_index int not null, access enum ('Y','N','I','U') not null default 'U', correction_time datetime default null, correction_user_id int default null)");

                commands.Add("create table color (id int not null primary key, color int not null)");
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 0, colors.StandartColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 2, colors.UserAddColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 3, colors.UserAddRegCarColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 1, colors.RegCarColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 6, colors.DeletedCarColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 4, colors.UncorrectCarColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 5, colors.UnknownCarColor.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 7, colors.PaleVioletRed.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 8, colors.LightGray.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 9, colors.LightCoral.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 10, colors.LightBlue.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 11, colors.LightGreen.ToArgb()));
                commands.Add(String.Format("insert into color values ( {0}, {1} )", 12, colors.LightSlateGray.ToArgb()));
                commands.Add("ALTER TABLE car_rec_param ADD second_flow int not null DEFAULT 0 AFTER rec_interval");

                prevVersion = 23;
            }
            // The version table is emptied and refilled with the final working version, so it
            // always holds one row; for a database already at 23 no step matches and 23 is simply
            // written again.
            commands.Add("TRUNCATE TABLE version_number");
            commands.Add(String.Format("INSERT INTO version_number value({0})", prevVersion));
            InstallLog.AddLog("Создание пользователей, раздача прав");
            // The client, main and SDK accounts are deleted and recreated from scratch on every
            // run. mysql.user is a view on MariaDB, so accounts go through DROP USER / CREATE USER
            // and SET PASSWORD; direct edits to mysql.db only take effect after the FLUSH
            // PRIVILEGES below.
            commands.Add("use mysql");
            // Each account is dropped for both hosts and its rows in mysql.db removed, so the
            // CREATE USER statements below cannot collide with leftovers.
            commands.Add(String.Format("DROP USER IF EXISTS '{0}'@'localhost', '{0}'@'%'", Escape(dbConfig.UserClientName)));
            commands.Add(String.Format("DELETE FROM db WHERE user = '{0}'", Escape(dbConfig.UserClientName)));
            commands.Add(String.Format("DROP USER IF EXISTS '{0}'@'localhost', '{0}'@'%'", Escape(dbConfig.UserName)));
            commands.Add(String.Format("DELETE FROM db WHERE user = '{0}'", Escape(dbConfig.UserName)));
            commands.Add(String.Format("DROP USER IF EXISTS '{0}'@'localhost', '{0}'@'%'", Escape(dbConfig.SdkClientName)));
            commands.Add(String.Format("DELETE FROM db WHERE user = '{0}'", Escape(dbConfig.SdkClientName)));

            // Clears every remaining database-level grant on this database, including those of
            // users other than the three recreated below.
            commands.Add(String.Format("DELETE FROM db WHERE Db = '{0}'", Escape(dbConfig.DatabaseName)));
            string password;
            string root;
            // In demo mode the old root password is used for both the main account and the interim
            // root password; otherwise each has its own configured value.
            if (demoMode)
            {
                password = dbConfig.RootPasswordOld;
                root = dbConfig.RootPasswordOld;
            }
            else
            {
                password = dbConfig.Password;
                root = dbConfig.RootPassword;
            }

            // Each account is created for localhost and for any host with the same password.
            commands.Add(string.Format("CREATE USER '{0}'@'localhost' IDENTIFIED BY '{1}', '{0}'@'%' IDENTIFIED BY '{1}'", Escape(dbConfig.UserName), Escape(password)));
            commands.Add(string.Format("CREATE USER '{0}'@'localhost' IDENTIFIED BY '{1}', '{0}'@'%' IDENTIFIED BY '{1}'", Escape(dbConfig.UserClientName), Escape(dbConfig.UserClientPassword)));
            commands.Add(string.Format("CREATE USER '{0}'@'localhost' IDENTIFIED BY '{1}', '{0}'@'%' IDENTIFIED BY '{1}'", Escape(dbConfig.SdkClientName), Escape(dbConfig.SdkClientDefaultPassword)));
            // This root password is replaced later in the same batch by the new root password, so
            // after a successful run root has the new one.
            commands.Add(string.Format("SET PASSWORD FOR 'root'@'localhost' = PASSWORD('{0}')", Escape(root)));
            // The client account gets select only on this database; the main and SDK accounts
            // below get select, insert, update and delete.
            commands.Add(string.Format("INSERT INTO db (Host,Db,User,Select_priv,Insert_priv,Update_priv,Delete_priv) VALUES ('localhost','{0}','{1}','Y','N','N','N'), ('%','{0}','{1}','Y','N','N','N')", Escape(dbConfig.DatabaseName), Escape(dbConfig.UserClientName)));
            commands.Add(string.Format("INSERT INTO db (Host,Db,User,Select_priv,Insert_priv,Update_priv,Delete_priv) VALUES ('localhost','{0}','{1}','Y','Y','Y','Y'), ('%','{0}','{1}','Y','Y','Y','Y')", Escape(dbConfig.DatabaseName), Escape(dbConfig.UserName)));
            commands.Add(string.Format("INSERT INTO db (Host,Db,User,Select_priv,Insert_priv,Update_priv,Delete_priv) VALUES ('localhost','{0}','{1}','Y','Y','Y','Y'), ('%','{0}','{1}','Y','Y','Y','Y')", Escape(dbConfig.DatabaseName), Escape(dbConfig.SdkClientName)));


            commands.Add("FLUSH PRIVILEGES");

            // These are server-wide global settings that affect every database on the server, and
            // SET GLOBAL does not keep them after a server restart.
            commands.Add("SET GLOBAL max_connect_errors=20");
            commands.Add("SET GLOBAL max_connections=1000");

            commands.Add(String.Format("SET PASSWORD FOR 'root'@'localhost' = PASSWORD('{0}')", Escape(dbConfig.NewRootPassword)));

            // Only writes a log line; it does not change the flow.
            if (prevVersion == dbConfig.DBVersionNumber)
                InstallLog.AddLog("prevVersion == versionNumber");

            if (!commands.Any())
            {
                InstallLog.AddLog("commands == null");

                Log.CloseInstant();

                throw new Exception("Ошибка при составлении последовательности команд: составлен пустой список команд. Возможно, база данных уже установлена и ее версия соответствует версии базы из установочного файла");
            }
            InstallLog.AddLog("Выполнение скрипта\r\n\r\n");
            try
            {
                // The whole list goes to the requester in one call; how far it gets before an
                // error is decided by the requester.
                req.ExecuteCommands(commands);
            }
            catch (Exception ex)
            {
                // The full exception text is logged and the log closed before the exception is
                // rethrown unchanged to the caller.
                InstallLog.AddLog(ex.ToString());
                Log.CloseInstant();
                throw;
            }
            // Runs only after the batch succeeded and only when the 19 to 20 step created
            // car_images; the message warns that the import may take a long time.
            if (importImages)
            {
                MessageBox.Show("Процедура переноса данных может занять продолжительное время. Пожалуйста, подождите");
                ImprotCarImages im = new ImprotCarImages(demoMode);
                im.Start(demoMode);
            }
            // The log is closed on success here, just as it is on the error paths before their
            // throws.
            Log.CloseInstant();
            return true;
        }
    }
}
