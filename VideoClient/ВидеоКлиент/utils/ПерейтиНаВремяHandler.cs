using System;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Описывает обработчик события перехода к определённому времени в плеере
	/// </summary>
	public delegate void ПерейтиНаВремяHandler(object sender, DateTime time);
}
