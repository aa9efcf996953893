namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Тип детектора аналитики Samsung
	/// </summary>
	public enum SamsungAnalitycsDetectorType
	{
		/// <summary>
		/// Выключен
		/// </summary>
		Выкл=0,
		/// <summary>
		/// Детектор движения
		/// </summary>
		Движение=1,
		/// <summary>
		/// Детектор видеоаналитики
		/// </summary>
		Видеоаналитика=2
	}
}
