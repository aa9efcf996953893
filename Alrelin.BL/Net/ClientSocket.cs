using System;
using System.IO;
using System.Net.Sockets;
using Alrelin.AppFramework.Net;
using Alrelin.Extentions.Loging;
using Alrelin.AppFramework;
using Alrelin.BL.BD.Channels;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Groups;


namespace Alrelin.BL.Net
{
	#region ServerSocketDA

	/*Сокет, (на стороне сервера) предназначенный для реального времени */

	internal class ServerSocketDA : NetSocket
	{
		#region данные

		private int[] _acceptedChannels;
		private string _userName;
		private bool _firstConnect;

		/// <summary> Время ожидания от клиента данных об авторизации </summary>
		private const int WaitAuthorisationTime = 20;

		/// <summary> Каналлы с этим номером должны быть проигнорированны </summary>
		public const int IgnoreChannel = -10;

		#endregion данные
		#region свойства

		public bool FirstConnect
		{
			get { return _firstConnect; }
		}

		#endregion свойства
		#region конструкторы и деструкторы

		public ServerSocketDA(Socket sock) : base(sock, "ServerSocket", true)
		{
			_userName = null;

			PacketParsed += ServerSocketDA_PacketParsed;
			NetSocketConnectBroken += ServerSocketDA_NetSocketConnectBroken;
			ReadPacket(100, WaitAuthorisationTime);

			PacketParsed -= ServerSocketDA_PacketParsed;
			NetSocketConnectBroken -= ServerSocketDA_NetSocketConnectBroken;
			if (_userName == null)
				throw new Exception("Пользователь не авторизован");

			UpdateAcceptedChannels();

			base.StartThread();
		}

		#endregion конструкторы и деструкторы
		#region приватные методы

		/// <summary> Событие, на обработку пакета </summary>
		private void ServerSocketDA_PacketParsed(NetSocket socket, NetPacketBase pack)
		{
			var packet = (DANetEventPacket)pack;
			//реакция на авторизацию пользователя
			if (packet.Type == NetEventPacketType.UserConnect)
			{
				_userName = packet.UserNP1.name;
				_firstConnect = packet.FirstConnect;

				DANetEventPacket sendPacket = new DANetEventPacket(NetEventPacketType.UserConnectAck);

				socket.AddMessage(sendPacket);
				sendPacket.Release();
			}
		}

		/// <summary> Ошибка обработки пакета </summary>
		private void ServerSocketDA_NetSocketConnectBroken(NetSocket sender, Exception ex)
		{
			throw ex;
		}

		/// <summary> Обновляет информацию о подключенных каналлах по интересующим категориям </summary>
		private void UpdateAcceptedChannels()
		{
			var description = UserRequester.GetAllDescription(_userName);
			if (description == null)
				throw new Exception($"SecuritySocket: нет доступа к базе данных, или пользователь {_userName} не существует.");


			//подсчитываем количество элементов - должно получиться не так много
			int count = 0;
			for (int i = 0; i < description.Length; i++)
				if (description[i].RealtimeEnabled)
					++count;
			if (count == 0) //нет подходящих каналлов
			{
				_acceptedChannels = null;
				return;
			}
			_acceptedChannels = new int[count];
			int index = 0;
			for (int i = 0; i < description.Length; i++)
				if (description[i].RealtimeEnabled)
				{
					_acceptedChannels[index] = description[i].ChannelIndex;
					++index;
				}
		}

		/// <summary> Проверяет, нужно ли отсылать обьект?</summary>
		private bool CheckChannelIndex(int index)
		{
			if (_acceptedChannels == null)
				return false;

			for (int i = 0; i < _acceptedChannels.Length; ++i)
				if (_acceptedChannels[i] == index) return true;

			return false;
		}

		#endregion приватные методы
		#region публичные методы

		/// <summary> Добавляет пакет сообщений </summary>
		public void AddMessage(int channelIndex, NetPacketDisposable packet)
		{
			if (channelIndex == IgnoreChannel || CheckChannelIndex(channelIndex) == true)
				AddMessage(packet);
		}

		#endregion публичные методы
		#region реализация ReadPacket.ProcessRead

		protected override NetPacketDisposable ProcessRead(BinaryReader reader, uint type)
		{
			if (type <= 105)
				return new DANetEventPacket(reader);
			else
				return new DANetServicePacket(reader);
		}

		#endregion реализация ReadPacket.ProcessRead
	}

	#endregion ServerSocketDA

	#region NetServiceEventSocket

	/// <summary> Сокет, отвечающий за передачу сервисных запросов (кроме realtime) </summary>
	internal class NetServiceEventSocket : NetSocket
	{
		public NetServiceEventSocket(Socket sock) :
			base(sock, "NetServiceEventSocket", true)
		{ }

		#region реализация ReadPacket.ProcessRead

		protected override NetPacketDisposable ProcessRead(BinaryReader reader, uint type)
		{
			return new DANetServicePacket(reader);
		}

		#endregion реализация ReadPacket.ProcessRead
	}

	#endregion NetServiceEventSocket

	#region LastCarsHelper

	/// <summary> Последние входы объектов это статический класс для служебных целей (синронизированный) </summary>
	public class LastCarsHelper
	{
		#region данные

		private static volatile LastCarsHelper _instance;
		private static object _instLock = new object();

		/// <summary>
		/// <para>Данные о последних каналлах</para>
		/// </summary>
		private CarDescription[] _lastDescriptions;

		/// <summary> Этот объект синхронизирует работу с последними входами объектов </summary>
		private readonly Alrelin.AppFramework.Core.Lock.NamedObject _syncLastDsc;

		Mirivio.Extentions.Configuration.IServerConfig _config;

		#endregion данные
		#region свойства

		public static LastCarsHelper Instance
		{
			get
			{
				if (_instance == null)
					lock (_instLock)
						if (_instance == null)
							_instance = new LastCarsHelper();
				return _instance;
			}

		}

		#endregion свойства
		#region конструкторы

		private LastCarsHelper()
		{
			_config = Mirivio.Extentions.Configuration.Implimentation.ConfigManager.Instance.Current;
			_syncLastDsc = new Alrelin.AppFramework.Core.Lock.NamedObject(@"синхронизация DARTServerLastDescriptions");
			_lastDescriptions = new CarDescription[_config.MaxChannelCount];
			for (int i = 0; i < _lastDescriptions.Length; ++i)
				_lastDescriptions[i] = new CarDescription();
		}

		#endregion конструкторы
		#region методы

		/// <summary> Перепосылает последние данные без мьютэкса</summary>
		public void SendLastMessages(NetSocket sock)
		{
			using (Alrelin.AppFramework.Core.Lock.TimedLock lock_object = Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncLastDsc))
				for (int i = 0; i < _lastDescriptions.Length; ++i)
					if (!_lastDescriptions[i].IsEmpty)
					{
						var sendPacket = new DANetEventPacket(NetEventPacketType.Car) { Car = _lastDescriptions[i] };
						sock.AddMessage(sendPacket);
						sendPacket.Release();
					}
		}

		/// <summary> Получает последнюю запись о машине </summary>
		/// <remarks> Выполняет AddRef (), поэтому после работы с полученной записью необходимо
		/// произвести Release() (одинак это произойдет при сеттере)</remarks>
		public CarDescription GetLastCar(int channelIndex)
		{
			using (Alrelin.AppFramework.Core.Lock.TimedLock lock_object = Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncLastDsc))
			{
				CarDescription result = _lastDescriptions[channelIndex];

				if (!result.IsEmpty)
					result.AddRef();

				return result;
			}
		}

		/// <summary>
		/// Функция СИНХРОНИЗИРУЕТ и УСТАНАВЛИВАЕТ (не перезаписывая некоторые данные) последнее описание машины
		/// для канала index, вызывает Release для старых данных, и AddRef для новых
		/// </summary>
		public void SetLastDescription(int index, ref CarDescription dsc)
		{
			using (Alrelin.AppFramework.Core.Lock.TimedLock lock_object = Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncLastDsc))
			{
				if (!_lastDescriptions[index].IsEmpty)
					_lastDescriptions[index].Release();

				dsc.AddRef();
				_lastDescriptions[index] = dsc;
			}
		}

		/// <summary> Проверяет, действительно ли обьект другой, по сравнению с последним </summary>
		public bool IsNewDescription(int index, ref CarDescription dsc)
		{
			using (Alrelin.AppFramework.Core.Lock.TimedLock lock_object = Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncLastDsc))
			{
				if (dsc.carNo == _lastDescriptions[index].carNo)
					return false;
				else
					return true;
			}
		}

		public void ClearLastDescriptions()
		{
			using (Alrelin.AppFramework.Core.Lock.TimedLock lock_object = Alrelin.AppFramework.Core.Lock.TimedLock.Lock(_syncLastDsc))
				for (int i = 0; i < _lastDescriptions.Length; ++i)
					if (!_lastDescriptions[i].IsEmpty)
					{
						_lastDescriptions[i].Release();
						_lastDescriptions[i] = new CarDescription();
					}
		}

		#endregion методы
	}

	#endregion LastCarsHelper
}
