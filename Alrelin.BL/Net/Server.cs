using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alrelin.AppFramework.Net;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Core;
using Alrelin.BL.BD.Groups;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD;
using Alrelin.BL.Net.SDK;
using Alrelin.Extentions.Loging;
using Alrelin.DominationWrapper;
using Mirivio.Extentions.Configuration;

namespace Alrelin.BL.Net
{
	/// <summary> Основной сетевой класс сервера с пометкой на singletone </summary>
	public class Server: ThreadingClass
	{
        #region опрделения

        private const int _maxListenQueue = 100;
        private const int _waitingTime = 100;
        private const int _sleepTime = 20;
		private const string TEXT_SOCKET_IGNORE_EXCEPTION = "Сделана попытка выполнить операцию на объекте, не являющемся сокетом";

		#endregion опрделения

		#region данные

		private readonly Socket _listenSocket;
		private DARTServer _realtimePart;
		private ImageCleaner _imageCleaner;

		private static UInt64 _s_largeIdWitoutImage;

		private ushort _realtimePort;

		MacrosManager _macrosManager;

		private IServerConfig _config;

        static object lockObj = new object();

		#endregion данные
		#region свойства
		private static Server instance;

		/// <summary>
		/// Синглтон
		/// </summary>
		public static Server Instance(MacrosManager macrosManager)
		{
			if (instance == null)
                lock (lockObj)
                    if (instance == null)
					{
						instance = new Server(macrosManager);
					}
			return instance;
		}

		#endregion свойства
		#region инциализация
		/// <summary>
		/// Конструктор
		/// </summary>
		private Server(MacrosManager macrosManager)
		{
			_config = Mirivio.Extentions.Configuration.Implimentation.ConfigManager.Instance.Current;

			_macrosManager = macrosManager;

			ushort port = NetServerInfo.Instance.GetListeningPort();
			string host = NetServerInfo.Instance.GetIP(_config.ApplicationKey);
			
			var applicationRemoteServer = Alrelin.BL.BD.Requests.ServersRequester.GetServerByAppKey(_config.ApplicationKey);
			ServersRequester.SetServer(host, applicationRemoteServer.OuterIp, port, _config.ApplicationKey);

			// слушалка

			//хост по которому сервер определяет свой IP (если IP =  127.0.0.1 конфиг правим)
			IPEndPoint endPoint = GetThisEndPoint(host, port);

			_listenSocket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			_listenSocket.Bind(endPoint);
			_listenSocket.Listen(_maxListenQueue);
			ServerInitialization(host);
		}

		private void ServerInitialization(string host)
		{
			ushort port = NetServerInfo.Instance.GetRealtimePort();
			IPEndPoint endPointRT = GetThisEndPoint(host, port);
			// то что перехватывает ошибку на закрытии
			_realtimePart = DARTServer.Instance(endPointRT);

			_realtimePort = (ushort)_realtimePart.GetPort();
			//инициализация пакетизатора (из БД)
			_s_largeIdWitoutImage = DCRServerOptions.LargestIdWithoutImage;
			
			Initialization("Listenning thread", ThreadPriority.BelowNormal, _sleepTime);
			StartThread();

			_imageCleaner = new ImageCleaner();
			_imageCleaner.Start();

			DBCarDispatcher.NewCarAdded += DBDispatcher_NewCarAdded;
			DBCarDispatcher.CarDescriptionAdded += DBCarDispatcher_CarDescriptionAdded;
			AlertDispather.Instance.CarRename += Instance_CarRename;
		}

		#endregion инциализация
		#region tcp-listener-part

		/// <summary> Главная логическая нить сервера. Слушает сокет, и запускает экземпляр
		/// класса RequestProcessor, который уже отвечает за выяснение чего хочет клиент</summary>
		protected override void ThatThreadMustDo()
		{
			try
			{
				while (_listenSocket.Poll(_waitingTime, SelectMode.SelectRead) == true)
				{
					Socket accepted;
					try
					{
						accepted = _listenSocket.Accept();
					}
					catch (SocketException ex)
					{
						// В случае ошибки сокета - то закрываем его и производим повторный старт сервера
						base.Stop();
						Log.AddLog(ex, @"Сервер, основной поток");
						return;
					}
					catch (ObjectDisposedException)
					{
						base.Stop();
						return;
					}
					new RequestProcessor(new NetServiceEventSocket(accepted), _realtimePort);
				}
			}
			catch (SocketException ex)
			{
				Log.AddLog(ex, "!!!!!!!!!Обратить внимание на неожиданное исключение в коде сервера");
				if (ex.Message != TEXT_SOCKET_IGNORE_EXCEPTION)
					throw;
			}
		}

		private IPEndPoint GetThisEndPoint(string host, int port)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(host))
					throw new Exception();
				IPAddress myAddress = IPAddress.Parse(host);
				IPEndPoint ep = new IPEndPoint(myAddress, port);
				//если все в порядке - возвращаем
				return ep;
			}
			catch
			{
			//берем любой интернет адрес
			//стоит помнить, что в случае множественных сетевых карт, происходят проблемы...
			//а именно ip будет перепрыгивать с нормал-ного на странный, и поэтому конвертнется IP
				return new IPEndPoint(Dns.GetHostEntry(Dns.GetHostName()).AddressList[0], port);
			}
		}

		public override void Stop()
		{
			DBCarDispatcher.NewCarAdded -= DBDispatcher_NewCarAdded;
			DBCarDispatcher.CarDescriptionAdded -= DBCarDispatcher_CarDescriptionAdded;
			try
			{
				StoreImagesDispatcher.SaveQuality();
			}
			catch (TypeInitializationException)
			{
			}
			_imageCleaner.Stop();
			((ThreadingClass)_realtimePart).Stop();
			base.Stop();
			_listenSocket.Close();
		}
		#endregion tcp-listener-part

		#region interface for socket

		private class ImageCleaner
		{
			private Thread _thread;
			private bool _needExit;
			private readonly int _delayTime = 60 * 1000; //1 минута
			private readonly int _sleepTime = 30 * 60 * 1000; // полчаса

			public ImageCleaner()
			{
				_thread = new Thread(CheckImages);
				_thread.IsBackground = true;
				_thread.Priority = ThreadPriority.Lowest;
			}

			public void Start()
			{
				_thread.Start();
			}

			public void Stop()
			{
				_needExit = true;
				_thread.Abort();
			}

			private void CheckImages()
			{
				Thread.Sleep(_delayTime);
                Alrelin.Extentions.Loging.Log.AddString(string.Format("Старт ImageCleaner потока {0} c id = {1} ",
                    Thread.CurrentThread.Name, AppDomain.GetCurrentThreadId())
                    );

				while (!_needExit)
				{
					try
					{
						CheckRecords();
						Thread.Sleep(_sleepTime);
					}
					catch (ThreadAbortException)
					{
						Thread.ResetAbort();
					}
					catch (Exception ex)
					{
						Log.AddLog(ex, "Исключение при очистке старых записей");
						Thread.Sleep(_sleepTime);
					}
				}
			}
		}


		// изменения в ДБ отсылаются на все включенные клиенты
		private void Instance_CarRename(UInt64 id, string carNo, int direction)
		{
			_realtimePart.AddMessage(id, carNo, direction);
		}

		/// <summary> Определяет размер папки </summary>
		public static Int64 GetDirectorySize(string path)
		{
			Int64 size = 0;
			try
			{
				string[] files = Directory.GetFiles(path);
				foreach (string filename in files)
				{
					size += new FileInfo(filename).Length;
				}

				string[] dirs = Directory.GetDirectories(path);
				foreach (string dirname in dirs)
					size += GetDirectorySize(dirname);
			}
			catch (Exception ex)
			{
				Log.AddLog(ex, "Исключение при подсчете места на диске. Начало второй попытки.");
				size = 0;
				string[] files = Directory.GetFiles(path);
				foreach (string filename in files)
				{
					size += new FileInfo(filename).Length;
				}

				string[] dirs = Directory.GetDirectories(path);
				foreach (string dirname in dirs)
					size += GetDirectorySize(dirname);
			}
			return size;
		}

		#endregion interface for socket
		#region прерывания от БД
		/// <summary> Событие добавления в БД нового номера
		/// </summary>
		private void DBDispatcher_NewCarAdded(UInt64 carId)
		{
			_realtimePart.AddMessage(carId);
		}
		/// <summary> Корректируем описание ивента в БД - добавляем строку с пост-обработкой
		/// и AddMessage в ящик для сервиса.
		/// Остальное получается само под обработчик записи в БД. Поскольку после AddMessage и EventWait
		/// из DBDispatcher - больше этого ивента никто не менял - то он остается неизменным для этого обработчика.
		/// </summary>
		private void DBCarDispatcher_CarDescriptionAdded(ref CarDescription description)
		{
			try
			{
				_realtimePart.AddMessage(ref description);
				GroupDescription grdsc = description.groupDescription;

				//стоп-лист треба аналізувати для того, щоб через простий сигнал не ввімкати звук і макрос
				if (description.flag)
					return;

				//макрос
				Macros macros = grdsc.GetMacros(description);
				if (macros != null)
				{
					_macrosManager.RaiseEvent(macros.host, macros.macros.MacrosTitle);
				}

				//звук
				if (grdsc.PathToBleep != null && (!Alrelin.BL.Global.Global.serverInTrey))
					Alrelin.BL.WinApi.Beeper.PlaySound(grdsc.PathToBleep);
			}
			catch (Exception ex)
			{
				Log.AddLog(ex);
				if (System.Diagnostics.Debugger.IsAttached)
					System.Diagnostics.Debugger.Break();
			}
		}

        /// <summary>
        /// Стартует SDK-сервер
        /// </summary>
        public SDKServerStartErrorCode StartSDKServer()
        {
            return _realtimePart.StartSDKServer();
        }
        /// <summary>
        /// Останавливает SDK-сервер
        /// </summary>
		public void StopSDKServer()
		{
            _realtimePart.StopSDKServer();
		}

        public bool IsSDKServerStarted()
        {
            return _realtimePart.IsSDKServerStarted();
        }

        /// <summary>
        /// Передает тестовое сообщение в SDK-сервер
        /// </summary>
        public void SendSDKTestMessage(EventArgIfaceSDK ev)
        {
            _realtimePart.SendSDKTestMessage(ev);
        }

		//удаление ненужных записек из БД
		//полное удаление
		private static void CheckRecords()
		{
			long days = Options.GetKeepingTimeDBRecord();
			DateTime deleteDestination = DateTime.Now.AddDays(-days);
			CarsRequester.DeleteDrivewayEventsInformation(deleteDestination);
            CarImagesRequester.DeleteOldCar(deleteDestination);
		}
		#endregion прерывания от БД
	}
}
