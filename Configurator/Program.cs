using System;
using System.Threading;
using System.Windows.Forms;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент
{
	/// <summary>
	/// The configurator program: the managed window with the configurator form in it.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The client's protected packet constants, as the ActiveX control hands them on before start.
		/// </summary>
		static readonly byte[] serializationBuf = { 192, 10, 16, 3, 1, 8, 6, 8, 11, 13, 10, 11, 0, 0, 0, 0 };

		/// <summary>
		/// The packet constants, handed to packetConsts.Deserialize before start as TimeSync's Main does.
		/// </summary>
		static readonly byte[] magicDataStream = {
			0x56, 0x49, 0x50, 0x41, 0x4b, 0x53, 0x52, 0x55, 0x10, 0x00, 0x00, 0x00, 0x0c, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x10, 0x00, 0xc0, 0x00, 0x00, 0x00, 0x80, 0x00, 0x00, 0x00 };

		[STAThread]
		static void Main(string[] args)
		{
			Thread.CurrentThread.Name = "GUI Thread";
			Application.EnableVisualStyles();

			var управляемаяФорма = new УправляемаяФорма();
			var конфигуратор = new ConfiguratorForm(управляемаяФорма, false, args.Length > 0 ? args[0] : null, null);
			конфигуратор.Dock = DockStyle.Fill;
			управляемаяФорма.Controls.Add(конфигуратор);
			управляемаяФорма.CreateControl();

			packetParser.packetConsts.Deserialize(magicDataStream);
			packetParser.ProtectedConsts.Deserialize(serializationBuf);

			конфигуратор.start(null, null);
			управляемаяФорма.Проект = конфигуратор.рабочийПроект;

			Application.Run(управляемаяФорма);
			конфигуратор.Dispose();
		}
	}
}
