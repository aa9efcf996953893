/*
 * Reads and writes rows of the driveway_events table, where each row is one vehicle passage with
 * its number, times, channel, direction, speed and alert flag. Saving goes through
 * SaveToDatabaseEx, which uses one shared command to look for a nearby duplicate, insert the row,
 * and then drop neighbouring unrecognised rows once a recognised number is stored. The correction
 * methods rewrite the number and stamp the current time and user. The alert methods list rows
 * flagged 'Y' per channel and reset them to 'N'. Most methods take a command per call and close
 * its connection in a finally block.
 */
using System;
using System.Collections;
using System.Text;
using Devart.Data.MySql;
using System.Data;
using System.Windows.Forms;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.Extentions.Loging;
using Alrelin.AppFramework;
using Alrelin.BL;
using Alrelin.BL.BD.Channels;

namespace Alrelin.BL.BD.Requests
{
    /// <summary>
    /// Stateless holder of static queries; every member works on the connection of a command taken
    /// from DBRequester.GetSqlCommand or passed in by the caller.
    /// </summary>
    public class DriveEventsRequester : DBRequester
    {
        /// <summary>
        /// Unknown marks a row whose carno_lost holds the '|' marker (see GetEvents); Normal is any
        /// other stored number.
        /// </summary>
        public enum State { Normal = 0, Unknown = 1 };
        /// <summary>
        /// One passage as shown to readers: when it happened, whether its number was recognised,
        /// and the number itself. GetEvents and the CarDescription constructor both leave
        /// description null for Unknown.
        /// </summary>
        public class Event
        {
            public DateTime time;
            public State state;
            public string description;

            public Event(DateTime time, State state, string description)
            {
                this.time = time;
                this.state = state;
                this.description = description;
            }


            public bool Unknown
            {
                get
                {
                    return state == State.Unknown;
                }
            }

            /// <summary>
            /// An unidentified description becomes Unknown with a null description; otherwise the
            /// Event is Normal and carries carNo. Nothing in dsc is changed here.
            /// </summary>
            public Event(ref CarDescription dsc)
            {
                time = dsc.time;
                state = dsc.IsUnidentified == true ? State.Unknown : State.Normal;
                description = dsc.IsUnidentified == true ? null : dsc.carNo;


            }
        }
        private const string TEXT_COLUMN_NAME_CHANNEL_INDEX = "channel_index";
        /// <summary>
        /// Column passed to CreateRequestSimilarNumbers in Exist when looking for an earlier
        /// passage with a similar number.
        /// </summary>
        private const string TEXT_COLUMN_NAME_CARNO = "carno_lost";
        private const string CHANNEL_NAME = "channel_index";
        private const string APP_KEY = "app_key";




        /// <summary>
        /// Получить рагистрационную информацию по id машины
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetCarInfoByDriveId(UInt64 id)
        {
            MySqlCommand command = DBRequester.GetSqlCommand();
            try
            {
                // Three nested lookups: the event id gives carno_lost, that number gives group_id
                // in auto_owners, and that gives info in groups. Any broken link yields no row.
                command.CommandText = string.Format(
                    "select info from groups where id_group = ( " +
                     "select group_id from auto_owners where carno = " +
                       "( select carno_lost from driveway_events " +
                         "where id = {0})" +
                    ")",
                    id);

                MySqlDataReader reader = command.ExecuteReader();

                try
                {
                    if (reader.Read() == true)
                    {
                        return DecodeString(reader.GetString(0));
                    }
                    else
                    {
                        // No owner group (unknown number, no owner, or no such event) falls back
                        // to the default policy's information text instead of null.
                        return BL.BD.DBCache.DefaultPolicyDscr.Information;
                    }
                }
                finally
                {
                    reader.Close();
                }
            }
            finally
            {
                // The connection is closed whatever happens, but exceptions are not caught and
                // reach the caller.
                command.Connection.Close();
            }
            
        }

        /// <summary>
        /// Метод реализует процедуру выбора записей из таблицы driveway_events по идентификатору(WHERE id = {0}) с дальнейшим
        /// извлечением значения в колонке с названием TEXT_COLUMN_NAME_CHANNEL_INDEX. Возвращает извлеченное из столбца значение.
        /// </summary>
        /// <param name="id">Уникальный идентификатор записи в таблице driveway_events</param>
        /// <returns></returns>
        public static int GetChannelIdByDriveId(UInt64 id)
        {
            MySqlCommand command = DBRequester.GetSqlCommand();
            int channel = -1;
            try
            {
                // channel_index holds the id that ChannelsRequester.GetChannelId returned at save
                // time, not the device channel index from CarDescription.
                command.CommandText = string.Format("SELECT {0} FROM driveway_events WHERE id = {1}", TEXT_COLUMN_NAME_CHANNEL_INDEX, id);
                MySqlDataReader reader = command.ExecuteReader();
                try
                {
                    reader.Read();
                    channel = reader.GetInt32(0);
                }
                finally
                {
                    reader.Close();
                }
            }
            finally
            {
                command.Connection.Close();
            }
            return channel;
          }


        /// <summary>
        /// Обновить номер 
        /// direction - направление (вход/выход) -1,0,1
        /// </summary>
        /// <param name="id"></param>
        /// <param name="newCarno"></param>
        /// <param name="direction"></param>
        public static void UpdateCarNo(UInt64 id, string newCarno, int direction)
        {
            // This is the common shape of the manual corrections. The number is escaped with
            // StrToDataBaseStr, correction_time becomes now and correction_user_id becomes the
            // logged-in user. alert is set to 'N', so a corrected row drops out of GetAlert
            // results.
            string correctionTime = DBRequester.CreateTimeStrForDb(DateTime.Now);
            // direction is mapped to its column value by DataBaseConverter; the summary lists -1,
            // 0 and 1 as the accepted inputs.
            string carDirection = DataBaseConverter.DirectionToDBString(direction);
            string oldCar = GetNo(id);
            DBRequester.ExecuteNonQueryCommand("UPDATE driveway_events SET carno_lost = '" + DBRequester.StrToDataBaseStr(newCarno) + "', correction_time = " + correctionTime + ", "
                + "correction_user_id = " + AuthUserHelper.Instance.UserRights.ID + ", alert = '" + "N" +"', "
                + "car_direction = '" + carDirection + "' WHERE id = " + id);
        }

        /// <summary>
        /// Same correction as the three-argument overload, but car_direction is left unchanged.
        /// </summary>
        public static void UpdateCarNo(UInt64 id, string newCarno)
        {
            string correctionTime = DBRequester.CreateTimeStrForDb(DateTime.Now);
            string oldCar = GetNo(id);
            DBRequester.ExecuteNonQueryCommand("UPDATE driveway_events SET carno_lost = '" + DBRequester.StrToDataBaseStr(newCarno) + "', correction_time = " + correctionTime + ", "
                + "correction_user_id = " + AuthUserHelper.Instance.UserRights.ID + ", alert = '" + "N" + "' WHERE id = " + id);
        }

        /// <summary>
        /// Reads carno_lost of one row and converts it with DataBaseStrToStr, the same conversion
        /// GetEvents applies when reading numbers back.
        /// </summary>
        private static string GetNo(ulong id)
        {
            MySqlCommand command = DBRequester.GetSqlCommand();
            string carno;
            try
            {
                command.CommandText = string.Format("SELECT carno_lost FROM driveway_events WHERE id = {0}", id);
                MySqlDataReader reader = command.ExecuteReader();
                try
                {
                    reader.Read();
                    carno = DataBaseStrToStr(reader.GetString(0));
                }
                finally
                {
                    reader.Close();
                }
            }
            finally
            {
                command.Connection.Close();
            }
            return carno;
        }

        /// <summary>
        /// Задать распознанный номер и скорость
        /// </summary>
        /// <param name="id">Идентификатор</param>
        /// <param name="newCarno">Номер авто</param>
        /// <param name="speed">скорость</param>
        public static void UpdateCarNoWithSpeed(UInt64 id, string newCarno, int speed)
        {
            string correctionTime = DBRequester.CreateTimeStrForDb(DateTime.Now);

            // Unlike the other corrections, this one also writes speed, and it leaves
            // car_direction as stored.
            DBRequester.ExecuteNonQueryCommand(
                string.Format("update driveway_events set carno_lost = '{0}', speed = {1}, correction_time = {2}, correction_user_id = {3}, alert = '{4}' where id = {5}", 
                    DBRequester.StrToDataBaseStr(newCarno), speed, correctionTime, AuthUserHelper.Instance.UserRights.ID, "N", id));
        }

        
        /// <summary>
        /// Обновить номер (удаленный сервер, distant server)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="newCarno"></param>
        /// <param name="userID"></param>
        /// <param name="direction"></param>
        public static void UpdateCarNoRemote(UInt64 id, string newCarno, int userID, int direction)
        {
            // The user id comes from the caller instead of AuthUserHelper; otherwise this matches
            // the three-argument UpdateCarNo.
            string correctionTime = DBRequester.CreateTimeStrForDb(DateTime.Now);
            string carDirection = DataBaseConverter.DirectionToDBString(direction);

            DBRequester.ExecuteNonQueryCommand(
                string.Format("update driveway_events set carno_lost = '{0}', correction_time = {1}, correction_user_id = {2}, alert = '{3}', car_direction = '{4}' where id = {5}", 
                    DBRequester.StrToDataBaseStr(newCarno), correctionTime, userID, "N", carDirection, id));
        }


        /// <summary>
        /// Удалить запись из событий (table driveway_events)
        /// </summary>
        /// <param name="id"></param>
        public static void DeleteDrivewayEvents(UInt64 id)
        {
            // Removes only the row. Images and alert-list entries for the id are not touched here,
            // unlike in CheckUnknownCars, which clears both before deleting.
            DBRequester.ExecuteNonQueryCommand("delete from driveway_events where id = " + id);
        }

        /// <summary>
        /// Получить примерное значение времени для бинарного поиска.
        /// </summary>
        /// <returns></returns>
        public static DateTime GetDateTimeQuarterEntrys()
        {
            MySqlCommand command = DBRequester.GetSqlCommand();
            try
            {
                // Finds the first_time at the one-quarter point of the table as a starting point
                // for a binary search.
                command.CommandText = "select count(*) from driveway_events";
                MySqlDataReader reader = command.ExecuteReader();
                UInt64 count = 0;

                try
                {
                    if (reader.Read() == true)
                    {
                        // Example: 1000 rows give 250. The next query sorts first_time ascending,
                        // keeps the first 250 and takes their maximum, which is the 250th earliest
                        // passage time. Integer division turns 3 or fewer rows into 0.
                        count = reader.GetUInt64(0) / 4;
                    }
                    else
                    {
                        // count(*) yields a row even on an empty table, so this branch means the
                        // query returned no result at all.
                        throw new ApplicationException("База данных повреждена. Нет основной таблицы.");
                    }
                }
                finally
                {
                    reader.Close();
                }

                command.CommandText = string.Format("select max(first_time) from (select first_time from driveway_events order by first_time limit {0}) d1", count);
                reader = command.ExecuteReader();

                try
                {
                    if (reader.Read() == true && reader.IsDBNull(0) == false)
                    {
                        return reader.GetDateTime(0);
                    }
                    else
                    {
                        // An empty table or fewer than four rows gives LIMIT 0, whose max is NULL;
                        // that is reported as DateTime.MinValue.
                        return DateTime.MinValue;
                    }
                }
                finally
                {
                    reader.Close();
                }
            }
            finally
            {
                command.Connection.Close();
            }
        }

        public static DriveEventsRequester.Event[] GetEvents(DateTime minTime, DateTime maxTime, System.Collections.BitArray channels)
        {
            // ChannelParser turns the selected channels into a WHERE fragment on the channel
            // column. A null fragment makes the method return null rather than an empty array, so
            // callers must handle both.
            string channelStr = ChannelParser.GetDBRequestString(channels, ChannelsRequester.FIELD_NAME_CHANNEL_INDEX_IN_TABLE_DRIVEWAYS_EVENTS);

            if (channelStr == null)
            {
                return null;
            }

            MySqlCommand command = DBRequester.GetSqlCommand();
            // The IF expressions do the mapping in the database. carno_lost equal to '|' gives
            // flag 0 and a NULL number; any other value gives flag 1 and the number itself. Both
            // time bounds are exclusive, so events exactly at minTime or maxTime are left out.
            command.CommandText = string.Format("select first_time, IF(carno_lost = '{0}', 0, 1), IF(carno_lost = '{0}', null, carno_lost) from driveway_events where first_time > {1} and first_time < {2} AND {3}",
                "|", DBRequester.CreateTimeStrForDb(minTime), DBRequester.CreateTimeStrForDb(maxTime), channelStr);

            ArrayList result = new ArrayList();

            try
            {
                MySqlDataReader reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        // Flag 1 becomes Normal and 0 becomes Unknown. A NULL number stays null;
                        // others are converted with DataBaseStrToStr.
                        result.Add(new Event(
                            reader.GetDateTime(0),
                            (reader.GetUInt32(1) != 0) ? State.Normal : State.Unknown,
                            (reader.IsDBNull(2) == false) ? DBRequester.DataBaseStrToStr(reader.GetString(2)) : null));
                    }
                }
                catch (Exception e)
                {
                    // A read error is logged, and the rows gathered so far are still returned, so
                    // a partial list looks the same as a complete one.
                    Log.AddLog(e);
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                // A failing ExecuteReader is logged here, and the method then returns an empty
                // array.
                Log.AddLog(e);
            }
            finally
            {
                command.Connection.Close();
            }

            return (Event[])result.ToArray(typeof(DriveEventsRequester.Event));
        }





        /// <summary>
        /// Требуется command.connection перед использованием представить в виде command.connection.open()
        /// </summary>
        /// <param name="dsc"></param>
        /// <param name="firstTime"></param>
        /// <param name="command"></param>
        public static void SaveToDatabase(ref CarDescription dsc, System.DateTime firstTime, MySqlCommand command)
        {
            // Every value is converted to its column form first, so the INSERT below only formats
            // them.
            string carDirection = DataBaseConverter.DirectionToDBString(dsc.carDirection);
            string carNo = DBRequester.StrToDataBaseStr(dsc.carNo);
            // The speed before the insert, compared afterwards to detect a change to dsc.
            int oldSpeed = dsc.speed;
            string access = DataBaseConverter.AccessToDBString(dsc.access);


            string correctionTime;
            // Only a speed of 1 gets a correction time, equal to firstTime; any other speed stores
            // NULL.
            if (dsc.speed == 1)
                correctionTime = CreateTimeStrForDb(firstTime);
            else
                correctionTime = "NULL";

            string alert = DataBaseConverter.AlertToDBString(dsc.alert);


            // A null command means this call owns the connection: it takes its own command and
            // closes it in the finally block. A caller's command is left open for further use, as
            // SaveToDatabaseEx does before calling CheckUnknownCars.
            bool CommandInputAlwaysInMethodIfIsNull = command == null;
            if (CommandInputAlwaysInMethodIfIsNull)
                command = GetSqlCommand();

            MySqlDataReader reader;

            string applicationName = ConfigManager.Instance.Current.ApplicationKey;
            // The channel column stores the id ChannelsRequester gives for the device channel
            // index under the current application key, not dsc.channelIndex itself.
            int channel = ChannelsRequester.GetChannelId(dsc.channelIndex, applicationName);

            try
            {
                // Positional INSERT with NULL for the generated id, so the values must stay in the
                // table's column order; adding or reordering columns breaks it.
                command.CommandText = string.Format(
                    "INSERT INTO driveway_events VALUES (NULL,'{0}',{1},{2},'{3}',{4},'{5}',{6},{7},{8},{9},'{10}')",
                        carNo,
                        CreateTimeStrForDb(firstTime),
                        CreateTimeStrForDb(dsc.time),
                        carDirection,
                        channel, access,
                        dsc.recognitionWeight,
                        dsc.speed,
                        correctionTime,
                        AuthUserHelper.Instance.UserRights.ID,
                        alert);
                command.ExecuteNonQuery();

                // last_insert_id is tracked per connection, so it must run on this command right
                // after the INSERT to return this row's id. The id is written to dsc.carId through
                // the ref parameter.
                command.CommandText = "select last_insert_id()";
                reader = (MySqlDataReader)command.ExecuteReader();
                try
                {
                    if (reader.Read() == true)
                    {
                        dsc.carId = reader.GetUInt64(0);
                    }
                }
                catch (Exception e)
                {
                    Log.AddLog(e);
                }
                finally
                {
                    reader.Close();
                }



                string metaSolveCarNo = DBRequester.StrToDataBaseStr(dsc.carNo);
                // Re-escapes dsc.carNo and compares it and dsc.speed with the values captured
                // before the insert. If either changed meanwhile, the stored row is rewritten with
                // the current number, speed 1 and correction time firstTime.
                if (metaSolveCarNo != carNo || oldSpeed != dsc.speed)
                {
                    command.CommandText = string.Format("update driveway_events set carno_lost = '{0}', speed = {1}, correction_time = {2} where id = {3}", metaSolveCarNo, 1, CreateTimeStrForDb(firstTime), dsc.carId);
                    command.ExecuteNonQuery();
                }

            }
            catch (Exception e)
            {
                // Any failure is logged, not rethrown. If it happened before the id was read,
                // dsc.carId keeps whatever value it had.
                Log.AddLog(e);
            }
            finally
            {
                if (CommandInputAlwaysInMethodIfIsNull)
                    command.Connection.Close();
            }
        }

        /// <summary>
        /// A failure anywhere in this method is logged and not rethrown; a failed save leaves
        /// dsc.carId at 0, so the caller can tell.
        /// </summary>
        public static void SaveToDatabaseEx(ref CarDescription dsc, System.DateTime firstTime)
        {
            MySqlCommand command = DBRequester.GetSqlCommand();

            try
            {
                // The save is skipped when Exist finds a matching row, leaving dsc.carId
                // untouched. Exist, SaveToDatabase and CheckUnknownCars share this command, so all
                // steps use one connection, which is closed once in the finally block.
                if (Exist(ref dsc, firstTime, command) == false)
                {
                    // Cleared so that the carId check below reflects only this insert, not an id
                    // left over in dsc.
                    dsc.carId = 0;
                    SaveToDatabase(ref dsc, firstTime, command);

                    // Once a recognised number is stored, CheckUnknownCars removes the
                    // unrecognised rows of the same channel that are close in time.
                    if (dsc.IsUnidentified == false && dsc.carId != 0)
                    {
                        CheckUnknownCars(ref dsc, firstTime, command);
                    }
                }
            }
            catch (Exception e)
            {
                Log.AddLog(e);
            }
            finally
            {
                command.Connection.Close();
            }
        }

        private static bool Exist(ref CarDescription dsc, DateTime firstTime, MySqlCommand command)
        {
            string firstTimeMin;
            string firstTimeMax;
            string constraintSearchCarno;

            if (dsc.IsUnidentified == true)
            {
                // Unrecognised passages match any row on the channel within SilensTime seconds,
                // with no number filter. Example: a firstTime of 12:00:00 and a SilensTime of 5
                // give the window 11:59:55 to 12:00:05, with both bounds exclusive.
                TimeSpan span = new TimeSpan(0, 0, DBCarDispatcher.SilensTime);
                firstTimeMin = CreateTimeStrForDb(firstTime - span);
                firstTimeMax = CreateTimeStrForDb(firstTime + span);
                constraintSearchCarno = null;
            }
            else
            {
                // Машины распознались, скорее всего, корректно. Машины стоят рядом.                
                TimeSpan span = new TimeSpan(0, 0, DBCarDispatcher.BufferizationTime);
                // Recognised passages use the BufferizationTime window and must also match a
                // similar number.
                firstTimeMin = CreateTimeStrForDb(firstTime - span);
                firstTimeMax = CreateTimeStrForDb(firstTime + span);
                constraintSearchCarno = " AND " + CreateRequestSimilarNumbers(dsc.carNo, false, TEXT_COLUMN_NAME_CARNO);
            }

            string applicationName = ConfigManager.Instance.Current.ApplicationKey;
            int channel = ChannelsRequester.GetChannelId(dsc.channelIndex, applicationName);

            // constraintSearchCarno is null for unidentified passages, and string.Format writes
            // null as an empty string, so the number filter simply drops out. LIMIT 1 is enough
            // because only existence is tested.
            command.CommandText = string.Format("select id from driveway_events where first_time > {0} AND first_time < {1} {2} AND channel_index = {3} limit 1",
                firstTimeMin, firstTimeMax, constraintSearchCarno, channel);

            MySqlDataReader reader = command.ExecuteReader();
            bool exist;

            try
            {
                exist = reader.Read();
            }
            finally
            {
                reader.Close();
            }

            // Only an unrecognised duplicate counts as a conflict, and only when statistics are
            // being collected.
            if (exist == true && dsc.IsUnidentified == true && AlertDispather.Instance.Statistics != null)
            {
                AlertDispather.Instance.Statistics.ConflictCarsIncr();
            }

            return exist;
        }

        private static void CheckUnknownCars(ref CarDescription dsc, DateTime firstTime, MySqlCommand command)
        {
            // Uses the SilensTime window around firstTime, the same one Exist uses for
            // unrecognised passages.
            TimeSpan span = new TimeSpan(0, 0, DBCarDispatcher.SilensTime);

            string firstTimeMin = CreateTimeStrForDb(firstTime - span);
            string firstTimeMax = CreateTimeStrForDb(firstTime + span);

            string applicationName = ConfigManager.Instance.Current.ApplicationKey;
            int channel = ChannelsRequester.GetChannelId(dsc.channelIndex, applicationName);

            // Selects rows holding the '|' marker within the window on the same channel id.
            command.CommandText =
                string.Format(
                    "select id, first_time from driveway_events where first_time > {0} AND first_time < {1} AND carno_lost = '{2}' AND channel_index = {3}",
                    firstTimeMin, firstTimeMax, "|", channel);

            MySqlDataReader reader = (MySqlDataReader)command.ExecuteReader();

            bool wasReadenSmth = false;

            try
            {
                while (reader.Read() == true)
                {
                    wasReadenSmth = true;
                    UInt64 id = reader.GetUInt64(0);
                    // Each row's stored images and its alert-list entry are removed first, so
                    // nothing keeps referring to the row deleted below.
                    StoreImagesDispatcher.DeleteImages(id);
                    AlertDispather.Instance.RemoveCarFromList(id);
                }
            }
            catch (Exception e)
            {
                Log.AddLog(e);
            }
            finally
            {
                reader.Close();
                // The delete runs in finally, so it also happens when the loop stopped on a logged
                // error after reading at least one row. The reader is closed first so the same
                // command can run the delete.
                if (wasReadenSmth == true)
                {
                    command.CommandText = string.Format(
                        "delete from driveway_events where first_time >= {0} AND first_time <= {1} AND carno_lost = '{2}' AND channel_index = {3}",
                        firstTimeMin, firstTimeMax, "|", channel);
                    command.ExecuteNonQuery();
                }
            }
        }



        /// <summary>
        /// Получить записи, которые требуют подтверждения.
        /// </summary>
        /// <returns>Список с колонками id (UInt64), channel_index (int).</returns>
        internal static AlertDispather.AlertDescription[] GetAlerts(string appKey)
        {
            // Collects flagged rows for every channel of the application. A null channel list
            // gives an empty array, never null.
            ChannelDescription[] channels = ChannelsRequester.GetChannels(appKey);
            ArrayList result = new ArrayList();
            if (channels == null)
            {
                return new AlertDispather.AlertDescription[0];
            }

            foreach (var channel in channels)
            {
                // Each GetAlert call takes and closes its own command.
                foreach (var alert in GetAlert(channel.ch_id, channel.channelIndex))
                {
                    result.Add(alert);
                }
            }

            return (AlertDispather.AlertDescription[])result.ToArray(typeof(AlertDispather.AlertDescription));
        }

        /// <summary>
        /// id is matched against the channel_index column, while channelIndex is only copied into
        /// each AlertDescription. GetAlerts passes ch_id and channelIndex of the same channel.
        /// </summary>
        internal static AlertDispather.AlertDescription[] GetAlert(int id, int channelIndex)
        {
            MySqlCommand command = DBRequester.GetSqlCommand();
            // alert 'Y' marks rows still waiting for confirmation; the corrections and
            // DisableAlert set 'N'. LIMIT 3000 caps the rows read per channel per call.
            command.CommandText = string.Format(
                "SELECT id FROM driveway_events WHERE alert = '{0}' AND channel_index = {1} LIMIT 3000",
                "Y", id);

            ArrayList result = new ArrayList();

            try
            {
                MySqlDataReader reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        result.Add(new AlertDispather.AlertDescription(reader.GetUInt64(0), channelIndex));
                    }
                }
                catch (Exception e)
                {
                    // A read error is logged and the ids gathered so far are returned.
                    Log.AddLog(e);
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                Log.AddLog(e);
            }
            finally
            {
                command.Connection.Close();
            }

            return (AlertDispather.AlertDescription[])result.ToArray(typeof(AlertDispather.AlertDescription));
        }

        #region Отметить, что фотографии подтверждены
        /// <summary>
        /// Получить даты, когда хоть одна машина проехала
        /// </summary>
        /// <param name="channels"></param>
        /// <returns></returns>
        public static DateTime[] GetEventsTimes(BitArray channels)
        {
            // Lists the distinct calendar dates with at least one passage; a null channels mask
            // means every channel.
            MySqlCommand command = DBRequester.GetSqlCommand();

            string sqlEnd;
            if (channels == null)
                sqlEnd = "select distinct DATE(first_time) from driveway_events";
            else
            {
                string channelStr = ChannelParser.GetDBRequestString(channels, ChannelsRequester.FIELD_NAME_CHANNEL_INDEX_IN_TABLE_DRIVEWAYS_EVENTS);
                sqlEnd = string.Format("select distinct DATE(first_time) from driveway_events where {0}", channelStr);
            }

            command.CommandText = sqlEnd;



            ArrayList result = new ArrayList();

            try
            {
                MySqlDataReader reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        // DATE() drops the time part, so each value is midnight of its day.
                        result.Add(reader.GetDateTime(0));
                    }
                }
                catch (Exception e)
                {
                    Log.AddLog(e);
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                Log.AddLog(e);
            }
            finally
            {
                command.Connection.Close();
            }

            return (DateTime[])result.ToArray(typeof(DateTime));
        }




        /// <summary>
        /// отметить, что фотографии подтверждены
        /// </summary>
        /// <param name="carId"></param>
        internal static void DisableAlert(UInt64 carId)
        {
            // Builds the WHERE condition for a single row.
            DisableAlertInternal("id = " + carId);
        }

        private static void DisableAlertInternal(string where)
        {
            // Sets alert to 'N' on every row matching the given text; the caller supplies the
            // whole condition.
            DBRequester.ExecuteNonQueryCommand(string.Format("update driveway_events set alert = '{0}' where  {1}",
                "N", where));
        }

        public static void DisableAlert(AlertDispather.AlertDescription[] ads)
        {
            // A null or empty array returns without touching the database.
            if (ads == null || ads.Length == 0)
            {
                return;
            }

            // Confirms many rows in one UPDATE. The first id is appended before the loop so that
            // OR goes only between terms; for example, carIds 5, 9 and 12 give "id = 5 OR id = 9
            // OR id = 12".
            StringBuilder sb = new StringBuilder();
            sb.Append("id = ");
            sb.Append(ads[0].carId);

            for (int i = 1; i < ads.Length; ++i)
            {
                sb.Append(" OR");

                sb.Append(" id = ");
                sb.Append(ads[i].carId);
            }

            DisableAlertInternal(sb.ToString());
        }
        #endregion
    }
}
