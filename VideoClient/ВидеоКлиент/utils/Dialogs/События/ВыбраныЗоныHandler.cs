/*
 * Callback signature carrying the ВыборЗонДетектораДиалог sender and the zones as a uint.
 */
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Dialogs.События
{
	public delegate void ВыбраныЗоныHandler(ВыборЗонДетектораДиалог sender, uint зоны);
}
