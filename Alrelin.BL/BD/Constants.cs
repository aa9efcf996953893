using System.Drawing;

namespace Alrelin.BL.BD
{
	/// <summary>
	/// Содержит константные переменные, используемые программой
	/// </summary>
	public abstract class Constants
	{
		#region Константные переменные
		#region Цвета

		/// <summary>
		/// Класс, содержащий в себе описание цветов по-умолчанию
		/// </summary>
		public abstract class DefColors
		{
			protected DefColors() { }

			/// <summary>
			/// Стандартный цвет карточки в поисковом окне, которую не установил пользователь
			/// </summary>
			public static readonly Color StandartColor = Color.White;
			/// <summary>
			/// Цвет регистрируемой машины
			/// </summary>
			public static readonly Color UserAddColor = Color.Azure;
			/// <summary>
			/// Цвет машины, регистрируемой в полях регистрации
			/// </summary>
			public static readonly Color UserAddRegCarColor = Color.PaleTurquoise;
			/// <summary>
			/// Цвет зарегистрированной машины
			/// </summary>
			public static readonly Color RegCarColor = Color.PaleGreen;
			/// <summary>
			/// Цвет удаленной машины
			/// </summary>
			public static readonly Color DeletedCarColor = Color.PaleGoldenrod;
			/// <summary>
			/// Цвет некорректной машины
			/// </summary>
			public static readonly Color UncorrectCarColor = Color.Bisque;
			/// <summary>
			/// Цвет неопознанной машины
			/// </summary>
			public static readonly Color UnknownCarColor = Color.MistyRose;
		}

		#endregion

		/// <summary>
		/// Ограничения на количество символов в полях ввода
		/// </summary>
		public const int MarkAndModelMaxSymbols = 26;

		/// <summary>
		/// Input limits for the two plate parts; IsNumberFull checks the minimums (5 and 2).
		/// </summary>
		public const int CarNoMaxSymbols = 10;
		public const int CarNoRegionMaxSymbols = 3;
		public const int CarNoMinSymbols = 5;
		public const int CarNoRegionMinSymbols = 2;

		public const int InfoMaxSymbols = 40;
		public const int UserNameMaxSymbols = 30;
		public const int PasswordMaxSymbols = 40;
		public const int IPAddressMaxSymbols = 15;
		public const int PortMaxSymbols = 5;
		/// <summary>
		/// Windows key codes for Escape and Enter.
		/// </summary>
		public const int EscapeCodeKey = 27;
		public const int EnterCodeKey = 13;

		public const string DominationAutoServerName = "Domination АВТО Сервер";

		#endregion

	}
}
