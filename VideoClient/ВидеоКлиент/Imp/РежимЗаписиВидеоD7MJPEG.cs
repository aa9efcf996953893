/*
 * Gives D7MJPEG recorders the PRO25 recording mode with a different rate editor. Each of the three
 * rate properties is redeclared with new, and its getter and setter pass straight through to the
 * PRO25 property, so the stored value is shared between the two.
 */
using ВидеоКлиент.Imp;
using commonUtils;

namespace ВидеоКлиент.Imp
{
    public class РежимЗаписиВидеоD7MJPEG : РежимЗаписиВидеоPRO25
    {
        /// <summary>
        /// Because new makes a separate member, the converter, settings-object and display-name
        /// attributes on PRO25's override are not carried over to this property. Code that holds a
        /// PRO25-typed reference reaches PRO25's property instead of this one.
        /// </summary>
        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиEditorD7MJPEG), typeof(System.Drawing.Design.UITypeEditor))]
        public new int Всегда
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

        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиEditorD7MJPEG), typeof(System.Drawing.Design.UITypeEditor))]
        public new int Движение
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

        [System.ComponentModel.Editor(typeof(ВидеоКлиент.utils.Editors.СкоростьЗаписиEditorD7MJPEG), typeof(System.Drawing.Design.UITypeEditor))]
        public new int Тревога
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

        public РежимЗаписиВидеоD7MJPEG(КамераСоЗвуком видеовход, ВидеоКлиент.Imp.IВременнаяЗона временнаяЗона)
            : base(видеовход, временнаяЗона)
        { }
    }
}
