/*
 * Exception that carries whatever message the caller passes in.
 */
using System;

namespace Alrelin.BL.Exeptions
{
    public class SettingsBuilderException : Exception
    {
        public SettingsBuilderException(string message)
            :base(message)
        { }
    }
}
