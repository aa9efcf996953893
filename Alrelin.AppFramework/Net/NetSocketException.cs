/*
 * Wraps a socket error code in an exception whose text comes from ToString, which picks a fixed
 * Russian message for that code.
 */
namespace Alrelin.AppFramework.Net
{
    public class NetSocketException : System.Exception
    {
        /// <summary>
        /// Set once by the constructor and read only by ToString.
        /// </summary>
        private NetSocketExceptionErrorCode _code;

        public NetSocketException(NetSocketExceptionErrorCode code)
        {
            _code = code;

        }

        /// <summary>
        /// Replaces the usual type-and-stack-trace text with one message per code. LostConnect and
        /// ReadNull return the same text, and any value without a case falls to the default branch.
        /// </summary>
        public override string ToString()
        {
            switch (_code)
            {
                case NetSocketExceptionErrorCode.LostConnect:
                    {
                        return "Проверка показала отсутствие связи";
                    }
                case NetSocketExceptionErrorCode.ReadNull:
                    {
                        return "Проверка показала отсутствие связи";
                    }
                case NetSocketExceptionErrorCode.WriteError:
                    {
                        return "Ошибка записи данных";
                    }
                case NetSocketExceptionErrorCode.AliveSocketUse:
                    {
                        return "Внешнее использование функций действующего сокета";
                    }
                default:
                    {
                        return "Неизвестная ошибка";
                    }
            }
        }
    }
}
