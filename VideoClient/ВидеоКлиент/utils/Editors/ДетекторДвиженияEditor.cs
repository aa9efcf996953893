/*
 * Sensitivity editor for motion detectors. The preliminary step collects the motion detector of
 * each selected pair, from an array or a single pair, before the base step flags them for editing;
 * any other object adds nothing.
 */
using ВидеоКлиент.Imp;
using System;
using System.Collections;
using System.Windows.Forms;
using ВидеоКлиент.utils.Dialogs;

namespace ВидеоКлиент.utils.Editors
{
    public class ДетекторДвиженияEditor : ДетекторEditor
    {
        private ArrayList _детекторы = new ArrayList();

        protected override void предварительныеДействияСОбъектом(object obj)
        {
            if (obj is Array)
            {
                foreach (var двадетектора in ((Array)obj))
                    _детекторы.Add(((IДваДетектора)двадетектора).Движение);
            }
            else if (obj is IДваДетектора)
            {
                _детекторы.Add(((IДваДетектора)obj).Движение);
            }
            
            // Must come after collecting, because the base step walks this list.
            base.предварительныеДействияСОбъектом(obj);
        }

        protected override ICollection детекторы
        {
            get
            {
                return _детекторы;
            }
        }
    }
}
