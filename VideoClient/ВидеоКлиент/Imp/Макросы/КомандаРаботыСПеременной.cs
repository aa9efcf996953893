using System.ComponentModel;
using System.Drawing.Design;
using packetParser;
using vi;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp.Макросы
{
	/// <summary>
	/// A macro command on a setting of the server: set it (SET), set it until the macro ends
	/// (TEMPSET), remember it (REMEMBER_VAR) or restore the remembered value (RESTORE_VAR). The
	/// native arguments are "настройка=значение" (only "настройка" for remember/restore).
	/// </summary>
	public class КомандаРаботыСПеременной : КомандаBase
	{
		public enum ENUM_CMD
		{
			заменить = 18,
			инкремент = 19
		}

		public static readonly string[] списокКомманд = { "Запомнить", "Восстановить", "Установить", "Временно установить" };

		private static readonly byte[] коды = { 18, 19, 1, 2 };

		private readonly Сервер сервер;
		private byte команда;
		private ОбъектНастройки аргумент;
		private string настройка = string.Empty;
		private string значение = string.Empty;

		public КомандаРаботыСПеременной(byte команда, ОбъектНастройки аргумент, Сервер сервер)
			: this(команда, сервер)
		{
			Аргумент = аргумент;
		}

		public КомандаРаботыСПеременной(byte команда, Сервер сервер)
		{
			this.команда = команда;
			this.сервер = сервер;
		}

		/// <summary>
		/// The index of the command in списокКомманд.
		/// </summary>
		public static int command2index(byte команда)
		{
			int index = System.Array.IndexOf(коды, команда);
			return index < 0 ? 2 : index;
		}

		[Browsable(false)]
		public Сервер Сервер
		{
			get { return сервер; }
		}

		[Editor(typeof(КомандаРаботыСПеременной_Команда_Editor), typeof(UITypeEditor))]
		public byte Команда
		{
			get { return команда; }
			set { команда = value; }
		}

		/// <summary>
		/// The setting the command works on.
		/// </summary>
		[Editor(typeof(КомандаРаботыСПеременной_АргументEditor), typeof(UITypeEditor))]
		public ОбъектНастройки Аргумент
		{
			get { return аргумент; }
			set
			{
				аргумент = value;
				if (value != null && value.Instance != null)
					настройка = value.Instance.ПолнаяСтрокаНастройки + value.PropertyName;
				invalidCommand = value == null || value is ИнвалидныйОбъектНастройки;
			}
		}

		/// <summary>
		/// The value to set (the same object as the argument: its Value).
		/// </summary>
		[TypeConverter(typeof(КомандаРаботыСПеременной_ЗначениеConvertor))]
		[Editor(typeof(КомандаРаботыСПеременной_ЗначениеEditor), typeof(UITypeEditor))]
		public ОбъектНастройки Значение
		{
			get { return аргумент; }
		}

		private bool безЗначения
		{
			get { return команда == (byte)ENUM_CMD.заменить || команда == (byte)ENUM_CMD.инкремент; }
		}

		/// <summary>
		/// Finds the object of the server that owns the setting; a setting no object claims is
		/// kept as read (ИнвалидныйОбъектНастройки).
		/// </summary>
		public override void Parse(string args)
		{
			args = args ?? string.Empty;
			int равно = args.IndexOf('=');
			настройка = (равно < 0 ? args : args.Substring(0, равно)).Trim();
			значение = равно < 0 ? string.Empty : args.Substring(равно + 1);
			ОбъектНастройки объект = сервер != null ? сервер.найтиОбъектНастройки(настройка, значение) : null;
			аргумент = объект ?? new ИнвалидныйОбъектНастройки(настройка, значение);
			invalidCommand = объект == null;
		}

		public override SMacrosCommand[] GetNativeCommands()
		{
			string текст = настройка;
			if (!безЗначения)
			{
				object v = аргумент != null && !(аргумент is ИнвалидныйОбъектНастройки) ? аргумент.Value : значение;
				текст += "=" + (v is System.Enum ? System.Convert.ToInt32(v).ToString() : System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
			}
			return new[] { new SMacrosCommand(команда, текст) };
		}
	}
}
