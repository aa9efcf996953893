/*
 * Declares a user list: add a user by name, password and access level, remove one by name, and
 * enumerate users. Events fire on user changes and server disconnect, and the interface also gives
 * login and version.
 */
using System.Collections.Generic;

namespace ВидеоКлиент.Imp
{
    public delegate void IОбъектСПользователямиHandler(IОбъектСПользователями sender);

    public interface IОбъектСПользователями : IОбъектСУровнемДоступа, IОбъектСМаркером
    {
        event IСерверПлеераHandler СерверОтключён;
        event IОбъектСПользователямиHandler ИзменениеПользователей;
        void добавитьПользователя(string Имя, string Пароль, int уровеньДоступа);
        IEnumerable<IПользователь> Пользователи { get; }
        void удалитьПользователя(string userName);
        void CheckForRebootToAvoidRemovedUserBug();
        string ToLongNameString();
        string Login { get; }
        vi.ВерсияСервера Версия { get; }
    }
}
