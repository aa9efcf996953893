/*
 * Account whose name and password live in settings, under keys that each subclass supplies. Reads,
 * writes and erasures go through the inherited setting calls, and опознатьНастройку claims only
 * those two keys.
 */
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Базовая учетная запись, имя и пароль которой хранятся в настройках
    /// </summary>
    public abstract class УчётнаяЗаписьBase : ПередатчикКомманды
    {
        public abstract string строкаИмени { get; }
        public abstract string строкаПароля { get; }

        /// <summary>
        /// Пароль для входа
        /// </summary>
        public abstract string Пароль { get; set; }

        protected override string строкаНастройки
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Имя для входа
        /// </summary>
        public virtual string Имя
        {
            get { return получитьНастройку(строкаИмени); }
            set
            {
                // Setting an empty name logs the account out: it erases both the name and the
                // password. A null name is not treated this way and is passed on to
                // изменитьНастройку.
                if (value == string.Empty)
                {
                    стеретьНастройку(строкаИмени);
                    стеретьНастройку(строкаПароля);
                    return;
                }
                изменитьНастройку(строкаИмени, value);
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public УчётнаяЗаписьBase(ПередатчикКомманды передатчик) : base(передатчик, 0)
        {
        }

        public override string ToString()
        {
            // An account with an empty name is shown as "анонимно".
            if (Имя != string.Empty)
                return Имя;
            return "анонимно";
        }

        /// <summary>
        /// Returns true only for this account's two keys, and stores nothing.
        /// </summary>
        public override bool опознатьНастройку(string настройка, string value)
        {
            return настройка == строкаИмени || настройка == строкаПароля;
        }

        /// <summary>Writes the setting, or erases it when the value is empty.</summary>
        protected void ИзменитьНастройкуИлиУдалитьЕслиEmpty(string настройка, string value)
        {
            // Both null and "" erase the setting, so no empty value is ever written.
            if (string.IsNullOrEmpty(value))
                стеретьНастройку(настройка);
            else
                изменитьНастройку(настройка, value);
        }

        public void СтеретьНастройки()
        {
            стеретьНастройку(строкаИмени);
            стеретьНастройку(строкаПароля);
        }
    }
}
