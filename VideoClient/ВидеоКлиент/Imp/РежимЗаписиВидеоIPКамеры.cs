/*
 * Models the recording mode of one time zone for an IP camera, plus an H.264 variant. The always
 * and alarm rates get an IP rate editor, and the motion rate is hidden from the property grid. An
 * analytics on/off flag is stored under a setting key built from the time zone's ordinal number.
 * When a setting with that key arrives, опознатьНастройку claims it and refreshes the camera
 * input, and it passes every other setting to the base class.
 */
using System;
using ВидеоКлиент.Imp;
using commonUtils;
using ВидеоКлиент.Imp.ОбъектыНастройки;

namespace ВидеоКлиент.Imp
{
    [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.РежимЗаписиВидеоIPКамерыConverter))]
    public class РежимЗаписиВидеоIPКамеры : РежимЗаписиВидеоСоЗвуком
    {
        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиIPEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public override int Всегда
        {
            get
            {
                return base.Всегда;
            }
            set
            {
                base.Всегда = value;
            }
        }
        
        /// <summary>
        /// Browsable(false) only hides the motion rate from the property grid, and the value is
        /// still read and written through the base class.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override int Движение
        {
            get
            {
                return base.Движение;
            }
            set
            {
                base.Движение = value;
            }
        }

        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиIPEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public override int Тревога
        {
            get
            {
                return base.Тревога;
            }
            set
            {
                base.Тревога = value;
            }
        }

        [System.ComponentModel.DisplayName("Аналитика")]
        [ПорядокAttribute(5)]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.ВклВыклBoolConverter))]
        public bool Analytics
        {
            get
            {
                // For a time zone whose ПорядковыйНомер is 2, the key is "va_rec.[2]". The setter
                // writes under the same key, so the two strings must be built the same way.
                return получитьНастройкуBool("va_rec.[" + this.временнаяЗона.ПорядковыйНомер + "]");
            }
            set
            {
                изменитьНастройку("va_rec.[" + this.временнаяЗона.ПорядковыйНомер + "]", value);
            }
        }

        public override bool опознатьНастройку(string настройка, string value)
        {
            // The closing bracket keeps zone 1 from matching "va_rec.[12]". Any key that begins
            // with this zone's prefix is taken here.
            if (настройка.StartsWith("va_rec.[" + this.временнаяЗона.ПорядковыйНомер + "]"))
            {
                // A matching setting is consumed here: the input is refreshed and true is
                // returned, and the base handler never sees it.
                видеовход.Refresh();
                return true;
            }

            return base.опознатьНастройку(настройка, value);
        }

        public IPКамера IPCamera
        {
            get
            {
                // The cast relies on the constructor taking an IPКамера. It throws
                // InvalidCastException if видеовход holds any other type.
                return (IPКамера)base.видеовход;
            }
        }
        public РежимЗаписиВидеоIPКамеры(IPКамера видеовход, ВидеоКлиент.Imp.IВременнаяЗона временнаяЗона)
            : base(видеовход, временнаяЗона)
        { 
        }
    }

    /// <summary>
    /// The H.264 variant adds a fixed-values converter to the always and alarm rates. Motion stays
    /// hidden and the analytics flag is inherited.
    /// </summary>
    public class РежимЗаписиВидеоIPH264Камеры : РежимЗаписиВидеоIPКамеры
    {
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СкоростьЗаписиConverterFixedValues))]
        public override int Всегда
        {
            get
            {
                return base.Всегда;
            }
            set
            {
                base.Всегда = value;
            }
        }

        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СкоростьЗаписиConverterFixedValues))]
        public override int Тревога
        {
            get
            {
                return base.Тревога;
            }
            set
            {
                base.Тревога = value;
            }
        }
        public РежимЗаписиВидеоIPH264Камеры(IPКамера видеовход, ВидеоКлиент.Imp.IВременнаяЗона временнаяЗона)
            : base(видеовход, временнаяЗона)
        { }
    }
}
