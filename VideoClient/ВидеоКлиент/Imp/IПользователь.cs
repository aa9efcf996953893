/*
 * Declares a user with a fixed name and a settable password, access level, TxLimit and network
 * adapter restriction.
 */
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    public interface IПользователь
    {
        string Имя { get; }
        string Пароль { get; set; }
        int Уровень_доступа { get; set; }
        int TxLimit { get; set; }
        NetworkAdaptersRestriction NetworkAdaptersRestriction { get; set; }
    }
}
