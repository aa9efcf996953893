using System;
using System.ComponentModel.Design;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Domination.Plugins;
using vi;
using ВидеоКлиент;
using ВидеоКлиент.Логика;

namespace Domination
{
	/// <summary>
	/// The client program: the managed window with the client form in it, the modules and the
	/// plug-ins of the Plugins folder beside the program.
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

		/// <summary>
		/// The program's settings go to the client library (StartupSettings) before start: the keep-alive interval of the
		/// users-actions observer, the WCF login, the titles' scale, the project's default timegap, the player's and the pseudo-server's port, the address the LAN search for servers goes to.
		/// </summary>
		internal static void передатьНастройки()
		{
			var настройки = Properties.Settings.Default;
			var startup = StartupSettings.Instance;
			startup.KeepAliveSignalIntervalSeconds = настройки.KeepAliveSignalIntervalSeconds;
			startup.WcfLogin = настройки.WCF_login;
			startup.WcfPassword = настройки.WCF_password;
			startup.TitlesScaleFactor = настройки.TitlesScaleFactor;
			startup.TitlesSizeDifferenceFactor = настройки.TitlesSizeDifferenceFactor;
			startup.TimegapDefaultValue = настройки.TimegapDefaultValue;
			startup.PlayerSpeedSkipFrames = настройки.PlayerSpeedSkipFrames;
			startup.PlayerViewHoldPeriodMinutes = настройки.PlayerViewHoldPeriodMinutes;
			startup.DontShowSecondNetworkWarning = настройки.DontShow2ndNetworkWarning;
			startup.PseudoServerPort = настройки.PseudoServerPort;
			startup.ServersSearchAddress = настройки.ServersSearchAddress;
			startup.SDKPort = настройки.SDKPort;
		}

		[STAThread]
		static void Main(string[] args)
		{
			Thread.CurrentThread.Name = "GUI Thread";
			Application.EnableVisualStyles();
			передатьНастройки();

			var управляемаяФорма = new УправляемаяФорма();
			var клиентскаяФорма = new КлиентскаяФорма(управляемаяФорма, false, args.Length > 0 ? args[0] : null, null);
			клиентскаяФорма.Dock = DockStyle.Fill;
			управляемаяФорма.Controls.Add(клиентскаяФорма);
			управляемаяФорма.CreateControl();

			packetParser.packetConsts.Deserialize(magicDataStream);
			packetParser.ProtectedConsts.Deserialize(serializationBuf);

			клиентскаяФорма.start(null, null);
			управляемаяФорма.Проект = клиентскаяФорма.рабочийПроект;

			var modules = new ModulesManager(new Tuple<string, Func<IServiceProvider, IDisposable>, bool>[0]);
			var services = клиентскаяФорма.создатьСервисы();
			services.AddService(typeof(IModulesConfigurator), modules);
			modules.Init(services);

			Action<string, Exception> onError = (where, ex) =>
				клиентскаяФорма.log_добавитьСобытие(new Событие("Ошибка при " + where + ": " + ex.Message, ТипСобытияEnum.ОшибкаВСистеме));
			var plugins = new PluginsManager(services, onError, Assembly.GetExecutingAssembly().GetName().Version);
			plugins.ReadDirectory(Application.StartupPath);
			plugins.InitPlugins(message => клиентскаяФорма.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Информация)));

			Application.Run(управляемаяФорма);

			plugins.Dispose();
			modules.Dispose();
			клиентскаяФорма.Dispose();
		}
	}
}
