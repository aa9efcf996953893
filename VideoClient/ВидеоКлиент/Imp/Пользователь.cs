using System;
using System.ComponentModel;
using Clients;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A user account of a server, kept under "security.user.[N].": login, password, access level
    /// (stored as the server's access number: level × 10, 101 for the administrator), traffic limit
    /// and the network adapters the user may come through. An account exists while "enabled" is 1.
    /// </summary>
    public class Пользователь : ПередатчикКомманды, IПользователь
    {
        public const int УровеньАдминистратора = 11;

        private readonly Сервер сервер;

        public Пользователь(Сервер сервер, ПередатчикКомманды передатчик, int номер)
            : base(передатчик, номер)
        {
            this.сервер = сервер;
        }

        protected override string строкаНастройки
        {
            get { return "security.user.[" + порядковыйНомер + "]."; }
        }

        public override IСервер Сервер
        {
            get { return сервер; }
        }

        [DisplayName("Имя")]
        public string Имя
        {
            get { return получитьНастройку("login", string.Empty); }
            set
            {
                изменитьНастройку("login", value);
                изменитьНастройку("enabled", 1);
            }
        }

        [DisplayName("Пароль")]
        public string Пароль
        {
            get { return получитьНастройку("password", string.Empty); }
            set { изменитьНастройку("password", value); }
        }

        /// <summary>
        /// 1 (connect only) to 11 (administrator).
        /// </summary>
        [DisplayName("Уровень доступа")]
        public int Уровень_доступа
        {
            get { return TControlClient.CalcUserLevel(получитьНастройкуInt("accesslevel")); }
            set { изменитьНастройку("accesslevel", value >= УровеньАдминистратора ? 101 : Math.Max(1, value) * 10); }
        }

        /// <summary>
        /// Limit of the traffic sent to this user, 0 for none.
        /// </summary>
        public int TxLimit
        {
            get { return получитьНастройкуInt("txlimit"); }
            set { изменитьНастройку("txlimit", value); }
        }

        public NetworkAdaptersRestriction NetworkAdaptersRestriction
        {
            get { return (NetworkAdaptersRestriction)получитьНастройкуInt("adapters"); }
            set { изменитьНастройку("adapters", (int)value); }
        }

        /// <summary>
        /// Takes the account off the server: with "enabled" 0 the server and the client drop its
        /// settings.
        /// </summary>
        public void удалить()
        {
            изменитьНастройку("enabled", 0);
        }

        public override string ToString()
        {
            return Имя;
        }
    }
}
