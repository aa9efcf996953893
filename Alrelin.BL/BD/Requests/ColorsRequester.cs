/*
 * Keeps the color table in a static array indexed by color id and serves it through ColorEnum.
 * GetColor and SetColor both call LoadColors first, so the first use of either fills the array.
 * SetColor then changes the cached entry and writes it back with a MySQL REPLACE, which inserts
 * the row or overwrites the one with the same id.
 */
using System;
using System.Drawing;
using Devart.Data.MySql;
using Alrelin.AppFramework;
using Alrelin.BL.BD.Colors;
using Alrelin.Extentions.Loging;

namespace Alrelin.BL.BD.Requests
{
    public class ColorsRequester : DBRequester
    {
        /// <summary>
        /// Assigned before the query runs, so a failed or partial load is never retried. Slots with
        /// no table row keep their default value.
        /// </summary>
        private static DBColor[] _colors;

        /// <summary>
        /// Runs only once per process, on the first call. The array has a slot for each colour of
        /// ColorEnum, the ids of the color table.
        /// </summary>
        private static void LoadColors()
        {
            if (_colors == null)
            {
                _colors = new DBColor[(int)ColorEnum.SIZE];
                MySqlCommand command = GetSqlCommand();
                command.CommandText = "select id, color from color";
                try
                {
                    MySqlDataReader reader = command.ExecuteReader();
                    try
                    {
                        while (reader.Read())
                        {
                            int id = reader.GetInt32(0);
                            int color = reader.GetInt32(1);
                            // An id outside 0..SIZE-1 throws here; the inner catch logs it and the
                            // remaining rows are not read.
                            _colors[id] = new DBColor(id, color);
                        }
                    }
                    catch (Exception ex)
                    {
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
                    command.Connection.Close();
                }
            }
        }

        public static Color GetColor(ColorEnum color)
        {
            LoadColors();
            return _colors[(int)color].Color;
        }

        public static void SetColor(ColorEnum id, Color color)
        {
            SetColor((int)id, color);
        }

        public static void SetColor(int id, Color color)
        {
            LoadColors();
            // The cached entry is changed before the write, and the statement then uses that
            // entry's id and argbColor.
            _colors[id].Color = color;
            DBColor col = _colors[id];

            DBRequester.ExecuteNonQueryCommand(string.Format
                ("replace color values ( {0}, {1} )", col.id, col.argbColor)
                );
        }
    }
}
