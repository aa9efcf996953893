/*
 * Exposes proxy settings as editable properties, each mapped to a named setting through the base
 * ПередатчикКомманды methods. The Description, DisplayName and Порядок attributes give the label,
 * hint and display order 0 to 3. опознатьНастройку claims every setting whose name starts with
 * "proxy_".
 */
using ВидеоКлиент.utils;
using System;
using CommonControls;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.RightClickMenus.Menus
{
    public class НастройкиProxy : ПередатчикКомманды
    {
        protected override string строкаНастройки { get { return string.Empty; } }

        [System.ComponentModel.Description("IP-адрес proxy-сервера"), System.ComponentModel.DisplayName("IP"), commonUtils.Порядок(0)]
        public string IP
        {
            get { return получитьНастройку("proxy_ip"); }
            set { изменитьНастройку("proxy_ip", value); }
        }
        [System.ComponentModel.Description("Порт proxy-сервера"), System.ComponentModel.DisplayName("Порт"), commonUtils.Порядок(1)]
        public int Порт
        {
            // The port is read through the integer variant of the base getter, while the setter
            // passes the int value as is.
            get { return получитьНастройкуInt("proxy_port"); }
            set { изменитьНастройку("proxy_port", value); }
        }
        [System.ComponentModel.Description("Имя учётной записи на proxy-сервере"), System.ComponentModel.DisplayName("Имя"), commonUtils.Порядок(2)]
        public string Имя
        {
            get { return получитьНастройку("proxy_username"); }
            set { изменитьНастройку("proxy_username", value); }
        }
        [System.ComponentModel.Description("Пароль для входа на proxy-сервер"), System.ComponentModel.DisplayName("Пароль"), commonUtils.Порядок(3)]
        public string Пароль
        {
            // Reads always return an empty string, while the setter still writes proxy_password.
            get { return string.Empty; }
            set { изменитьНастройку("proxy_password", value); }
        }

        public НастройкиProxy(ПередатчикКомманды передатчик)
            : base(передатчик, 0)
        {
        }

        public override string ToString()
        {
            return string.Empty;
        }

        public override bool опознатьНастройку(string настройка, string value)
        {
            // The match is case-sensitive and covers any "proxy_" setting, including names that
            // have no property here.
            if (настройка.StartsWith("proxy_"))
            {
                return true;
            }
            return false;
        }
    }
}
