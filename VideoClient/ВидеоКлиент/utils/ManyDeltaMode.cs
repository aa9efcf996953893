using System.ComponentModel;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Специальный тип описывающий режимы детектирования тревоги
	/// </summary>
	public enum ManyDeltaMode
	{
		/// <summary>
		/// Автоматический
		/// </summary>
		[Description("Автоматически")]
		Auto = 0,
		/// <summary>
		/// Минимальная задержка
		/// </summary>
		[Description("Минимальная задержка")]
		MinDelay = 1,
		/// <summary>
		/// Плавная кратинка
		/// </summary>
		[Description("Плавная картинка")]
		SmoothPicture = 2
	}
}
