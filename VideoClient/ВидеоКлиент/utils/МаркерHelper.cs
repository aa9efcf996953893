using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// The source marker of a tree object, for the log entries about it.
	/// </summary>
	public static class МаркерHelper
	{
		/// <summary>
		/// The object's marker; null for an object that has none.
		/// </summary>
		public static МаркерИсточника получитьМаркерОбъекта(object объект)
		{
			var сМаркером = объект as IОбъектСМаркером;
			return сМаркером != null ? сМаркером.Маркер : null;
		}
	}
}
