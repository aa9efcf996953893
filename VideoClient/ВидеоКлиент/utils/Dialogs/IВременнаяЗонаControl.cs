using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Интерфейс описывает пользовательский контрол, который должен
	/// выбирать соответствующую временную зону
	/// </summary>
	public interface IВременнаяЗонаControl
	{
		/// <summary>
		/// Provides the time zones for the control to choose from.
		/// </summary>
		ВременныеЗоныCollection Зоны {get;}
	}
}
