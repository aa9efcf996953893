namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Цветность камеры ЧБ или Цвет
	/// </summary>
	public enum ЦветностьType
	{
		/// <summary>
		/// The values are 3 and 1, not consecutive, and are passed as they stand.
		/// </summary>
		Цвет=3,
		/// <summary>
		/// Чёрный белый
		/// </summary>
		ЧБ=1
	}
}
