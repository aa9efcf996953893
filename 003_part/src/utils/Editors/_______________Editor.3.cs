using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
}
