/*
 * Turns a camera to a preset from four space-separated integers: camera, position, lock, priority.
 * The camera number lives in КомандаКамеры's порядковыйНомер, and the other three live in
 * АргументPTZ.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using packetParser;
using vi;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp.Макросы
{
	/// <summary>
	/// Turns a camera to a preset position (PTZ: "камера позиция блокировка приоритет").
	/// </summary>
	public class КомандаPTZ : КомандаКамеры
	{
		public const string НАЗВАНИЕ = "PTZ";

		/// <summary>
		/// A new command starts at position 1 with lock 1 and priority 1.
		/// </summary>
		private АргументPTZ значение = new АргументPTZ(1, 1, 1);

		public КомандаPTZ(Сервер сервер, Видеовход камера)
			: base(сервер, камера != null ? камера.ПорядковыйНомер : 0)
		{
		}

		public string Команда
		{
			get { return НАЗВАНИЕ; }
		}

		[TypeConverter(typeof(КомандаPTZ_ЗначениеConvertor))]
		[Editor(typeof(КомандаPTZ_ЗначениеEditor), typeof(UITypeEditor))]
		public АргументPTZ Значение
		{
			get { return значение; }
			set { значение = value; }
		}

		public override void Parse(string args)
		{
			invalidCommand = true;
			string[] sp = (args ?? string.Empty).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
			// Fewer than four fields, or any field that is not an integer, leaves the previous
			// values and marks the command invalid; extra fields are ignored. Example: "3 5 10 2"
			// gives camera 3, position 5, lock 10, priority 2.
			if (sp.Length < 4)
				return;
			int камера, позиция, блокировка, приоритет;
			if (!int.TryParse(sp[0], out камера) || !int.TryParse(sp[1], out позиция)
			    || !int.TryParse(sp[2], out блокировка) || !int.TryParse(sp[3], out приоритет))
				return;
			порядковыйНомер = камера;
			значение = new АргументPTZ(позиция, блокировка, приоритет);
			invalidCommand = false;
		}

		public override SMacrosCommand[] GetNativeCommands()
		{
			// Invariant culture writes plain digits in the same order Parse reads them.
			return new[] { new SMacrosCommand((byte)МножествоКомманд.PTZ, string.Format(CultureInfo.InvariantCulture,
				"{0} {1} {2} {3}", порядковыйНомер, значение.Позиция, значение.Блокировка, значение.Приоритет)) };
		}
	}
}
