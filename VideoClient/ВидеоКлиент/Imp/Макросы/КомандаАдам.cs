/*
 * Switches one output of an ADAM module. The native arguments are "address flag pin": the flag
 * sits in the middle, while the struct holds only the address and the pin.
 */
using System;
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
	/// Closes or opens an output (relay) of an ADAM module (ADAM_SWITCH: "адрес флаг выход", as
	/// the output's own menu sends it).
	/// </summary>
	public class КомандаАдам : КомандаBase
	{
		public const string НАЗВАНИЕ = "ADAM";

		public struct АргументStruct
		{
			public int адрес;
			public int pin;

			public АргументStruct(int адрес, int pin)
			{
				this.адрес = адрес;
				this.pin = pin;
			}
		}

		private readonly Сервер сервер;
		private АргументStruct аргумент;
		/// <summary>
		/// A new command closes the output.
		/// </summary>
		private bool замкнуть = true;

		public КомандаАдам(Сервер сервер)
		{
			this.сервер = сервер;
		}

		[Browsable(false)]
		public Сервер Сервер
		{
			get { return сервер; }
		}

		public string Команда
		{
			get { return НАЗВАНИЕ; }
		}

		[TypeConverter(typeof(КомандаАдам_АргументConverter))]
		[Editor(typeof(КомандаАдам_АргументEditor), typeof(UITypeEditor))]
		public АргументStruct Аргумент
		{
			get { return аргумент; }
			set { аргумент = value; }
		}

		/// <summary>
		/// Close (true) or open (false) the output.
		/// </summary>
		[Editor(typeof(КомандаАдам_ЗначениеEditor), typeof(UITypeEditor))]
		public bool Значение
		{
			get { return замкнуть; }
			set { замкнуть = value; }
		}

		public override void Parse(string args)
		{
			invalidCommand = true;
			string[] sp = (args ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int адрес, флаг, pin;
			// Fewer than three integers marks the command invalid and keeps the previous address,
			// pin and state.
			if (sp.Length < 3 || !int.TryParse(sp[0], out адрес) || !int.TryParse(sp[1], out флаг) || !int.TryParse(sp[2], out pin))
				return;
			аргумент = new АргументStruct(адрес, pin);
			// Any non-zero flag means close. Example: "2 5 3" gives address 2, close, pin 3, and
			// is saved as "2 1 3".
			замкнуть = флаг != 0;
			invalidCommand = false;
		}

		public override SMacrosCommand[] GetNativeCommands()
		{
			// Writes the flag between the address and the pin, in the order Parse reads them.
			return new[] { new SMacrosCommand((byte)МножествоКомманд.ADAM_SWITCH, string.Format(CultureInfo.InvariantCulture,
				"{0} {1} {2}", аргумент.адрес, замкнуть ? 1 : 0, аргумент.pin)) };
		}
	}
}
