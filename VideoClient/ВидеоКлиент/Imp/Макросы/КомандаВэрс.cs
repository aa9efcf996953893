/*
 * Arms or disarms loops of a ВЭРС panel with two integers: the address and a mask. The mask's low
 * 24 bits are the loops, and bit 24 is the arm flag. Parse splits the mask into loop bits and the
 * flag, and GetNativeCommands joins them back.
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
	/// Arms or disarms loops of a ВЭРС panel (VERS_SWITCH: "адрес маска"; the mask holds a bit per
	/// loop and the arm flag, as the panel's own menu sends it).
	/// </summary>
	public class КомандаВэрс : КомандаBase
	{
		public const string НАЗВАНИЕ = "ВЭРС";
		/// <summary>
		/// 1 &lt;&lt; 24, the bit just above the 24 loop bits of МАСКА_ШЛЕЙФОВ.
		/// </summary>
		private const int ФЛАГ_ПОСТАВИТЬ = 16777216;
		private const int МАСКА_ШЛЕЙФОВ = 0xFFFFFF;

		public struct АргументStruct
		{
			public int адрес;
			public int маскаШлейфов;

			public АргументStruct(int адрес, int маскаШлейфов)
			{
				this.адрес = адрес;
				this.маскаШлейфов = маскаШлейфов;
			}
		}

		private readonly Сервер сервер;
		private АргументStruct аргумент;
		private bool поставить = true;

		public КомандаВэрс(Сервер сервер)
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

		[TypeConverter(typeof(КомандаВэрс_АргументConverter))]
		[Editor(typeof(КомандаВэрс_АргументEditor), typeof(UITypeEditor))]
		public АргументStruct Аргумент
		{
			get { return аргумент; }
			set { аргумент = value; }
		}

		/// <summary>
		/// Arm (true) or disarm (false).
		/// </summary>
		[TypeConverter(typeof(КомандаВэрс_ЗначениеConverter))]
		[Editor(typeof(КомандаВэрс_ЗначениеEditor), typeof(UITypeEditor))]
		public bool Значение
		{
			get { return поставить; }
			set { поставить = value; }
		}

		public override void Parse(string args)
		{
			invalidCommand = true;
			string[] sp = (args ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int адрес, маска;
			if (sp.Length < 2 || !int.TryParse(sp[0], out адрес) || !int.TryParse(sp[1], out маска))
				return;
			// Example: "7 16777221" is 16777216 + 5, which gives address 7, loops at bits 0 and 2,
			// and arm. Bits above bit 23 never reach маскаШлейфов.
			аргумент = new АргументStruct(адрес, маска & МАСКА_ШЛЕЙФОВ);
			поставить = (маска & ФЛАГ_ПОСТАВИТЬ) != 0;
			invalidCommand = false;
		}

		public override SMacrosCommand[] GetNativeCommands()
		{
			// Masking again keeps loop bits set in the editor out of the flag bit. Example: loops
			// 5 with disarm are saved as "7 5".
			int маска = (аргумент.маскаШлейфов & МАСКА_ШЛЕЙФОВ) | (поставить ? ФЛАГ_ПОСТАВИТЬ : 0);
			return new[] { new SMacrosCommand((byte)МножествоКомманд.VERS_SWITCH,
				аргумент.адрес.ToString(CultureInfo.InvariantCulture) + " " + маска.ToString(CultureInfo.InvariantCulture)) };
		}
	}
}
