namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Описывает любого рода кнопку
	/// </summary>
	public interface Кнопка
	{
		/// <summary>
		/// Метод обновляет кнопку
		/// </summary>
		void Update();
	}
}
