using System.ComponentModel;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Управляет состоянием камер при вызове метода ФильтрКамер
	/// </summary>
	public enum ФильтрКамерыEnum
	{
		/// <summary>
		/// Values 0 to 5 are stored; 5 combines all cameras with analytics.
		/// </summary>
		Ничего=0,
		Всё=1,
		Движение=2,
		Тревога=3,
		Аналитика=4,
		[Description("Всё+Аналитика")]
		ВсёИАналитика=5
	}
}
