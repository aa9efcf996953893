namespace ВидеоКлиент.Imp
{
	/// <summary>
	/// Source that also knows its address within its parent server.
	/// </summary>
	public interface IРасширенныйИсточникСигнала : IИсточникСигнала
    {
        /// <summary>
        /// Порядковый номер источника в сервере-родителе.
        /// </summary>
        int Адрес { get; }
	}
}
