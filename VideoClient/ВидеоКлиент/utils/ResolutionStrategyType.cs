namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Специальный тип описывающиЙ режимы при обработке потока низкого и высокого разрешения
	/// </summary>
	public enum ResolutionStrategyType
	{
		/// <summary>
		/// Numeric values 0 to 2 are stored; keep them.
		/// </summary>
		Авто=0,
		Всегда_высокое=1,
		Всегда_низкое=2,
		// the analytics' names: main stream / substream
		NATIVE=Всегда_высокое,
		SUBSTREAM=Всегда_низкое,
		// the control's (Domination) names
		TopResolution=Всегда_высокое,
		Substream=Всегда_низкое,
		MinResolution=Всегда_низкое,
	}
}
