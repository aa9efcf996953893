/*
 * Edits one IP-camera output as a SET command whose argument is the camIO signal prefix followed
 * by the text of an IPCameraGPIOEvent. Parse keeps the camera index, the lowest output set in the
 * change mask, and that output's state bit. GetNativeCommands writes a mask with only that one
 * output bit. The command is also invalid when the server's device at the camera number is not an
 * IPКамера.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Clients;
using packetParser;
using vi;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp.Макросы
{
	/// <summary>
	/// Closes or opens an output of an IP camera: the camIO signal the output's own menu sends
	/// (SET "signal camIO=камера 0 0 состояние маска").
	/// </summary>
	public class КомандаIPCamGPIO : КомандаBase
	{
		public const string НАЗВАНИЕ = "Контакт IP-камеры";

		private readonly Сервер сервер;
		private Tuple<int, int> аргумент;
		private bool замкнуть = true;

		public КомандаIPCamGPIO(Сервер сервер, IGPIOOutPin pin)
		{
			this.сервер = сервер;
			// Without a pin the command starts on camera 0, output 0.
			аргумент = pin != null ? Tuple.Create(pin.GPIO.Camera.ПорядковыйНомер, pin.Index) : Tuple.Create(0, 0);
		}

		public string Команда
		{
			get { return НАЗВАНИЕ; }
		}

		/// <summary>
		/// The camera's number and the output's index.
		/// </summary>
		[Editor(typeof(КомандаIPCamGPIOАргументEditor), typeof(UITypeEditor))]
		public Tuple<int, int> Аргумент
		{
			get { return аргумент; }
			set { аргумент = value; }
		}

		/// <summary>
		/// Close (true) or open (false) the output.
		/// </summary>
		public bool Значение
		{
			get { return замкнуть; }
			set { замкнуть = value; }
		}

		[Browsable(false)]
		public IPКамера Камера
		{
			get { return сервер.Видеоустройства[аргумент.Item1] as IPКамера; }
		}

		public override bool Invalid
		{
			get { return invalidCommand || Камера == null; }
		}

		public override void Parse(string args)
		{
			// Stays invalid unless a changed output is found, so a change mask of 0 also fails.
			invalidCommand = true;
			if (args == null || !args.StartsWith(IPCameraGPIO.SignalPrefix))
				return;
			IPCameraGPIOEvent команда;
			try
			{
				команда = IPCameraGPIOEvent.Parse(args.Substring(IPCameraGPIO.SignalPrefix.Length));
			}
			catch (Exception)
			{
				return;
			}
			// Only the lowest changed output is kept. Example: change mask 6 and state 4 give
			// output 1 (bit 1 is the first set bit), and bit 1 of the state is 0, so open; output
			// 2 is not written back on save.
			for (int i = 0; i < 32; i++)
			{
				if ((команда.OutputsChangeMask & (1 << i)) == 0)
					continue;
				аргумент = Tuple.Create(команда.CamIndex, i);
				замкнуть = (команда.OutputsState & (1 << i)) != 0;
				invalidCommand = false;
				return;
			}
		}

		public override SMacrosCommand[] GetNativeCommands()
		{
			int маска = 1 << аргумент.Item2;
			var команда = new IPCameraGPIOEvent
			{
				CamIndex = аргумент.Item1,
				OutputsState = замкнуть ? маска : 0,
				OutputsChangeMask = маска
			};
			// The event's text follows the same prefix that Parse checks for.
			return new[] { new SMacrosCommand((byte)МножествоКомманд.SET, IPCameraGPIO.SignalPrefix + команда) };
		}
	}
}
