namespace ВидеоКлиент
{
	/// <summary>
	/// Names and texts shared by the client: the program title (the installer may rename it), the
	/// company folder and registry key, file extensions and message templates.
	/// </summary>
	public static class StringConsts
	{
		/// <summary>
		/// The shown program name; the uninstaller replaces it with the title written at install.
		/// </summary>
		public static string DominationTitle = DominationTitleOriginal;

		/// <summary>
		/// The name the settings keys are stored under, whatever the shown title is.
		/// </summary>
		public const string DominationTitleOriginal = "Domination";

		public const string TorlarexTitle = "Torlarex";

		public const string jpg_extension = ".jpg";
		public const string xml_extension = ".xml";

		public const string Камера = "Камера";

		/// <summary>
		/// Resource name of the local user's profile title.
		/// </summary>
		public const string ЛОКАЛЬНЫЙ_ПОЛЬЗОВАТЕЛЬ = "ЛОКАЛЬНЫЙ_ПОЛЬЗОВАТЕЛЬ";

		/// <summary>
		/// {0} is the file name.
		/// </summary>
		public const string ФайлУжеСуществуетПерезаписать = "Файл \"{0}\" уже существует. Перезаписать?";
	}
}
