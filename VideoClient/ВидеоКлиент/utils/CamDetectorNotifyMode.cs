namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Режим оповещения детектора
	/// </summary>
	public enum CamDetectorNotifyMode
	{
		/// <summary>
		/// Оповещения не делаются
		/// </summary>
		None,
		/// <summary>
		/// Оповеещения делаются без картинок
		/// </summary>
		NotificationsOnly,
		/// <summary>
		/// Оповещения делаются с одной маленькой картинкой
		/// </summary>
		WithImages,
		/// <summary>
		/// Оповеещения делаются со всеми картинками в высоком разрешении
		/// </summary>
		WithHiResImages
	}
}
