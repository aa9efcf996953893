/*
 * A seconds editor whose maximum is 10 seconds; everything else comes from ЧислоСекундEditor.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
    public class ForestallingEditor : ЧислоСекундEditor
    {
        protected override int MaxValue
        {
            get
            {
                return 10;
            }
        }
    }
}
