using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Интерфейс описывает класс, который следит за сменой активного сервера
	/// </summary>
	public interface IСлушательСменыАктивногоСервера
	{
		/// <summary>
		/// Notified when the active server changes.
		/// </summary>
		void сменаСервера(Imp.Сервер сервер);
	}
}
