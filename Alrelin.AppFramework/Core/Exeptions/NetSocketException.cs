/*
 * Wraps a NetSocketExceptionErrorCode in an exception whose ToString returns a fixed Russian
 * message for that code instead of the usual type name, message and stack trace.
 */
using System;
using Alrelin.AppFramework.Net;

namespace Alrelin.AppFramework.Core.Exeptions
{
    public class NetSocketException : Exception
    {
        private          NetSocketExceptionErrorCode _code;

        public NetSocketException(NetSocketExceptionErrorCode code)
        {
            _code = code;
        }

        /// <summary>
        /// LostConnect and ReadNull share one text, and any code without a case, including
        /// undefined enum values, gets the default message.
        /// </summary>
        public override string ToString()
        {
            switch (_code)
            {
                case NetSocketExceptionErrorCode.LostConnect:
                    return "Проверка показала отсутствие связи";
                case NetSocketExceptionErrorCode.ReadNull:
                    return "Проверка показала отсутствие связи";
                case NetSocketExceptionErrorCode.WriteError:
                    return "Ошибка записи данных";
                case NetSocketExceptionErrorCode.AliveSocketUse:
                    return "Внешнее использование функций действующего сокета";
                default:
                    return "Неизвестная ошибка";
            }
        }

    }
}
