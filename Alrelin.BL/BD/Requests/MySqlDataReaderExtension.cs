/*
 * Adds unsigned getters to MySqlDataReader by reading the signed value of the same width and
 * casting it.
 */
using System;
using Devart.Data.MySql;

namespace Alrelin.BL.BD.Requests
{
    /// <summary>
    /// Дополнительные функции к MySQlDataReader 
    /// </summary>
    static public class MySqlDataReaderExtension
    {
        static public UInt16 GetUInt16(this MySqlDataReader dr, int index)
        {
            return (UInt16)dr.GetInt16(index);
        }

        /// <summary>
        /// In the default unchecked context the cast keeps the bits, so a stored -1 comes back from
        /// GetUInt32 as 4294967295.
        /// </summary>
        static public UInt32 GetUInt32(this MySqlDataReader dr, int index)
        {
            return (UInt32)dr.GetInt32(index);
        }

        static public UInt64 GetUInt64(this MySqlDataReader dr, int index)
        {
            return (UInt64)dr.GetInt64(index);
        }
    }
}
