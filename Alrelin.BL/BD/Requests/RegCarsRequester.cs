/*
 * Looks up registered cars by plate number in the MySQL tables auto_owners and groups, and reads
 * recent sightings from driveway_events. Every method opens a command from GetSqlCommand and
 * closes its reader and then the connection in finally blocks, even on early return. The plate is
 * escaped with StrToDataBaseStr before it is formatted into the query. Text columns pass through
 * DecodeString before use.
 */
using System;
using System.Collections;
using System.Drawing;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Groups;
using Devart.Data.MySql;

namespace Alrelin.BL.BD.Requests
{
	public sealed class RegCarsRequester : DBRequester
	{
        /// <summary>
        /// Returns null when no auto_owners row joins a group for this plate. The finally blocks
        /// still close the reader and the connection on that path.
        /// </summary>
        public static AutoOwnerEx GetCarDescriptionEx(string carNo)
        {
            MySqlCommand sql = GetSqlCommand();
            sql.CommandText = 
                "SELECT a.owner, a.model, a.mark, g.name_group, g.info, g.access, g.color group_color, a.image, a.color car_color " +
                string.Format("FROM groups g, auto_owners a WHERE a.group_id = g.id_group and a.carno = '{0}'", StrToDataBaseStr(carNo));
            AutoOwnerEx dscr;
            try
            {
                MySqlDataReader dr = sql.ExecuteReader();
                try
                {
                    // Only the first matching row is used. The column indexes below follow the
                    // SELECT list: 0 owner, 1 model, 2 mark, 3 group name, 4 info, 5 access, 6
                    // group colour, 7 image, 8 car colour.
                    if (dr.Read ())
                    {
                        var groupName = DecodeString(dr.GetString(3));
                        var groupDscr = new GroupDescription(groupName);
                        // An access flag of "Y" maps to Разрешен and "N" maps to Запрещен. Any
                        // other value maps to Игнорировать.
                        switch ( dr.GetString(5) )
                        {
                            case "Y":
                                groupDscr.GroupAccess = VisibleAccess.Разрешен;
                                break;
                            case "N":
                                groupDscr.GroupAccess = VisibleAccess.Запрещен;
                                break;
                            default:
                                groupDscr.GroupAccess = VisibleAccess.Игнорировать;
                                break;
                        }
                        // The stored integer is treated as a packed ARGB value.
                        groupDscr.GroupСolor = Color.FromArgb ( dr.GetInt32 ( 6 ) );
                        groupDscr.Information = DecodeString( dr.GetString(4));

                        // NULL owner, mark and model become empty strings. The car colour further
                        // down becomes null instead.
                        string owner = (dr.IsDBNull(0) ? "" : DecodeString(dr.GetString(0)));
                        string mark = (dr.IsDBNull(2) ? "" : DecodeString ( dr.GetString ( 2 ) ));
                        string model = (dr.IsDBNull(1) ? "" : DecodeString ( dr.GetString ( 1 ) ));
                        byte[] car_image = new byte[0];
                        // If the image column is NULL or not a byte array, the cast fails silently
                        // and the empty array stays.
                        try
                        {
                            car_image = (byte[])dr.GetValue(7);
                        }
                        catch
                        {
                        }
                        string car_color = (dr.IsDBNull(8) ? null : DecodeString(dr.GetString(8)));//цвет машины может быть NULL

                        dscr = new AutoOwnerEx(carNo, owner, mark, model, groupName, groupDscr, car_image, car_color);
                    }
                    else
                        return null;
                }
                finally
                {
                    dr.Close();
                }
            }
            finally
            {
                sql.Connection.Close ();
            }
            return dscr;
        }

	    /// <summary>
	    /// A malformed plate, or a plate with no owner row, gets DBCache.DefaultPolicyDscr. A
	    /// malformed plate never reaches the database. Only a matched row produces a new
	    /// description with Registed set to true and ID filled from the group id.
	    /// </summary>
	    public static GroupDescription GetDescription(string carNo)
	    {
            if (!CarDescription.IsNumberCorrect(carNo))
            {
                return DBCache.DefaultPolicyDscr;
            }
	        MySqlCommand sql = GetSqlCommand();
			sql.CommandText = string.Format ( "select g.id_group, g.name_group, g.info, g.save_image, g.access, g.color, g.bleep, g.macros from " +
				"groups g, auto_owners a where a.group_id = g.id_group and a.carno = '{0}'", StrToDataBaseStr ( carNo ) );
	        GroupDescription dscr;
	        try
	        {
	            MySqlDataReader dr = sql.ExecuteReader ();
	            try
	            {
	                if ( dr.Read () )
	                {
						dscr = new GroupDescription(dr.GetString(1));
						// Uses the same Y/N/other mapping as GetCarDescriptionEx. Column 4 here is
						// g.access.
						switch( dr.GetString ( 4 ) )
						{
							case "Y":
								dscr.GroupAccess = VisibleAccess.Разрешен;
								break;
							case "N":
								dscr.GroupAccess = VisibleAccess.Запрещен;
								break;
							default:
								dscr.GroupAccess = VisibleAccess.Игнорировать;
								break;
						}
						dscr.LoadMacrosFromDBString ( DecodeString ( dr.GetString ( 7 ) ) );
						dscr.GroupСolor = Color.FromArgb ( dr.GetInt32 ( 5 ) );
	                    dscr.Information = DecodeString ( dr.GetString ( 2 ) );
	                    dscr.IsImageNeedSave = dr.GetString ( 3 ) == "Y";
						dscr.PathToBleep = DecodeString ( dr.GetString ( 6 ) );
	                    dscr.ID = dr.GetUInt32 ( 0 );
		                dscr.Registed = true;
	                }
	                else
	                {
						dscr = DBCache.DefaultPolicyDscr;
	                }
	            }
	            finally
	            {
	                dr.Close();
	            }
	        }
	        finally
	        {
	            sql.Connection.Close ();
	        }
	        return dscr;
	    }

        /// <summary>
        /// Returns one entry per channel where the plate was recorded in carno_lost before
        /// borderTime, holding the latest such time for that channel. The result is an empty array
        /// when there are no rows.
        /// </summary>
        public static ChannelTime[] GetCarLastTimes(string carNo, DateTime borderTime)
        {
            string carno_str = StrToDataBaseStr(carNo);
            string time_str = CreateTimeStrForDb(borderTime);
            MySqlCommand sql = GetSqlCommand();
            sql.CommandText = string.Format("select max(d.lost_time), c.channel_name from driveway_events d, channels c where c.id_ch = d.channel_index and d.carno_lost = '{0}' and d.lost_time < {1} group by d.channel_index", 
                carno_str, time_str);
            ChannelTime[] res;
            try
            {
                MySqlDataReader reader = sql.ExecuteReader();
                try
                {
                    ArrayList chanList = new ArrayList();
                    while (reader.Read())
                    {
                        DateTime lastTime = reader.GetDateTime(0);
                        // Absolute distance from the border. Example: a border of 12:00 and a last
                        // sighting at 11:45 give 15 minutes.
                        TimeSpan deltaTime = new TimeSpan(Math.Abs(borderTime.Ticks - lastTime.Ticks));
                        ChannelTime cht = new ChannelTime(DecodeString(reader.GetString(1)), lastTime, deltaTime);
                        chanList.Add(cht);
                    }
                    res = (ChannelTime[])(chanList.ToArray(typeof(ChannelTime)));
                }
                finally
                {
                    reader.Close();
                }
            }
            finally
            {
                sql.Connection.Close();
            }
            return res;
        }
	}
}
