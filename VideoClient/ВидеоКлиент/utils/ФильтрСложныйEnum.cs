namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Управляет состоянием дочерних подменю или подфильтров при вызове метода ФильтрСложный
	/// </summary>
	public enum ФильтрСложныйEnum
	{
		/// <summary>
		/// 2 applies only to the selected items.
		/// </summary>
		Ничего=0,
		Всё=1,
		Выбранные=2,
		// the names the control (Domination) uses
		Отсутствует=Ничего,
		Подписанные=Выбранные
	}
}
