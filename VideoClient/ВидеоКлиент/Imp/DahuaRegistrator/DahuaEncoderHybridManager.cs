/*
 * Manages a Dahua encoder whose main channel is channel 0 of a hybrid server. Connecting opens a
 * side setup dialog, and the real setup happens in AddDahuaEncoder when the dialog calls it back.
 * That method configures the chosen channels and channel 0 from one reference description,
 * registers a DahuaSdkManager under key 0 and switches the channels back on after a pause.
 * Disconnecting removes registrator 0 and disables every channel whose model is a Domination Dahua
 * channel model. Model changes, account changes and reconnects all lead back to the same dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonControls.Dialogs;
using ВидеоКлиент.Imp.DahuaRegistrator.SDK;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Dialogs;
using vi;

namespace ВидеоКлиент.Imp.DahuaRegistrator
{
	/// <summary>
	/// Класс управляющий логикой при подключении Dahua-энкодеров.
	/// </summary>
	public sealed class DahuaEncoderHybridManager : DahuaEncoderBaseManager
	{
		/// <summary>
		/// Returns the server mode string; ModelChanging acts only when it equals HybridMarker.
		/// </summary>
		private readonly Func<string> _isHybridServer;
		private const string HybridMarker = "d201704";

		public DahuaEncoderHybridManager(
			ГруппаКамер channels,
			СистемныеОбъекты systemObjects,
			Func<int> getIpCamerasCount,
			Func<int> getAllVideoinputsCount,
			Action<int> changeIpCamerasCount,
			Func<string> isHybridServer)
			: base(channels, systemObjects, getIpCamerasCount, getAllVideoinputsCount, changeIpCamerasCount)
		{
			_isHybridServer = isHybridServer;
		}

		/// <summary>
		/// Shows the setup dialog with the channel names; AddDahuaEncoder runs when the dialog
		/// invokes it, and the close callback just closes the side dialog.
		/// </summary>
		protected override void ConnectDahuaEncoder(
			int firstChannelNumber,
			IPCamDescription desc,
			string ip,
			string login,
			string password,
			bool isServerHybrid)
		{
			var dialogManager = SystemObjects.диалогManager;
			var cameras = Channels.Select(cam => cam.ToString()).ToList();
			var dialog = new DahuaEncoderHybridSetupDialog(AddDahuaEncoder, cameras, ip, login, password);
			dialogManager.показатьДиалогСбоку(dialog, (s, m) => { m.закрытьДиалогСбоку(); });
		}

		/// <summary>
		/// Tears down the encoder group, then reopens the dialog with channel 0's IP and the new
		/// credentials; true is returned before the user finishes the dialog.
		/// </summary>
		public override bool UserChangedCamerasAccount(IPКамера[] cameras, string login, string pass)
		{
			var result = true;
			var encoderChannel = (IPКамера)Channels[0];
			DisconnectCamera(0);
			ConnectDahuaEncoder(0, null, encoderChannel.IP.ToString(), login, pass, true);
			return result;
		}

		/// <summary>
		/// Runs as async void, so the dialog does not wait for it; any exception, including from
		/// First or an out-of-range URL index, only changes the status label. The order is: switch
		/// channels off and mark them forbidden, configure them, register, wait, then switch them
		/// on.
		/// </summary>
		private async void AddDahuaEncoder(DahuaEncoderHybridSetupDialog gialog, IEnumerable<int> choosenCameras, string login, string password, string ipAddress)
		{
			try
			{
				gialog.AddEncoderButton.Enabled = false;
				gialog.Enabled = true;
				gialog.resumeLabel.Text = "Подождите, идет настройка энкодера..";
				var dahuaEncoderEtalon = SystemObjects.IPCamDescriptions.First((d) => d.Index == 18720);
				var urls = dahuaEncoderEtalon.PossibleUrls;
				var urls2 = dahuaEncoderEtalon.PossibleUrls2;
				// Empties the registrators so the Add under key 0 further down starts from an
				// empty collection.
				Registrators.Clear();
				var encoderChannel = (IPКамера)Channels[0]; // Первый (главный) канал
				if (encoderChannel.Состояние == ВклВыклType.Вкл)
				{
					encoderChannel.Состояние = ВклВыклType.Выкл;
				}
				encoderChannel.SetModelInternal(IPCamModelType.Запрещена);
				var choosenChannelsSet = choosenCameras as int[] ?? choosenCameras.ToArray();
				// Switches each chosen channel off and marks it forbidden before any settings
				// change, in ascending channel order.
				foreach (var i in choosenChannelsSet.OrderBy(i => i))
				{
					var mainCamera = (IPКамера)Channels[i];
					if (mainCamera.Состояние == ВклВыклType.Вкл)
					{
						mainCamera.Состояние = ВклВыклType.Выкл;
					}
					mainCamera.SetModelInternal(IPCamModelType.Запрещена);
				}
				// URLs are indexed by channel number, so channel 3 takes urls[3] and urls2[3];
				// URL2 becomes empty when the description has no second list. An unparsable IP
				// leaves IPDirectly unchanged, and the RTSP port falls back to 554.
				foreach (var choosenChannelNumber in choosenChannelsSet)
				{
					var mainCamera = Channels[choosenChannelNumber] as IPКамера;

					mainCamera.УчётнаяЗапись.Имя = login;
					mainCamera.УчётнаяЗапись.Пароль = password;
					if (IPAddress.TryParse(ipAddress, out var ip))
					{
						mainCamera.IPDirectly = ip;
					}
					mainCamera.PortRTSP = dahuaEncoderEtalon.PortRTSP ?? 554;
					// The chosen channels get DOMINATION_DAHUA29, while channel 0 gets
					// DOMINATION_DAHUA30 further down.
					mainCamera.SetModelInternal(IPCamModelType.DOMINATION_DAHUA29);
					mainCamera.Аудиовход.Состояние = urls[choosenChannelNumber].Sound ?? false
						? ВклВыклType.Вкл
						: ВклВыклType.Выкл;
					mainCamera.URL = urls[choosenChannelNumber].URL;
					mainCamera.URL2 = urls2 != null ? urls2[choosenChannelNumber].URL : string.Empty;
				}
				encoderChannel.УчётнаяЗапись.Имя = login;
				encoderChannel.УчётнаяЗапись.Пароль = password;
				if (IPAddress.TryParse(ipAddress, out var encodeIp))
				{
					encoderChannel.IPDirectly = encodeIp;
				}
				encoderChannel.PortRTSP = dahuaEncoderEtalon.PortRTSP ?? 554;
				encoderChannel.SetModelInternal(IPCamModelType.DOMINATION_DAHUA30);
				encoderChannel.Аудиовход.Состояние =
					urls[0].Sound ?? false ? ВклВыклType.Вкл : ВклВыклType.Выкл;
				encoderChannel.URL = urls[0].URL;
				encoderChannel.URL2 = urls2 != null ? urls2[0].URL : string.Empty;
				var sdkManager = new DahuaSdkManager(encoderChannel, LogSystem);
				Registrators.Add(0, sdkManager);
				gialog.resumeLabel.Text = "Энкодер успешно добавлен! Включение энкодера...";
				// Waits three seconds after registration before switching channels on; the await
				// frees the UI meanwhile.
				await TaskEx.Delay(TimeSpan.FromSeconds(3));

				// Включение необходимых каналов
				foreach (int choosenChannelNumber in choosenChannelsSet)
				{
					var mainCamera = (IPКамера)Channels[choosenChannelNumber];
					if (mainCamera != null
						&& mainCamera.Состояние == ВклВыклType.Выкл)
					{
						mainCamera.Состояние = ВклВыклType.Вкл;
					}
				}

				if (encoderChannel.Состояние == ВклВыклType.Выкл)
				{
					encoderChannel.Состояние = ВклВыклType.Вкл;
				}
				gialog.resumeLabel.Text = "Энкодер включен!";
			}
			catch (Exception)
			{
				gialog.resumeLabel.Text = "Не удалось настроить каналы для добавления энкодера.";
			}
		}

		/// <summary>
		/// Returns without touching the registrators when no channel currently has a Domination
		/// Dahua channel model.
		/// </summary>
		private void DisconnectCamera(int cameraId)
		{
			var regCameras = new List<IPКамера>();
			regCameras = GetRegCamerasGroup(cameraId);
			if (!regCameras.Any())
			{
				return;
			}
			Registrators.Remove(0);
			LogSystem.log_добавитьСобытие(new Событие("Видеоэнкодер отключен", ТипСобытияEnum.Информация));

			// Отключаем каналы устройства.
			foreach (var cam in regCameras.OrderByDescending(c => c.ПорядковыйНомер))
			{
				if (cam.Состояние == ВклВыклType.Вкл) cam.Состояние = ВклВыклType.Выкл;
				cam.SetModelInternal(IPCamModelType.Запрещена);
			}
		}

		/// <summary>
		/// cameraId is not consulted; the group is every IP channel whose model is a Domination
		/// Dahua channel model.
		/// </summary>
		protected override List<IPКамера> GetRegCamerasGroup(int cameraId)
		{
			var cameraIp = ((IPКамера)Channels[0]).IP;
			return Channels
				.OfType<IPКамера>()
				.Where(item => IPCamModelHelper.IsDominationDahuaChannel(item.Model))
				.ToList();
		}

		/// <summary>
		/// The encoder's registrator always sits on channel 0.
		/// </summary>
		protected override int GetRegistratorCamNoForGroup(int cameraId)
		{
			return 0;
		}

		/// <summary>
		/// Reacts only to a model change on channel 0. Leaving an encoder model asks for
		/// confirmation and disconnects on Yes; on No this method does nothing. Entering an encoder
		/// model opens the setup dialog.
		/// </summary>
		public override void ModelChanging(IPКамера camera, IPCamModelType newModel, IPCamModelType oldModel, CancelEventArgs args)
		{
			var mode = _isHybridServer();
			if (!string.IsNullOrWhiteSpace(mode) && mode == HybridMarker)
			{
				var channels = Channels.ToList();
				var index = channels.IndexOf(camera);
				if (index == 0) // изменилась модель первого видеовхода
				{
					if (IPCamModelHelper.IsDominationDahuaEncoder(oldModel))
					{
						// отключение энкодера.
						var result = MessageBox.Show("После отключения энкодера на этом канале, работа с аналоговыми камерами " +
							"станет невозможна. Отключить энкодер?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
						if (result == DialogResult.Yes)
						{
							DisconnectCamera(camera.ПорядковыйНомер);
						}
					}
					else if (IPCamModelHelper.IsDominationDahuaEncoder(newModel))
					{
						// включение энкодера.
						var newCamModel = SystemObjects.IPCamDescriptions[newModel];
						ConnectDahuaEncoder(camera.ПорядковыйНомер, newCamModel, camera.IP.ToString(), camera.УчётнаяЗапись.Имя, camera.УчётнаяЗапись.Пароль, true);
					}
				}
			}
		}

		/// <summary>
		/// Reads the login, password and description from the registrator channel before
		/// disconnecting, then reopens the dialog using newIp.
		/// </summary>
		public override void ReconnectRegistrator(int camno, string newIp)
		{
			// Runs on the caller's synchronization context when there is one, so the setup dialog
			// opened by ConnectDahuaEncoder is created on the UI thread.
			var scheduler = SynchronizationContext.Current != null
				? TaskScheduler.FromCurrentSynchronizationContext()
				: TaskScheduler.Default;
			Task.Factory.StartNew(() =>
			{
				// Получаем номер регистратора.
				var reg_cam_no = GetRegistratorCamNoForGroup(camno);
				var ip = newIp;
				var login = ((IPКамера)Channels[reg_cam_no]).УчётнаяЗапись.Имя;
				var pass = ((УчётнаяЗаписьНаIPКамере)((IPКамера)Channels[reg_cam_no]).УчётнаяЗапись).ПолучитьПароль();
				var regDesc = ((IPКамера)Channels[reg_cam_no])?.Description;

				DisconnectCamera(camno);
				ConnectDahuaEncoder(reg_cam_no, regDesc, ip, login, pass, true);
			}, CancellationToken.None, TaskCreationOptions.None, scheduler);
		}

		/// <summary>
		/// Rebuilds the registrators from the current models, keyed by ordinal number, one
		/// DahuaSdkManager for each channel whose model is a Domination Dahua encoder.
		/// </summary>
		public override void FindRegistrators()
		{
			this.Registrators.Clear();
			foreach (IPКамера cam in this.Channels.OfType<IPКамера>())
			{
				if (IPCamModelHelper.IsDominationDahuaEncoder(cam.Model))
				{
					this.Registrators.Add(cam.ПорядковыйНомер, new DahuaSdkManager(cam, this.LogSystem));
				}
			}
		}
	}
}
