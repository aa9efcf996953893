/*
 * Manages Dahua encoder groups laid over consecutive IP-camera channels. In each group, the first
 * channel carries the encoder model, and the channels after it carry channel models that share its
 * IP address. GetRegistratorCamNoForGroup finds a group by model and IP, and DisconnectCamera,
 * GetRegCamerasGroup, GetRegistratorManager and GetChannelNumber build on it. Adding or
 * reconnecting an encoder goes through ConnectDahuaEncoder, whose setup dialog raises the
 * IP-camera count, rewrites the group's models, credentials and URLs, stores a DahuaSdkManager in
 * Registrators and then switches the channels on. Disconnecting removes that entry and resets the
 * group's channels to the Auto model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using ВидеоКлиент.Imp.DahuaRegistrator.SDK;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Dialogs;
using ВидеоКлиент.utils.Dialogs.ServiceTypes;

using vi;

using CommonControls.Dialogs;

namespace ВидеоКлиент.Imp.DahuaRegistrator
{
	public abstract class DahuaEncoderBaseManager
	{
		/// <summary>
		/// Keyed by the ordinal number of a group's first channel. Filled by FindRegistrators and
		/// AddDahuaRegistrator, and entries are removed by DisconnectCamera.
		/// </summary>
		protected readonly Dictionary<int, DahuaSdkManager> Registrators = new Dictionary<int, DahuaSdkManager>();
		protected readonly ILogSystem LogSystem;

		protected readonly ГруппаКамер Channels;
		protected readonly СистемныеОбъекты SystemObjects;
		/// <summary>
		/// GetIpCamerasCount and ChangeIpCamerasCount read and set how many channels are IP
		/// cameras; AddDahuaEncoder adds the requested number to the current count.
		/// </summary>
		protected readonly Func<int> GetIpCamerasCount;
		/// <summary>
		/// Passed to the setup dialog as the upper bound for IP-camera channels.
		/// </summary>
		protected readonly Func<int> GetAllVideoinputsCount;
		protected readonly Action<int> ChangeIpCamerasCount;

		protected DahuaEncoderBaseManager(ГруппаКамер channels, СистемныеОбъекты systemObjects, 
			Func<int> getIpCamerasCount, Func<int> getAllVideoinputsCount, Action<int> changeIpCamerasCount)
		{
			Channels = channels;
			SystemObjects = systemObjects;
			GetIpCamerasCount = getIpCamerasCount;
			GetAllVideoinputsCount = getAllVideoinputsCount;
			ChangeIpCamerasCount = changeIpCamerasCount;
			LogSystem = systemObjects.logSystem;
		}

		/// <summary>
		/// Временное решение, из-за того, что не получается (не хватает отладки)
		/// получить список моделей доступных для регистратора сразу, сразу меняем модель
		/// у добавляемых каналов на модель будущих (!!!) каналов регистратора.
		/// При последующих открытиях окна параметров ipKамеры, модель будет прочитана из базы данных.
		/// Это и является смыслом вызова SetModelInternal().
		/// </summary>
		/// <param name="camera"></param>
		/// <param name="newModel"></param>
		public abstract void ModelChanging(IPКамера camera, IPCamModelType newModel, IPCamModelType oldModel, CancelEventArgs args);

		/// <summary>
		/// Takes the credentials from the group's first channel, drops the group and opens the
		/// setup dialog for the same first channel with the new address. Nothing happens when camno
		/// is not in a Dahua group.
		/// </summary>
		public virtual void ReconnectRegistrator(int camno, string newIp)
		{
			// The work is queued to the caller's synchronization context when there is one, so the
			// caller returns before the encoder is disconnected or the setup dialog is built.
			var scheduler = SynchronizationContext.Current != null
				? TaskScheduler.FromCurrentSynchronizationContext()
				: TaskScheduler.Default;
			Task.Factory.StartNew(() =>
			{
				// Looked up before DisconnectCamera, which sets the group's models to Auto; after
				// that, the same lookup would return -1.
				int firstGroupCamNo = GetRegistratorCamNoForGroup(camno);
				if (firstGroupCamNo == -1)
					return;

				// Получить нужную информацию об регистраторе из работающей ipКамеры.
				var ip = newIp;
				var login = ((IPКамера) Channels[firstGroupCamNo]).УчётнаяЗапись.Имя;
				var pass = ((УчётнаяЗаписьНаIPКамере)((IPКамера)Channels[firstGroupCamNo]).УчётнаяЗапись).ПолучитьПароль();
				var desc = ((IPКамера)Channels[firstGroupCamNo])?.Description;

				// Отключаем регистратор, чтобы заново его завести в ConnectDahuaEncoder с новым адресом.
				DisconnectCamera(camno);

				ConnectDahuaEncoder(firstGroupCamNo, desc, ip, login, pass, false);
			}, CancellationToken.None, TaskCreationOptions.None, scheduler);
		}


		/// <summary>
		/// Вызывается при открытии окна настройки приложения.
		/// </summary>
		public virtual void FindRegistrators()
		{
			// Rebuilt from scratch so that no entry survives for a channel whose model is no
			// longer an encoder model. Each IP camera with an encoder model gets a manager keyed
			// by its ordinal number.
			Registrators.Clear();

			foreach (var item in Channels.OfType<IPКамера>())
			{
				if (IPCamModelHelper.IsDahuaReg(item.Model))
				{
					Registrators.Add(item.ПорядковыйНомер, new DahuaSdkManager(item, LogSystem));
				}
			}
		}

		protected virtual void ConnectDahuaEncoder(int firstChannelNumber, IPCamDescription desc, string ip, string login, string password, bool isServerHybrid)
		{
			// Lists every channel's name and opens the setup dialog at the side, prefilled with
			// the first channel, address and credentials. When the user confirms, the dialog calls
			// AddDahuaEncoder.
			var manager = SystemObjects.диалогManager;

			var cameras = new List<string>();
			foreach (var channel in Channels)
			{
				cameras.Add(channel.ToString());
			}

			var dlg = new DahuaEncoderSetupDialog(new DahuaEncoderSetupDialogParams<DahuaEncoderSetupDialog>
			{
				FirstChannelNumber = firstChannelNumber,
				IpCamsMaxCount = GetAllVideoinputsCount(),
				Cameras = cameras.ToArray(),
				IpAddress = ip,
				Login = login,
				Password = password,
				AddEncoder = AddDahuaEncoder
			});

			// The close callback only closes the side dialog.
			manager.показатьДиалогСбоку(dlg, (s, m) => m.закрытьДиалогСбоку());
		}

		/// <summary>
		/// Добавление регистратора.
		/// </summary>
		/// <param name="camerasCountToAdd">Камер свободных будет не меньше этого числа</param>
		/// <param name="camerasCountToTune">Сколько камер отводится группе данного регистратора</param>
		protected async virtual void AddDahuaEncoder(DahuaEncoderSetupDialog gialog, int camerasCountToAdd,
			int camerasCountToTune, int firstChannelNumber, string login, string password, string ipAddress)
		{
			// The dialog is locked while the IP-camera count changes on a pool thread. For
			// example, 8 IP cameras and camerasCountToAdd 4 give a new count of 12.
			gialog.Enabled = false;
			gialog.AddEncoderButton.Enabled = false;
			gialog.resumeLabel.Text = "Подождите, идет перезагрузка сервера...";
			try
			{
				await TaskEx.Run(() => { ChangeIpCamerasCount(GetIpCamerasCount() + camerasCountToAdd); });
				// AddDahuaRegistrator is async void and is not awaited. It reports its own
				// failures in the dialog, and exceptions it raises do not reach the catch below.
				AddDahuaRegistrator(gialog, camerasCountToTune, firstChannelNumber, 
					gialog, login, password, ipAddress);
			}
			catch (Exception)
			{
				gialog.resumeLabel.Text = @"Не удалось настроить каналы для добавления энкодера.";
			}
		}

		private async void AddDahuaRegistrator(DahuaEncoderSetupDialog gialog, int camerasCountToTune,
			int firstChannelNumber, DahuaEncoderSetupDialog dahuaEncoderSetupDialog, string login, string password, string ipAddress)
		{
			// Re-enables the dialog for the tuning step. If wrapping the first channel or
			// rewriting the channels throws, it reports the failure and returns without touching
			// Registrators.
			gialog.Enabled = true;
			gialog.resumeLabel.Text = "Подождите, идет настройка энкодера..";
			// The first channel must already be an IP camera after the count change, or the dialog
			// reports that the channels could not be tuned.
			DahuaSdkManager registrator;

			try
			{
				registrator = new DahuaSdkManager((IPКамера) Channels[firstChannelNumber], LogSystem);
				ChangeCamerasModels(camerasCountToTune, firstChannelNumber,
					login, password, ipAddress);
			}
			catch (Exception)
			{
				gialog.resumeLabel.Text = @"Не удалось настроить каналы для добавления энкодера.";
				return;
			}

			// Added only after the models are set. An entry already stored for this first channel
			// is replaced.
			Registrators[firstChannelNumber] = registrator;
			gialog.resumeLabel.Text = @"Энкодер успешно добавлен! Включение энкодера...";

			LogCompleteMessage();
			// Waits three seconds after the models are written before switching the group's
			// channels on.
			await TaskEx.Delay(TimeSpan.FromSeconds(3));

			// For example, firstChannelNumber 4 with camerasCountToTune 4 switches channels 4 to 7
			// on. Channels that are already on are left as they are.
			for (int j = firstChannelNumber; j < firstChannelNumber + camerasCountToTune; j++)
			{
				IPКамера cam = (IPКамера) Channels[j];
				if (cam != null)
					if (cam.Состояние == ВклВыклType.Выкл)
						cam.Состояние = ВклВыклType.Вкл;
			}
			gialog.resumeLabel.Text = @"Энкодер включен!";
		}

		private void LogCompleteMessage()
		{
			// The event names the server of channel 0 when any channel exists; otherwise the text
			// ends after the encoder name.
			var channelPart = "";
			if (Channels.Count() > 0)
			{
				channelPart = "на сервер " + Channels[0].Сервер.IP_Host;
			}

			var info = "Добавлен видеоэнкодер Dahua " + channelPart;
			var ev = new Событие(info, ТипСобытияEnum.Информационное);
			LogSystem.log_добавитьСобытие(ev);
		}

		private void ChangeCamerasModels(int camerasCountToTune, int firstChannelNumber,
			string login, string password, string ipAddress)
		{
			// First throws when either description is missing, and AddDahuaRegistrator catches and
			// reports that.
			var cameraDesc = SystemObjects.IPCamDescriptions.First(d => d.Index == (int)IPCamModelType.DahuaEncoder);
			var chanelDesc = SystemObjects.IPCamDescriptions.First(d => d.Index == (int)IPCamModelType.DahuaEncoderChannel);
			// Counts only IP-camera channels, starting at 0 for the first channel. For example,
			// with the first channel at 4, channel 5 takes urls[1] and channel 6 takes urls[2].
			var urlNumber = 0;

			var urls = chanelDesc.PossibleUrls;
			var urls2 = chanelDesc.PossibleUrls2;

			for (int i = firstChannelNumber; i < firstChannelNumber + camerasCountToTune; i++)
			{
				var isRegistrator = i == firstChannelNumber;
				var channel = Channels[i];
				if (channel is IPКамера)
				{
					var cam = channel as IPКамера;

					if (isRegistrator)
					{
						// Any group already on this channel is dropped first, which removes its
						// Registrators entry and resets its channels to Auto before the new
						// settings are written.
						DisconnectCamera(channel.ПорядковыйНомер);
						ChangeSettings(cam, cameraDesc, login, password, ipAddress);
						ChangeModel(cam, cameraDesc, true, urlNumber, camerasCountToTune, login, password, urls, urls2);
						cam.Аудиовход.Состояние = cameraDesc.Sound == true ? ВклВыклType.Вкл : ВклВыклType.Выкл;
						cam.URL = cameraDesc.URL;
						cam.URL2 = cameraDesc.URL2;
					}
					else
					{
						DisconnectCamera(channel.ПорядковыйНомер);
						ChangeSettings(cam, chanelDesc, login, password, ipAddress);
						ChangeModel(cam, chanelDesc, false, urlNumber, camerasCountToTune, login, password, urls, urls2);
						// When urls has no entry at urlNumber, the audio state and URL stay
						// unchanged, while URL2 below is set to an empty string.
						if (urls.Count > urlNumber)
							cam.Аудиовход.Состояние = urls[urlNumber].Sound == true ? ВклВыклType.Вкл : ВклВыклType.Выкл;
						if (urls.Count > urlNumber)
							cam.URL = urls[urlNumber].URL;
						cam.URL2 = urls2 != null && commonUtils.Utils.InRange(urlNumber, urls2) ? urls2[urlNumber].URL : "";
					}

					urlNumber++;
				}
			}
		}

		private void ChangeModel(IPКамера camera, IPCamDescription desc, bool isRegistrator, int urlNumber, int camerasCountToTune,
			string login, string pass, List<IPCamURLDescription> urls, List<IPCamURLDescription> urls2)
		{
			// The first channel takes the description's model directly. Other channels get a model
			// only when the description is a channel or recorded-channel model; otherwise their
			// model stays as it was.
			if (isRegistrator)
			{
				camera.SetModelInternal((IPCamModelType)desc.Index);
			}
			else
			{
				switch ((IPCamModelType)desc.Index)
				{
					case IPCamModelType.DahuaEncoderChannel:
						camera.SetModelInternal(IPCamModelType.DahuaEncoderChannel);
						break;
					case IPCamModelType.DahuaEncoderRecorded:
						camera.SetModelInternal(IPCamModelType.DahuaEncoderRecorded);
						break;
				}
			}
		}

		protected void ChangeSettings(IPКамера ipCam, IPCamDescription camDesc, string login, string pass, string ip)
		{
			// Switches the camera off before changing it. The address is applied only when it
			// parses, and the RTSP port falls back to 554 when the description gives none.
			if (ipCam.Состояние == ВклВыклType.Вкл)
				ipCam.Состояние = ВклВыклType.Выкл;
			ipCam.УчётнаяЗапись.Имя = login;
			ipCam.УчётнаяЗапись.Пароль = pass;
			IPAddress ipAdr;
			if (IPAddress.TryParse(ip, out ipAdr))
			{
				ipCam.IPDirectly = ipAdr;
			}
			if (camDesc != null)
				ipCam.PortRTSP = camDesc.PortRTSP ?? 554;
		}

		protected void DisconnectCamera(int cameraId)
		{
			var groupCams = new List<IPКамера>();
			groupCams = GetRegCamerasGroup(cameraId);
			// An empty group means cameraId is not in a Dahua group, so nothing is changed.
			if (!groupCams.Any())
				return;

			// Removed before the models become Auto, because after that change the group lookup
			// could no longer find the first channel.
			Registrators.Remove(GetRegistratorCamNoForGroup(cameraId));
			LogSystem.log_добавитьСобытие(new Событие("Видеоэнкодер отключен", ТипСобытияEnum.Информационное));

			foreach (IPКамера groupCam in groupCams.OrderByDescending(c => c.ПорядковыйНомер))
			{
				if (groupCam.Состояние == ВклВыклType.Вкл)
					groupCam.Состояние = ВклВыклType.Выкл;
				groupCam.SetModelInternal(IPCamModelType.Auto);
			}
		}

		protected virtual List<IPКамера> GetRegCamerasGroup(int cameraId)
		{
			var regNo = GetRegistratorCamNoForGroup(cameraId);
			if (regNo == -1)
				return new List<IPКамера>();

			var ourIP = ((IPКамера)Channels[regNo]).IP;

			// Members are the IP cameras with an encoder or channel model whose IP equals the IP
			// of the group's first channel.
			var res = Channels.OfType<IPКамера>().Where(item => (IPCamModelHelper.IsDahuaReg(item.Model) ||
				IPCamModelHelper.IsDahuaChannel(item.Model)) && Equals(item.IP, ourIP)).ToList();
			return res;
		}

		protected virtual int GetRegistratorCamNoForGroup(int cameraId)
		{
			// Returns -1 unless the channel is an IP camera with a Dahua model. Otherwise it
			// returns the ordinal number of the first IP camera with the encoder model and the
			// same IP, or cameraId itself when no camera has that model.
			IPКамера cam = Channels[cameraId] as IPКамера;
			if (cam == null || (!IPCamModelHelper.IsDahuaReg(cam.Model) && !IPCamModelHelper.IsDahuaChannel(cam.Model)))
				return -1;

			var resCam = 
				Channels.OfType<IPКамера>().FirstOrDefault(item => IPCamModelHelper.IsDahuaReg(item.Model) && Equals(item.IP, cam.IP));
			
			return resCam != null ? resCam.ПорядковыйНомер : cameraId;
		}

		public virtual bool UserChangedCamerasAccount(IPКамера[] cameras, string login, string pass)
		{
			// Gathers each distinct group among the given cameras. Cameras 5 and 6 in the group
			// starting at 4 yield a single entry, 4.
			var regs = new List<int>();
			foreach (IPКамера camera in cameras)
			{
				var regCamNo = GetRegistratorCamNoForGroup(camera.ПорядковыйНомер);
				if (regCamNo != -1 && !regs.Contains(regCamNo))
				{
					regs.Add(regCamNo);
				}
			}

			var camerasChanged = false;
			foreach (var regNo in regs)
			{
				if (regNo != -1)
				{
					// Each group is dropped and then reopened in the setup dialog with the new
					// credentials. The result is true when at least one group was found.
					camerasChanged = true;
					IPКамера cam = (IPКамера)Channels[regNo];
					DisconnectCamera(regNo);
					ConnectDahuaEncoder(regNo, null, cam.IP.ToString(), login, pass, false);
				}
			}
			return camerasChanged;
		}

		public DahuaSdkManager GetRegistratorManager(int ipCameraId)
		{
			var registratorCamNo = GetRegistratorCamNoForGroup(ipCameraId);
			// Gives null when Registrators has no entry under the group's key.
			return Registrators.FirstOrDefault(r => r.Key == registratorCamNo).Value;
		}

		public int GetChannelNumber(int camNo)
		{
			var reg = GetRegistratorCamNoForGroup(camNo);
			// Position inside the group, counted from zero: camera 6 in a group that starts at 4
			// gives 2.
			var channel = camNo - reg;
			return channel;
		}

		public void DisconnectHybrid(int ipКамераПорядковыйНомер)
		{
		}
	}
}
