/*
 * Reads and writes car-owner rows in an auto_owners table (car number, owner, model, mark, group
 * id, image, color) over MySQL, joining a groups table to turn group ids into group names. Text
 * goes in through inherited encoding helpers and comes back out through their decoding
 * counterparts, so each pair must stay matched. Each query gets a command from GetSqlCommand,
 * reads it, and closes that command's connection in finally. GetOwner, GetAllDescriptions,
 * RegOwners and RegModels log failures and return what they have, while the other queries let
 * exceptions propagate. ImportCars creates missing groups before AddCar looks up each car's group
 * id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Groups;
using Alrelin.Extentions.Loging;
using Devart.Data.MySql;

namespace Alrelin.BL.BD.Requests
{
    public class CarOwnersRequester : DBRequester
    {
        #region consts

        /// <summary>
        /// Column name handed to CreateRequestSimilarNumbers so the generated filter targets the
        /// car number column.
        /// </summary>
        private const string TEXT_COLUMN_NAME_CARNO = "carno";
        #endregion

        /// <summary>
        /// Builds a SQL literal: null or "" becomes the bare text null, anything else is encoded
        /// and wrapped in single quotes, e.g. "abc" gives "'" + CodeString("abc") + "'".
        /// </summary>
        private static string CheckStrAndCode(string str)
        {
            if (str == null || str.Equals(""))
                return "null";

            return "'" + CodeString(str) + "'";
        }

        public static void AddCar(AutoOwner owner, bool rewriteIfExist = true)
        {
            // With rewrite on, any row with this number is deleted first so the insert replaces
            // it. Otherwise the insert is skipped when GetOwner finds a row; because GetOwner logs
            // errors and returns Empty, a failed lookup also leads to an insert attempt.
            if (rewriteIfExist)
                DeleteCar(owner.CarNo);
            else
                if (!GetOwner(owner.CarNo).IsEmpty) return;

            // A null division or the bracketed display label is stored as the group
            // "default_policy"; GetOwner maps that name back to the label when reading.
            var groupId = GroupsRequestor.GetId(owner.Division == "[политика по умолчанию]" || owner.Division == null ? "default_policy" : owner.Division);
            var conn = new MySqlConnection(m_connStr);
            using (
                var command = new MySqlCommand("INSERT INTO " +
                    "auto_owners values(null, @carNo, @ownerName, @model, @mark, @groupId, @image, @color)", conn))
                try
                {
                    // The car number uses StrToDataBaseStr, the same conversion DeleteCar,
                    // GetOwner and IsCarNoExists apply to their parameter, so later lookups
                    // compare like with like.
                    command.Parameters.Add("@carNo", MySqlType.VarChar).Value = StrToDataBaseStr(owner.CarNo);
                    command.Parameters.Add("@ownerName", MySqlType.VarChar).Value = CodeString(owner.OwnerName);
                    // The model column receives owner.Mark and the mark column owner.Model; the
                    // readers put the mark column into mk and the model column into mdl, so change
                    // both sides together.
                    command.Parameters.Add("@model", MySqlType.VarChar).Value = CodeString(owner.Mark);
                    command.Parameters.Add("@mark", MySqlType.VarChar).Value = CodeString(owner.Model);
                    command.Parameters.Add("@groupId", MySqlType.Int).Value = groupId;
                    command.Parameters.Add("@image", MySqlType.Blob).Value = owner.ImageBytes;
                    command.Parameters.Add("@color", MySqlType.VarChar).Value = CodeString(owner.Color);
                    ExecuteNonQueryCommand(command);
                }
                finally
                {
                    // Runs even when execution throws, leaving the command without parameters
                    // before it is disposed.
                    command.Parameters.Clear();
                }
        }

        public static void DeleteCar(string carno)
        {
            var conn = new MySqlConnection(m_connStr);
            // Removes every row with this number; when none matches nothing happens.
            using (var command = new MySqlCommand("DELETE FROM auto_owners WHERE carno = @carNo", conn))
            {
                command.Parameters.Add("@carNo", MySqlType.VarChar).Value = StrToDataBaseStr(carno);
                ExecuteNonQueryCommand(command);
            }
        }

        public static AutoOwner GetOwner(string number)
        {
            // Starts as Empty, so a missing row or any logged error yields Empty, which AddCar
            // tests through IsEmpty.
            AutoOwner owner = AutoOwner.Empty();
            MySqlCommand sqlCommand = GetSqlCommand();
            try
            {
                sqlCommand.CommandText = "SELECT a.carno, a.owner, a.model, a.mark, g.name_group, a.color, a.image " +
                         "FROM auto_owners a, groups g WHERE a.group_id = g.id_group AND carno = @carNo";
                sqlCommand.Parameters.Add("@carNo", MySqlType.VarChar).Value = StrToDataBaseStr(number);
                using (var reader = sqlCommand.ExecuteReader())
                    try
                    {
                        // The result of Read is not checked; with no matching row the column reads
                        // below fail, the exception is logged, and owner stays Empty.
                        reader.Read();
                        var carno = DataBaseStrToStr(reader.GetString(0));
                        var owr = reader.IsDBNull(1) ? null : DecodeString(reader.GetString(1));
                        var mk = reader.IsDBNull(3) ? null : DecodeString(reader.GetString(3));
                        var mdl = reader.IsDBNull(2) ? null : DecodeString(reader.GetString(2));
                        // The stored "default_policy" name becomes the bracketed label without
                        // decoding; other group names are decoded.
                        var gr = reader.IsDBNull(4) ? null : (reader.GetString(4) == "default_policy" ? "[политика по умолчанию]" : DecodeString(reader.GetString(4)));
                        var color = reader.IsDBNull(5) ? null : DecodeString(reader.GetString(5));
                        // A NULL image comes back as DBNull, which is not a byte array, so it
                        // becomes an empty array.
                        var img = reader.GetValue(6) as byte[] ?? new byte[0];

                        // The id is not selected, so 0 is passed for it.
                        owner = new AutoOwner(0, carno, owr, mk, mdl, gr, img, color);
                    }
                    catch (Exception exc)
                    {
                        Log.AddLog(exc);
                    }
            }
            catch (Exception exc)
            {
                Log.AddLog(exc);
            }
            finally
            {
                if (sqlCommand.Connection != null)
                    sqlCommand.Connection.Close();
            }
            return owner;
        }

        /// <summary>
        /// Same mapping as GetOwner for every joined row, but the image column is not selected and
        /// null is passed for it. If reading fails partway, the rows read so far are returned.
        /// </summary>
        public static AutoOwner[] GetAllDescriptions()
        {
            ArrayList owners = new ArrayList();
            var sqlCommand = GetSqlCommand();
            try
            {
                sqlCommand.CommandText = "SELECT a.carno, a.owner, a.model, a.mark, g.name_group, a.color FROM auto_owners a, groups g WHERE a.group_id = g.id_group";
                using (var reader = sqlCommand.ExecuteReader())
                    try
                    {
                        while (reader.Read())
                        {
                            var carno = DataBaseStrToStr(reader.GetString(0));
                            var owr = reader.IsDBNull(1) ? null : DecodeString(reader.GetString(1));
                            var mk = reader.IsDBNull(3) ? null : DecodeString(reader.GetString(3));
                            var mdl = reader.IsDBNull(2) ? null : DecodeString(reader.GetString(2));
                            var gr = reader.IsDBNull(4) ? null : (reader.GetString(4) == "default_policy" ? "[политика по умолчанию]" : DecodeString(reader.GetString(4)));
                            var color = reader.IsDBNull(5) ? null : DecodeString(reader.GetString(5));

                            AutoOwner owner = new AutoOwner(0, carno, owr, mk, mdl, gr, null, color);
                            owners.Add(owner);
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.AddLog(exc);
                    }
            }
            catch (Exception exc)
            {
                Log.AddLog(exc);
            }
            finally
            {
                if (sqlCommand.Connection != null)
                    sqlCommand.Connection.Close();
            }
            return owners.ToArray(typeof(AutoOwner)) as AutoOwner[];
        }

        /// <summary>
        /// Distinct non-null owner names, decoded and sorted by their decoded text; on error the
        /// names read so far are returned.
        /// </summary>
        public static string[] RegOwners()
        {
            var colors = new ArrayList();

            var sqlCommand = GetSqlCommand();
            sqlCommand.CommandText = "SELECT DISTINCT owner FROM auto_owners WHERE owner is not null";
            try
            {
                var reader = sqlCommand.ExecuteReader();
                while (reader.Read())
                    colors.Add(DecodeString(reader.GetString(0)));
                reader.Close();
            }
            catch (Exception exc)
            {
                Log.AddLog(exc);
            }
            finally
            {
                if (sqlCommand.Connection != null)
                    sqlCommand.Connection.Close();
            }
            var result = (string[])colors.ToArray(typeof(string));
            Array.Sort(result);
            return result;
        }

        /// <summary>
        /// Filters the model column by the encoded argument and returns the distinct decoded values
        /// of the mark column, sorted; errors are logged and yield the values gathered so far.
        /// </summary>
        public static string[] RegModels(string mark)
        {
            var colors = new ArrayList();

            var sqlCommand = GetSqlCommand();
            sqlCommand.CommandText = "SELECT DISTINCT mark FROM auto_owners WHERE model = @model AND mark is not null";
            sqlCommand.Parameters.Add("@model", MySqlType.VarChar).Value = CodeString(mark);
            try
            {
                var reader = sqlCommand.ExecuteReader();
                while (reader.Read())
                    if(!reader.IsDBNull(0)) colors.Add(DecodeString(reader.GetString(0)));
                reader.Close();
            }
            catch (Exception exc)
            {
                Log.AddLog(exc);
            }
            finally
            {
                if (sqlCommand.Connection != null)
                    sqlCommand.Connection.Close();
            }
            var result = (string[])colors.ToArray(typeof(string));
            Array.Sort(result);
            return result;
        }

        /// <summary>
        /// Returns distinct values of the model column, skipping empty strings, decoded and sorted;
        /// unlike RegOwners, a failure propagates to the caller after the connection is closed.
        /// </summary>
        public static string[] RegMarks()
        {
            var colors = new ArrayList();

            var sqlCommand = GetSqlCommand();
            sqlCommand.CommandText = "SELECT DISTINCT model FROM auto_owners WHERE model is not null";
            try
            {
                var reader = sqlCommand.ExecuteReader();
                while (reader.Read())
                {
                    var stmp = reader.GetString(0);
                    if (!String.IsNullOrEmpty(stmp)) colors.Add(DecodeString(stmp));
                }
                reader.Close();
            }
            finally
            {
                if (sqlCommand.Connection != null)
                    sqlCommand.Connection.Close();
            }
            var result = (string[])colors.ToArray(typeof(string));
            Array.Sort(result);
            return result;
        }

        /// <summary>
        /// Same pattern as RegMarks applied to the color column.
        /// </summary>
        public static string[] RegColors()
        {
            var colors = new ArrayList();

            var sqlCommand = GetSqlCommand();
            sqlCommand.CommandText = "SELECT DISTINCT color FROM auto_owners WHERE color is not null";
            try
            {
                var reader = sqlCommand.ExecuteReader();
                while (reader.Read())
                {
                    var stmp = reader.GetString(0);
                    if (!String.IsNullOrEmpty(stmp)) colors.Add(DecodeString(stmp));
                }
                reader.Close();
            }
            finally
            {
                if (sqlCommand.Connection != null)
                    sqlCommand.Connection.Close();
            }
            var result = (string[])colors.ToArray(typeof(string));
            Array.Sort(result);
            return result;
        }

        public static bool IsCarNoExists(string carNo)
        {
            // Only a number containing '|' and no '*' is looked up: "A123|77" queries the table,
            // while "A1*|77" or "A123" returns false at once.
            if (carNo == null || carNo.IndexOf('|') == -1 || carNo.IndexOf('*') != -1)
                return false;

            bool exists;
            var command = GetSqlCommand();
            command.CommandText = "SELECT id FROM auto_owners WHERE carno = @carNo";
            command.Parameters.Add("@carNo", MySqlType.VarChar).Value = StrToDataBaseStr(carNo);
            try
            {
                var reader = command.ExecuteReader();
                // True when at least one row matches.
                exists = reader.Read();
                reader.Close();
            }
            finally
            {
                if (command.Connection != null)
                    command.Connection.Close();
            }
            return exists;
        }

        public static string[] GetSimilarNumbers(string carNo, bool fullCoincidenceExclude)
        {
            // Returns null, not an empty array, for null, the literal marker, or a number under
            // five characters, so "AB|1" (four characters) gives null and callers must check for
            // it.
            if (carNo == null || carNo == "неопознан" || carNo.Length < 5)
                return null;

            // The whole WHERE clause comes from the inherited CreateRequestSimilarNumbers and is
            // spliced into the SQL text as is.
            string request = CreateRequestSimilarNumbers(carNo, fullCoincidenceExclude, TEXT_COLUMN_NAME_CARNO);
            var cmd = GetSqlCommand();
            cmd.CommandText = string.Format("SELECT DISTINCT carno FROM auto_owners WHERE {0}", request);
            var result = new ArrayList();
            try
            {
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                    result.Add(DataBaseStrToStr(reader.GetString(0)));
                reader.Close();
            }
            finally
            {
                if (cmd.Connection != null)
                    cmd.Connection.Close();
            }
            return result.ToArray(typeof (string)) as string[];
        }

        public static bool IsCarNoPartlyKept(string carNo, bool fullCoincidenceExclude)
        {
            // There is no null check here: "|" alone or a number without '|' returns false, and a
            // null carNo throws at IndexOf.
            if (carNo == "|" || carNo.IndexOf('|') == -1)
                return false;

            bool exists;
            // Uses the same similarity filter as GetSimilarNumbers but only tests whether any row
            // matches.
            string request = CreateRequestSimilarNumbers(carNo, fullCoincidenceExclude, TEXT_COLUMN_NAME_CARNO);
            var command = GetSqlCommand();
            command.CommandText = String.Format("SELECT DISTINCT id FROM auto_owners WHERE {0}", request);
            try
            {
                var reader = command.ExecuteReader();
                exists = reader.Read();
                reader.Close();
            }
            finally
            {
                if (command.Connection != null)
                    command.Connection.Close();
            }
            return exists;
        }

        public static void ImportCars(IEnumerable<AutoOwner> owners, bool isRewrite)
        {
            // Snapshot of existing groups taken before anything is added; matching is done on
            // PrintableName.
            GroupDescription[] groups = GroupsRequestor.GetAllDescription();
            // Materialized once so the group query and the insert loop enumerate the same cars.
            AutoOwner[] arr = owners as AutoOwner[] ?? owners.ToArray();

            // Each distinct division with no matching group name is added once, before any insert,
            // since AddCar needs the group to exist to get its id.
            GroupsRequestor.AddGroups(
                (from ow in arr
                 where groups.All(s => s.PrintableName != ow.Division)
                 select ow.Division).Distinct().AsEnumerable());

            // Each car goes through AddCar, so isRewrite true replaces existing numbers and false
            // leaves them as they are.
            foreach (var v in arr)
                AddCar(v, isRewrite);
        }
    }
}
