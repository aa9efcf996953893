/*
 * Defines the PRO25 recording mode for cameras with sound and layers presentation metadata over
 * the three recording rates of РежимЗаписиВидеоСоЗвуком. Each override names a rate editor, a
 * converter, the settings object it maps to and a display name, then forwards get and set
 * unchanged. Other recorder modes in this document derive from it, and they either override these
 * properties or hide them with new.
 */
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    public class РежимЗаписиВидеоPRO25 : РежимЗаписиВидеоСоЗвуком
    {
        /// <summary>
        /// ОбъектНастройки links this rate to РежимЗаписиВидео_Всегда, and Движение and Тревога
        /// link to their own settings types in the same way.
        /// </summary>
        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиEditorPRO25), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СкоростьЗаписиConverter2))]
        [ВидеоКлиент.utils.Convertors.ОбъектНастройки(typeof(РежимЗаписиВидео_Всегда))]
        [System.ComponentModel.DisplayName("Всегда")]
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

        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиEditorPRO25), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СкоростьЗаписиConverter2))]
        [ВидеоКлиент.utils.Convertors.ОбъектНастройки(typeof(РежимЗаписиВидео_Движение))]
        [System.ComponentModel.DisplayName("Движение")]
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

        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиEditorPRO25), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СкоростьЗаписиConverter2))]
        [ВидеоКлиент.utils.Convertors.ОбъектНастройки(typeof(РежимЗаписиВидео_Тревога))]
        [System.ComponentModel.DisplayName("Тревога")]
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
        
        /// <summary>
        /// The constructor adds no state and passes the camera input and time zone straight to the
        /// base class.
        /// </summary>
        public РежимЗаписиВидеоPRO25(КамераСоЗвуком видеовход, ВидеоКлиент.Imp.IВременнаяЗона временнаяЗона)
            : base(видеовход, временнаяЗона)
        { }
    }
}
