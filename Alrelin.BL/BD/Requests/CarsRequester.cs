/*
 * Runs the vehicle-passage queries and clean-ups against the MySQL `driveway_events` table through
 * the Devart client, and joins it with `channels`, `auto_owners` and `groups` where needed. Each
 * search method builds its SQL from time bounds, channel, direction and mask conditions. It reads
 * the rows into a DataTable with Russian display headers and caps the output at 3000 rows, warning
 * by message box or trace, as `HideMode` decides, when the cap is reached. `GetCars` picks a
 * search method from a `RequestFilter` type. The deleter methods remove old events in batches
 * through `AlertDispather`. Every method that calls `GetSqlCommand` closes that command's
 * connection in a finally block.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Alrelin.BL;
using Alrelin.BL.BD;
using Alrelin.BL.Net;
using Devart.Data.MySql;
using Alrelin.AppFramework;
using Microsoft.Win32;
using Alrelin.Extentions.Loging;
using Alrelin.BL.BD.Channels;
using System.Net;

#endregion

namespace Alrelin.BL.BD.Requests
{
	public sealed class CarsRequester : DBRequester
    {
        #region Consts

        /// <summary>
        /// Table names like this one become the `TableName` of the DataTables the search methods
        /// return.
        /// </summary>
        public const string TableUnknCars = "неопознанные автомобили";

        public const string TableWithPersonalDataName = "TableWithPersonalData";

        public const string TableCarsSimple = "автомобили";

        public const string TableCarsOutOfParking = "Отчет \"Вне парковки\"";
        
        public const string TableCarsOutOfParkingWithPersonalData = "Отчет \"Вне парковки\" дополнительный";

        /// <summary>
        /// Placeholder shown in the owner, mark and model cells when the database value is NULL,
        /// for example for unregistered cars from the second union query.
        /// </summary>
        public const string _emptyStr = "-нет-";
         
        //Ограничение на количество выводимых машин
        private const int _carCountLimit = 3000;
        /// <summary>
        /// Query for registered cars only: it inner-joins events with owners by plate and with
        /// groups, so cars without an owner record never appear. The 15 output columns are read by
        /// position in `GetListCarWithPersonalData`: 0 id, 1 plate, 2 owner, 3 model, 4 mark, 5
        /// group, 6 time, 7 direction, 8 channel, 9 access, 10 constant 0, 11 constant 1
        /// (registered flag), 12 speed, 13 correction time, 14 correction user. `{0}` takes extra
        /// conditions that each start with AND.
        /// </summary>
        private const string _s_drivewayPersonsReq1 =
            @"select d.id, d.carno_lost car,
	a.owner, a.model, a.mark, g.name_group,
	d.first_time time, d.car_direction direction, c.channel_name chanel,
	d.access, 0, 1, d.speed, d.correction_time, d.correction_user_id
from driveway_events d, channels c, auto_owners a, groups g
	where
	d.carno_lost = a.carno
	and
	c.id_ch = d.channel_index
	and
	a.group_id = g.id_group
	{0}";

        /// <summary>
        /// Counterpart query for plates missing from `auto_owners`, with the same column positions
        /// so it can be UNIONed with the first one. The owner and group columns are NULL and column
        /// 11 is 0. It has no `groups` table, so a group condition must never be put into its
        /// `{0}`.
        /// </summary>
        private const string _s_drivewayPersonsReq2 =
        @"select  d.id, d.carno_lost,
	null, null, null, null,
	d.first_time, d.car_direction, c.channel_name,
	d.access, 0, 0, d.speed, d.correction_time, d.correction_user_id
from driveway_events d, channels c
	where
	d.carno_lost not in (select carno from auto_owners)
	and
	c.id_ch = d.channel_index
	{0}";

        /// <summary>
        /// Maximum rows handled in one pass of
        /// `DeleteOutdateInformationAndExcludeFromAlertDispatcher`; a full batch makes it report
        /// `more` so the caller runs it again.
        /// </summary>
        private const int outdatedLimit = 300;//for big databade break execute to a lot small break

        #endregion Consts

        #region Properties

        private static bool _hideMode = false;
        /// <summary>
        /// Static and shared by all callers; when true, the row-limit warning goes to Trace instead
        /// of a modal message box.
        /// </summary>
        public static bool HideMode
        {
            get { return _hideMode; }
            set { _hideMode = value; }
        }

        /// <summary>
        /// Called when a result holds exactly `_carCountLimit` rows. Because the check is for
        /// equality, a query that matches exactly 3000 rows also triggers the warning, even though
        /// nothing was cut.
        /// </summary>
        private static void ShowMessageBoxLimit()
        {
            if (_hideMode)
            {
                Trace.WriteLine(String.Format("Слишком большой запрос. Выведено первые {0} строк.", _carCountLimit));
                return;
            }
            MessageBox.Show(null ,String.Format("Выведено первые {0} строк. Пожалуйста, уточните запрос.", _carCountLimit), App.Name, 
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        #endregion Properties
        #region Requesters

        /**
         * Получить список неопознанных автомобилей, формата
         * время, канал а также возможность вывести подробности
         * */
        public static DataTable ExtractUnknCars(DateTime searchStartTime, DateTime searchEndTime, string channelName)
        {
            string time0Str = CreateTimeStrForDb(searchStartTime);
            string time1Str = CreateTimeStrForDb(searchEndTime);

            DataTable matches = new DataTable(TableUnknCars);
            matches.Columns.Add("id", typeof(UInt64));
            matches.Columns.Add("время", typeof(string));
            matches.Columns.Add("имя канала", typeof(string));
            matches.Columns.Add("пользователь", typeof(string));

            // `GetDBRequestString` returns an SQL condition for the channel field, or an empty
            // string when no channel restriction applies; in that case the query is built without
            // a channel clause.
            string channelRequestStr = ChannelParser.GetDBRequestString(channelName, "channel_name");
            string command;
            if (string.IsNullOrEmpty(channelRequestStr))
            {
                // Unrecognised passages are the rows whose plate is the literal "|". Both time
                // bounds are exclusive, and the LIMIT uses the shared row cap.
                command = string.Format("select id, first_time time, channel_name, correction_user_id from driveway_events d, channels c " +
                    "where d.carno_lost = '{0}' " +
                    "AND d.channel_index = c.id_ch " +
                    "and d.first_time > {1} " +
                    "AND d.first_time < {2} limit {3}", "|", time0Str, time1Str, _carCountLimit);
            }
            else
            {
                string chStr = String.Format("{0}", channelRequestStr);
                command = string.Format("select id, first_time, channel_name, correction_user_id from driveway_events d, channels c " +
                    "where d.carno_lost = '{0}' " +
                    "AND {1} " +
                    "and d.channel_index = c.id_ch " +
                    "and d.first_time > {2} " +
                    "AND d.first_time < {3} limit {4}", "|", chStr, time0Str, time1Str, _carCountLimit);
            }

            MySqlCommand req = GetSqlCommand();
            req.CommandText = command;
            try
            {
                MySqlDataReader dr = req.ExecuteReader();
                while (dr.Read())
                {
                    // The channel name is passed through `DecodeString`. The user cell stays null
                    // when `correction_user_id` is NULL; otherwise the id is turned into a name
                    // through `UserRequester`.
                    matches.Rows.Add(dr.GetUInt64(0), dr.GetDateTime(1).ToString(),
                      DecodeString(dr.GetString(2)), dr.IsDBNull(3) ? null : UserRequester.GetUserName(dr.GetInt32(3)));
                }
                if(matches.Rows.Count == _carCountLimit)
                {
                    ShowMessageBoxLimit();
                }
                dr.Close();
            }
            finally
            {
                req.Connection.Close();
            }
            return matches;
        }

        /// <summary>
        /// Returns `DateTime.MinValue` when no event has this id, so callers can tell "not found"
        /// apart from a real time.
        /// </summary>
        public static DateTime GetLostTime(UInt64 carId)
        {
            DateTime lostTime = DateTime.MinValue;
            MySqlCommand cmd = DBRequester.GetSqlCommand();
            try
            {
                cmd.CommandText = string.Format("select lost_time from driveway_events where id = {0}", carId);
                MySqlDataReader reader = cmd.ExecuteReader();
                try
                {
                    if (reader.Read())
                    {
                        lostTime = reader.GetDateTime(0);
                    }
                }
                finally
                {
                    reader.Close();

                }
            }
            finally
            {
                cmd.Connection.Close();
            }
            return lostTime;
        }
        /// <summary>
        /// Returns -1 when the id is not found, which cannot be a valid channel index for the
        /// caller.
        /// </summary>
        public static int GetChannelIndex(UInt64 id)
        {

            MySqlCommand cmd = DBRequester.GetSqlCommand();
            int channelIndex = -1;//incorrect
            try
            {
                cmd.CommandText = string.Format("select channel_index from driveway_events where id = {0}", id);
                MySqlDataReader reader = cmd.ExecuteReader();
                try
                {
                    if (reader.Read())
                    {
                        channelIndex = reader.GetInt32(0);
                    }
                }
                finally
                {
                    reader.Close();
                }
            }
            finally
            {
                cmd.Connection.Close();
            }

            return channelIndex;
        }
        /// <summary>
        /// Converts the stored direction text with `DataBaseConverter`; it returns 0 both when the
        /// id is missing and for whatever 0 means in that conversion.
        /// </summary>
        public static int GetDirection(UInt64 id)
        {
            MySqlCommand cmd = DBRequester.GetSqlCommand();
            int direction = 0;
            try
            {
                cmd.CommandText = string.Format("select car_direction from driveway_events where id = {0}", id);
                MySqlDataReader reader = cmd.ExecuteReader();
                try
                {
                    if (reader.Read())
                    {
                        direction = DataBaseConverter.DBStringToDirection(reader.GetString(0));
                    }
                }
                finally
                {
                    reader.Close();
                }
            }
            finally
            {
                cmd.Connection.Close();
            }

            return direction;
        }
        
        /**
         * Получить список автомобилей с заданными параметрами, формата
         * время, канал, доступ при проезде 
         * */
        public static DataTable GetListCarWithPersonalData(ref RequestFilter filter)
        {
            DataTable matches;
            // Starts at the 10 columns that are always present (5 leading, 5 trailing). Each
            // optional column whose filter field is non-null adds one, so `row` below has exactly
            // as many cells as the table has columns.
            int columnCount = 10;
            matches = new DataTable(TableWithPersonalDataName);
            matches.Columns.Add("id", typeof(ulong));
            matches.Columns.Add("Номер", typeof(string));
            matches.Columns.Add("Время", typeof(string));
            matches.Columns.Add("Канал", typeof(string));
            matches.Columns.Add("Доступ", typeof(string));
            // A filter field that is non-null, even "__any__", only turns on the display column.
            // Only a concrete value other than "__any__" also adds a WHERE condition further down.
            if (filter.ownerName != null)
            {
                matches.Columns.Add("Владелец", typeof(string));
                columnCount++;
            }
            if (filter.division != null)
            {
                matches.Columns.Add("Группа", typeof(string));
                columnCount++;
            }
            if (filter.mark != null)
            {
                matches.Columns.Add("Марка", typeof(string));
                columnCount++;
            }
            if (filter.model != null)
            {
                matches.Columns.Add("Модель", typeof(string));
                columnCount++;
            }
            matches.Columns.Add("Направление", typeof(string));
            matches.Columns.Add("Регистрация", typeof(bool));
            matches.Columns.Add("Скорость", typeof(int));
            matches.Columns.Add("Время коррекции", typeof(string));
            matches.Columns.Add("Пользователь", typeof(string));

            String command;

            // Stays true while no owner, mark, model or concrete group (other than
            // "default_policy") is asked for. In that case cars without an owner record may also
            // match, so the union of both queries is used.
            bool only_free = true; //Условие на вывод всех бесхозных автомобилей (для одного запроса УНИОННОГО)

            StringBuilder builder = new StringBuilder();

            string time0Str = CreateTimeStrForDb(filter.time_0);
            string time1Str = CreateTimeStrForDb(filter.time_k);

            // Every fragment added to the builder starts with AND, so it can follow the fixed
            // WHERE conditions of either query template.
            builder.Append(string.Format("AND d.first_time > {0} AND d.first_time < {1}", time0Str, time1Str));

            
            // The converted mask is bound as the `mask` parameter further down, not pasted into
            // the SQL; an empty result means no plate condition.
            string ss = StrToDataBaseStr(filter.FullMask);
            if (!string.IsNullOrEmpty(ss))
            {
                builder.Append("AND d.carno_lost LIKE :mask ");                
            }
            // Direction 0 means 'up' and 1 means 'down'; any other value, for example -1, adds no
            // direction condition.
            switch (filter.direction)
            {
                case 0: builder.Append("AND d.car_direction = 'up' "); break;
                case 1: builder.Append("AND d.car_direction = 'down' "); break;
            }
            string channelRequestStr = ChannelParser.GetDBRequestString(filter.channel,"c.channel_name");
            if (!string.IsNullOrEmpty(channelRequestStr))
            {
                builder.Append(string.Format("AND {0} ", channelRequestStr)); 
            }
            // Each concrete owner, mark or model value clears `only_free` and adds a named
            // placeholder. The value itself is bound later under the same condition, so every
            // placeholder gets a parameter.
            if (filter.ownerName != null && filter.ownerName != "__any__")
            {
                only_free = false;
                builder.Append("AND a.owner = :ownerName "); 
            }
            // A concrete group value other than "default_policy" also limits the search to
            // registered cars. The group condition itself is appended later in each branch,
            // because it must stay out of the unregistered-car query.
            if (filter.division != null && filter.division != "__any__" && 
                filter.division != "default_policy")
            {
                only_free = false;             
            }
            if (filter.mark != null && filter.mark != "__any__")
            {
                only_free = false;               
                builder.Append("AND a.model = :mark ");                 
            }
            if (filter.model != null && filter.model != "__any__")
            {
                only_free = false;                
                builder.Append("AND a.mark = :model "); 
            }

            if (only_free)
            {
                // The second query is formatted before the group condition is appended, since its
                // FROM has no `g` table. With division "default_policy", the union then returns
                // registered cars in that group plus all unregistered cars.
                string secondQuery = string.Format(_s_drivewayPersonsReq2, builder);
                if (filter.division != null &&
                    filter.division != "__any__")
                {
                    builder.Append("AND g.name_group = :division ");
                }
                string firstQuery = string.Format(_s_drivewayPersonsReq1, builder);
                // The union is sorted by the `time` alias of the first query and capped once on
                // the combined result. For example, 2500 registered and 900 unregistered matches
                // give the 3000 earliest passages.
                command = string.Format("select * from ({0} union {1}) t order by time limit {2}", firstQuery, secondQuery, _carCountLimit);
           }
            else
            {
                if (filter.division != null &&
                    filter.division != "__any__")
                {
                    builder.Append("AND g.name_group = :division ");
                }
                // In this branch there is no union, so the row cap is added straight to the end of
                // the condition list.
                builder.Append(string.Format(" limit {0}", _carCountLimit));
                command = string.Format(_s_drivewayPersonsReq1, builder);
            }

            MySqlCommand cmd;
            MySqlDataReader dr;
            cmd = GetSqlCommand();
            cmd.CommandText = command;
            // Parameters are added under the same tests that added their placeholders; a parameter
            // without a placeholder, or the other way round, would make the command fail.
            if (!string.IsNullOrEmpty(ss))
            {
                cmd.Parameters.AddWithValue("mask", ss);
            }
            if (filter.ownerName != null && filter.ownerName != "__any__")
            {
                cmd.Parameters.AddWithValue("ownerName", filter.ownerName);
            }
            if (filter.mark != null && filter.mark != "__any__")
            {
                cmd.Parameters.AddWithValue("mark", filter.mark);
            }
            if (filter.model != null && filter.model != "__any__")
            {
                cmd.Parameters.AddWithValue("model", filter.model);
            }
            if (filter.division != null && filter.division != "__any__")
            {
                cmd.Parameters.AddWithValue("division", filter.division);
            }
            try
            {
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // Cells 0–4 are fixed, so optional columns start at index 5 and `i` moves on
                    // only for the columns that were created. For example, with owner and mark
                    // set, owner goes to 5, mark to 6, and direction to speed follow at 7–9.
                    int i = 5;
                    object[] row = new Object[columnCount];
                    row[0] = dr.GetUInt64(0);
                    // The literal plate "|" is shown as "неопознан"; any other plate is converted
                    // back for display with `DataBaseStrToStr`.
                    row[1] = dr.GetString(1) == "|" ? "неопознан" :
                     DataBaseStrToStr(dr.GetString(1));
                    row[2] = dr.GetDateTime(6).ToString();
                    row[3] = DecodeString(dr.GetString(8));
                    row[4] = dr.GetString(9);
                    if (filter.ownerName != null)
                    {
                        if (dr.IsDBNull(2))
                        {
                            row[i] = CarsRequester._emptyStr;
                        }
                        else
                        {
                            row[i] = DecodeString(dr.GetString(2));
                        }
                        i++;
                    }
                    if (filter.division != null)
                    {
                        // A NULL group (an unregistered car) and the stored "default_policy" group
                        // are both shown as the default-policy label.
                        if (dr.IsDBNull(5) || dr.GetString(5) == "default_policy")
                        {
                            row[i] = "[политика по умолчанию]";
                        }
                        else
                        {
                            row[i] = DecodeString(dr.GetString(5));
                        }
                        i++;
                    }
                    if (filter.mark != null)
                    {
                        if (dr.IsDBNull(3))
                        {
                            row[i] = CarsRequester._emptyStr;
                        }
                        else
                        {
                            row[i] = DecodeString(dr.GetString(3));
                        }
                        i++;
                    }
                    if (filter.model != null)
                    {
                        if (dr.IsDBNull(4))
                        {
                            row[i] = CarsRequester._emptyStr;
                        }
                        else
                        {
                            row[i] = DecodeString(dr.GetString(4));
                        }
                        i++;
                    }
                    row[i] = DataBaseConverter.DBStringToRusDirection(dr.GetString(7));
                    i++;
                    // Column 11 is the constant 1 or 0 from the query templates, so "Регистрация"
                    // is true exactly for rows from the owner-joined query.
                    row[i] = (dr.GetUInt32(11) != 0);
                    i++;
                    row[i] = dr.GetInt32(12);
                    i++;
                    // Null correction fields stay null in the table; a correction user id is
                    // turned into a name through `UserRequester`.
                    row[i] = dr.IsDBNull(13) ? null : dr.GetString(13);
                    i++;
                    row[i] = dr.IsDBNull(14) ? null : UserRequester.GetUserName(dr.GetInt32(14));
                    matches.Rows.Add(row);

                }
                if (matches.Rows.Count == _carCountLimit)
                {
                    ShowMessageBoxLimit();
                }
                dr.Close();
            }
            finally
            {
                cmd.Connection.Close();
            }
            return matches;
        }
        /**
         * Получить из базы данные об автомобилях 
         * формата номер, время
         * mask - Может содержать знаки '.' - любой знак, '*' - любое количество любых знаков 
         * */
        public static DataTable GetListLostCar(DateTime searchStartTime, DateTime searchEndTime, 
            string mask, string channelName, int direction)
        {
            DataTable matches = new DataTable(CarsRequester.TableCarsSimple);
            matches.Columns.Add("id", typeof(ulong));
            matches.Columns.Add("номер", typeof(string));
            matches.Columns.Add("время", typeof(string));
            matches.Columns.Add("имя канала", typeof(string));
            matches.Columns.Add("доступ во время проезда", typeof(string));
            matches.Columns.Add("направление", typeof(string));
            matches.Columns.Add("регистрация", typeof(bool));
            matches.Columns.Add("скорость", typeof(int));
            matches.Columns.Add("время коррекции", typeof(string));
            matches.Columns.Add("пользователь", typeof(string));

            string time0Str = CreateTimeStrForDb(searchStartTime);
            string time1Str = CreateTimeStrForDb(searchEndTime);

            // Like the other searches, the converted mask is bound as a parameter; an empty result
            // after conversion drops the plate condition entirely.
            mask = StrToDataBaseStr(mask);
            string maskStr;
            if (!string.IsNullOrEmpty(mask))
            {
                maskStr = "AND carno_lost LIKE :mask";
            }
            else
            {
                maskStr = "";
            }

            string directionQStr;
            switch (direction)
            {
                case 0:
                    directionQStr = "AND car_direction = 'up'";
                    break;
                case 1:
                    directionQStr = "AND car_direction = 'down'";
                    break;
                default:
                    directionQStr = "";
                    break;
            }

            string channelRequestStr = ChannelParser.GetDBRequestString(channelName,"channel_name");
            string channelNameStr;
            if (!string.IsNullOrEmpty(channelRequestStr))
            {
                channelNameStr = string.Format("AND {0}", channelRequestStr);
            }
            else
            {
                channelNameStr = "";
            }

            MySqlCommand cmd = DBRequester.GetSqlCommand();
            // Unlike `GetListCarWithPersonalData`, this query does not join owners. The scalar
            // subquery returns the owner record id for the plate, or 0 through IFNULL, which
            // becomes the registration flag in column 6. Results are ordered by time before the
            // row cap is applied.
            cmd.CommandText = string.Format(
                "SELECT id, carno_lost, first_time, car_direction, channel_name, access, IFNULL( (select id from auto_owners where carno = carno_lost), 0), speed, correction_time, correction_user_id " +
                "FROM driveway_events d, channels c " +
                "WHERE d.channel_index = c.id_ch " +
                "AND first_time > {0} " +
                "AND first_time < {1} " +
                "{2} " +
                "{3} " +
                "{4} " +
                "ORDER BY first_time LIMIT {5}",
                time0Str, time1Str, directionQStr, channelNameStr, maskStr, _carCountLimit);
            if (!string.IsNullOrEmpty(mask))
            {
                cmd.Parameters.AddWithValue("mask", mask);
            }


            try
            {
                MySqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // Cell order follows the table's columns, not the select order: direction
                    // (select column 3) goes after access (select column 5).
                    matches.Rows.Add(dr.GetUInt64(0),  dr.GetString(1) == "|" ? "неопознан" :
                     DataBaseStrToStr(dr.GetString(1)), dr.GetDateTime(2).ToString(), DecodeString(dr.GetString(4)),
                     dr.GetString(5), DataBaseConverter.DBStringToRusDirection(dr.GetString(3)), dr.GetInt32(6) != 0, dr.GetInt32(7),
                     dr.IsDBNull(8) ? null : dr.GetString(8), dr.IsDBNull(9) ? null : UserRequester.GetUserName(dr.GetInt32(9)));
                }
                if (matches.Rows.Count == _carCountLimit)
                {
                    ShowMessageBoxLimit();
                }
                dr.Close();
            }
            catch (System.Exception er)
            {
                Log.AddLog(er);
            }
            finally
            {
                cmd.Connection.Close();
            }           
            return matches;
        }

        #endregion Requesters
        #region Deleters
        /**
        * Удалить автомобили, которые были зафиксированы раньше указанного времени
        * и добавить номера, до удаления, в базу АвтоПатруля, если есть хоть один
        * незарегистрированный. Все действия с автомобилями выполняются в рамках
        * одной транзакции
        * */
        internal static void DeleteOutdateInformationAndExcludeFromAlertDispatcher(DateTime lastAllowedTime, out bool more, bool needCleanMainTable)
        {
            string time = CreateTimeStrForDb(lastAllowedTime);
            MySqlCommand cmd = GetSqlCommand();
            ulong minId = 0;
            int count = 0;
            if (needCleanMainTable)
            {
                // Takes at most `outdatedLimit` (300) events whose `lost_time` is older than the
                // cutoff. The query has no ORDER BY, so the order of the batch is whatever the
                // server returns.
                cmd.CommandText = String.Format("select id, lost_time from driveway_events where lost_time < {0} limit {1}", time, outdatedLimit);
            }
            else
            {
                ulong notCleaned = DCRServerOptions.LargestIdWithoutImage; //LargestIdWithoutImage can be change inside - don't pick it out
                // When the main table is not being cleaned, only ids above the stored
                // `LargestIdWithoutImage` are considered, so events already handled in earlier
                // passes are skipped.
                cmd.CommandText = String.Format("select id, lost_time from driveway_events where id > {2} and lost_time < {0} limit {1}",
                                                time, outdatedLimit, notCleaned);
            }
            try
            {
                MySqlDataReader dr = cmd.ExecuteReader();

                try
                {
                    while (dr.Read())
                    {
                        // Each event is removed through `AlertDispather.DeleteCarFromDB` and not
                        // by a direct DELETE here. `minId` ends up holding the id of the last row
                        // read, not necessarily the largest one.
                        minId = dr.GetUInt64(0);
                        DateTime outdatedCarTime = dr.GetDateTime(1);
                        AlertDispather.Instance.DeleteCarFromDB(minId, outdatedCarTime, needCleanMainTable);
                        count++;
                    }
                    // The stored watermark moves only when at least one row was read in this pass
                    // and the main table is not being cleaned; an empty batch leaves it as it was.
                    if (minId != 0 && needCleanMainTable == false)
                    {
                        DCRServerOptions.LargestIdWithoutImage = minId;
                    }
                    // A full batch (count equals 300) sets `more` to true so the caller repeats. A
                    // batch of 0–299 rows ends the loop, even if rows were still being added
                    // meanwhile.
                    more = (outdatedLimit == count);
                }
                finally
                {
                    dr.Close();
                }
            }
            finally
            {
                cmd.Connection.Close();
            }
        }
        /// <summary>
        /// delete next id, using lock id order
        /// </summary>
        /// <param name="minId">start value</param>
        /// <param name="needCleanMainTabe">deleteion from main or extended table</param>
        internal static void DeleteTheMostOldIIdAndExcludeFromAlertDispatcher(ref ulong minId, bool needCleanMainTabe)
        {
            MySqlCommand cmd = GetSqlCommand();

            //более медленный метод, учитывая то, что внутри цикла будут одни и те же действия
            //дополнительная проверка не помешает, но метод может немного блокироваться
            cmd.CommandText = String.Format("select id, lost_time from driveway_events where id > {0} order by id limit 1", minId);
            // Finds the event with the smallest id greater than `minId` and deletes it through
            // `AlertDispather`. The caller passes 0 first, then the id written back each time, so
            // repeated calls walk the table in ascending id order.
            try
            {
                MySqlDataReader dr = cmd.ExecuteReader();
                try
                {
                    if (dr.Read())
                    {
                        ulong outdatedCarId = dr.GetUInt64(0);
                        DateTime outdatedCarTime = dr.GetDateTime(1);
                        AlertDispather.Instance.DeleteCarFromDB(outdatedCarId, outdatedCarTime, needCleanMainTabe);
                        // Writing the id back through `ref` is what lets the next call move past
                        // this row, even if its deletion left the row in place.
                        minId = outdatedCarId;
                    }
                    else
                    {
                        // An empty remainder ends the walk with an exception, which the caller has
                        // to catch or treat as the stop signal.
                        throw new Exception("В базе данных нет записей");
                    }
                }
                finally
                {
                    dr.Close();
                }
            }
            finally
            {
                cmd.Connection.Close();
            }
        }
        /// <summary>
        /// удаляет информацию о автомобиле, для удаления записи в cars используется
        /// триггер, который должен вызываться из следующего запроса
        /// </summary>
        public static void DeleteDrivewayEventsInformation(DateTime lastAllowedTime)
        {
            string time = CreateTimeStrForDb(lastAllowedTime);

            // The count is taken with a separate query first; it is used only for the log lines
            // and to skip the DELETE when nothing is older than the cutoff.
            int count = GetCountEvents(time);
            Log.AddString(String.Format("Попытка удаления старых событий в бд. Время {0}", time));
            Log.AddString(String.Format("Будет удалено {0} событий", count));
            if (count > 0)
            {
                // The cutoff here is compared with `first_time`, while the batch deleter above
                // compares `lost_time`.
                ExecuteNonQueryCommand(String.Format("DELETE FROM driveway_events WHERE first_time < {0}", time));
            }
        }
        /// <summary>
        /// Counts by reading every matching id on the client side. Any error at any level is
        /// logged, and the number counted so far is returned, possibly 0, which makes
        /// `DeleteDrivewayEventsInformation` skip its DELETE.
        /// </summary>
        private static int GetCountEvents(string time)
        {
            int count = 0;
            try
            {
                MySqlCommand cmd = DBRequester.GetSqlCommand();
                try
                {
                    cmd.CommandText = String.Format("SELECT id FROM driveway_events WHERE first_time < {0}", time);
                    MySqlDataReader dataReader = cmd.ExecuteReader();
                    try
                    {
                        while (dataReader.Read())
                        {
                            count++;
                        }
                    }
                    catch (System.Exception er)
                    {
                        Log.AddLog(er);
                    }
                    finally
                    {
                        dataReader.Close();
                    }
                }
                catch (System.Exception er)
                {
                    Log.AddLog(er);
                }
                finally
                {
                    cmd.Connection.Close();
                }
            }
            catch (System.Exception er)
            {
                Log.AddLog(er);
            }
            return count;
        }
        #endregion Deleters 
        /// <summary>
        /// Returns the latest or earliest `first_time` in the table. Any failure, including the
        /// explicit exception when no row comes back, makes it return `DateTime.Now`, so callers
        /// never get an exception or an empty value.
        /// </summary>
        public static DateTime MinMaxTime(bool needMax)
        {
            try
            {
                DateTime result;
                MySqlCommand cmd = DBRequester.GetSqlCommand();
                try
                {
                    if (needMax)
                    {
                        cmd.CommandText = "select max(first_time) from driveway_events";
                    }
                    else
                    {
                        cmd.CommandText = "select min(first_time) from driveway_events";
                    }
                    MySqlDataReader reader = cmd.ExecuteReader();
                    try
                    {
                        if (reader.Read())
                        {
                            result = reader.GetDateTime(0);
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
                finally
                {
                    cmd.Connection.Close();
                }
                return result;
            }
            catch
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Fills a new description from one event joined with its channel. When no row matches, the
        /// default object comes back without `carId` being set.
        /// </summary>
        public static CarDescription GetOneCar(UInt64 carId)
        {
            CarDescription result = new CarDescription();

            MySqlCommand cmd = DBRequester.GetSqlCommand();
            cmd.CommandText = string.Format("select carno_lost car, first_time time, car_direction direction, channel_name channel, access, rec_weight, speed, d.channel_index " +
                "from driveway_events d, channels c " +
                "where d.channel_index = c.id_ch and d.id = {0}", carId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader();
                try
                {
                    if (reader.Read())
                    {
                        result.carId = carId;
                        result.carNo = CarsRequester.DataBaseStrToStr(reader.GetString(0));
                        result.time = reader.GetDateTime(1);
                        result.channelName = reader.GetString(3);
                        // Direction text is mapped as 'up' to -1, 'down' to 1, and anything else
                        // to 0. This is a different scale from the 0/1 direction codes used by the
                        // search filters.
                        switch (reader.GetString(2))
                        {
                            case "up":
                                result.carDirection = -1;
                                break;
                            case "down":
                                result.carDirection = 1;
                                break;
                            default:
                                result.carDirection = 0;
                                break;
                        }
                        switch (reader.GetString(4))
                        {
                            case "Y":
                                result.access = Access.ДоступРазрешен;
                                break;
                            case "N":
                                result.access = Access.ДоступЗапрещен;
                                break;
                            case "I":
                                result.access = Access.ИгнорироватьАвтомобиль;
                                break;
                            default:
                                result.access = Access.Неизвестно;
                                break;
                        }

                        result.recognitionWeight = reader.GetInt32(5);
                        result.speed = reader.GetInt32(6);
                        result.channelIndex = reader.GetInt32(7);

                        // Cars the description reports as unidentified get a fixed label; for the
                        // others, owner details are looked up by the event id through
                        // `DriveEventsRequester`.
                        if (result.IsUnidentified)
                        {
                            result.carInfo = "Неопознаный автомобиль";
                        }
                        else
                        {
                            result.carInfo = DriveEventsRequester.GetCarInfoByDriveId(result.carId);
                        }
                    }
                }
                finally
                {
                    reader.Close();
                }

            }
            finally
            {
                cmd.Connection.Close();
            }
            return result;
        }
        /// <summary>
        /// An instance method, unlike the rest of the class. With `withImage` set, it first asks
        /// the network `Client` for a description with images for the given endpoint, then
        /// overwrites the database fields on top of whatever came back.
        /// </summary>
        public CarDescription GetOneCarFomNet(UInt64 carId, bool withImage, bool needConnectException,  IPEndPoint serviceEndPoint)
        {
            CarDescription result = null;
            if(withImage)
            {
                Client client = new Client();
                result = client.GetImages1(carId, needConnectException, serviceEndPoint);                               
            } 
            // Without images, or when the client returns null, a blank description is used so the
            // database fields can still be filled in.
            if (result == null)
            {
                result = new CarDescription();
            }

            // `carId` is set before the query, so even when the query finds no row or fails, the
            // returned object carries the requested id.
            result.carId = carId;
            
            MySqlCommand cmd = DBRequester.GetSqlCommand();
            cmd.CommandText = "SELECT carno_lost, first_time, car_direction, channel_name, access, rec_weight, speed, c.channel_index FROM driveway_events d, channels c " +
                string.Format("WHERE d.channel_index = c.id_ch AND d.id = {0}", carId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader();
                try
                {

                    if (reader.Read())
                    {

                        result.carNo = CarsRequester.DataBaseStrToStr(reader.GetString(0));
                        result.time = reader.GetDateTime(1);
                        result.channelName = reader.GetString(3);
                        switch (reader.GetString(2))
                        {
                            case "up":
                                result.carDirection = -1;
                                break;
                            case "down":
                                result.carDirection = 1;
                                break;
                            default:
                                result.carDirection = 0;
                                break;
                        }
                        switch (reader.GetString(4))
                        {
                            case "Y":
                                result.access = Access.ДоступРазрешен;
                                break;
                            case "N":
                                result.access = Access.ДоступЗапрещен;
                                break;
                            case "I":
                                result.access = Access.ИгнорироватьАвтомобиль;
                                break;
                            default:
                                result.access = Access.Неизвестно;
                                break;
                        }

                        result.recognitionWeight = reader.GetInt32(5);
                        result.speed = reader.GetInt32(6);
                        result.channelIndex = reader.GetInt32(7);

                        if (result.IsUnidentified)
                        {
                            result.carInfo = "Неопознаный автомобиль";
                        }
                        else
                        {
                            result.carInfo = DriveEventsRequester.GetCarInfoByDriveId(result.carId);
                        }

                    }
                }
                finally
                {
                    reader.Close();
                }
            }
            catch(Exception er)
            {
                // Database errors are logged and swallowed; the caller gets the description with
                // only the fields set before the failure.
                Log.Add(er);
            }
            finally
            {
                cmd.Connection.Close();         
            }
            return result;
        }
        /// <summary>
        /// Sends the filter to the search method for its type; an unlisted type raises an
        /// exception, not an empty table.
        /// </summary>
        public static DataTable GetCars(ref RequestFilter ft)
        {
            DataTable result;
            switch (ft.filterType)
            {
                case RequestFilter.FilterType.UnknCar:
                    result = CarsRequester.ExtractUnknCars(ft.time_0, ft.time_k, ft.channel);
                    break;
                case RequestFilter.FilterType.CarByMask:
                    result = CarsRequester.GetListLostCar(ft.time_0, ft.time_k, ft.FullMask, ft.channel, ft.direction);
                    break;
                case RequestFilter.FilterType.Uncorrect:
                    // The "Uncorrect" search reuses the mask search with a fixed mask and
                    // direction -1, which adds no direction condition.
                    result = CarsRequester.GetListLostCar(ft.time_0, ft.time_k, "%*%", ft.channel, -1);
                    break;
                case RequestFilter.FilterType.CarByOwner:
                    result = CarsRequester.GetListCarWithPersonalData(ref ft);
                    break;
                case RequestFilter.FilterType.Parking:
                    result = ParkingRequester.GetParkingList(ref ft);
                    break;
                default:
                    throw new Exception("unknown filterType");

            }
            return result;
        }
        /// <summary>
        /// Returns the largest event id, or 0 when no row is read or any error occurs, so 0 also
        /// stands for "unknown".
        /// </summary>
        public static UInt64 MaxId()
        {
            UInt64 result;
            MySqlCommand cmd = DBRequester.GetSqlCommand();
            cmd.CommandText = "select max(id) from driveway_events";
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader();

                if (reader.Read())
                {
                    result = reader.GetUInt64(0);
                }
                else
                {
                    result = 0;
                }
                reader.Close();
            }
            catch
            {
                result = 0;
            }
            finally
            {
                cmd.Connection.Close();
            }
            return result;
        }
    }//public sealed class CarsRequester
}
