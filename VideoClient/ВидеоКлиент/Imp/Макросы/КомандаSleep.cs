/*
 * A macro pause held in milliseconds, read from and written as a single integer.
 */
using System.Globalization;
using packetParser;
using vi;

namespace ВидеоКлиент.Imp.Макросы
{
	/// <summary>
	/// A pause of the macro (SLEEP, in milliseconds).
	/// </summary>
	public class КомандаSleep : КомандаBase
	{
		public const string НАЗВАНИЕ = "Пауза";

		private int миллисекунды = 1000;

		public string Команда
		{
			get { return НАЗВАНИЕ; }
		}

		public string Аргумент
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// The pause in milliseconds.
		/// </summary>
		public int Значение
		{
			get { return миллисекунды; }
			// Negative values clamp to 0.
			set { миллисекунды = value < 0 ? 0 : value; }
		}

		public override void Parse(string args)
		{
			int значение;
			// On failure the previous value stays (1000 for a new command). A parsed "-5" passes
			// through the setter and becomes 0.
			invalidCommand = !int.TryParse((args ?? string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out значение);
			if (!invalidCommand)
				Значение = значение;
		}

		public override SMacrosCommand[] GetNativeCommands()
		{
			return new[] { new SMacrosCommand((byte)МножествоКомманд.SLEEP, миллисекунды.ToString(CultureInfo.InvariantCulture)) };
		}
	}
}
