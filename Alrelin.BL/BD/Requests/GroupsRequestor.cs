/*
 * Reads and writes rows of the groups table, each mapped to a GroupDescription, and moves
 * auto_owners rows into the default_policy group when a group is deleted. Every method takes a
 * command from the inherited GetSqlCommand, runs its query and closes that command's connection in
 * a finally block, so no connection is left open between calls. Text columns pass through
 * CodeString on the way in and DecodeString on the way out, so any name compared in SQL must be
 * encoded the same way as the stored one. The access column holds 'Y', 'N' or another letter, and
 * both directions map it to VisibleAccess. Writes go through the inherited ExecuteNonQueryCommand
 * as a list of statements.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Data.MySql;
using Alrelin.Extentions.Loging;
using Alrelin.BL.BD.Groups;
using System.Collections;
using System.Drawing;
using System.IO.Compression;
using System.Drawing.Imaging;

namespace Alrelin.BL.BD.Requests
{
    /// <summary>
    /// Класс предназначен для предоставления доступа к ресурсам БД 
    /// по работе с таблицей "группы автовладельцев"
    /// </summary>
    public class GroupsRequestor : DBRequester
    {
        /// <summary>
        /// Возвращает имена всех групп в базе данных
        /// </summary>
        public static string[] GroupsName()
        {
            // Collects the decoded names and is turned into a string array at the end, or into
            // null when no row was read, including when the query failed and was only logged.
            ArrayList groups = new ArrayList();

            MySqlCommand sql = GetSqlCommand();
            sql.CommandText = "select name_group from groups";
            try
            {
                using (MySqlDataReader dr = sql.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Names are stored encoded, so each one is decoded before callers compare
                        // it with plain text such as default_policy.
                        groups.Add(DecodeString(dr.GetString(0)));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                sql.Connection.Close();
            }
            // Callers get null rather than an empty array, both when the table is empty and when
            // the read failed.
            if (groups.Count == 0) return null;
            return (string[])groups.ToArray(typeof(string));
        }

        /// <summary>
        /// Возвращает имена всех групп в базе данных, за исключением группы,
        /// представляющей политику по-умолчанию
        /// </summary>
        public static string[] GetGroupsNameEx()
        {
            string[] groups = GroupsName();
            int defPolicyIndex = 0;
            // Linear search for the reserved name default_policy; the loop leaves defPolicyIndex
            // equal to groups.Length when the name is absent. Example: for {"a", "default_policy"}
            // it stops at 1.
            for (; defPolicyIndex < groups.Length; defPolicyIndex++)
            {
                if (groups[defPolicyIndex] == "default_policy")
                {
                    break;
                }
            }

            // The default-policy group must exist; without it the database is treated as
            // inconsistent and an exception is thrown instead of returning the list.
            if (defPolicyIndex == groups.Length)
            {
                throw new Exception("Нарушена целостность базы данных. Нет сведений о группе, представляющей политику по-умолчанию.");
            }
            // The reserved name is replaced in place by a display label, so the array keeps its
            // size and order; callers mapping back to database names must translate this label.
            groups[defPolicyIndex] = "[политика по умолчанию]";
            return groups;
        }

        /// <summary>
        /// Выводит список всех описаний
        /// </summary>
        public static GroupDescription[] GetAllDescription()
        {
            ArrayList descriptions = new ArrayList();
            MySqlCommand command = GetSqlCommand();
            try
            {
                // Columns are read by ordinal, so this select order must match the indexes below:
                // 0 name, 1 info, 2 save_image, 3 access, 4 color, 5 bleep, 6 macros, 7 id_group.
                command.CommandText = "select name_group, info, save_image, access, color, bleep, macros, id_group from groups";
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        GroupDescription desc = new GroupDescription(DecodeString(reader.GetString(0)));
                        // Only 'Y' and 'N' are recognised; AddGroup writes 'I' for Игнорировать,
                        // and any other letter also maps to it.
                        switch (reader.GetString(3))
                        {
                            case "Y":
                                desc.GroupAccess = VisibleAccess.Разрешен;
                                break;
                            case "N":
                                desc.GroupAccess = VisibleAccess.Запрещен;
                                break;
                            default:
                                desc.GroupAccess = VisibleAccess.Игнорировать;
                                break;
                        }
                        desc.LoadMacrosFromDBString(DecodeString(reader.GetString(6)));
                        // The color is stored as the signed ARGB integer from ToArgb; for opaque
                        // red ToArgb gives -65536, and FromArgb restores the same color.
                        desc.GroupСolor = Color.FromArgb(reader.GetInt32(4));
                        desc.Information = DecodeString(reader.GetString(1));
                        desc.IsImageNeedSave = reader.GetString(2) == "Y";
                        desc.PathToBleep = DecodeString(reader.GetString(5));
                        // GetUInt32 here is the extension from MySqlDataReaderExtension, which
                        // casts the signed column value.
                        desc.ID = reader.GetUInt32(7);
                        descriptions.Add(desc);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                command.Connection.Close();
            }
            // On a failed query the exception is logged and the groups read so far are returned,
            // possibly as an empty array.
            return (GroupDescription[])descriptions.ToArray(typeof(GroupDescription));
        }

        /// <summary>
        /// Loads one group by name. The result always carries the requested name; if no row matches
        /// or the query fails, the other properties keep what the GroupDescription(null)
        /// constructor set, so a missing group is not signalled by null or an exception.
        /// </summary>
        static public GroupDescription GetDescription(string groupName)
        {
            GroupDescription desc = new GroupDescription(null);
            desc.Name = groupName;
            MySqlCommand command = GetSqlCommand();

            try
            {
                // The name is encoded with CodeString so it matches the stored form; limit 1 takes
                // the first row if the name occurs more than once.
                command.CommandText = string.Format("SELECT info, save_image, access, color, bleep, macros, id_group FROM groups WHERE name_group = '{0}' limit 1", CodeString(groupName));
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // Ordinals differ from GetAllDescription because name_group is not
                        // selected: 0 info, 1 save_image, 2 access, 3 color, 4 bleep, 5 macros, 6
                        // id_group.
                        switch (reader.GetString(2))
                        {
                            case "Y":
                                desc.GroupAccess = VisibleAccess.Разрешен;
                                break;
                            case "N":
                                desc.GroupAccess = VisibleAccess.Запрещен;
                                break;
                            default:
                                desc.GroupAccess = VisibleAccess.Игнорировать;
                                break;
                        }
                        desc.LoadMacrosFromDBString(DecodeString(reader.GetString(5)));
                        desc.GroupСolor = Color.FromArgb(reader.GetInt32(3));
                        desc.Information = DecodeString(reader.GetString(0));
                        desc.IsImageNeedSave = reader.GetString(1) == "Y";
                        desc.PathToBleep = DecodeString(reader.GetString(4));
                        desc.ID = reader.GetUInt32(6);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                command.Connection.Close();
            }
            return desc;
        }

        /// <summary>
        /// Loads one group by id, mirroring the name overload: the requested id is kept on the
        /// result, and the name is filled from the row only when one is found.
        /// </summary>
        static public GroupDescription GetDescription(uint groupId)
        {
            GroupDescription desc = new GroupDescription(null);
            desc.ID = groupId;
            MySqlCommand command = GetSqlCommand();
            // The id is written inside quotes; MySQL converts the quoted number when comparing it
            // with id_group.
            command.CommandText = String.Format("select info, save_image, access, color, bleep, macros, name_group from groups where id_group = '{0}'", groupId);
            try
            {
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        switch (reader.GetString(2))
                        {
                            case "Y":
                                desc.GroupAccess = VisibleAccess.Разрешен;
                                break;
                            case "N":
                                desc.GroupAccess = VisibleAccess.Запрещен;
                                break;
                            default:
                                desc.GroupAccess = VisibleAccess.Игнорировать;
                                break;
                        }
                        desc.LoadMacrosFromDBString(DecodeString(reader.GetString(5)));
                        desc.GroupСolor = Color.FromArgb(reader.GetInt32(3));
                        desc.Information = DecodeString(reader.GetString(0));
                        desc.IsImageNeedSave = reader.GetString(1) == "Y";
                        desc.PathToBleep = DecodeString(reader.GetString(4));
                        // Ordinal 6 is name_group here, whereas in the name overload ordinal 6 is
                        // the id.
                        desc.Name = DecodeString(reader.GetString(6));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                command.Connection.Close();
            }
            return desc;
        }

        /// <summary>
        /// Удаляет группу с указанным именем де-факто перемещает автомобили
        /// из данной группы в группу по-умолчанию
        /// </summary>
        static public void DeleteGroup(string groupName)
        {

            // Both statements go to ExecuteNonQueryCommand in this order. Owners must be moved
            // first, because the update's subquery finds the old group's id from its row; if the
            // group were deleted first, that subquery would find nothing and no owner would be
            // moved.
            List<string> cmdStrs = new List<string>();
            // Example: deleting group trucks sets group_id to the default_policy id for every
            // owner whose group_id equals the trucks id.
            string cmdStr1 = string.Format(
                 "update auto_owners set group_id = (select id_group from groups where name_group = '{0}') where group_id = (select id_group from groups where name_group = '{1}' limit 1)",
                  "default_policy", CodeString(groupName));
            cmdStrs.Add(cmdStr1);
            string cmdStr2 = string.Format("delete from groups where name_group = '{0}'  limit 1", CodeString(groupName));
            cmdStrs.Add(cmdStr2);
            ExecuteNonQueryCommand(cmdStrs);
        }

        /// <summary>
        /// Возвращает идентификатор группы по ее имени
        /// </summary>
        static public int GetId(string name)
        {
            // 1 is returned when the query fails or no row matches: reading column 0 without a row
            // throws, the exception is logged, and id keeps this value.
            int id = 1;
            MySqlCommand command = GetSqlCommand();
            // The name is passed as a parameter but still encoded with CodeString, because stored
            // names are kept in encoded form.
            command.CommandText = "SELECT id_group FROM groups WHERE name_group = :name LIMIT 1";
            command.Parameters.AddWithValue("name", CodeString(name));
            try
            {
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    reader.Read();
                    id = reader.GetInt32(0);
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            finally
            {
                command.Connection.Close();
            }
            return id;
        }

        /// <summary>
        /// Добавляет новую группу
        /// </summary>
        static public void AddGroup(GroupDescription group)
        {
            string str;
            // Maps access to the one-letter code read back by the description loaders; the quotes
            // are part of the value because it is formatted unquoted into the SQL.
            switch (group.GroupAccess)
            {
                case VisibleAccess.Запрещен:
                    str = "'N'";
                    break;
                case VisibleAccess.Разрешен:
                    str = "'Y'";
                    break;
                default:
                    str = "'I'";
                    break;
            }

            string str2 = group.IsImageNeedSave ? "'Y'" : "'N'";
            string bleep;
            // A missing sound path is stored as an empty string rather than NULL.
            if (group.PathToBleep == null)
                bleep = "";
            else
                bleep = group.PathToBleep.Replace("\\", "\\\\");

            string[] cmdStr = new string[1];
            // ID 0 marks a group that is not yet stored and produces an insert in which the
            // database assigns id_group; any other ID updates the row with that id, including its
            // name, so renaming also goes through this method.
            if (group.ID == 0x0)
            {
                cmdStr[0] = string.Format("insert into groups (name_group, info, save_image, access, color, bleep, macros) values ('{0}','{1}',{2},{3},{4},'{5}','{6}')",
                CodeString(group.Name), CodeString(group.Information), str2, str, group.GroupСolor.ToArgb(), CodeString(bleep), CodeString(group.GroupMacros.ToDBString()));
            }
            else
            {
                cmdStr[0] = string.Format("update groups set name_group = '{0}', info = '{1}', save_image = {2}, access = {3}, color = {4}, bleep = '{5}', macros = '{6}' where id_group = {7}",
                  CodeString(group.Name), CodeString(group.Information), str2, str, group.GroupСolor.ToArgb(), CodeString(bleep), CodeString(group.GroupMacros.ToDBString()), group.ID);
            }

            // A single statement is passed as a one-element array.
            ExecuteNonQueryCommand(cmdStr);
        }

        /// <summary>
        /// Проверяет, определена ли группа c заданным именем
        /// </summary>
        /// <param name="groupName">Имя группы, которое нужно проверить</param>
        public static bool IsGroupExist(string groupName)
        {
            // A null or empty name returns false without touching the database.
            if (groupName == null || groupName.Length == 0) return false;
            MySqlCommand sql = GetSqlCommand();
            sql.CommandText = String.Format(@"select id_group from groups where name_group = '{0}'", CodeString(groupName));
            try
            {
                // Existence depends on whether any row is read. Unlike the other readers here
                // there is no catch, so query errors reach the caller after the finally block
                // closes the connection.
                using (MySqlDataReader reader = sql.ExecuteReader())
                {
                    if (reader.Read())
                        return true;
                    else
                        return false;
                }
            }
            finally
            {
                sql.Connection.Close();
            }
        }

        /// <summary>
        /// Добавляет множество новых групп автовладельцев
        /// </summary>
        public static void AddGroups(IEnumerable<string> groups)
        {
            // Each name gets its own AddGroup call and its own statement; names are not checked
            // with IsGroupExist first.
            foreach (string name in groups)
            {
                AddGroup(new GroupDescription(name));
            }
        }
    }
}
