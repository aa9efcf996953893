using System.ComponentModel;
using packetParser;
using vi;

namespace ВидеоКлиент.Imp.Макросы
{
	/// <summary>
	/// One command of a macro as the macro editor shows it (columns Команда, Аргумент, Значение of
	/// the subclass). It is read from the server's native commands (Parse) and written back as
	/// native commands (GetNativeCommands); one editor command may stand for several native ones.
	/// </summary>
	public abstract class КомандаBase
	{
		protected bool invalidCommand;

		/// <summary>
		/// The command's arguments could not be read or name an object the server does not have.
		/// </summary>
		[Browsable(false)]
		public virtual bool Invalid
		{
			get { return invalidCommand; }
		}

		public abstract void Parse(string args);

		public abstract SMacrosCommand[] GetNativeCommands();

		/// <summary>
		/// The editor command for a native command of a macro the server sent.
		/// </summary>
		public static КомандаBase создать(SMacrosCommand native, Сервер сервер)
		{
			КомандаBase команда;
			switch ((МножествоКомманд)native.command)
			{
				case МножествоКомманд.SLEEP: команда = new КомандаSleep(); break;
				case МножествоКомманд.PTZ: команда = new КомандаPTZ(сервер, null); break;
				case МножествоКомманд.CAMALARM: команда = new КомандаТревогаНаКамере(сервер); break;
				case МножествоКомманд.VERS_SWITCH: команда = new КомандаВэрс(сервер); break;
				case МножествоКомманд.ADAM_SWITCH: команда = new КомандаАдам(сервер); break;
				case МножествоКомманд.RECORDS_COPY:
				case МножествоКомманд.RECORDS_REMOVE:
					команда = new КомандаСменногоНосителяЗаписи(native.command == (byte)МножествоКомманд.RECORDS_COPY); break;
				case МножествоКомманд.RECORDS_MOUNT: команда = new КомандаСменногоНосителяПодключение(true); break;
				case МножествоКомманд.SET:
					if (native.args != null && native.args.StartsWith(IPCameraGPIO.SignalPrefix))
					{
						команда = new КомандаIPCamGPIO(сервер, null);
						break;
					}
					команда = new КомандаРаботыСПеременной(native.command, сервер);
					break;
				case МножествоКомманд.TEMPSET:
				case МножествоКомманд.REMEMBER_VAR:
				case МножествоКомманд.RESTORE_VAR:
					команда = new КомандаРаботыСПеременной(native.command, сервер); break;
				default:
					команда = new КомандаБезРедактора(native.command); break;
			}
			команда.Parse(native.args);
			return команда;
		}

		/// <summary>
		/// A native command the editor has no form for: kept as it came, so saving the macro does
		/// not lose it.
		/// </summary>
		private class КомандаБезРедактора : КомандаBase
		{
			private readonly byte код;
			private string аргументы;

			public КомандаБезРедактора(byte код)
			{
				this.код = код;
			}

			public string Команда
			{
				get { return ((МножествоКомманд)код).ToString(); }
			}

			public string Аргумент
			{
				get { return аргументы; }
			}

			public string Значение
			{
				get { return string.Empty; }
			}

			public override void Parse(string args)
			{
				аргументы = args ?? string.Empty;
			}

			public override SMacrosCommand[] GetNativeCommands()
			{
				return new[] { new SMacrosCommand(код, аргументы) };
			}
		}
	}
}
