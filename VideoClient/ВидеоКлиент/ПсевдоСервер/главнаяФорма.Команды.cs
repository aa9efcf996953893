using System;
using System.Collections.Generic;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.Логика.ИпортЭкспортКонфигурации;
using ВидеоКлиент.Логика.Отладка;

namespace ВидеоКлиент
{
	public abstract partial class главнаяФорма : UI.IContextMenuExtender
	{
		/// <summary>
		/// The form's own commands in the inspector's context menu: a connected server the user may
		/// configure exports its settings to a file and imports them (the export mechanism is the one
		/// user of the form's ICursorManager); with the QC commands shown, a ready server's QC dialog;
		/// with the debug commands shown, a camera's diagnostics.
		/// </summary>
		IEnumerable<КоммандаКонтекстногоМеню> UI.IContextMenuExtender.GetCommands(IОбъектВДереве obj)
		{
			if (obj is Сервер сервер && сервер.Готов && сервер.МожемНастраивать)
			{
				yield return new КоммандаКонтекстногоМеню("Экспорт настроек", (s, e) => new МеханизмЭкспорта(сервер, this, this, this).вызвать(), 5);
				yield return new КоммандаКонтекстногоМеню("Импорт настроек", (s, e) => new МеханизмИмпорта(сервер, this, this).вызвать(), 6);
			}
			if (obj is Сервер серверОТК && серверОТК.Готов && настройки.ПоказыватьКомандыОТК)
				yield return new КоммандаКонтекстногоМеню("ОТК", (s, e) => показатьДиалогСбоку(new utils.Dialogs.ОТКДиалог(серверОТК, this), (CommonControls.Dialogs.IДиалог d, CommonControls.Dialogs.IДиалогManager m) => m.закрытьДиалогСбоку()), 7);
			if (obj is Видеовход && настройки.ПоказыватьКомандыОтладки)
				yield return new КоммандаКонтекстногоМеню("Отладка\\Диагностика", (s, e) => ДиагностикаЗависшейКамеры.Start(new[] { obj }, decodersManager, this, this), 200);
		}

		/// <summary>Returns to the first live view when the archive stays idle for the program's player view hold period.</summary>
		private Open1stViewLogic open1stViewLogic;

		/// <summary>
		/// The logic nothing else starts: the form's context-menu commands, the return to the first view
		/// (period: StartupSettings.PlayerViewHoldPeriodMinutes, 0 = off) and, with the debug commands
		/// shown, the threads dialog in the help menu; with StartupSettings.SDKPort (0 = off), the
		/// remote control of the client over that TCP port.
		/// </summary>
		private void запуститьКоманды()
		{
			инспекторОбъектов.AdditionalContextMenuCommandManager.SubscribeForContextMenuRequest(this);
			// a source's context menu offers the macro events linked to it in the server's events list
			new PresentersForServersEventsManager(диспетчерСерверов, this).Attach(инспекторОбъектов.AdditionalContextMenuCommandManager);
			open1stViewLogic = new Open1stViewLogic(this, рабочийПроект, this, TimeSpan.FromMinutes(StartupSettings.Instance.PlayerViewHoldPeriodMinutes));
			players.ChangePlayDirection += open1stViewLogic.ChangePlayDirection;
			open1stViewLogic.Start();
			if (настройки.ПоказыватьКомандыОтладки)
				menuItem_Помощь.MenuItems.Add(new System.Windows.Forms.MenuItem("Потоки", (s, e) => ThreadsDialog.Start(this, this)));
			if (StartupSettings.Instance.SDKPort != 0)
				new ЛогикаSDKСоединения(this, this, ClientList, cliDispatcher) { УправляемаяФорма = управляемаяФорма, МенеджерВидов = this, ДиспетчерСерверов = диспетчерСерверов,
					VideoPanel = VideoPanelsManager, ПанельПроигрывателя = панельПроигрывателя }.инициализировать(StartupSettings.Instance.SDKPort);
		}

		/// <summary>Plays the archive view's records by itself when the view says so (ВидType.Autoplay, kept in the views tree).</summary>
		private AutoplayController autoplayController;

		private void настроитьАвтовоспроизведение(bool автовоспроизведение)
		{
			autoplayController?.Stop();
			autoplayController = null;
			if (!автовоспроизведение)
				return;
			autoplayController = new AutoplayController(панельПроигрывателя, players, логикаПлеера);
			autoplayController.Start();
		}
	}
}
