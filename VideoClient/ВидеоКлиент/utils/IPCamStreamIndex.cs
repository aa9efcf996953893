using System.ComponentModel;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// 0 selects the main stream and 1 the additional one.
	/// </summary>
	public enum IPCamStreamIndex
	{
		/// <summary>
		/// Основной
		/// </summary>
		[Description("Основной")]
		First = 0,

		/// <summary>
		/// Дополнительной
		/// </summary>
		[Description("Дополнительный")]
		Second = 1
	}

}
