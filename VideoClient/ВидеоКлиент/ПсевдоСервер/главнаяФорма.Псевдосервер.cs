using System;
using Cells;
using Clients;
using Connections;
using vi;
using ВидеоКлиент.Логика;
using ПсевдоСервер.Imp;

namespace ВидеоКлиент
{
	public abstract partial class главнаяФорма
	{
		private ServerClientsWorkThread псевдосервер;
		private readonly ServerClientCommonList зрителиПсевдосервера = new ServerClientCommonList();

		/// <summary>
		/// The pseudo-server: other clients log in to this client (as its user) on the port of the
		/// settings (none when it is 0) and see its video panel as the multi-view, input 0. Only
		/// when the licence has the pseudo-server feature (the demo licence has it).
		/// </summary>
		protected void запуститьПсевдосервер()
		{
			var порт = StartupSettings.Instance.PseudoServerPort;
			if (порт == 0 || !(videoPanel is TVideoPanel панель))
				return;
			HaspProtection.Init((ex, где) => log_добавитьСобытие(new Событие(где + ": " + ex.Message, ТипСобытияEnum.ОшибкаВСистеме)));
			try
			{
				HaspProtection.CheckFeatureIsAccessible(HaspProtection.NVRFeatures.ПсевдосерверFeature);
			}
			catch (Exception ex)
			{
				log_добавитьСобытие(new Событие("Псевдосервер: " + ex.Message, ТипСобытияEnum.Информация));
				return;
			}
			var модель = new МодельПсевдосервера(собственныйАдрес().ToString(), порт, () => Tuple.Create(Имя, Пароль), () => Title);
			// the panel paints its cells on a surface of its own size for the viewers, as often as the
			// least timegap of the subscribed viewers asks, and the compressor sends it as JPEG
			панель.createVirtualSurface(true, панель.Size);
			зрителиПсевдосервера.TimegapChanged += timegap => панель.ИнтервалПерерисовкиVirtualSurface = timegap;
			панель.createCompressionManager(зрителиПсевдосервера);
			псевдосервер = new ServerClientsWorkThread(порт, 0, this, клиент =>
			{
				клиент.ServerModel = модель;
				зрителиПсевдосервера.AddClient(клиент);
				return true;
			}, клиент => false, true);
		}

		protected void остановитьПсевдосервер()
		{
			псевдосервер?.Abort();
			(videoPanel as TVideoPanel)?.destroyCompressionManager();
			зрителиПсевдосервера.Dispose();
		}
	}
}
