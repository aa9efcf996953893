using System;
using System.Collections.Generic;
using System.Net;
using vi;
using System.Collections;
using ВидеоКлиент.utils.Convertors;
using System.ComponentModel;
using packetParser;
using Connections;
using commonUtils;
using System.Xml.Serialization;
using Domination.Net;
using macros;
using System.Linq;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Представляет соединение на клиенте с сервером.
    /// </summary>
    public class Соединение : ПередатчикКомманды
	{
		#region Эвенты

        /// <summary>
        /// Срабатывает, когда клиент получил информацию о всех настройках сервера.
        /// </summary>
        public event СоединениеHandler Ready;

        /// <summary>
        /// Срабатывает, когда клиент не сумел присоединиться к серверу
        /// </summary>
        public event СоединениеHandler CantConnect;

        /// <summary>
        /// Срабатывает, когда сервер не получил подтверждения, что контролер который
        /// хочет присоединиться, является настоящим.
        /// </summary>
        public event СоединениеHandler LoginDenied;

        /// <summary>
        /// Срабатывает, когда сервер не выполнил команду, затребованную клиентом из-за
        /// низкого уровня доступа.
        /// </summary>
        public event AccessDeniedHandler AccessDenied;

        /// <summary>
        /// Срабатывает, когда с сервера был удален какой-либо ресурс.
        /// </summary>
        public event Clients.TServer.OnAccessCallback ResourceRemoved
        {
            // Forwarded straight to the underlying server object, so handlers stay attached to it
            // rather than to this connection.
            add
            {
				this.Server.OnResourceRemovedCallback += value;
            }

            remove
            {
                this.Server.OnResourceRemovedCallback -= value;
            }
        }

        /// <summary>
        /// Срабатывает, когда клиент получил список записей за день.
        /// </summary>
        public event CollectionChangeEventHandler ПолучениеСпискаЗаписейДня;

        /// <summary>
        /// Срабатывает, когда клиент получил список дней с записяими
        /// </summary>
        public event CollectionChangeEventHandler ПолучениеСпискаДнейСЗаписями;

        /// <summary>
        /// Позволяет определить перемотал ли пользователь видео на клиенте,
        /// может быть использован только когда клиент находится в режиме просмотра архива.
        /// </summary>
        public event Clients.OnPosCallback OnPlayerPosCallback;

        /// <summary>
        /// Срабатывает, когда сервер окончательно соглашается принять клиента.
        /// </summary>
        public event СоединениеHandler ПлеерПодключен;

        /// <summary>
        /// Срабатывает, когда сервер не может принять клиента, из-за того, что
        /// с клиента пришли запросы, имеющие одинаковый серийный номер (всего 12 символов).
        /// </summary>
        public event СоединениеHandler ОшибкаДублированиеIP;

        /// <summary>
        /// Срабатывает, когда список записей, который был получен клиентом,
        /// изменился. Это может произойти когда пришли новые данные с сервера,
        /// либо когда, один из датчиков произвел запись, и это было передано
        /// на сервер. Так как этот эвент принадлежит сразу и каналу и к кластеру,
        /// то первый аргумент - объект класса Соединение, который и вызвал этот эвент,
        /// второй же, выступает как связующее звено между функциями, которые необходимо
        /// выполнять на видеосервере.
        /// </summary>
        public event Clients.OnChangeRecordsCallback ДобавилиФайлЗаписи;

        /// <summary>
        /// То же, что и у эвента ДобавилиФайлЗаписи, только отслеживает прибавления индексов
        /// </summary>
        public event Clients.OnChangeRecordsCallback УдалилиФайлЗаписи;

		public event Clients.DetectorDataReadedHandler DetectorDataReaded
		{
			add
			{
				Server.DetectorDataReaded += value;
			}
			remove
			{
                Server.DetectorDataReaded -= value;
			}
		}

		public event Clients.MacrosListChangedHandler ПолучилиСписокМакросов
		{
			add
			{
				Server.MacrosListChanged += value;
			}
			remove
			{
                Server.MacrosListChanged -= value;
			}
		}
		public event Clients.EventListChangedHandler ПолучилиСписокСобытий
		{
			add
			{
                Server.EventListChanged += value;
			}
			remove
			{
                Server.EventListChanged -= value;
			}
		}
		public event Clients.MacrosChangedHandler ПолучилиМакрос
		{
			add
			{
				Server.CurMacrosChanged += value;
			}
			remove
			{
				Server.CurMacrosChanged -= value;
			}
		}

        public event Clients.RecieveDiskInfoHandler ПолучилиИнформациюОНосителях
        {
            add
            {
                Server.RecieveDiskInfo += value;
            }
            remove
            {
                Server.RecieveDiskInfo -= value;
            }
        }

        public event Clients.RecieveArecaInfoHandler ПолучилиИнформациюОбAreca
        {
            add
            {
                Server.RecieveArecaInfo += value;
            }
            remove
            {
                Server.RecieveArecaInfo -= value;
            }
        }

        public event Clients.RecievePTZ3AnswerHandler ПолучилиPTZ3Ответ
        {
            add
            {
                Server.RecievePTZ3Answer += value;
            }
            remove
            {
                Server.RecievePTZ3Answer -= value;
            }
        }

        public event Clients.RecieveDiskOperationProgressValueHandler RecieveCopyFilesProgressValue
        {
            add
            {
                Server.RecieveCopyFilesProgressValue += value;
            }
            remove
            {
                Server.RecieveCopyFilesProgressValue -= value;
            }
        }

        public event Clients.RecieveDiskOperationProgressValueHandler RecieveRemoveFilesProgressValue
        {
            add
            {
                Server.RecieveRemoveFilesProgressValue += value;
            }
            remove
            {
                Server.RecieveRemoveFilesProgressValue -= value;
            }
        }

        public event Clients.RecieveDiskOperationProgressValueHandler RecieveDiskMountResult
        {
            add
            {
                Server.RecieveDiskMountResult += value;
            }
            remove
            {
                Server.RecieveDiskMountResult -= value;
            }
        }

        public event Clients.RecieveDiskOperationProgressValueHandler RecieveDiskUnmountResult
        {
            add
            {
                Server.RecieveDiskUnmountResult += value;
            }
            remove
            {
                Server.RecieveDiskUnmountResult -= value;
            }
        }

        public ВерсияСервера Version
        {
            get
            {
                return Server.Version;
            }
        }
		#endregion

		#region ПередатчикКомманды interface
		/// <summary>
		/// Empty string: this object is itself the command sender, so there is no setting path to
		/// add.
		/// </summary>
		protected override string строкаНастройки
		{
			get { return ""; }
		}
		#endregion



		#region свойства
		/// <summary>
		/// Получает <see cref="TPlayer"/> с данного соединения.
		/// </summary>
		public Clients.TPlayer Player
		{
			get { return Server.Player; }
		}

		public Int32 УровеньДоступа
		{
			get
			{
				return Server.UserLevel;
			}
		}

		/// <summary>
		/// Получает <see cref="TServer"/> для данного соединения
		/// </summary>
		public Clients.TServer Server { get; private set; }

        /// <summary>
        /// Получает локальный IP-адрес компьютера в <see cref="IPEndPoint"/>.
        /// </summary>
        public IPEndPoint LocalEndPoit
        {
            get { return Server.LocalEndPoit; }
        }

        /// <summary>
        /// Получает имя пользователя с учетной записи компьютера.
        /// </summary>
        public string Login
        {
            get
            {
                return Server.User;
            }
        }

        /// <summary>
        /// Получает парольну для <see cref="Login">имени пользователя</see>, на основании которого идет
        /// проверка клиента сервером.
        /// </summary>
        public string Password
        {
            get
            {
                return Server.Password;
            }
        }
		#endregion



		#region public методы
		/// <summary>
        /// Подписывает канал на получение видеопотока.
		/// </summary>
        /// <param name="номерПотока">Номер канала, который хранит этот класс.</param>
        /// <param name="скоростьПросмотра">Частота получения кадров с сервера.</param>
		/// <param name="скоростьЗаписи">Частота записи кадров на архив.</param>
		/// <param name="полныйКадр">True - получать кадры целиком, False - получать только разницу кадров.</param>
		/// <param name="substream">substream?</param>
		/// <param name="manyDelta">manyDelta?</param>
		public void подписатьсяНаВидеоПоток(Int32 номерПотока, Int32 скоростьПросмотра, Int32 скоростьЗаписи, Boolean полныйКадр, Boolean substream, Boolean manyDelta, Boolean получатьКадрыПоЗапросу, Boolean camIsPRO25, Boolean camIsHL, Boolean camIsIP, Boolean camIsIP_H264)
		{
			// All flags are passed through unchanged; this class keeps no record of the
			// subscription.
			Server.AddVideoClient(номерПотока, скоростьПросмотра, скоростьЗаписи, полныйКадр, substream, manyDelta, получатьКадрыПоЗапросу, camIsPRO25, camIsHL, camIsIP, camIsIP_H264);
		}


		/// <summary>
		/// Обновляет параметры видеопотока
		/// </summary>
		/// <param name="номерПотока">Номер видеопотока, параметры которого необходимо обновить</param>
		/// <param name="полныйКадр">Флаг получения только разницы кадров (false) или полный кадр (true)</param>
		/// <param name="скоростьПросмотра">Скорость просмотра видеопотока в миллисекундах на кадр - см. TVideoClient.showTimeGap</param>
		/// <param name="скоростьЗаписи">Скорость записи видеопотока в миллисекундах на кадр - см. TVideoClient.writeTimeGap</param>
		/// <param name="subStream">Флаг получения уменьшенной копии кадров</param>
		/// <param name="manyDelta">Флаг получения разницы с более чем одного кадра</param>
		public void ОбновитьПараметрыВидеоПотока(Int32 номерПотока, Int32 скоростьПросмотра, Int32 скоростьЗаписи, Boolean полныйКадр, Boolean subStream, Boolean manyDelta)
		{
			Clients.TVideoClient потокВидеоДанных = найтиВидеоКлиента(номерПотока);
			// Does nothing if no video client exists for this stream number.
			if (потокВидеоДанных != null)
			{
				// A negative speed means "leave as is", so only the values given as zero or more
				// are changed.
				if (скоростьПросмотра >= 0)
					потокВидеоДанных.ShowTimeGap = скоростьПросмотра;
				if (скоростьЗаписи >= 0)
					потокВидеоДанных.WriteTimeGap = скоростьЗаписи;
				потокВидеоДанных.ReceiveSubstream(subStream);
				потокВидеоДанных.ManyDelta = manyDelta;
			}
		}


        /// <summary>
        /// Получает клиента аудиопотока с данного соединения.
        /// </summary>
        /// <param name="номерПотока">Номер канала с которым посылается
        /// аудиопоток, и видеопоток.</param>
        public Clients.TAudioClient найтиАудиоКлиента(Int32 номерПотока)
		{
			return (Clients.TAudioClient)Server.findClient(номерПотока, false);
		}

		/// <summary>
        /// Получает клиента видеопотока с данного соединения.
		/// </summary>
		/// <param name="номерПотока">Номер канала, с которым посылается
        /// видеопоток и аудиопоток.</param>
        public Clients.TVideoClient найтиВидеоКлиента(Int32 номерПотока)
		{
			return (Clients.TVideoClient)Server.findClient(номерПотока, true);
		}

		/// <summary>
		/// Отписывает канал на получение видеопотока.
		/// </summary>
        /// <param name="номерПотока">Номер канала, с которым посылается
        /// видеопоток и аудиопоток.</param>
        public void отписатьсяСВидеоПотока(Int32 номерПотока)
		{
			Server.RemoveStreamClient(номерПотока, true);
		}



		/// <summary>
		/// Подписывает канал на получение аудиопотока.
		/// </summary>
		/// <param name="номерПотока">Номер канала, с которым посылается
		/// аудиопоток и видеопоток.</param>
        public void подписатьсяНаАудиоПоток(Int32 номерПотока, int sourceCorrectionForIPCamSound)
		{
			Server.AddAudioClient(номерПотока, sourceCorrectionForIPCamSound);
		}

		/// <summary>
		/// Отписывает канал от получения аудиопотока.
		/// </summary>
		/// <param name="номерПотока">Номер канала, с которым посылается
		/// аудиопоток и видеопоток.</param>
        public void отписатьсяСАудиоПотока(Int32 номерПотока)
		{
			Server.RemoveStreamClient(номерПотока, false);
		}

		/// <summary>
		/// Изменяет скорость трансляции и скорость проигрывания.
		/// </summary>
        /// <param name="номерПотока">Номер канала, с которым посылается видеопоток и аудиопоток.</param>
        /// <param name="скоростьПросмотра">Скорость проигрывания видео или звука</param>
        /// <param name="скоростьЗаписи">Скорости записи видео или звука</param>
		public void установитьСкоростьДляВидеоПотока(Int32 номерПотока, Int32 скоростьПросмотра, Int32 скоростьЗаписи)
		{
			Server.SetTimeGaps(номерПотока, скоростьПросмотра, скоростьЗаписи);
		}

		/// <summary>
		/// Включает плеер - готовит архивное дерево и заказывает автоматическое получение
		/// списка архивов.
		/// </summary>
		public void включитьПросмотрЗаписи(Boolean personalThread = false)
		{
			// The handler is added before the connection check, so it stays attached even when the
			// method returns early; each call adds it again.
			Server.PlayerAccepted += new EventHandler(Server_PlayerAccepted);
			// Lock held while the player is created and its callbacks attached, so the state
			// checked at the start cannot change halfway.
			using (TimedLock.Lock(((TTCPClient)Server).SyncRoot))
			{
				// Without a connection or a ready value list there is nothing to play, so the
				// player is not created.
				if (!Server.Connected || !Server.ValueListReady)
					return;
				Server.PlayerAdd(personalThread);
				Server.Player.OnDayListReadCallback += new Clients.OnDayListCallback(ПолученСписокЗаписейДня);
				Server.Player.OnDaysListReadCallback += new Clients.OnDaysListCallback(ПолученСписокДнейСЗаписями);
				Server.Player.OnPlayerPosCallback += Player_OnPlayerPosCallback;
			}
			// Runs after the lock is released, so streams are rebuilt with the new player in
			// place.
			Server.ReconnectClients();
		}


		/// <summary>
		/// Выключает плеер, сначала заказывает его остановку, затем прекращает прием 
		/// видеопотока
		/// </summary>
		public void выключитьПросмотрЗапси()
		{
			if (Server.Player != null)
				Server.Player.Play(0, false);
			// Subscribers are dropped so that a later player does not notify handlers left from
			// this session.
			ПолучениеСпискаЗаписейДня = null;
			ПолучениеСпискаДнейСЗаписями = null;
			OnPlayerPosCallback = null;
			ПлеерПодключен = null;
			Server.PlayerRemove();
		}

		/// <summary>
        /// Формирует необходимы клиенту потоки данных с экземпляру
		/// <see cref="TServer"/>, связанным с данным экземпляром <see cref="Соединение"/>.
		/// </summary>
		public void ReconnectClients()
		{
			Server.ReconnectClients();
		}

		void ПолученСписокЗаписейДня(Clients.IPlayer client)
		{
			if (ПолучениеСпискаЗаписейДня != null)
				ПолучениеСпискаЗаписейДня(this, null);
		}

		void ПолученСписокДнейСЗаписями(Clients.IPlayer client)
		{
			if (ПолучениеСпискаДнейСЗаписями != null)
				ПолучениеСпискаДнейСЗаписями(this, null);
		}

        /// <summary>
        /// Очищает весь набор данных, кроме этих:
        /// 1) IP-адрес сервера.
        /// 2) TCP-порт сервера.
        /// 3) И.Н Н. сервера.
        /// 4) Название видеотрансляции.
        /// </summary>
        public void очиститьСловарь()
        {
            // The four identifying settings are saved before the dictionary is cleared and written
            // back after, so the connection can still find and label its server.
            string ip = получитьНастройку("server.ip");
            int port = получитьНастройкуInt("server.port");
            string inn = получитьНастройку("server.inn");
            string caption = получитьНастройку("server.caption.text", null);

            Server.ClearDictonary();

            изменитьНастройкуВСловаре("server.ip", ip);
            изменитьНастройкуВСловаре("server.port", port);
            изменитьНастройкуВСловаре("server.inn", inn);
            // An empty caption is not restored; the setting stays absent.
            if (caption != null && caption!="")
                изменитьНастройкуВСловаре("server.caption.text", caption);
        }
		#endregion



		#region public консутрукторы
		/// <summary>
		/// сonstructor
		/// </summary>
        /// <param name="сервер">Объект сервера с которым создается соединение.</param>
        /// <param name="host">IP</param>
        /// <param name="login">Имя пользователя на удаленном компьютере.</param>
        /// <param name="password">Пароль</param>
        /// <param name="decodersManager">Объект декодера прихоядщий видеопоток с видеосервера.</param>
        /// <param name="ClientList">Список клиентов.</param> 
        /// <param name="ServerList">Список серверов.</param>
		public Соединение(Сервер сервер, NetAddress host, string login, string password, Decoders.IDecodersManager decodersManager, TTCPClientList ClientList, Clients.TServerList ServerList, ICamSubscribeManager camSubscribeManager, bool isNVR, MemoryWatcher memoryWatcher)
            : base(null, 0)
		{
			this.сервер = сервер;

            // This object acts as its own command sender.
            передатчик = this;

            // Handlers are attached right after creation, so events raised from then on reach this
            // connection.
            Server = new Clients.TServer(host, decodersManager, ClientList, сервер.LogSystem, memoryWatcher, camSubscribeManager, login, password, isNVR);
			Server.Ready += new Clients.OnReadyCallback(OnClientReady);
			Server.OnServerCantConnectCallback += new Clients.TServer.OnCantConnectCallback(Server_OnServerCantConnectCallback);
			Server.OnLoginDeniedCallback += new Clients.OnDeniedCallback(Server_OnLoginDeniedCallback);
			Server.OnAccessDeniedCallback += new Clients.TServer.OnAccessCallback(Server_OnAccessDeniedCallback);
            Server.ErrorDublicateIP += new EventHandler(Server_ErrorDublicateIP);
            Server.AddFile += new Clients.OnChangeRecordsCallback(Server_AddFile);
            Server.RemoveFile += new Clients.OnChangeRecordsCallback(Server_RemoveFile);
			this.ServerList = ServerList;
		}
		#endregion



		#region events
		public event Clients.TServer.ConnectionAttempFailedHandler ОшибкаПриПопыткеПодключения
		{
			add
			{
				Server.ConnectionAttempFailed += value;
			}
			remove
			{
				Server.ConnectionAttempFailed -= value;
			}
		}
		#endregion



		#region vvмембер переменные в/в
        Сервер сервер;

        public Сервер Сервер
        {
            get { return сервер; }
        }
        #endregion
        #region vvмембер переменные серверов
        Clients.TServerList ServerList;
        #endregion



        public override NetAddress Host
        {
            get { return this.Server.Host; }
        }

        /// <summary>
		/// Освобождает объект.
		/// </summary>
		public void Dispose()
		{
			Ready = null;
			CantConnect = null;
			LoginDenied = null;
			ПолучениеСпискаЗаписейДня = null;
			ПолучениеСпискаДнейСЗаписями = null;
			OnPlayerPosCallback = null;
		}

		#region Подключение серверов
		/// <summary>
		/// Проверяет, включен ли клиент.
		/// </summary>
		/// <returns>true - включен, false - выключен.</returns>
		public Boolean подключены()
		{
			// Counts as on only while in the server list and enabled; being connected is checked
			// separately by Соединено.
			return ServerList.Contains(Server) && Server.Enabled;
		}

		/// <summary>
		/// Проверяет, подключен ли клиент к серверу.
		/// </summary>
		/// <returns>true - подключен, false - не подключен.</returns>
		public Boolean Соединено()
		{
			return Server.Connected;
		}

		/// <summary>
		/// Подключает клиента к серверу.
		/// </summary>
		public override void подключиться()
		{
            ServerList.AddServer(Server);
		}

		/// <summary>
		/// Отключает клиента от сервера.
		/// </summary>
		public void отключится()
		{
            ServerList.RemoveServer(Server);
		}
		#endregion

		#region Отключение клиентов
		/// <summary>
		/// Выключает всех клиентов на сервере.
		/// </summary>
		public void отключитьВсехКлиентов()
		{
			Server.RemoveAllClients();
		}
		#endregion

		#region Работа с настройками
		/// <summary>
		/// Заказывает настройку у видеосервер - см <see cref="ПередатчикКомманды.запроситьНастройку"/>
		/// </summary>
		/// <param name="настройка"></param>
		public override void запроситьНастройку(string настройка)
		{
			Server.SendCommand(0, настройка);
		}

		/// <summary>
		/// Изменяет настройку на видеосервер - см <see cref="ПередатчикКомманды.запроситьНастройку"/> и
		/// <see cref="ПередатчикКомманды.изменитьНастройкуInternal"/>
		/// </summary>
		/// <param name="настройка">Настройка, которая будет отправляться на видеосервер.</param>
		/// <param name="valueToSet">Значение, которое будет установлено в словаре видеосервера</param>
		/// <param name="valueToSend">Значение, ктоторое будет отправлено на видеосервер</param>
		protected override void изменитьНастройкуInternal(string настройка, string valueToSet, string valueToSend)
		{
			// A null value sends nothing and leaves the local dictionary unchanged.
			if (valueToSet == null)
				return;

			// Command code 1 sends "name=value"; the local copy is updated at once rather than
			// waiting for the server's reply.
			Server.SendCommand(1, настройка + "=" + valueToSend);
			Server.SetValue(настройка, valueToSet);
		}

		/// <summary>
		/// Удаляет настройку с видеосервера - см <see cref="ПередатчикКомманды.стеретьНастройку"/>
		/// </summary>
		/// <param name="настройка">Параметр, который необходимо стереть</param>
		public override void стеретьНастройку(string настройка)
		{
            Server.SendCommand(3, настройка);
            // Names with '*' or '%' are patterns removed on the server side only; the local copy
            // is deleted only for a single exact name.
            if (настройка.IndexOfAny(new char[] { '*', '%' }) < 0)
                Server.DeleteValue(настройка);
		}

		#region Локальная работа с настройками
		/// <summary>
		/// Позволяет отредактировать настройку в локальном экземпляре словаря.
		/// </summary>
		/// <param name="настройка">Имя настройки, которая будет корректироваться.</param>
		/// <param name="value">Новое значение настройки, которое будет установлено.</param>
        public void изменитьНастройкуВСловаре(string настройка, Int32 value)
		{
			Server.SetValue(настройка, value.ToString());
		}

		/// <summary>
		/// Позволяет отредактировать настройку в локальном экземпляре словаря.
		/// </summary>
		/// <param name="настройка">Имя настройки, которая будет корректироваться.</param>
		/// <param name="value">Новое значение настройки, которое будет установлено.</param>
        public void изменитьНастройкуВСловаре(string настройка, string value)
		{
			// String values are stored wrapped in double quotes; получитьНастройку strips them
			// again on read.
			Server.SetValue(настройка, "\"" + value + "\"");
		}

		/// <summary>
		/// Позволяет получить текущее значение настройки 
		/// </summary>
		/// <param name="настройка">Имя настройки, которая будет читаться.</param>
		/// <returns>Значение при удачном получении настройки, иначе указанное значение
		/// по умолчанию.</returns>
		public override string получитьНастройку(string настройка, string значениеПоУмолчанию)
		{
            string result = Server.GetStrValue(настройка);
            if (result == null)
                return значениеПоУмолчанию;

            // Removes all leading and trailing quote characters; for example, "\"cam1\"" becomes
            // "cam1".
            if (result != null)
                result = result.Trim(new char[] {'"'});

			return result;
		}

		public override bool IsStringValue(string setting)
		{
			return Server.IsStringValue(setting);
		}

		#endregion
		#endregion

		#region Обработчики от TServer

        void OnClientReady(TTCPClient client)
        {
            if (Ready != null)
                Ready(this);
        }

		/// <summary>
		/// Не удалось подключиться к серверу.
		/// </summary>
		/// <param name="Server">сервер к которому нельзя было подключится</param>
        void Server_OnServerCantConnectCallback(Clients.TServer Server)
		{
			if (CantConnect != null)
				CantConnect(this);
		}

        void Server_OnLoginDeniedCallback(TTCPClient client)
		{
			if (LoginDenied != null)
				LoginDenied(this);
		}

        void Server_OnAccessDeniedCallback(TTCPClient tcp_client)
		{
			if (AccessDenied != null)
                AccessDenied(tcp_client);
		}

		public event Clients.OnNewValueCallback PropertyChanged
		{
			add
			{
				Server.NewValue += value;
			}
			remove
			{
				Server.NewValue -= value;
			}
		}

		/// <summary>
		/// Посылает команду на сервер.
		/// </summary>
		/// <param name="Command">
		/// Команда.
		/// </param>
		public void комманда(Byte Command, string Str)
        {
			Server.SendCommand(Command, Str);
		}
			
		/// <summary>
		/// Отправляет пакет с командами PTZ
		/// <para>Работает, только если клиент получил право доступа к PTZ-командам.</para>
		/// </summary>
		/// <param name="camIndex">Номер камеры, для которой необходимо отправить команды</param>
		/// <param name="delay">Задержка выполнения команды (в секуднах)</param>
		/// <param name="priority">Приоритет команды, прерывает выполнение команд с низшим приоритетом, 0 - наивысший приоритет</param>
		/// <param name="data">Заполненный буфер для PTZ-комманд</param>
		public unsafe void послатьПакетPTZКоманд(Int32 camIndex, Int32 delay, Int32 priority, byte[] data)
		{
			// Three header bytes come before the PTZ data. Camera, delay and priority are cast to
			// bytes, so values above 255 lose their high bits.
			int length = 3 + data.Length;
			Byte[] packArray = new Byte[length];

			packArray[0] = ((Byte)(camIndex));
			packArray[1] = ((Byte)(delay));
			packArray[2] = ((Byte)(priority));
			data.CopyTo(packArray, 3);

			// The array is pinned so its address stays put during the send; command code 17.
			fixed (Byte* pBuf = packArray)
				Server.SendPlayerCommand(17, pBuf, length);
		}

		public unsafe void SendOnvifCommandPacket(packetParser.OnvifCommandsPacket onvifPacket)
        {
            // Serialization depends on the server version, so the packet layout follows what that
            // server accepts; sent with command code 18.
            byte[] packArray = new OnvifCommandsPacketWork(Server.Version).Serialize(onvifPacket);

			fixed (Byte* pBuf = packArray)
                Server.SendPlayerCommand(18, pBuf, packArray.Length);
        }

        #endregion

        #region Работа с носителями

		/// <summary>
        /// Условия используемые для получения видео и аудио информации с носителей
        /// </summary>
        public bool RecordSourceIsRemovable
        {
            get
            {
                return Player != null && Player.RecordSourceIsRemovable;
            }
        }

        /// <summary>
        /// Переключает источник получения видеопотока с сервера со стационарного на сменный носитель
        /// <para>После выключения сменного носителя проигрывание видео возобновляется со стационарного носителя с последнего просмотренного в плеере времени.</para>
        /// </summary>
        /// <param name="сменный">Включен ли сменный носитель</param>
        public void ПереключитьНоситель(Boolean сменный)
        {
            if (Player != null)
                Player.SwitchRecordSrc(сменный);
        }
        #endregion



        #region OnImage handling
        public void setOnImageListener(OnImageListener listener)
        {
            Server.OnImageReadCallback += listener.OnImage;
        }

        public void removeOnImageListener(OnImageListener listener)
        {
            Server.OnImageReadCallback -= listener.OnImage;
        }
        #endregion OnImage handling



        #region Обработчики событий сервера
        void Server_PlayerAccepted(object sender, EventArgs e)
        {
            if (ПлеерПодключен != null)
                ПлеерПодключен(this);
        }

        void Server_ErrorDublicateIP(object sender, EventArgs e)
        {
            if (ОшибкаДублированиеIP != null)
                ОшибкаДублированиеIP(this);
        }

		void добавитВDayListЗапись(UInt32 timeIndex, UInt32 duration, UInt32 alarm, UInt32 motion, UInt32 record, Byte sound, UInt32 ex_sound)
		{
			DateTime timeFromEvent = ВремяConverter.timeIndex2time(timeIndex);
			// Only records on the day now shown in the day list are added; others are ignored.
			if (ВремяConverter.dayIndex2Date(Server.Player.DayOfDayList).Date != timeFromEvent.Date)
				return;

			SStorageFilter filter = Server.Player.filter;
			// Masks cut each flag down to the cameras and audio channels the player filter
			// selects; alarm and motion alone do not get a record into the list.
			record &= filter.cammask;
			alarm &= filter.cammask;
			motion &= filter.cammask;
			sound &= filter.audiomask;
			ex_sound &= filter.ext_audio_mask;

			bool isAddToDayList =
				record > 0 ||
				sound > 0 ||
				ex_sound > 0;

			if (isAddToDayList)
				using (WriteLock.Lock(Server.Player.DayList.Lock))
					Server.Player.DayList.Add(new StorageItemRecord((int)timeIndex, (int)duration, alarm, motion, record, sound, ex_sound));
		}

		private void добавитВDaysListЗапись(DateTime время, UInt32 duration, UInt32 alarm, UInt32 motion, UInt32 record, Byte sound, UInt32 ex_sound)
		{
			// The read lock is released before the write lock is taken, so two calls may both find
			// the day missing and both add it.
			using (ReadLock.Lock(Server.Player.DaysList.Lock))
				foreach (StorageItemRecord itemRecord in Server.Player.DaysList)
					if (ВремяConverter.dayIndex2Date(itemRecord.Index) == время.Date)
						return;

			using (WriteLock.Lock(Server.Player.DaysList.Lock))
				Server.Player.DaysList.Add(new StorageItemRecord(ВремяConverter.date2dayIndex(время.Date), (int)duration, alarm, motion, record, sound, ex_sound));
		}

		void Server_AddFile(object sender, UInt32 time, UInt32 duration, UInt32 alarm, UInt32 motion, UInt32 record, Byte sound, UInt32 ex_sound)
		{
			if (Server.Player != null)
			{
				try
				{
					var filter = Server.Player.filter;

					// The player is notified only if the new file matches the filter, but the days
					// and day lists are still updated.
					if ((filter.cammask & record) > 0 || (filter.audiomask & sound) > 0 || (filter.ext_audio_mask & ex_sound) > 0)
						Server.Player.OnAddFile();

					DateTime dateTime = ВремяConverter.timeIndex2time(time);

					добавитВDaysListЗапись(dateTime, duration, alarm, motion, record, sound, ex_sound);
					добавитВDayListЗапись(time, duration, alarm, motion, record, sound, ex_sound);
				}
				catch (Exception)
				{
					// Any failure while updating the lists also skips notifying ДобавилиФайлЗаписи
					// subscribers.
					return;
				}
			}

			if (ДобавилиФайлЗаписи != null)
				ДобавилиФайлЗаписи(сервер, time, duration, alarm, motion, record, sound, ex_sound);
		}

		void удалитьИзDaysListаЗапись(DateTime время, ref bool invokeOnDaysListReady)
		{
			using (WriteLock.Lock(Server.Player.DaysList.Lock))
                foreach (StorageItemRecord item in Server.Player.DaysList)
                    if (ВремяConverter.dayIndex2Date(item.Index) == время.Date)
                    {
                        // The day is removed from the list while a write lock is held; the loop
                        // stops at once after the change.
                        Server.Player.DaysList.Remove(item);
                        invokeOnDaysListReady = true;
                        break;
                    }
        }

        void удалитьИзDayListаЗапись(UInt32 timeIndex)
		{
			if (Server.Player == null)
				return;

			DateTime timeFromEvent = ВремяConverter.timeIndex2time(timeIndex);
			if (ВремяConverter.dayIndex2Date(Server.Player.DayOfDayList).Date != timeFromEvent.Date)
				return;

			bool invokeOnDayListReady = false, invokeOnDaysListReady = false;

			using (UpgradeableReadLock readLock = UpgradeableReadLock.Lock(Server.Player.DayList.Lock))
				foreach (StorageItemRecord item in Server.Player.DayList)
                    if (item.Index == timeIndex)
                    {
                        // Removal needs a write lock; the upgrade waits up to four seconds.
                        using (readLock.UpgradeToWrite(TimeSpan.FromSeconds(4)))
                            Server.Player.DayList.Remove(item);
                        // When the last record of the day goes, the day itself leaves the day list
                        // too.
                        if (Server.Player.DayList.Count == 0)
                            удалитьИзDaysListаЗапись(timeFromEvent, ref invokeOnDaysListReady);
                        invokeOnDayListReady = true;
                        break;
                    }

            // Notifications are raised after all locks are released.
            if(invokeOnDaysListReady)
                Server.Player.OnDaysListReady();
            if(invokeOnDayListReady)
                Server.Player.OnDayListReady();
        }

		void Server_RemoveFile(object sender, UInt32 time, UInt32 duration, UInt32 alarm, UInt32 motion, UInt32 record, Byte sound, UInt32 ex_sound)
		{
			try
			{
				удалитьИзDayListаЗапись(time);
			}
			catch (Exception)
			{
				// If removal throws, УдалилиФайлЗаписи is not raised.
				return;
			}
			if (УдалилиФайлЗаписи != null)
				УдалилиФайлЗаписи(this, time, duration, alarm, motion, record, sound, ex_sound);
		}
        #endregion


        #region События на алармы и детекторы
		public event HWControllers.OnContactsCallback ContactsChanged
		{
			add
			{
				Server.controllerList.ContactsChanged += value;
			}
			remove
			{
				Server.controllerList.ContactsChanged -= value;
			}
		}
        #endregion

        public byte? СостояниеКонтактов
		{
			get
			{
                // Without a controller list this returns 0, not null.
                if (Server.controllerList != null)
                    return Server.controllerList.Contacts;
                else
                    return 0;
			}
		}

		public HWControllers.THWController добавитьКонтроллер(Int32 addr, ТипИсточникаEnum тип)
		{
			HWControllers.EHWType type;
			switch (тип)
			{
				// Only the IO device type maps to an IO action; every other source type becomes a
				// detector.
				case ТипИсточникаEnum.IOустройство:
					type = HWControllers.EHWType.IOдействие;
					break;
				default:
					type = HWControllers.EHWType.Детектор;
					break;
			}
			// The address is cast to a byte, so only its low eight bits are sent.
			return Server.AddHWController((byte)addr, type);
		}

		public void удалитьКонтроллер(Int32 addr)
		{
			Server.RemoveHWController((byte)addr);
		}

		public void получитьСписокМакросов()
		{
			Server.GetMacrosList();
		}
		public void получитьСписокСобытий()
		{
			Server.GetEventList();
		}
        public void запроситьИнформациюОНосителях()
        {
            Server.GetDiskInfo();
        }

        public void удалитьМакрос(int id)
		{
			// The local list is changed first, then the deletion goes to the server; the loop
			// stops after the first match.
			foreach (SMacrosHeader macros in Server.MacrosList)
			    if (macros.macros_id == id)
			    {
				    Server.MacrosList.Remove(macros);
				    break;
			    }
			Server.DeleteMacros(id);
		}

		public int сохранитьМакрос(TMacros макрос)
		{
			// An id of -1 marks a new macro: it gets the lowest free id and a header in the local
			// list before it is sent.
			if (макрос.macros_id == -1)
			{
				макрос.macros_id = найтиСвободныйID();
                SMacrosHeader header = new SMacrosHeader();
				header.macros_id = макрос.macros_id;
				header.caption = макрос.caption;
				Server.MacrosList.Add(header);
			}
			Server.CurMacros = макрос;
			Server.SetMacros(false);
			return макрос.macros_id;
		}

		private int найтиСвободныйID()
		{
			// Counts up from 0 to the first id not in use; for ids {0,1,3} this returns 2.
			int id = 0;
			while (true)
			{
				bool found = false;
				foreach (SMacrosHeader header in Server.MacrosList)
				    if (header.macros_id == id)
				    {
					    found = true;
					    break;
				    }
				if (!found)
					break;
				++id;
			}
			return id;
		}

		public void получитьМакрос(int id)
		{
			Server.GetMacros(id);
		}

        public void установитьСписокСобытий(IEnumerable<SEvent> списокСобытий)
		{
			Server.EventList = списокСобытий.ToList();
			Server.SetEventList();
		}

		public void получитьДанныеДекодера(Int32 номерКамеры, Int32 номерЗоны)
		{
			Server.GetDetector((byte)номерКамеры, (byte)номерЗоны);
		}

		public void установитьДанныеДекодера(Int32 номерКамеры, Int32 номерЗоны, Byte[] mask)
		{
			Server.SetDetector((byte)номерКамеры, (byte)номерЗоны, mask);
		}

		public void получитьНастройкиПользователей()
		{
			Server.получитьНастройкиПользователей();
		}

		public void экспортНастроек(Clients.ReadConfigurationDelegate handler)
		{
			Server.exportConfiguration(handler);
		}

        public void импортНастроек()
        {
        }

        private void Player_OnPlayerPosCallback(Clients.IPlayer player, Int32 pos)
        {
            if (OnPlayerPosCallback != null)
                OnPlayerPosCallback(player, pos);
        }
    }
}
