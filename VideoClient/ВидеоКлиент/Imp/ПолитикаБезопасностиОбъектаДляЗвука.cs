using System.ComponentModel;
using System.Drawing.Design;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// An audio input's row of a user's policies; a sound has nothing to control.
    /// </summary>
    public class ПолитикаБезопасностиОбъектаДляЗвука : ПолитикаБезопасностиОбъектаДляКамерыИлиЗвука
    {
        public ПолитикаБезопасностиОбъектаДляЗвука(IПолитикаБезопасностиОбъекта политика, IПолитикаБезопасностиОбъекта политикаСервера)
            : base(политика, политикаСервера)
        {
        }

        [Editor(typeof(ПолитикаБезопасностиОбъекта_НевидимоEditor), typeof(UITypeEditor))]
        public new bool Управление
        {
            get { return base.Управление; }
            set { base.Управление = value; }
        }
    }
}
