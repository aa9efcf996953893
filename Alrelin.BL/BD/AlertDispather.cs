using System;
using System.Collections;
using System.Threading;

using Alrelin.Extentions.Loging;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.BL.Exeptions;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.Global;
using Alrelin.BL.BD.Users;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.AppFramework;
using Mirivio.Extentions.Configuration;
using Alrelin.BL.BD.Channels;
using Alrelin.BL.BD.Groups;

namespace Alrelin.BL.BD
{
	/// <summary>
	/// Рассылает оповещения, что кто-то проехал
	/// Синглетон, поскольку функции конструктора должны быть запущены ровно один раз
	/// </summary>
	public class AlertDispather
	{
		public delegate void AlertChangedHandler(bool[] alerts);
		public delegate void CarLostMessageHandler(ref CarDescription car);
		public delegate void CarRenameHandler(ulong id, string carNo, int direction);

		#region Синглетон реализация
		/// <summary>
		/// Double-checked creation: the volatile field lets the unlocked first check see a fully
		/// built instance, and the second check under the lock stops two threads that both saw null
		/// from each creating one.
		/// </summary>
		private static volatile AlertDispather _instance;
		private static object _s_syncInstance = new object();
		public static AlertDispather Instance
		{
			get
			{
				if (_instance == null)
				{

					lock (AlertDispather._s_syncInstance)
						if (_instance == null)
							_instance = new AlertDispather();
				}
				return AlertDispather._instance;
			}
		}
		#endregion

		/// <summary>
		/// Listeners get one flag per channel, true while that channel has at least one unconfirmed
		/// alert.
		/// </summary>
		public event AlertChangedHandler AlertChanged;
		public event CarLostMessageHandler CarLostMessage;
		public event CarLostMessageHandler RegCarDetected;
		public event CarLostMessageHandler CarSavedToHardDrive;

		public class AlertDescription
		{
			public ulong carId;
			public int channelIndex;

			public AlertDescription(ulong carId, int channelIndex)
			{
				this.carId = carId;
				this.channelIndex = channelIndex;
			}
		}

		/// <summary>
		/// Holds AlertDescription entries in arrival order; every add or remove here must also
		/// adjust _alertsCount for the same channel, under _syncList.
		/// </summary>
		private ArrayList _list;
		private NamedObject _syncList = new NamedObject("cинхронизация списка AlertDispather");			// Синхронизация доступа к списку характеристик
		/// <summary>
		/// Per-channel count of queued alerts, sized by MaxChannelCount, so a channelIndex outside
		/// that range throws.
		/// </summary>
		private int[] _alertsCount;

		private CorrectionStatus[] _corrStatuses;
		private AlertStatus[] _alrtStatuses;
		private IServerConfig _config;

		private bool _silentMode;

		/// <summary>
		/// Указывает сервер на то, что лучше не сообщает о тревоге
		/// потому что пользователь заходит в программу из отдельного процесса
		/// </summary>
		public bool SilentMode 
		{
			get { return _silentMode; }
			// Turning silent mode on sends all-false flags so listeners clear their alarms;
			// turning it off resends the real state.
			set 
			{ 
				_silentMode = value;
				if (value)
					SendEmptyMessages();
				else
					SendMessages();
			}
		}

		#region Динамическая установка режима CorrectionStatus
		private CorrectionStatus _generalStatus;
		private StatisticsCounter _statistics;

		public CorrectionStatus GeneralStatus
		{
			get { return _generalStatus; }
		}
		#endregion

		public AlertDispather()
		{
			_list = new ArrayList();
			_config = ConfigManager.Instance.Current;
			_alertsCount = new int[_config.MaxChannelCount];
			_silentMode = false;
		}

		#region Работа с очередью

		/// <summary>
		/// Загрузить историю тревог
		/// </summary>
		public void Load()
		{
			// Each entry is added to the list before its counter is bumped, so a bad channelIndex
			// is logged and skipped but its entry stays in the list without a count.
			using (TimedLock.Lock(this._syncList))
			{
				var list = DriveEventsRequester.GetAlerts(_config.ApplicationKey);		// Получить список тревог

				// Заполнить список тревог
				foreach (AlertDescription alert in list)
				{
					try
					{
						this._list.Add(alert);
						this._alertsCount[alert.channelIndex]++;
					}
					catch (Exception exc)
					{
						Log.AddLog(exc);
					}
				}
			}
		}

		/// <summary>
		/// Проверяет, существует ли хоть одна неподтвержденная машина
		/// </summary>
		/// <returns></returns>
		public bool AlertsExists()
		{
			using (TimedLock.Lock(this._syncList))
				for(int i = 0; i < _alertsCount.Length; i++)
					if (_alertsCount[i] != 0)
						return true;

			return false;
		}

		/// <summary>
		/// Проверяет, существует ли хоть одна неподтвержденная машина
		/// </summary>
		/// <returns></returns>
		public bool AlertsExists( BitArray channels )
		{
			using (TimedLock.Lock(this._syncList))
				for (int i = 0; i < channels.Length; i++)
					if (channels[i] && _alertsCount[i] != 0)
						return true;

			return false;
		}


		/// <summary>
		/// Обновить статусы на всех каналах
		/// </summary>
		/// <param name="newStatuses"></param>
		public void UpdateStatuses(CorrectionStatus[] newStatuses)
		{
			this._corrStatuses = newStatuses;
		}
		/// <summary> 
		/// Обновить статусы тревог
		/// </summary>
		/// <param name="newStatuses"></param>
		public void UpdateStatuses(AlertStatus[] newStatuses)
		{
			this._alrtStatuses = newStatuses;
		}

		/// <summary>
		/// Так или иначе обрабатывает найденную машину в зависимости от настроек тревог и корректировки номера
		/// </summary>
		/// <param name="car"></param>
		public void OnInternalCarLost(ref CarDescription car)
		{
			// UpdateStatuses must have been called first; with _corrStatuses still null this
			// throws.
			if (this._corrStatuses[car.channelIndex] == CorrectionStatus.RealtimeWithMissingsAlert ||
				this._corrStatuses[car.channelIndex] == CorrectionStatus.Realtime)
					RealtimeCarCorrectionDispatcher.Instance.OnInternalCarLost(ref car);
		}

		/// <summary>
		/// Устанавливает флаг тревоги у машины в зависимости от статуса корректировки канала
		/// </summary>
		/// <param name="car"></param>
		public void BeforeSaveLostCar(ref CarDescription car)
		{

			CorrectionStatus correctionStatus = this._corrStatuses[car.channelIndex];
			bool alert;

			switch (correctionStatus)
			{
				case CorrectionStatus.RealtimeWithMissingsAlert:
					// Speed 1 counts as a user-acknowledged car (see CarDescription.UserAckCar),
					// so it raises no missing-car alert.
					alert = (car.speed == 1) ? false : true;
					break;
				case CorrectionStatus.Realtime:
					alert = false;
					break;
				case CorrectionStatus.MissingsAlertOnly:
					alert = true;
					break;
				case CorrectionStatus.All:
					alert = true;
					break;
				case CorrectionStatus.RegistedExclude:
					// Registered-exclude mode alerts only for plates not found among car owners.
					bool isNumberExists = CarOwnersRequester.IsCarNoExists(car.carNo);
					alert = !isNumberExists;
					break;
				case CorrectionStatus.RegistedSimilar:
					// ПОЛНОТЕКСТОВЫЙ ПОИСК
					bool similarExists = CarOwnersRequester.IsCarNoPartlyKept(car.carNo, true);
					alert = similarExists;
					break;
				case CorrectionStatus.UncorrectAndUnknown:
					alert = car.IsUncorrect;
					break;
				case CorrectionStatus.Uncorrect:
					alert = car.IsUncorrect && !car.IsUnidentified;
					break;
				case CorrectionStatus.Disallow:
					alert = false;
					break;
				// A status not listed here is treated as a configuration error rather than
				// silently defaulting.
				default:
					throw new Exception(
						string.Format("{0} не является корректным CorrectionStatus", this._corrStatuses[car.channelIndex]));
			}

			car.alert = alert;					// Установка флага добавления тревоги
		}

		/// <summary>
		/// Добавляет тревогу в лист тревог, посылает сообщения об обновлении
		/// </summary>
		/// <param name="car"></param>
		public void AfterSaveLostCar(ref CarDescription car)
		{
			// Order: parking update, then immediate detection handling, then the queue and events,
			// then statistics and the save notification.
			ParkingHelper.Instance.OnCarAdded(ref car);

			// With zero buffering time there is no later pass over buffered cars, so detection is
			// handled here at once.
			if (DBCarDispatcher.BufferizationTime == 0)
				OnNewCarDetected(ref car);

			using (TimedLock.Lock(_syncList))
			{
				// CarLostMessage is raised inside the list lock, so a handler that blocks holds up
				// every queue operation.
				if (CarLostMessage != null)
					CarLostMessage(ref car);

				if (car.alert)							// Если запись удовлетворяет всем необходимым условиям 
					// вызвать сообщение об оповещении
				{
					this._list.Add(new AlertDispather.AlertDescription(car.carId, car.channelIndex));// Добавить описание тревоги в список
					this._alertsCount[car.channelIndex]++;					// Добавить счетчик тревоги на канал
					SendMessages();									// Отправить сообщения об изменении в списке тревог
				}
			}

			if (_statistics != null)
			{
				if (car.IsUnidentified)
					_statistics.UnknCarsIncr();
				else
					_statistics.NormCarsIncr();
			}
			if (CarSavedToHardDrive != null)
				CarSavedToHardDrive(ref car);
		}

		public void RemoveCarFromList(ulong carId)
		{
			RemoveCarFromList(carId, false);
		}

		/// <summary>
		/// internalCall is true when the alert is already handled in the database by the caller's
		/// own update or delete, so DisableAlert is skipped. Only the first matching entry is
		/// removed.
		/// </summary>
		private void RemoveCarFromList(ulong carId, bool internalCall)
		{
			using (TimedLock.Lock(this._syncList))
			{
				int count = this._list.Count;
				for (int i = 0; i < count; i++)
				{
					AlertDescription alrt = (AlertDispather.AlertDescription)this._list[i];
					if (alrt.carId == carId)
					{
						this._list.RemoveAt(i);
						this._alertsCount[alrt.channelIndex]--;
						SendMessages();
						if (internalCall == false)
							DriveEventsRequester.DisableAlert(carId);
						return;
					}
				}
			}
		}

		public event AlertDispather.CarRenameHandler CarRename;
		/// <summary>
		/// Обновить номер машины
		/// </summary>
		/// <param name="car"></param>
		public void UpdateCarNoWithSpeed(ulong id, string carNo, int speed)
		{
			DriveEventsRequester.UpdateCarNoWithSpeed(id, carNo, speed);
			ParkingHelper.Instance.AfterCarRename(id);
			RemoveCarFromList(id, true);
			// The direction is unknown after a speed update, so listeners receive DirectionError.
			RaiseCarRenameEvent(id, carNo, CarDescription.DirectionError);
		}

		/// <summary>
		/// Обновить номер машины
		/// </summary>
		/// <param name="car"></param>
		public void UpdateCarNo(ulong carId, string newCarNo, int direction, bool parkingTableNeedCheck)
		{
			// исключить случайный вызов с неверными аргументами 
			if (carId == 0 && newCarNo == "")
				return;

			// The printable "unknown" text is mapped back to the value stored in the database.
			if (newCarNo == "неопознан")
				newCarNo = CarDescription.unknownCarNo;

			// Послать запрос корректировки
			DriveEventsRequester.UpdateCarNo(carId, newCarNo, direction);
			if (parkingTableNeedCheck)
				ParkingHelper.Instance.AfterCarRename(carId);

			RemoveCarFromList(carId, true);
			RaiseCarRenameEvent(carId, newCarNo, direction);
		}

		public void RaiseCarRenameEvent(ulong carId, string carNo, int direction)
		{
			if (CarRename != null)
				CarRename(carId, carNo, direction);
		}

		public void UpdateCarNoWithoutDirection(ulong carId, string newCarNo, bool parkingTableNeedCheck)
		{
			// исключить случайный вызов с неверными аргументами 
			if (carId == 0 && newCarNo == "")
				return;

			if (newCarNo == "неопознан")
				newCarNo = CarDescription.unknownCarNo;

			// Послать запрос корректировки
			DriveEventsRequester.UpdateCarNo(carId, newCarNo);
			if(parkingTableNeedCheck)
				ParkingHelper.Instance.AfterCarRename(carId);

			RemoveCarFromList(carId, true);
			RaiseCarRenameEvent(carId, newCarNo, CarDescription.DirectionError);
		}


		public void DeleteCarFromDB(ulong id, DateTime time, bool needCleanMainTable)
		{
			// Удалить изображения
			StoreImagesDispatcher.DeleteImages(id);	

			// Удалить из БД и синхрлиста
			RemoveCarFromList(id, true);
			if (needCleanMainTable)
			{
				DriveEventsRequester.DeleteDrivewayEvents(id);
				// A null plate number tells rename listeners that the record is gone.
				RaiseCarRenameEvent(id, null, CarDescription.DirectionError);
			}
		}

		public void DeleteCarFromDB(CarDescription dsc, bool needCleanMainTable)
		{
			DeleteCarFromDB(dsc.carId, dsc.time, needCleanMainTable);
		}


		public void SendMessages()
		{
			if (_silentMode)
				return;
			
			using (TimedLock.Lock(this._syncList))
			{
				// Taking a local copy means a listener unsubscribing between the null check and
				// the call cannot cause a null call.
				AlertChangedHandler handler = AlertChanged;						// Создать копию показателя, указывающего на делегаты

				if (handler != null)
				{
					// Послать оповещение, что лист изменился
					bool[] retMessage = new bool[_alertsCount.Length];
					
					// Example: counts {0, 3, 1} become flags {false, true, true}.
					for (int i = 0; i < _alertsCount.Length; i++)
						retMessage[i] = (this._alertsCount[i] != 0);

					handler(retMessage);										
				}
			}
		}

		/// <summary>
		/// В тихом режиме посылает сообщение об отсутствии тревог на всех каналах
		/// </summary>
		private void SendEmptyMessages()
		{
			bool[] retMessage = new bool[_alertsCount.Length];
			if (AlertChanged != null)
			{
				AlertChanged(retMessage);
			}
		}

		/// <summary>
		/// Returns the oldest queued car for the channel; throws NullLenghtException when the queue
		/// is empty or the channel has no entry.
		/// </summary>
		public ulong GetCarId(int channelIndex)
		{
			using (TimedLock.Lock(this._syncList))
			{
				int count = this._list.Count;
				if (count == 0)
					throw new NullLenghtException();

				for (int i = 0; i < count; i++)
				{
					AlertDescription alrt = (AlertDispather.AlertDescription)this._list[i];
					if (alrt.channelIndex == channelIndex)
					{
						return alrt.carId;
					}
				}
				throw new NullLenghtException();
			}
		}

		/// <summary>
		/// Clear order list
		/// </summary>
		public void Clear()
		{
			using (TimedLock.Lock(_syncList))
			{
				this._list.Clear();							// Очистить внутренний список
				for (int i = 0; i < _alertsCount.Length; i++)
					this._alertsCount[i] = 0;				// Занулить счетчики каналов

				SendMessages();								// Отправить сообщение на обновление оповещений
			}
		}
		#endregion

		#region Dynamic strategy reconfiguration

		/// <summary>
		/// Передает машину на корректировку в реальном времени, если это требуется для канала
		/// </summary>
		/// <param name="dsc"></param>
		public void OnCarDetected(ref CarDescription dsc)
		{
			if (IsNeedEachDetectedCar(dsc.channelIndex))
				RealtimeCarCorrectionDispatcher.Instance.OnCarDetected(ref dsc);
		}

		/// <summary>
		/// Нужна ли корректировка каждой обнаруженной машины на канале
		/// </summary>
		/// <param name="channel"></param>
		/// <returns></returns>
		public bool IsNeedEachDetectedCar(int channel)
		{
			// Real-time correction of every car only runs when alerts are not blocked and the
			// server is not minimised to the tray.
			return (_corrStatuses[channel] == CorrectionStatus.Realtime || _corrStatuses[channel] == CorrectionStatus.RealtimeWithMissingsAlert) &&
			 !DCRServerOptions.AlertBlock && !Global.Global.serverInTrey;
		}

		public void OnCarDetectedByRecognizer(ref CarDescription dsc)
		{
			RealtimeCarCorrectionDispatcher.Instance.OnCarDetected(ref dsc);
		}

		/// <summary>
		/// Обрабатывает новую обнаруженную машину: корректировка или оповещение о зарегистрированной машине
		/// </summary>
		public void OnNewCarDetected(ref CarDescription dsc)
		{
			// Only the server raises registered-car alerts; other application types send the car
			// straight to correction.
			if (App.ApplicationType != ApplicationType.Server)
			{
				OnCarDetected(ref dsc);
				return;
			}

			bool computeAlert = false;
			// Channels in real-time or missing-only modes already alert through correction, so
			// registered-car alerts are limited to the other modes.
			if (dsc.groupDescription.Registed
				&& DCRServerOptions.EventsMode
				&& !Global.Global.serverInTrey
				&& this._corrStatuses[dsc.channelIndex] != CorrectionStatus.Realtime
				&& this._corrStatuses[dsc.channelIndex] != CorrectionStatus.RealtimeWithMissingsAlert
				&& this._corrStatuses[dsc.channelIndex] != CorrectionStatus.MissingsAlertOnly
				&& this.RegCarDetected != null)
			{
				switch (dsc.groupDescription.GroupAccess)
				{
					case VisibleAccess.Разрешен:
						computeAlert = this._alrtStatuses[dsc.channelIndex].AlertWhenAllow;
						break;
					case VisibleAccess.Запрещен:
						computeAlert = this._alrtStatuses[dsc.channelIndex].AlertWhenDisallow;
						break;
					case VisibleAccess.Игнорировать:
						computeAlert = this._alrtStatuses[dsc.channelIndex].AlertWhenIgnore;
						break;
				}

				if (computeAlert) RegCarDetected(ref dsc);
			}
		}

		/// <summary>
		/// Устанавливает статус корректировки на всех каналах
		/// </summary>
		/// <param name="status">Статус</param>
		public void SetUpAllStatuses(CorrectionStatus status)
		{
			// Applies one status to every channel and turns off all registered-car alerts.
			_generalStatus = status;

			CorrectionStatus[] statuses = new CorrectionStatus[_config.MaxChannelCount];
			AlertStatus[] alertStatuses = new AlertStatus[_config.MaxChannelCount];
			for (int i = 0; i < _config.MaxChannelCount; i++)
				statuses[i] = status;
			for (int i = 0; i < _config.MaxChannelCount; i++)
				alertStatuses[i] = new AlertStatus(false, false, false);

			UpdateStatuses(statuses);
			UpdateStatuses(alertStatuses);
		}

		#endregion

		#region Statistics counting
		public void BeginStatisticsCounting()
		{
			this._statistics = new StatisticsCounter();
		}

		/// <summary>
		/// Статистика обнаруженных машин
		/// </summary>
		public StatisticsCounter Statistics
		{
			get
			{
				return _statistics;
			}
		}
		#endregion

		public void ClearDatabase()
		{
			// Disables in the database every alert still queued; the in-memory list and counters
			// are left unchanged.
			DriveEventsRequester.DisableAlert((AlertDispather.AlertDescription[])_list.ToArray(typeof(AlertDispather.AlertDescription)));
		}

	}
}
