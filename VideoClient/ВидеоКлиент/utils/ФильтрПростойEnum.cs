namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Управляет состоянием дочерних подменю или подфильтров при вызове метода ФильтрПростой
	/// </summary>
	public enum ФильтрПростойEnum
	{
		/// <summary>
		/// 0 none, 1 all.
		/// </summary>
		Ничего=0,
		Всё=1,
		// the names the control (Domination) uses
		Отсутствует=Ничего,
		ПоТипуСобытия=Всё
	}
}
