/*
 * Internal exception with a fixed message about a wrong login and password.
 */
using System;
using Alrelin.BL.BD;

namespace Alrelin.BL.Exeptions
{
    internal class SecurityException: Exception
    {
        public SecurityException()
            : base("Неверные логин и пароль")
        {

        }
    }
}
