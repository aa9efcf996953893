using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using vi;
using ВидеоКлиент.utils.Editors;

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

        /// <summary>
        /// A right was switched (the dialog refreshes its rows: the server's rights limit the
        /// others').
        /// </summary>
        public event EventHandler ПолитикаИзменена;

        public ПолитикаБезопасностиОбъектаДляНастройки(IПолитикаБезопасностиОбъекта политика, IПолитикаБезопасностиОбъекта политикаСервера)
        {
            this.политика = (ПолитикаБезопасностиОбъекта)политика;
            this.политикаСервера = политикаСервера ?? this;
        }

        /// <summary>
        /// The object's own rights, as they are written to the server.
        /// </summary>
        [Browsable(false)]
        public ПолитикаБезопасностиОбъекта Собственная
        {
            get { return политика; }
        }

        protected void OnПолитикаИзменена()
        {
            var h = ПолитикаИзменена;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        public virtual bool ЗависимостьОтПодключения
        {
            get { return true; }
        }

        /// <summary>
        /// The server's own policy is its own server policy: it is not asked again (that would
        /// never end).
        /// </summary>
        private bool этоПолитикаСервера
        {
            get { return ReferenceEquals(политикаСервера, this); }
        }

        private bool естьПодключение
        {
            get { return !ЗависимостьОтПодключения || Подключение; }
        }

        [Editor(typeof(ПолитикаБезопасностиОбъекта_ПодключениеEditor), typeof(UITypeEditor))]
        public bool Подключение
        {
            get { return (политика.Подключение && (этоПолитикаСервера || политикаСервера.Подключение)); }
            set { политика.Подключение = value; OnПолитикаИзменена(); }
        }

        [Editor(typeof(ПолитикаБезопасностиОбъекта_НастройкаEditor), typeof(UITypeEditor))]
        public bool Настройка
        {
            get { return естьПодключение && (политика.Настройка && (этоПолитикаСервера || политикаСервера.Настройка)); }
            set { политика.Настройка = value; OnПолитикаИзменена(); }
        }

        [Editor(typeof(ПолитикаБезопасностиОбъекта_Воспроизведение_АрхиваEditor), typeof(UITypeEditor))]
        public bool Воспроизведение_Архива
        {
            get { return естьПодключение && (политика.Воспроизведение_Архива && (этоПолитикаСервера || политикаСервера.Воспроизведение_Архива)); }
            set { политика.Воспроизведение_Архива = value; OnПолитикаИзменена(); }
        }

        [Editor(typeof(ПолитикаБезопасностиОбъекта_УправлениеEditor), typeof(UITypeEditor))]
        public bool Управление
        {
            get { return естьПодключение && (политика.Управление && (этоПолитикаСервера || политикаСервера.Управление)); }
            set { политика.Управление = value; OnПолитикаИзменена(); }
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

        /// <summary>The dialog's "Устройство" column shows the row's object by its name.</summary>
        public override string ToString()
        {
            return Объект != null ? Объект.ToString() : base.ToString();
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
    /// The security policy of a server's user: what the server denies the user on each object,
    /// kept with the user's account ("security.user.[N].deny."): per camera "camera.[n].", per
    /// audio input "sound.[n].", the journal "journal.", the I/O devices "hw.", the server and its
    /// other objects "misc."; each with read
    /// (connect), write (configure), play (archive) and ptz (control), 1 where denied. Built on a
    /// server it is the policy of the user logged in; a server that has no policies denies nothing.
    /// </summary>
    public class ПолитикиБезопасности
    {
        private readonly Сервер сервер;
        private readonly ПередатчикКомманды пользователь;
        private readonly ВерсияСервера версия;

        public ПолитикиБезопасности(Сервер сервер)
        {
            this.сервер = сервер;
        }

        public ПолитикиБезопасности(IПользователь пользователь, ВерсияСервера версия)
        {
            this.пользователь = пользователь as ПередатчикКомманды;
            this.версия = версия;
        }

        private ПередатчикКомманды Пользователь
        {
            get
            {
                if (пользователь != null || сервер == null)
                    return пользователь;
                return сервер.Пользователи.OfType<Пользователь>().FirstOrDefault(u => u.Имя == сервер.Login);
            }
        }

        private bool Поддерживается
        {
            get
            {
                var в = версия ?? (сервер != null ? сервер.Версия : null);
                return в != null && в.ПоддерживаемПолитикуБезопасности;
            }
        }

        private static string ключ(IОбъектСУровнемДоступа объект)
        {
            var камера = объект as IВидеовход;
            if (камера != null)
                return "deny.camera.[" + камера.ПорядковыйНомер + "].";
            var звук = объект as IАудиоустройство;
            if (звук != null)
                return "deny.sound.[" + звук.ПорядковыйНомер + "].";
            // The journal and the I/O devices have rows of their own beside the server's; their
            // keys are not named by any first-commit file (guessed beside "misc").
            if (объект is IЖурнал)
                return "deny.journal.";
            if (объект is Hardware.IIODevices)
                return "deny.hw.";
            return "deny.misc.";
        }

        public IПолитикаБезопасностиОбъектаДляНастройки политикаСервера
        {
            get { return new ПолитикаБезопасностиОбъектаДляСервера(политикаНа(сервер)); }
        }

        public IПолитикаБезопасностиОбъекта политикаНа(IОбъектСУровнемДоступа объект)
        {
            var u = Пользователь;
            if (u == null || !Поддерживается)
                return new ПолитикаБезопасностиОбъекта(объект, true, true, true, true);
            string к = ключ(объект);
            return new ПолитикаБезопасностиОбъекта(объект,
                !u.получитьНастройкуBool(к + "read"), !u.получитьНастройкуBool(к + "write"),
                !u.получитьНастройкуBool(к + "play"), !u.получитьНастройкуBool(к + "ptz"));
        }

        /// <summary>
        /// Writes the rows of the policies dialog to the user's account (a camera row with its
        /// sound too).
        /// </summary>
        public void установить(IEnumerable разрешения)
        {
            if (!Поддерживается || Пользователь == null)
                return;
            foreach (var строка in разрешения.OfType<ПолитикаБезопасностиОбъектаДляНастройки>())
            {
                записать(строка.Собственная);
                var составная = строка as IПолитикаБезопасностиСоставногоОбъектаДляНастройки;
                var подчинённая = составная != null ? составная.ПолитикаБезопасностиПодчинённогоОбъекта as ПолитикаБезопасностиОбъектаДляНастройки : null;
                if (подчинённая != null)
                    записать(подчинённая.Собственная);
            }
        }

        private void записать(ПолитикаБезопасностиОбъекта политика)
        {
            if (политика == null || политика.Объект == null)
                return;
            var u = Пользователь;
            string к = ключ(политика.Объект);
            u.изменитьНастройку(к + "read", !политика.Подключение);
            u.изменитьНастройку(к + "write", !политика.Настройка);
            u.изменитьНастройку(к + "play", !политика.Воспроизведение_Архива);
            u.изменитьНастройку(к + "ptz", !политика.Управление);
        }
    }
}
