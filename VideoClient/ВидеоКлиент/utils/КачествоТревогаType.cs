namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Режим качества качества при тревоге
	/// </summary>
	public enum КачествоТревогаType
	{
        /// <summary>
        /// -1 keeps the current quality during an alarm.
        /// </summary>
        Не_изменять=-1,
		Низкое=1,
		Среднее=2,
		Высокое=3
	}
}
