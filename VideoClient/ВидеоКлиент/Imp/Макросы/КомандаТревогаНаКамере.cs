/*
 * Builds a macro command that raises an alarm on one camera, chosen by a sequence number parsed
 * from text and sent as a single CAMALARM native command.
 */
using packetParser;
using System;

namespace ВидеоКлиент.Imp.Макросы
{
    public class КомандаТревогаНаКамере : КомандаКамеры
	{
		public const string НАЗВАНИЕ = "Тревога";

		public КомандаТревогаНаКамере(Сервер сервер) :
			this(сервер, 0)
		{ }

		public КомандаТревогаНаКамере(Сервер сервер, int порядковыйНомер) :
			base(сервер, порядковыйНомер)
		{ }

		public string Значение
		{
			get
			{
				return string.Empty;
			}
		}

		public string Команда
		{
			get
			{
				return НАЗВАНИЕ;
			}
		}

		public override bool Invalid
		{
			get
			{
				// Invalid if the command was flagged, Камера is null, or the server version lacks
				// camera alarm support.
				return invalidCommand || Камера == null || !сервер.Версия.ПоддерживаемВызовТревогиНаКамере;
			}
		}

		public override void Parse(string args)
		{
			// Reset first so that empty or unparsable input leaves the number at -1.
			порядковыйНомер = -1;
			invalidCommand = false;

			if (args == null || args.Length == 0)
				return;

			string[] sp = args.Split(new[] { ' ' });

			if (sp.Length < 1)
				return;

			try
			{
				// Only the first space-separated token counts: "3 x" gives 3, and a parse failure
				// is swallowed.
				порядковыйНомер = int.Parse(sp[0]);
			}
			catch { }
		}

		public override SMacrosCommand[] GetNativeCommands()
		{
			return new[] {
				new SMacrosCommand((byte)vi.МножествоКомманд.CAMALARM, порядковыйНомер.ToString())
			};
		}
	}
}
