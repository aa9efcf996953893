/*
 * Binds constant recording quality to the keys quality.[zone] and mode.[zone]. It exposes the
 * stored resolution integer as КачествоПостоянноеType and builds the matching resolution setting
 * object for the template key.
 */
using System.ComponentModel;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp
{
    /// <summary>Compression and resolution of the constant recording.</summary>
    public class КачествоПостоянно : КачествоBase
    {
        public КачествоПостоянно(Видеовход видеовход, IВременнаяЗона временная_зона) : base(видеовход, временная_зона)
        {
        }

        protected override string QUALITY
        {
            get { return "quality"; }
        }

        protected override string RESOLUTION
        {
            get { return "mode"; }
        }

        [Description("Разрешение")]
        [System.ComponentModel.DisplayName("Разрешение")]
        [TypeConverter(typeof(РежимРаботы_РазрешениеConvertor))]
        [ОбъектНастройки(typeof(РазрешениеПостоянно_ОбъектНастройки))]
        public КачествоПостоянноеType Разрешение
        {
            // The stored integer is cast to the enum without a range check; a missing setting
            // reads as 1.
            get { return (КачествоПостоянноеType)разрешение; }
            set { разрешение = (int)value; }
        }

        protected override ОбъектНастройки создатьОбъектРазрешения(int значение)
        {
            // Called with the parsed value from the template key, which is 0 if it did not parse.
            return new РазрешениеПостоянно_ОбъектНастройки(this, (КачествоПостоянноеType)значение);
        }
    }
}
