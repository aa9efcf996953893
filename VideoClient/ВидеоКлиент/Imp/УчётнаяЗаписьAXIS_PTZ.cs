/*
 * Account for an AXIS PTZ camera. Its name and password are stored in the settings under their own
 * keys, so they stay apart from other account kinds.
 */
using vi;

namespace ВидеоКлиент.Imp
{
    public class УчётнаяЗаписьAXIS_PTZ : УчётнаяЗаписьBase
    {
        public override string строкаИмени { get { return "axis_ptz_username"; } }
        public override string строкаПароля { get { return "axis_ptz_cam_psw"; } }

        /// <summary>
        /// Пароль для входа
        /// </summary>
        public override string Пароль
        {
            // Reads and writes the setting directly, so setting null or an empty value stores it
            // and does not erase it.
            get { return this.получитьНастройку(this.строкаПароля); }
            set { this.изменитьНастройку(this.строкаПароля, value); }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public УчётнаяЗаписьAXIS_PTZ(ПередатчикКомманды передатчик)
            : base(передатчик)
        {
        }
    }
}
