using System.ComponentModel;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Choice of network interfaces for connections; the numeric values are stored.
	/// </summary>
	public enum NetworkAdaptersRestriction
	{
		/// <summary>
		/// Не вводится ограничения, используются все доступные интерфейсы
		/// </summary>
		[Description("Использовать все доступные интерфейсы")]
		None = 0,
				
		/// <summary>
		/// Используется только различный от первичного
		/// Так же если дополнительный не существует, то используем первичный
		/// </summary>
		[Description("Использовать только дополнительный")]
		OnlySecondary = 1,
				
		/// <summary>
		/// Используется только первичный
		/// </summary>
		[Description("Использовать только основной")]
		OnlyPrimary = 2
	}
}
