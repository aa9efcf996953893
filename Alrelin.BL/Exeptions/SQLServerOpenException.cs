/*
 * Keeps only the MySqlException's message, not the exception itself; a null argument yields
 * Exception's default message.
 */
using System;
using Devart.Data.MySql;

namespace Alrelin.BL.Exeptions
{
    public class SQLServerOpenException : Exception
    {
        public SQLServerOpenException(MySqlException ex)
            :base(ex == null ? null : ex.Message)
        { }
    }
}
