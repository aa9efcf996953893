/*
 * Exception with a fixed message saying no user exists for the requested ID.
 */
using System;

namespace Alrelin.BL.Exeptions
{
    public class UserNotExistsException : Exception
    {
        public UserNotExistsException()
            : base("Пользователя с запрашиваемым ID не существует.")
        {
        }
    }
}
