/*
 * Base of macro commands aimed at one camera of the server by its number. Subclasses read and
 * write порядковыйНомер in Parse and GetNativeCommands. A command counts as invalid when parsing
 * failed or no device comes back at that number.
 */
using System.ComponentModel;
using System.Drawing.Design;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp.Макросы
{
	/// <summary>
	/// A macro command addressed to one camera of the server (by its number).
	/// </summary>
	public abstract class КомандаКамеры : КомандаBase
	{
		protected readonly Сервер сервер;
		protected int порядковыйНомер;

		protected КомандаКамеры(Сервер сервер, int порядковыйНомер)
		{
			this.сервер = сервер;
			this.порядковыйНомер = порядковыйНомер;
		}

		[Browsable(false)]
		public Сервер Сервер
		{
			get { return сервер; }
		}

		[TypeConverter(typeof(КомандаКамеры_АргументConverter))]
		[Editor(typeof(КомандаКамеры_АргументEditor), typeof(UITypeEditor))]
		public int Аргумент
		{
			get { return порядковыйНомер; }
			set
			{
				порядковыйНомер = value;
				// Picking a camera in the editor clears a failed parse.
				invalidCommand = false;
			}
		}

		[Browsable(false)]
		public Видеовход Камера
		{
			// A negative number gives null without indexing the server's device list.
			get { return порядковыйНомер < 0 ? null : сервер.Видеоустройства[порядковыйНомер]; }
		}

		public override bool Invalid
		{
			get { return invalidCommand || Камера == null; }
		}
	}
}
