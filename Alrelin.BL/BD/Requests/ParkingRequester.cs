/*
 * Keeps the cars_inside_parking table, which lists cars currently on the lot, and builds parking
 * and entry/exit reports from it and from driveway_events. AddCar, DeleteCar and Rename write SQL
 * text built with string.Format, recording a correction time and the current user's ID from
 * AuthUserHelper. Most readers take a command from GetSqlCommand, walk the reader, log exceptions
 * through Log.AddLog and close the connection in finally. The entry/exit reports load entry events
 * first, appending them to an OutOfParkingList, then load exit events and match each to an earlier
 * entry of the same number or insert it as its own node by time. Report queries are capped by row
 * limits, and a message box tells the user when a cap is reached.
 */
using System;
using System.Collections;
using System.Text;

using System.Windows.Forms;
using System.Data;

using Devart.Data.MySql;
using Alrelin.AppFramework;

using Alrelin.Extentions.Loging;
using Alrelin.BL.BD.Channels;
using Alrelin.BL.BD.Colors;

namespace Alrelin.BL.BD.Requests
{
    /// <summary>
    /// Static helpers only; the class keeps constants but no per-call state, and relies on
    /// GetSqlCommand, ExecuteNonQueryCommand and the string converters it calls unqualified.
    /// </summary>
    public class ParkingRequester : DBRequester
    {
        #region Класс CarInfo

        /// <summary>
        /// One driveway event joined with its parking record, as built by GetCarInfoFromMainTable;
        /// the AddCar overloads turn it back into a CarDescription.
        /// </summary>
        public class CarInfo
        {
            /// <summary>
            /// Row id in cars_inside_parking, or 0 when the event has no parking row; AddCar does
            /// not pass it on.
            /// </summary>
            public ulong id;
            /// <summary>
            /// Id of the driveway_events row; AddCar uses it as carId, so it becomes the id_drEv of
            /// the parking row.
            /// </summary>
            public ulong drEvId;
            public string carNo;
            public DateTime time;
            /// <summary>
            /// Channel index after the stored value has gone through
            /// ChannelsRequester.GetChannelIndex.
            /// </summary>
            public int channel;
            public int direction;
            public Access access;

            public CarInfo(ulong id, ulong drEvId, string carNo, DateTime time, int channel, int direction, Access access)
            {
                this.id = id;
                this.drEvId = drEvId;
                this.carNo = carNo;
                this.time = time;
                this.channel = channel;
                this.direction = direction;
                this.access = access;
            }
        }

        #endregion

        #region Добавление информации о машине на парковке

        /// <summary>
        /// Both branches take the same event id in {0}. The first matches when the event already
        /// has a parking row and returns that row's id; the second matches only when it has none
        /// and returns 0 in the id column, so for one event the two branches exclude each other.
        /// </summary>
        const string reqGetCarInfoFromMainTable =
            @"select d.id idDrEv, d.carno_lost carno, d.first_time time,
	d.channel_index channel, d.car_direction direction, d.access access, c.id id
	from driveway_events d, cars_inside_parking c
	where
		d.id = {0}
		and
		d.id = c.id_drEv
union
select d.id idDrEv, d.carno_lost carno, d.first_time time,
	d.channel_index channel, d.car_direction direction, d.access access, 0
	from driveway_events d
	where
		d.id = {0}
		and
		d.id not in (select id_drEv from cars_inside_parking)";

        /// <summary>
        /// Maps the info onto a CarDescription with the event id as carId; the parking row id is
        /// dropped, and the row is found again through id_drEv.
        /// </summary>
        public static void AddCar(CarInfo info)
        {
            AddCar(new CarDescription()
            {
                access = info.access,
                carNo = info.carNo,
                channelIndex = info.channel,
                carDirection = info.direction,
                carId = info.drEvId,
                time = info.time
            });
        }

        /// <summary>
        /// Same mapping as the overload above, but the stored row gets the given correction time.
        /// </summary>
        public static void AddCar(CarInfo info, DateTime correctionTime)
        {
            AddCar(new CarDescription()
            {
                access = info.access,
                carNo = info.carNo,
                channelIndex = info.channel,
                carDirection = info.direction,
                carId = info.drEvId,
                time = info.time
            },
            correctionTime);
        }

        /// <summary>
        /// Adds the car unless a row with the same number and a later time exists, writing
        /// correctionTime into correction_time and the current user's ID into correction_user_id.
        /// </summary>
        public static void AddCar(CarDescription car, DateTime correctionTime)
        {
            // Time and number are formatted once and reused by the check and by the insert, so
            // both statements compare the same text.
            string sTime = CreateTimeStrForDb(car.time);
            string carNo = StrToDataBaseStr(car.carNo);
            string corTime = CreateTimeStrForDb(correctionTime);

            // Проверим, существует ли аналогичная запись
            MySqlCommand cmd = GetSqlCommand();
            // Запись существует, если в таблице cars_inside_parking есть машина
            //      с таким же номером, добавленная после указанного времени.
            //      В таком случае машина повторно не добавляется.
            cmd.CommandText = string.Format(
                @"select id from cars_inside_parking where time > {0} and carno = '{1}'",
                sTime, carNo);
            bool recordExists;
            try
            {
                // Only whether any row came back matters. The reader is closed before the same
                // command runs its next statement.
                MySqlDataReader reader = cmd.ExecuteReader();
                try
                {
                    recordExists = reader.Read();
                }
                finally
                {
                    reader.Close();
                }

                if (!recordExists)
                {
                    // A nonzero carId ties the row to a driveway event; deleting any old row for
                    // that event first keeps one parking row per event. With carId 0 nothing is
                    // deleted here.
                    if (car.carId != 0)
                    {
                        cmd.CommandText = string.Format(
                            @"delete from cars_inside_parking where id_drEv = {0}",
                            car.carId);
                        cmd.ExecuteNonQuery();
                    }

                    string access = DataBaseConverter.AccessToDBString(car.access);
                    string carDir = DataBaseConverter.DirectionToDBString(car.carDirection);

                    // replace overwrites a row that collides on a unique key of the table; which
                    // key that is depends on the schema.
                    cmd.CommandText = string.Format(
                        @"replace cars_inside_parking (id_drEv, carno, time, direction, channel_index, access, correction_time, correction_user_id) values({0},'{1}',{2},'{3}',{4},'{5}', {6}, {7})",
                        car.carId, carNo, sTime, carDir, car.channelIndex, access,
                        corTime, AuthUserHelper.Instance.UserRights.ID);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so callers get no signal whether the car was
                // stored.
                Log.AddLog(e);
            }
            finally
            {
                // Runs whether the check, the delete or the insert failed, so the connection is
                // closed in every case.
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Same check, delete and replace sequence as the overload taking correctionTime; here the
        /// correction columns depend on carId.
        /// </summary>
        public static void AddCar(CarDescription car)
        {
            string sTime = CreateTimeStrForDb(car.time);
            string carNo = StrToDataBaseStr(car.carNo);

            // Проверим, существует ли аналогичная запись
            MySqlCommand cmd = GetSqlCommand();
            // Запись существует, если в таблице cars_inside_parking есть машина
            //      с таким же номером, добавленная после указанного времени.
            //      В таком случае машина повторно не добавляется.
            cmd.CommandText = string.Format(
                @"select id from cars_inside_parking where time > {0} and carno = '{1}'",
                sTime, carNo);
            bool recordExists;
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader();
                try
                {
                    recordExists = reader.Read();
                }
                finally
                {
                    reader.Close();
                }

                if (!recordExists)
                {
                    if (car.carId != 0)
                    {
                        cmd.CommandText = string.Format(
                            @"delete from cars_inside_parking where id_drEv = {0}",
                            car.carId);
                        cmd.ExecuteNonQuery();
                    }
                    string access = DataBaseConverter.AccessToDBString(car.access);
                    string carDir = DataBaseConverter.DirectionToDBString(car.carDirection);
                    // Rows tied to an event leave correction_time out of the column list, so that
                    // column keeps its table default; the user ID is still recorded.
                    if (car.carId != 0)
                    {
                        cmd.CommandText = string.Format(
                            @"replace cars_inside_parking (id_drEv, carno, time, direction, channel_index, access, correction_user_id) values({0},'{1}',{2},'{3}',{4},'{5}',{6})",
                            car.carId, carNo, sTime, carDir, car.channelIndex, access, AuthUserHelper.Instance.UserRights.ID);
                    }
                    else
                    {
                        // carId 0 means no driveway event; such a row is stamped with the current
                        // time as its correction. GetAllCarsInParking shows rows with id_drEv 0 in
                        // the manual-add colours.
                        cmd.CommandText =
                            string.Format(
                            @"replace cars_inside_parking (id_drEv, carno, time, direction, channel_index, access, correction_time, correction_user_id) values({0},'{1}',{2},'{3}',{4},'{5}', {6}, {7})",
                            car.carId, carNo, sTime, carDir, car.channelIndex, access,
                            CreateTimeStrForDb(DateTime.Now), AuthUserHelper.Instance.UserRights.ID);                               
                    }
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Log.AddLog(e);
            }
            finally
            {
                cmd.Connection.Close();
            }
        }

        #endregion

        #region Удаление информации о машине с парковки

        /// <summary>
        /// Removes every parking row with this number, whatever its time or event.
        /// </summary>
        public static void DeleteCar(string carNo)
        {
            ExecuteNonQueryCommand(
                string.Format(
                @"delete from cars_inside_parking where carno = '{0}'", StrToDataBaseStr(carNo)));
        }

        /// <summary>
        /// Removes only rows recorded at or before lastTime, so a later entry of the same number
        /// stays. Example: rows at 09:00 and 11:00 with lastTime 10:00 leave the 11:00 row.
        /// </summary>
        public static void DeleteCar(string carNo, DateTime lastTime)
        {
            ExecuteNonQueryCommand(
                string.Format(
                @"delete from cars_inside_parking where carno = '{0}' and time <= {1}",
                StrToDataBaseStr(carNo), CreateTimeStrForDb(lastTime)));
        }

        #endregion

        /// <summary>
        /// Returns null when the event id is not found, otherwise the first row of the union query.
        /// There is no catch here: database errors reach the caller, and finally still closes the
        /// connection.
        /// </summary>
        public static CarInfo GetCarInfoFromMainTable(ulong carId)
        {
            MySqlCommand cmd = GetSqlCommand();
            cmd.CommandText = string.Format(reqGetCarInfoFromMainTable, carId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader();
                try
                {
                    if (reader.Read())
                    {
                        ulong drEvId = reader.GetUInt64(0);
                        string carNo = DataBaseStrToStr(reader.GetString(1));
                        DateTime time = reader.GetDateTime(2);
                        // Column 3 holds the stored channel value; GetChannelIndex below turns it
                        // into the index kept in CarInfo.channel.
                        int channelId = reader.GetInt32(3);
                        int direction = DataBaseConverter.DBStringToDirection(reader.GetString(4));
                        Access access = DataBaseConverter.DBStringToAccess(reader.GetString(5));
                        // Read as a 32-bit value and widened to ulong for CarInfo; 0 here means
                        // the event has no parking row.
                        uint id = reader.GetUInt32(6);
                        int channel = ChannelsRequester.GetChannelIndex(channelId);
                        return new CarInfo(id, drEvId, carNo, time, channel, direction, access);
                    }
                    return null;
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
        }

        const string reqGetParkingStatus =
            @"select * from
	(select d.id_drEv, d.carno, d.time,
		d.direction, d.access,
		c.channel_name, a.owner, a.model, a.mark
		from cars_inside_parking d, channels c, auto_owners a
		where
			d.carno = a.carno
			and
			c.channel_index = d.channel_index
	union
	select d.id_drEv, d.carno, d.time,
		d.direction, d.access,
		c.channel_name, null, null, null
		from cars_inside_parking d, channels c
		where
			d.carno <> '|'
			and
			c.channel_index = d.channel_index
			and
			d.carno not in (select carno from auto_owners)
) t order by time limit {0}";

        /// <summary>
        /// Row cap for GetParkingList. Reaching it exactly brings up the message asking the user to
        /// narrow the query.
        /// </summary>
        const int _s_limitParkingStatusRows = 1000;

        /// <summary>
        /// Builds list view rows for cars on the lot, limited to channels the current user has
        /// enabled. It returns null when there are no enabled channels, an empty array when the
        /// query fails, and the rows read so far when reading fails midway.
        /// </summary>
        public static ListViewItem[] GetAllCarsInParking()
        {
            MySqlCommand cmd;
            MySqlDataReader reader;
            ArrayList AllItems = new ArrayList();

            cmd = GetSqlCommand();
            // One moment is taken for the whole list, so every duration is measured from the same
            // time.
            DateTime currentDate = DateTime.Now;

            string channelsDeviceStr = AuthUserHelper.Instance.UserRights.GetEnabledParkingChannelIndexesInString();

            if (string.IsNullOrEmpty(channelsDeviceStr))
                return null;

            // Columns: 0 number, 1 channel name, 2 entry time, 3 row id, 4 id_drEv, 5 the event id
            // if that driveway_events row still exists else 0, 6 the auto_owners id if the number
            // is registered else 0, 7 correction time, 8 correction user id.
            cmd.CommandText = string.Format(
                @"select  p.carno, c.channel_name, p.time, p.id, p.id_drEv, IFNULL(( select id from driveway_events where id = p.id_drEv), 0 ),IFNULL(( select id from auto_owners a where a.carno = p.carno), 0 ), p.correction_time, p.correction_user_id from cars_inside_parking p, channels c where  p.channel_index = c.channel_index and c.id_ch in ({0}) order by time",
                    channelsDeviceStr);
            try
            {
                reader = cmd.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        ListViewItem item;
                        DateTime inTime;
                        TimeSpan t;
                        string stringTimeInParking;
                        ulong drEvId, corectionId;
                        bool hasCorrection;
                        string carNo = DataBaseStrToStr(reader.GetString(0));

                        item = new ListViewItem(carNo);

                        inTime = reader.GetDateTime(2);

                        drEvId = reader.GetUInt64(4);
                        // Despite its name, this is column 5, the existence check on the driveway
                        // event.
                        corectionId = reader.GetUInt64(5);

                        // Example: entry yesterday at 10:00:00 and now today at 12:30:15 gives 1
                        // day 2:30:15, shown as 1 д. 2 ч. 30 м. 15 с.; hours stay below 24 because
                        // whole days go into Days.
                        t = currentDate - inTime;
                        stringTimeInParking = string.Format("{0} д. {1} ч. {2} м. {3} с.", t.Days, t.Hours, t.Minutes, t.Seconds);

                        // Subitems follow the number in this order: channel, entry time, duration,
                        // row id, event check, correction time, user name.
                        item.SubItems.Add(DecodeString(reader.GetString(1)));
                        item.SubItems.Add(inTime.ToString());
                        item.SubItems.Add(stringTimeInParking);
                        item.SubItems.Add(reader.GetString(3));
                        item.SubItems.Add(corectionId.ToString());
                        
                        // A null correction time or a null user still adds a null subitem, so
                        // later subitems keep their positions.
                        hasCorrection = !reader.IsDBNull(7);
                        if (hasCorrection)
                            item.SubItems.Add(reader.GetString(7));
                        else
                            item.SubItems.Add((string)null);

                        if (reader.IsDBNull(8))
                            item.SubItems.Add((string)null);
                        else
                        {
                            // The stored user id is shown as a name through
                            // UserRequester.GetUserName.
                            string name = UserRequester.GetUserName(reader.GetInt32(8));
                            item.SubItems.Add(name);
                        }

                        // Colour order: if the event is missing (column 5 is 0), manual-add
                        // colours when id_drEv is also 0, otherwise the deleted colour; if the
                        // event exists and a correction time is set, manual-add colours; otherwise
                        // registered colour, then standard for a number that passes
                        // IsNumberCorrect, then the incorrect-number colour.
                        bool registedCar = reader.GetUInt64(6) != 0;
                        if (corectionId == 0)
                        {
                            if (drEvId == 0)
                            {
                                // Добавлен вручную
                                if (registedCar)
                                    item.BackColor = ColorsRequester.GetColor(BD.Colors.ColorEnum.UserAddRegCarColor);
                                else
                                    item.BackColor = ColorsRequester.GetColor(BD.Colors.ColorEnum.UserAddColor);
                            }
                            else
                            {
                                // Удален вручную
                                item.BackColor = ColorsRequester.GetColor(BD.Colors.ColorEnum.DeletedCarColor);
                            }
                        }
                        else if (hasCorrection)
                        {
                            if (registedCar)
                                item.BackColor = ColorsRequester.GetColor(BD.Colors.ColorEnum.UserAddRegCarColor);
                            else
                                item.BackColor = ColorsRequester.GetColor(BD.Colors.ColorEnum.UserAddColor);
                        }
                        else
                        {
                            if (registedCar)
                                item.BackColor = ColorsRequester.GetColor(BD.Colors.ColorEnum.RegCarColor);
                            else if (CarDescription.IsNumberCorrect(carNo))
                                item.BackColor = ColorsRequester.GetColor(BD.Colors.ColorEnum.StandartColor);
                            else
                                item.BackColor = ColorsRequester.GetColor(BD.Colors.ColorEnum.UncorrectCarColor);
                        }

                        AllItems.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while reading ends the loop; the items already collected are still
                    // returned.
                    Log.AddLog(ex);
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                cmd.Connection.Close();
            }
            // The ArrayList is untyped, so the typed array is produced by ToArray with the element
            // type.
            return (ListViewItem[])AllItems.ToArray(typeof(ListViewItem));
        }

        /// <summary>
        /// Registered cars. {0} inserts the optional owner, model, mark and group columns after
        /// channel_name, the literal 1 flags a registered number, and {1} appends more AND
        /// conditions to the where clause.
        /// </summary>
        const string _s_req1 =
@"select d.id_drEv id, d.carno, d.time,
	d.direction, d.access, c.channel_name
	{0}, 1, d.correction_time, d.correction_user_id
	from cars_inside_parking d, channels c, auto_owners a, groups g
	where
		d.carno = a.carno
		and
		c.channel_index = d.channel_index
		and
		a.group_id = g.id_group
 {1}
";
        /// <summary>
        /// Unregistered cars. {0} must add one null per optional column chosen for _s_req1 so the
        /// union lines up, and the literal 0 flags the number as unregistered.
        /// </summary>
        const string _s_req2 =
@"select d.id_drEv, d.carno, d.time,
	d.direction, d.access, c.channel_name
	{0}, 0, d.correction_time, d.correction_user_id
	from cars_inside_parking d, channels c
	where
		c.channel_index = d.channel_index
		and
		d.carno not in (select carno from auto_owners)
{1}";

        /// <summary>
        /// Doubles backslashes and single quotes before a value is placed between quotes in SQL
        /// text; for example O'Neil becomes O''Neil. null is returned unchanged.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
                return null;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Each non-null filter adds its column to the select list; a concrete value also adds an
        /// equality condition, while "__any__" adds only the column. The column order is owner,
        /// then the mark filter's column, then the model filter's column, then the group, and
        /// GetParkingList's index arithmetic depends on it.
        /// </summary>
        private static string CreateInternalReq1(
            string owner, string mark, string model, string division, string addReq)
        {
            StringBuilder a1 = new StringBuilder();
            StringBuilder a2 = new StringBuilder();

            if (owner != null)
            {
                a1.Append(",a.owner");
                if (owner != "__any__")
                    a2.Append(string.Format("and a.owner = '{0}' ", EscapeSqlValue(owner)));
            }
            if (mark != null)
            {
                a1.Append(",a.model");
                if (mark != "__any__")
                    a2.Append(string.Format("AND a.model = '{0}' ", EscapeSqlValue(mark)));
            }
            if (model != null)
            {
                a1.Append(",a.mark");
                if (model != "__any__")
                    a2.Append(string.Format("AND a.mark = '{0}' ", EscapeSqlValue(model)));
            }
            if (division != null)
            {
                a1.Append(",g.name_group");
                if (division != "__any__")
                    a2.Append(string.Format(
                        "and g.name_group = '{0}' ", EscapeSqlValue(division)));
            }
            // The shared conditions come after the personal-data ones; every fragment starts with
            // and, so it can follow the fixed where clause.
            a2.Append(addReq);
            return string.Format(_s_req1, a1, a2);
        }

        /// <summary>
        /// Returns null when any filter has a concrete value, because the unregistered branch has
        /// no owner or group tables to test; otherwise it adds one null per requested column.
        /// Example: owner and division set to "__any__", mark and model null gives ",null,null".
        /// </summary>
        private static string CreateInternalReq2(
            string owner, string mark, string model, string division, string addReq)
        {
            if ((owner != null && owner != "__any__") ||
                (mark != null && mark != "__any__") ||
                (model != null && model != "__any__") ||
                (division != null && division != "__any__"))
                return null;

            int nbNull = 0;
            if (owner != null)
                nbNull++;
            if (mark != null)
                nbNull++;
            if (model != null)
                nbNull++;
            if (division != null)
                nbNull++;

            StringBuilder a1 = new StringBuilder();
            for (int k = 0; k < nbNull; k++)
            {
                a1.Append(",null");
            }
            return string.Format(_s_req2, a1, addReq);
        }

        /// <summary>
        /// Returns a DataTable of cars on the lot, ordered by entry time and capped at
        /// _s_limitParkingStatusRows. Owner, group, mark and model columns appear only for filter
        /// fields that are not null.
        /// </summary>
        public static DataTable GetParkingList(ref RequestFilter filter)
        {
            // Reader indices of the optional columns when all four are selected. Each column left
            // out is set to -1 and shifts the indices after it down by one.
            int ownerNameCol = 6;
            int markCol = 7;
            int modelCol = 8;
            int groupCol = 9;
            int registedCol = 10;
            // Five leading and five trailing table columns; each optional column adds one more.
            int nbSelectedColumns = 10;

            DataTable dataTable = new DataTable("TableWithPersonalData");
            dataTable.Columns.Add("id", typeof(ulong));
            dataTable.Columns.Add("Номер", typeof(string));
            dataTable.Columns.Add("Время", typeof(string));
            dataTable.Columns.Add("Канал", typeof(string));
            dataTable.Columns.Add("Доступ", typeof(string));
            // Table columns go owner, group, mark, model, and the row filling below repeats that
            // order, while the select list puts the group last; the index variables map between
            // the two.
            if (filter.ownerName != null)
            {
                dataTable.Columns.Add("Владелец", typeof(string));
                nbSelectedColumns++;
            }
            else
            {
                // Example: owner and division requested, mark and model null. markCol and modelCol
                // end at -1, groupCol goes from 9 to 7 and registedCol from 10 to 8, matching the
                // select list id..channel_name, owner, name_group, flag.
                ownerNameCol = -1;
                markCol--;
                modelCol--;
                groupCol--;
                registedCol--;
            }
            if (filter.division != null)
            {
                dataTable.Columns.Add("Группа", typeof(string));
                nbSelectedColumns++;
            }
            else
            {
                groupCol = -1;
                registedCol--;
            }
            if (filter.mark != null)
            {
                dataTable.Columns.Add("Марка", typeof(string));
                nbSelectedColumns++;
            }
            else
            {
                markCol = -1;
                modelCol--;
                groupCol--;
                registedCol--;
            }
            if (filter.model != null)
            {
                dataTable.Columns.Add("Модель", typeof(string));
                nbSelectedColumns++;
            }
            else
            {
                modelCol = -1;
                groupCol--;
                registedCol--;
            }
            dataTable.Columns.Add("Направление", typeof(string));
            dataTable.Columns.Add("Регистрация", typeof(bool));
            dataTable.Columns.Add("Скорость", typeof(int));
            dataTable.Columns.Add("Время регистрации", typeof(string));
            dataTable.Columns.Add("Пользователь", typeof(string));

            #region Подготовка параметров запроса

            // Conditions shared by both union branches; each one starts with and.
            StringBuilder otherReqPart = new StringBuilder();

            string fullCarNoMask = StrToDataBaseStr(filter.FullMask);            
            if (fullCarNoMask != null && fullCarNoMask != "")
                otherReqPart.Append(string.Format("and d.carno like '{0}' ", fullCarNoMask));
            
            // 0 keeps 'up' rows and 1 keeps 'down' rows; any other value adds no direction
            // condition.
            switch (filter.direction)
            {
                case 0:
                    otherReqPart.Append("and d.direction = 'up' ");
                    break;
                case 1:
                    otherReqPart.Append("and d.direction = 'down' ");
                    break;
            }
            
            // ChannelParser turns the channel filter into a condition on c.channel_name; an empty
            // result adds nothing.
            string channel = ChannelParser.GetDBRequestString(filter.channel, "c.channel_name");
            if (channel != null && channel != "")
                otherReqPart.Append(string.Format("and {0} ", channel));

            string otherReq = otherReqPart.ToString();
            
            string req1 = CreateInternalReq1(
                filter.ownerName, filter.mark, filter.model,
                filter.division, otherReq);
            string req2 = CreateInternalReq2(
                filter.ownerName, filter.mark, filter.model,
                filter.division, otherReq);
            
            // Without the unregistered branch, only req1 is wrapped. union drops duplicate rows,
            // and the outer order by and limit apply to the combined set.
            string regularReq;
            if (req2 == null)
                regularReq = string.Format(
                    "select * from ( {0} ) t order by time limit {1}",
                    req1, _s_limitParkingStatusRows);
            else
                regularReq = string.Format(
                    "select * from ( {0} union {1} ) t order by time limit {2}",
                    req1, req2, _s_limitParkingStatusRows);

            #endregion

            #region Выполнение запроса

            MySqlCommand cmd = GetSqlCommand();
            cmd.CommandText = regularReq;
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    int k;
                    object[] row = new object[nbSelectedColumns];
                    // Reader columns 0 to 5 are id, number, time, direction, access, channel name;
                    // the table puts the channel before access and the direction after the
                    // optional columns.
                    row[0] = reader.GetUInt64(0);
                    // The stored number "|" is displayed as "неопознан".
                    row[1] = reader.GetString(1) == "|" ? "неопознан" :
                        DataBaseStrToStr(reader.GetString(1));
                    row[2] = reader.GetDateTime(2).ToString();
                    row[3] = DecodeString(reader.GetString(5));
                    row[4] = reader.GetString(4);
                    k = 5;
                    // The tests use > 0 because shifted indices of columns left out can go below
                    // -1.
                    if (ownerNameCol > 0)
                    {
                        if (reader.IsDBNull(ownerNameCol))
                            row[k] = "-нет-";
                        else
                            row[k] = DecodeString(reader.GetString(ownerNameCol));
                        k++;
                    }
                    if (groupCol > 0)
                    {
                        if (reader.IsDBNull(groupCol))
                            row[k] = "[политика по умолчанию]";
                        else if (reader.GetString(groupCol) == "default_policy")
                            row[k] = "[политика по умолчанию]";
                        else
                            row[k] = DecodeString(reader.GetString(groupCol));
                        k++;
                    }
                    if (markCol > 0)
                    {
                        if (reader.IsDBNull(markCol))
                            row[k] = "-нет-";
                        else
                            row[k] = DecodeString(reader.GetString(markCol));
                        k++;
                    }
                    if (modelCol > 0)
                    {
                        if (reader.IsDBNull(modelCol))
                            row[k] = "-нет-";
                        else
                            row[k] = DecodeString(reader.GetString(modelCol));
                        k++;
                    }                    
                    // After the optional columns come direction, registered flag, speed,
                    // registration time and user name.
                    row[k] = DataBaseConverter.DBStringToRusDirection(reader.GetString(3));
                    // registedCol points at the literal 1 or 0; correction time and user id follow
                    // at +1 and +2.
                    row[k + 1] = reader.GetInt32(registedCol) == 1;
                    // Speed is always -1; this query has no speed column.
                    row[k + 2] = -1;
                    row[k + 3] = reader.IsDBNull(registedCol + 1) ?
                        null : reader.GetString(registedCol + 1);
                    row[k + 4] = reader.IsDBNull(registedCol + 2) ?
                        null : UserRequester.GetUserName(reader.GetInt32(registedCol + 2));
                    dataTable.Rows.Add(row);
                }
                // Hitting the cap exactly means more rows may exist. The modal message is shown
                // before the connection is closed.
                if (dataTable.Rows.Count == _s_limitParkingStatusRows)
                    MessageBox.Show(null, string.Format("Выведено первые {0} строк. Пожалуйста, уточните запрос.",
                        _s_limitParkingStatusRows),
                        "Слишком много записей", MessageBoxButtons.OK, MessageBoxIcon.Information);
                reader.Close();
            }
            catch (Exception e)
            {
                // Errors are logged, and the partly filled table is returned.
                Log.AddLog(e);
            }
            finally
            {
                cmd.Connection.Close();
            }

            #endregion

            return dataTable;
        }
        
        #region Класс OutOfParkingList - описывает список машин, выехавших за территорию парковки

        /// <summary>
        /// Doubly linked list that pairs entry events with exit events of the same number. Entries
        /// are appended in arrival order, so callers feed them sorted by time; exits are then
        /// matched to an entry or inserted by time as separate nodes.
        /// </summary>
        public class OutOfParkingList
        {
            #region Класс OutOfParkingListNode - описывает одну машину в списке выехавших
            /// <summary>
            /// A node holds an entry, an exit, or both; an id of 0 means that side is absent. Times
            /// are compared as plain longs, and the callers here fill them with ToFileTimeUtc
            /// values.
            /// </summary>
            public class OutOfParkingListNode
            {
                public ulong idIn;
                public ulong idOut;
                public long timeIn;
                public long timeOut;
                public string carNo;

                public OutOfParkingListNode prev;
                public OutOfParkingListNode next;
            }
            #endregion
            #region Класс OutOfParkingListNodeWithPersonalData
            /// <summary>
            /// Adds owner data filled by GetNodeWithPersonalData; the list handles it like any
            /// other node.
            /// </summary>
            public class OutOfParkingListNodeWithPersonalData : OutOfParkingListNode
            {
                public bool registed;
                public string group;
                public string owner;
                public string mark;
                public string model;
            }
            #endregion
            
            private OutOfParkingListNode _first;
            private OutOfParkingListNode _last;

            public OutOfParkingListNode FirstNode
            {
                get { return _first; }
            }

            /// <summary>
            /// Appends at the tail without sorting; the first node also becomes the head.
            /// </summary>
            public void AddIn(OutOfParkingListNode newNode)
            {
                if (_last == null)
                {
                    _first = _last = newNode;
                    return;
                }
                _last.next = newNode;
                newNode.prev = _last;
                _last = newNode;
            }

            public void AddOut(OutOfParkingListNode newNode)
            {
                // Numbers shown as "неопознан" are never paired and always become separate nodes.
                if (newNode.carNo != "неопознан")
                {
                    if (CheckOutCar(newNode))
                        return;
                }
                AddOut_NewToList(newNode);
            }

            /// <summary>
            /// Among nodes with the same number whose entry time is not after this exit, and which
            /// have no exit yet or a later one, picks the node with the latest entry time. Example:
            /// a car entered at 10:00 and at 14:00; an exit at 15:00 goes to the 14:00 node, not
            /// the 10:00 one.
            /// </summary>
            private bool CheckOutCar(OutOfParkingListNode newNode)
            {
                OutOfParkingListNode tempNode;
                OutOfParkingListNode node = null;
                for (tempNode = _first; tempNode != null; tempNode = tempNode.next)
                {
                    if (newNode.carNo == tempNode.carNo && newNode.timeOut >= tempNode.timeIn)
                        if (tempNode.idOut == 0 || newNode.timeOut < tempNode.timeOut)
                            if (node == null || node.timeIn < tempNode.timeIn)
                                node = tempNode;
                }
                
                if (node == null)
                    return false;
                
                // If the chosen node already had a later exit, that exit is taken off and passed
                // through AddOut again, where it may pair with another entry or stand alone.
                // Example: node 10:00–12:00 and a new exit at 11:00 give 10:00–11:00, and the
                // 12:00 exit is re-added.
                if (node.idOut != 0)
                {
                    OutOfParkingListNode node1 = new OutOfParkingListNode()
                    {
                        carNo = node.carNo,
                        idOut = node.idOut,
                        timeOut = node.timeOut
                    };
                    AddOut(node1);
                }

                node.idOut = newNode.idOut;
                node.timeOut = newNode.timeOut;
                return true;
            }

            /// <summary>
            /// Inserts before the first node whose time is not earlier than this exit, using the
            /// entry time for nodes with an entry and the exit time for exit-only nodes; if no node
            /// qualifies, the new node is appended at the tail.
            /// </summary>
            private void AddOut_NewToList(OutOfParkingListNode newNode)
            {
                if (_last == null)
                {
                    _first = _last = newNode;
                    return;
                }

                OutOfParkingListNode node;
                for (node = _first; node != null; node = node.next)
                {
                    if ((node.idIn != 0 && newNode.timeOut <= node.timeIn) ||
                        (node.idIn == 0 && node.idOut != 0 && newNode.timeOut <= node.timeOut))
                    {
                        // Inserting before the head updates _first; _last changes only on the tail
                        // append below.
                        if (node == _first)
                        {
                            _first = newNode;

                            newNode.next = node;
                            node.prev = newNode;
                        }
                        else
                        {
                            newNode.prev = node.prev;
                            node.prev.next = newNode;

                            newNode.next = node;
                            node.prev = newNode;
                        }
                        return;
                    }
                }
                _last.next = newNode;
                newNode.prev = _last;
                _last = newNode;
            }

            /// <summary>
            /// Wraps an entry event in a node with no exit side.
            /// </summary>
            public void AddIn(ulong id, long time, string carNo)
            {
                OutOfParkingListNode node = new OutOfParkingListNode();
                node.idIn = id;
                node.timeIn = time;
                node.carNo = carNo;
                AddIn(node);
            }

            /// <summary>
            /// Wraps an exit event in a node with no entry side and sends it through the matching
            /// in AddOut.
            /// </summary>
            public void AddOut(ulong id, long time, string carNo)
            {
                OutOfParkingListNode node = new OutOfParkingListNode();
                node.idOut = id;
                node.timeOut = time;
                node.carNo = carNo;
                AddOut(node);
            }
        }

        #endregion

        /// <summary>
        /// {0} number mask for LIKE, {1} and {2} inclusive time bounds, {3} channel conditions from
        /// ParkingHelper appended to the where clause, {4} row cap.
        /// </summary>
        const string _outOfParkingReqSmall =
            @"select d.id, d.carno_lost, d.first_time	from driveway_events d
	where
       d.carno_lost like '{0}'        and d.first_time >= {1} and d.first_time <= {2}    {3} 
order by first_time limit {4}";

        /// <summary>
        /// Row cap for each in/out query. It is checked per query, so the report can hold up to
        /// twice this many events.
        /// </summary>
        const int _s_limitOutOfParkingStatusRows = 10000;

        /// <summary>
        /// Builds the entry/exit report. Entry and exit events in the period come from the same
        /// template, differing only in the channel clause, and are fed into one OutOfParkingList.
        /// </summary>
        public static OutOfParkingList GetOutOfParkingList(RequestFilter filter)
        {
            string req1FromClause = ParkingHelper.Instance.GetChannelsInReq();
            string req2FromClause = ParkingHelper.Instance.GetChannelsOutReq();

            // Without both entry and exit channels no pairing is possible, so the user is told and
            // an empty list is returned.
            if (req1FromClause == null || req1FromClause.Length == 0 ||
                req2FromClause == null || req2FromClause.Length == 0)
            {
                MessageBox.Show(null,
                    "Не заданы каналы въезда или выезда.\n\nЧтобы построить отчет, необходимо указать в настройках ПО \"Domination АВТО Сервер\" хотя бы по одному каналу въезда и выезда с парковки.",
                    App.Name,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return new OutOfParkingList();
            }

            OutOfParkingList allItems = new OutOfParkingList();
            
            string timeBegin = CreateTimeStrForDb(filter.time_0);
            string timeEnd = CreateTimeStrForDb(filter.time_k);

            string carNo = StrToDataBaseStr(filter.FullMask);
            // An empty mask becomes %, which matches every number.
            if (string.IsNullOrEmpty(carNo))
                carNo = "%";

            string req1 = string.Format(_outOfParkingReqSmall,
                carNo, timeBegin, timeEnd, req1FromClause,
                _s_limitOutOfParkingStatusRows);
            string req2 = string.Format(_outOfParkingReqSmall,
                carNo, timeBegin, timeEnd, req2FromClause,
                _s_limitOutOfParkingStatusRows);

            MySqlCommand cmd = GetSqlCommand();

            MySqlDataReader reader;
            bool advForUser = false;
            try
            {
                // Entries must be loaded first, because AddOut matches exits only against entries
                // already in the list.
                cmd.CommandText = req1;
                reader = cmd.ExecuteReader();
                ulong id;
                long time;
                string outCarNo;
                int rowNb = 0;
                while (reader.Read())
                {
                    rowNb++;
                    id = reader.GetUInt64(0);
                    outCarNo = reader.GetString(1) == "|" ? "неопознан" :
                        DataBaseStrToStr(reader.GetString(1));
                    // Times are stored as UTC file times, so the list compares plain longs.
                    time = reader.GetDateTime(2).ToFileTimeUtc();
                    allItems.AddIn(id, time, outCarNo);
                }
                // Each query is checked against the cap on its own; the message waits until the
                // connection has been closed.
                advForUser |= (rowNb >= _s_limitOutOfParkingStatusRows);
                reader.Close();

                cmd.CommandText = req2;
                reader = cmd.ExecuteReader();
                rowNb = 0;
                while (reader.Read())
                {
                    rowNb++;
                    id = reader.GetUInt64(0);
                    outCarNo = reader.GetString(1) == "|" ? "неопознан" :
                        DataBaseStrToStr(reader.GetString(1));
                    time = reader.GetDateTime(2).ToFileTimeUtc();
                    allItems.AddOut(id, time, outCarNo);
                }
                advForUser |= (rowNb >= _s_limitOutOfParkingStatusRows);
                reader.Close();
            }
            catch (Exception ex)
            {
                // A failure in either query leaves whatever was loaded so far in the returned
                // list.
                Log.AddLog(ex);
            }
            finally
            {
                cmd.Connection.Close();
            }
            if (advForUser)
                MessageBox.Show(null, string.Format("Выведено первые {0} строк. Пожалуйста, уточните запрос.",
                    _s_limitOutOfParkingStatusRows),
                    "Слишком много записей", MessageBoxButtons.OK, MessageBoxIcon.Information);

            return allItems;
        }
        
        const string _outOfParkingReqFullData =
            @"select d.id, d.carno_lost, d.first_time	from driveway_events d
	where
       d.carno_lost like '{0}'        and first_time >= {1} and first_time <= {2}    {3} 
order by first_time limit {4}";

        /// <summary>
        /// Registered numbers with owner, model, mark and group, flagged 1; the aliases car and
        /// time name the columns of the combined union, and {0} carries all further conditions.
        /// </summary>
        const string _outOfParkingReqFullData_1 =
@"select d.id, d.carno_lost car, d.first_time time,
	a.owner, a.model, a.mark, g.name_group, 1
from driveway_events d, channels c, auto_owners a, groups g
	where
	d.carno_lost = a.carno
	and
	c.id_ch = d.channel_index
	and
	a.group_id = g.id_group
	{0}";

        /// <summary>
        /// Unregistered numbers with four nulls and the flag 0, so the columns line up with
        /// _outOfParkingReqFullData_1 in a union.
        /// </summary>
        const string _outOfParkingReqFullData_2 =
@"select  d.id, d.carno_lost, d.first_time,
	null, null, null, null, 0
from driveway_events d, channels c
	where
	d.carno_lost not in (select carno from auto_owners)
	and
	c.id_ch = d.channel_index
	{0}";

        /// <summary>
        /// IN chooses whether the row fills the entry side or the exit side. Reader columns: 0 id,
        /// 1 number, 2 time, 3 owner, 4 model, 5 mark, 6 group, 7 registered flag.
        /// </summary>
        private static OutOfParkingList.OutOfParkingListNodeWithPersonalData GetNodeWithPersonalData(
            MySqlDataReader reader, bool IN)
        {
            OutOfParkingList.OutOfParkingListNodeWithPersonalData node =
                new OutOfParkingList.OutOfParkingListNodeWithPersonalData();
            node.carNo = DataBaseConverter.ConvertCarNoFromDBString(reader.GetString(1));
            if (IN)
            {
                node.idIn = reader.GetUInt64(0);
                node.timeIn = reader.GetDateTime(2).ToFileTimeUtc();
            }
            else
            {
                node.idOut = reader.GetUInt64(0);
                node.timeOut = reader.GetDateTime(2).ToFileTimeUtc();
            }
            node.registed = reader.GetInt32(7) != 0;
            node.owner = DataBaseConverter.GetString(3, reader);
            node.mark = DataBaseConverter.GetString(4, reader);
            node.model = DataBaseConverter.GetString(5, reader);
            node.group = DataBaseConverter.GetGroupName(6, reader);
            return node;
        }

        /// <summary>
        /// Same entry/exit pairing as GetOutOfParkingList, but the nodes carry owner data and
        /// personal filters can narrow the rows.
        /// </summary>
        public static OutOfParkingList GetParkingListWithPersonalData(RequestFilter filter)
        {
            OutOfParkingList allItems = new OutOfParkingList();

            string regularReq1, regularReq2;
            bool fastReq = true;

            StringBuilder req1trace = new StringBuilder();
            string timeBegin = CreateTimeStrForDb(filter.time_0);
            string timeEnd = CreateTimeStrForDb(filter.time_k);
            // Time bounds here are exclusive, unlike the inclusive bounds in
            // _outOfParkingReqSmall.
            req1trace.Append(string.Format(" AND d.first_time > {0} AND d.first_time < {1}", timeBegin, timeEnd));

            string fullCarNoMask = StrToDataBaseStr(filter.FullMask);
            // With an empty mask no number condition is added; when a debugger is attached,
            // execution breaks here first.
            if (!string.IsNullOrEmpty(fullCarNoMask))
                req1trace.Append(string.Format(" AND d.carno_lost LIKE '{0}' ",fullCarNoMask));
            else if (System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Break();

            string req1FromClause = ParkingHelper.Instance.GetChannelsInReq();
            string req2FromClause = ParkingHelper.Instance.GetChannelsOutReq();
            
            // Any concrete personal filter drops the unregistered branch, because that query has
            // no a or g tables to test.
            if (filter.ownerName != null && filter.ownerName != "__any__")
            {
                fastReq = false;
                req1trace.Append(string.Format(" AND a.owner = '{0}' ", EscapeSqlValue(filter.ownerName)));
            }
            // default_policy is treated like "__any__" for the group filter, so it adds no
            // condition.
            if (filter.division != null && filter.division != "__any__" &&
                filter.division != "default_policy")
            {
                fastReq = false;
                req1trace.Append(string.Format(" AND g.name_group = '{0}' ", EscapeSqlValue(filter.division)));
            }
            if (filter.mark != null && filter.mark != "__any__")
            {
                fastReq = false;
                req1trace.Append(string.Format(" AND a.model = '{0}' ", EscapeSqlValue(filter.mark)));
            }
            if (filter.model != null && filter.model != "__any__")
            {
                fastReq = false;
                req1trace.Append(string.Format(" AND a.mark = '{0}' ", EscapeSqlValue(filter.model)));
            }

            // The same conditions are put in front of both channel clauses. Each direction then
            // gets a union of registered and unregistered rows, ordered by the time alias from the
            // first branch and capped.
            if (fastReq)
            {
                req1FromClause = req1trace.ToString() + req1FromClause;
                req2FromClause = req1trace.ToString() + req2FromClause;

                string subReq1, subReq2;

                subReq1 = string.Format(_outOfParkingReqFullData_2, req1FromClause);
                subReq2 = string.Format(_outOfParkingReqFullData_2, req2FromClause);

                string agregateFeature1 = string.Format(_outOfParkingReqFullData_1, req1FromClause);
                string agregateFeature2 = string.Format(_outOfParkingReqFullData_1, req2FromClause);

                regularReq1 = string.Format(
@"select * from ({0} 
union 
 {1}) t
order by time limit {2}",
                    agregateFeature1, subReq1,
                    _s_limitOutOfParkingStatusRows);
                regularReq2 = string.Format(
@"select * from ({0} 
union 
{1}) t
order by time limit {2}",
                    agregateFeature2, subReq2,
                    _s_limitOutOfParkingStatusRows);
            }
            else
            {
                // Only registered rows can match here. The cap is appended to the end of the where
                // text, after the channel clause.
                req1FromClause = req1trace.ToString() + req1FromClause + string.Format(" limit {0}", _s_limitOutOfParkingStatusRows);
                req2FromClause = req1trace.ToString() + req2FromClause + string.Format(" limit {0}", _s_limitOutOfParkingStatusRows);
                regularReq1 = string.Format(_outOfParkingReqFullData_1, req1FromClause);
                regularReq2 = string.Format(_outOfParkingReqFullData_1, req2FromClause);
            }

            MySqlCommand cmd = GetSqlCommand();

            MySqlDataReader reader;
            bool advForUser = false;
            try
            {
                // Entries are read before exits so AddOut can match against them.
                cmd.CommandText = regularReq1;
                reader = cmd.ExecuteReader();
                int rowsNb = 0;
                while (reader.Read())
                {
                    allItems.AddIn(GetNodeWithPersonalData(reader, true));
                    rowsNb++;
                }
                advForUser |= (rowsNb >= _s_limitOutOfParkingStatusRows);
                reader.Close();

                cmd.CommandText = regularReq2;
                reader = cmd.ExecuteReader();
                rowsNb = 0;
                while (reader.Read())
                {
                    allItems.AddOut(GetNodeWithPersonalData(reader, false));
                    rowsNb++;
                }
                advForUser |= (rowsNb >= _s_limitOutOfParkingStatusRows);
                reader.Close();
            }
            catch (Exception e)
            {
                Log.AddLog(e);
            }
            finally
            {
                cmd.Connection.Close();
            }
            if (advForUser)
                MessageBox.Show(null, string.Format(
                    "Выведено первые {0} строк. Пожалуйста, уточните запрос.",
                    _s_limitOutOfParkingStatusRows),
                    "Слишком много записей", MessageBoxButtons.OK, MessageBoxIcon.Information);

            return allItems;
        }

        /// <summary>
        /// Renames a parking row: other rows with the new number are deleted first, then this row
        /// takes the number, the direction, the current time as its correction and the current
        /// user's ID. Example: renaming row 5 to a number held by row 8 removes row 8 and leaves
        /// only row 5.
        /// </summary>
        public static void Rename(ulong id, string carNo, int direction)
        {
            carNo = StrToDataBaseStr(carNo);
            string carTimeCorrection = CreateTimeStrForDb(DateTime.Now);
            string sDirection = DataBaseConverter.DirectionToDBString(direction);

            ExecuteNonQueryCommand(new string[]{
                    string.Format(
                        @"delete from cars_inside_parking where carno = '{0}' and id <> {1}", carNo, id),
                    string.Format(
                        @"update cars_inside_parking set carno = '{1}', correction_time = {2}, correction_user_id = {3}, direction = '{4}' where id = {0}",
                        id, carNo, carTimeCorrection, AuthUserHelper.Instance.UserRights.ID, sDirection)});
        }

        /// <summary>
        /// Reads the direction stored for one parking row id.
        /// </summary>
        const string reqGetDirection = "select direction from cars_inside_parking where id = {0}";
        /// <summary>
        /// Returns 0 when the row is missing or the query fails, which callers cannot tell apart
        /// from a stored direction that decodes to 0.
        /// </summary>
        public static int GetDirection(ulong id)
        {
            MySqlCommand cmd;
            MySqlDataReader reader;
            int direction = 0;

            cmd = GetSqlCommand();
            cmd.CommandText = string.Format(reqGetDirection, id);
            try
            {
                reader = cmd.ExecuteReader();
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
            catch (Exception e)
            {
                Log.AddLog(e);
            }
            finally
            {
                cmd.Connection.Close();
            }

            return direction;
        }
    }
}
