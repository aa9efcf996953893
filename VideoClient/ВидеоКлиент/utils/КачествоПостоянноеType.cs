namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Режим качества качества для постоянного режима
	/// </summary>
	public enum КачествоПостоянноеType
	{
		/// <summary>
		/// Quality levels from 1 to 3; there is no "do not change" value here.
		/// </summary>
		Низкое=1,
		Среднее=2,
		Высокое=3
	}
}
