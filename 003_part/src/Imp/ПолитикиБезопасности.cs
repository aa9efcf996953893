using System.Collections.Generic;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// What the client's local security policy lets its user do with one object: connect to it,
    /// configure it, play its archive, control it. A right the policy refuses is refused whatever
    /// the user's access level on the server.
    /// </summary>
    public class ПолитикаБезопасностиОбъекта : IПолитикаБезопасностиОбъекта
    {
        public ПолитикаБезопасностиОбъекта(IОбъектСУровнемДоступа объект, bool подключение, bool настройка, bool воспроизведениеАрхива, bool управление)
        {
            Объект = объект;
            Подключение = подключение;
            Настройка = настройка;
            Воспроизведение_Архива = воспроизведениеАрхива;
            Управление = управление;
        }

        public IОбъектСУровнемДоступа Объект { get; private set; }
        public virtual bool Подключение { get; set; }
        public virtual bool Настройка { get; set; }
        public virtual bool Воспроизведение_Архива { get; set; }
        public virtual bool Управление { get; set; }
    }

    /// <summary>
    /// An object's policy as it is edited and applied under its server's: a right holds only when
    /// the server's policy grants it too, and, where the object's rights depend on connecting to it,
    /// only while connecting is allowed.
    /// </summary>
    public class ПолитикаБезопасностиОбъектаДляНастройки : IПолитикаБезопасностиОбъектаДляНастройки
    {
        private readonly ПолитикаБезопасностиОбъекта политика;
        private readonly IПолитикаБезопасностиОбъекта политикаСервера;

        public ПолитикаБезопасностиОбъектаДляНастройки(IПолитикаБезопасностиОбъекта политика, IПолитикаБезопасностиОбъекта политикаСервера)
        {
            this.политика = (ПолитикаБезопасностиОбъекта)политика;
            this.политикаСервера = политикаСервера ?? this;
        }

        public virtual bool ЗависимостьОтПодключения
        {
            get { return true; }
        }

        private bool разрешено(bool своё, bool серверное)
        {
            if (!своё)
                return false;
            if (!ReferenceEquals(политикаСервера, this) && !серверное)
                return false;
            return true;
        }

        private bool естьПодключение
        {
            get { return !ЗависимостьОтПодключения || Подключение; }
        }

        public bool Подключение
        {
            get { return разрешено(политика.Подключение, политикаСервера.Подключение); }
            set { политика.Подключение = value; }
        }

        public bool Настройка
        {
            get { return естьПодключение && разрешено(политика.Настройка, политикаСервера.Настройка); }
            set { политика.Настройка = value; }
        }

        public bool Воспроизведение_Архива
        {
            get { return естьПодключение && разрешено(политика.Воспроизведение_Архива, политикаСервера.Воспроизведение_Архива); }
            set { политика.Воспроизведение_Архива = value; }
        }

        public bool Управление
        {
            get { return естьПодключение && разрешено(политика.Управление, политикаСервера.Управление); }
            set { политика.Управление = value; }
        }

        public IОбъектСУровнемДоступа Объект
        {
            get { return политика.Объект; }
        }

        public IПолитикаБезопасностиОбъекта ПолитикаСервера
        {
            get { return политикаСервера; }
        }

        public IОбъектСУровнемДоступа Сервер
        {
            get { return политикаСервера.Объект; }
        }
    }

    /// <summary>
    /// The server's own policy: it is its own server policy.
    /// </summary>
    public class ПолитикаБезопасностиОбъектаДляСервера : ПолитикаБезопасностиОбъектаДляНастройки
    {
        public ПолитикаБезопасностиОбъектаДляСервера(IПолитикаБезопасностиОбъекта политика)
            : base(политика, null)
        {
        }
    }

    /// <summary>
    /// The local security policy of one server's objects, by the object's marker. An object the
    /// policy does not name yet is allowed everything until the policy is edited.
    /// </summary>
    public class ПолитикиБезопасности
    {
        private readonly Сервер сервер;
        private readonly Dictionary<МаркерИсточника, ПолитикаБезопасностиОбъекта> политики = new Dictionary<МаркерИсточника, ПолитикаБезопасностиОбъекта>();

        public ПолитикиБезопасности(Сервер сервер)
        {
            this.сервер = сервер;
        }

        private ПолитикаБезопасностиОбъекта своя(IОбъектСУровнемДоступа объект)
        {
            var маркер = ((IОбъектСМаркером)объект).Маркер;
            ПолитикаБезопасностиОбъекта политика;
            lock (политики)
            {
                if (!политики.TryGetValue(маркер, out политика))
                {
                    политика = new ПолитикаБезопасностиОбъекта(объект, true, true, true, true);
                    политики.Add(маркер, политика);
                }
            }
            return политика;
        }

        public IПолитикаБезопасностиОбъектаДляНастройки политикаСервера
        {
            get { return new ПолитикаБезопасностиОбъектаДляСервера(своя(сервер)); }
        }

        public IПолитикаБезопасностиОбъекта политикаНа(IОбъектСУровнемДоступа объект)
        {
            if (ReferenceEquals(объект, сервер))
                return политикаСервера;
            if (объект is IВидеовход || объект is IАудиоустройство)
                return new ПолитикаБезопасностиОбъектаДляКамерыИлиЗвука(своя(объект), политикаСервера);
            return new ПолитикаБезопасностиОбъектаДляНастройки(своя(объект), политикаСервера);
        }
    }
}
