namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Тип источника видеосигнала камеры
	/// </summary>
	public enum CamSourceType
	{
		/// <summary>
		/// 0 is the IP camera source and 1 the analogue one; values are stored.
		/// </summary>
		IP_камера = 0,
		Аналоговый = 1
	}
}
