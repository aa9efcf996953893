using System.ComponentModel;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Counting direction; 0 is down and 1 is up.
	/// </summary>
	public enum PeopleCounterDirection
	{
		/// <summary>
		/// Направление вниз
		/// </summary>
		[Description("Вниз")]
		Down = 0,
		
		/// <summary>
		/// Направление вверх
		/// </summary>
		[Description("Вверх")]
		Up = 1
	}
}
