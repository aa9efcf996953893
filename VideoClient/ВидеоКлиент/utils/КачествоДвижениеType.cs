namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Режим качества качества для отправки по тревоге
	/// </summary>
	public enum КачествоДвижениеType
	{
        /// <summary>
        /// -1 keeps the current quality; the other values are quality levels.
        /// </summary>
        Не_изменять=-1,
		Низкое=1,
		Среднее=2,
		Высокое=3
	}
}
