/*
 * Places a source marker into a numbered cell, and clears a cell, optionally unconditionally,
 * returning a bool.
 */
using vi;

namespace ВидеоКлиент.Imp.События
{
	public interface IТревожныйВидService
	{
		void Выводить(int номерЯчейки, МаркерИсточника номерКамеры);

		bool ОчиститьЯчейку(int номерЯчейки, bool безусловно);
	}
}
