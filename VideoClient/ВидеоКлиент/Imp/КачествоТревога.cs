/*
 * Binds alarm recording quality to the keys alarmquality.[zone] and alarmmode.[zone]. It exposes
 * the stored resolution integer as КачествоТревогаType and builds the matching resolution setting
 * object for the template key.
 */
using System.ComponentModel;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp
{
    /// <summary>Compression and resolution of the recording on alarm.</summary>
    public class КачествоТревога : КачествоBase
    {
        public КачествоТревога(Видеовход видеовход, IВременнаяЗона временная_зона) : base(видеовход, временная_зона)
        {
        }

        protected override string QUALITY
        {
            get { return "alarmquality"; }
        }

        protected override string RESOLUTION
        {
            get { return "alarmmode"; }
        }

        [Description("Разрешение")]
        [System.ComponentModel.DisplayName("Разрешение")]
        [TypeConverter(typeof(РежимРаботы_РазрешениеConvertor))]
        [ОбъектНастройки(typeof(РазрешениеПоТревоге_ОбъектНастройки))]
        public КачествоТревогаType Разрешение
        {
            // The stored integer is cast to the enum without a range check; a missing setting
            // reads as 1.
            get { return (КачествоТревогаType)разрешение; }
            set { разрешение = (int)value; }
        }

        protected override ОбъектНастройки создатьОбъектРазрешения(int значение)
        {
            // Called with the parsed value from the template key, which is 0 if it did not parse.
            return new РазрешениеПоТревоге_ОбъектНастройки(this, (КачествоТревогаType)значение);
        }
    }
}
