/*
 * Binds motion recording quality to the keys motionquality.[zone] and motionmode.[zone]. It
 * exposes the stored resolution integer as КачествоДвижениеType and builds the matching resolution
 * setting object for the template key.
 */
using System.ComponentModel;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp
{
    /// <summary>Compression and resolution of the recording on motion.</summary>
    public class КачествоДвижение : КачествоBase
    {
        public КачествоДвижение(Видеовход видеовход, IВременнаяЗона временная_зона) : base(видеовход, временная_зона)
        {
        }

        protected override string QUALITY
        {
            get { return "motionquality"; }
        }

        protected override string RESOLUTION
        {
            get { return "motionmode"; }
        }

        [Description("Разрешение")]
        [System.ComponentModel.DisplayName("Разрешение")]
        [TypeConverter(typeof(РежимРаботы_РазрешениеConvertor))]
        [ОбъектНастройки(typeof(РазрешениеПоДвижению_ОбъектНастройки))]
        public КачествоДвижениеType Разрешение
        {
            // The stored integer is cast to the enum without a range check, so -1 or any other
            // stored number comes through as it is.
            get { return (КачествоДвижениеType)разрешение; }
            set { разрешение = (int)value; }
        }

        protected override ОбъектНастройки создатьОбъектРазрешения(int значение)
        {
            // Called with the parsed value from the template key, which is 0 if it did not parse.
            return new РазрешениеПоДвижению_ОбъектНастройки(this, (КачествоДвижениеType)значение);
        }
    }
}
