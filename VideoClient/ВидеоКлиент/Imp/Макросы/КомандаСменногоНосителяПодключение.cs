/*
 * Mounts or unmounts the removable storage with the argument "1" or "0".
 */
using System.ComponentModel;
using System.Drawing.Design;
using packetParser;
using vi;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp.Макросы
{
	/// <summary>
	/// Mounts or unmounts the removable storage (RECORDS_MOUNT: "1" or "0").
	/// </summary>
	public class КомандаСменногоНосителяПодключение : КомандаBase
	{
		public static readonly string[] списокКомманд = { "Подключить", "Отключить" };

		private bool подключить;

		public КомандаСменногоНосителяПодключение(bool подключить)
		{
			this.подключить = подключить;
		}

		/// <summary>
		/// Mount (true) or unmount (false).
		/// </summary>
		[Editor(typeof(КомандаСменногоНосителяПодключение_Команда_Editor), typeof(UITypeEditor))]
		public bool Команда
		{
			get { return подключить; }
			set { подключить = value; }
		}

		public string Аргумент
		{
			get { return "Сменный носитель"; }
		}

		public string Значение
		{
			get { return string.Empty; }
		}

		public override void Parse(string args)
		{
			string s = (args ?? string.Empty).Trim();
			// Only an exact "1" or "0" after trimming is valid. Any other text also sets unmount,
			// so saving writes "0".
			invalidCommand = s != "0" && s != "1";
			подключить = s == "1";
		}

		public override SMacrosCommand[] GetNativeCommands()
		{
			return new[] { new SMacrosCommand((byte)МножествоКомманд.RECORDS_MOUNT, подключить ? "1" : "0") };
		}

	}
}
