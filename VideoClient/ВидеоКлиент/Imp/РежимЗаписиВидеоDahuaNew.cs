/*
 * Adapts the PRO25 recording mode for the newer Dahua recorders. It overrides the three rate
 * properties, Всегда, Движение and Тревога, to attach a Dahua-specific editor and a fixed-values
 * converter, and it restates the settings-object type and display name that PRO25 uses. The
 * getters and setters only forward to PRO25, so storage and change handling stay there.
 */
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    public class РежимЗаписиВидеоDahuaNew : РежимЗаписиВидеоPRO25
    {
        /// <summary>
        /// Declared with override rather than new, so a call through a PRO25-typed reference still
        /// dispatches here, and the object has one Всегда member instead of two.
        /// </summary>
        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиEditorDahuaNew), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СкоростьЗаписиConverterFixedValues))]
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

        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиEditorDahuaNew), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СкоростьЗаписиConverterFixedValues))]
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

        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиEditorDahuaNew), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(ВидеоКлиент.utils.Convertors.СкоростьЗаписиConverterFixedValues))]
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
        /// The constructor adds no state and hands the camera input and time zone unchanged to
        /// PRO25.
        /// </summary>
        public РежимЗаписиВидеоDahuaNew(КамераСоЗвуком видеовход, ВидеоКлиент.Imp.IВременнаяЗона временнаяЗона)
            : base(видеовход, временнаяЗона)
        { }
    }
}
