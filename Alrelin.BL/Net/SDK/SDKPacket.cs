using System;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Core;
using System.IO;
using Alrelin.AppFramework.Net;
using Alrelin.BL.BD;

namespace Alrelin.BL.Net.SDK
{
	/// <summary>
	/// Пакет обмена данными SDK
	/// </summary>
	public class SDKPacket : NetPacketDisposable {
		/// <summary>
		/// This is the protocol number that the connection handshake compares.
		/// </summary>
		public static int ProtocolNumber = 1;
		/// <summary>
		/// Constructor
		/// Создает пустой объект пакета SDK. Поле Data содержит
		/// NULL - значение. Нужно вызвать SetData
		/// </summary>
		/// <param name="type">Тип данных пакета</param>
		public SDKPacket(SDKPacketType type) : base ((uint)type) {
		}
		/// <summary>
		/// Constructor
		/// конструктор считывает пакет из BinaryReader
		/// конструктор нужен для считывания пакетов
		/// обертка над AppFramework
		/// </summary>
		/// <param name="br">Поток ввода, из которого будет производиться считывание</param>
		public SDKPacket(BinaryReader br) : base (br) {
		}

		#region accessors

		/// <summary>
		/// Запись о машине
		/// </summary>
		public SDKNetDataEvent EventData { get { return _sdkEventDsc; } }

		public SDKNetDataConnectionRequest ConnectionRequest
		{
			get { return _connectionRequest; }
		}

		public SDKNetDataConnectionAck ConnectionAck
		{
			get { return _connectionAck; }
		}

		public SDKNetDataCorrection CorrectionData
		{
			get { return _sdkCorrection; }
		}

		public SDKNetDataChannel ChannelData
		{
			get { return _sdkChannelDsc; }
		}

		/// <summary>
		/// Тип пакета
		/// </summary>
		public SDKPacketType Type { get { return (SDKPacketType) base.TypeInt; } }
		#endregion

		#region Data members
		SDKNetDataConnectionRequest _connectionRequest;
		SDKNetDataConnectionAck _connectionAck;
		SDKNetDataEvent _sdkEventDsc;
		SDKNetDataCorrection _sdkCorrection;
		SDKNetDataChannel _sdkChannelDsc;
		#endregion

		#region overrides

		/// <summary>
		/// Only the payload matching the packet type is filled in. An unknown type reads no
		/// payload.
		/// </summary>
		protected override void ReadData(BinaryReader br)
		{
			switch (Type)
			{
				case SDKPacketType.Connect:
					_connectionRequest = new SDKNetDataConnectionRequest(br);
					break;
				case SDKPacketType.ConnectAck:
					_connectionAck = new SDKNetDataConnectionAck(br);
					break;
				case SDKPacketType.EventData:
					_sdkEventDsc = new SDKNetDataEvent(br);
					break;
				case SDKPacketType.ChanelData:
					_sdkChannelDsc = new SDKNetDataChannel(br);
					break;
				case SDKPacketType.Correction:
					_sdkCorrection = new SDKNetDataCorrection(br);
					break;
			}
		}
		/// <summary>
		/// Only the payload for this type is written, so it must have been set first through the
		/// matching Set method.
		/// </summary>
		protected override void WriteData(BinaryWriter bw, int options)
		{
			switch (Type)
			{
				case SDKPacketType.Connect:
					_connectionRequest.WriteData(bw, options);
					break;
				case SDKPacketType.ConnectAck:
					_connectionAck.WriteData(bw, options);
					break;
				case SDKPacketType.EventData:
					_sdkEventDsc.WriteData(bw, options);
					break;
				case SDKPacketType.ChanelData:
					_sdkChannelDsc.WriteData(bw, options);
					break;
				case SDKPacketType.Correction:
					_sdkCorrection.WriteData(bw, options);
					break;
			}
		}

		public override void Dispose()
		{
			// Only the event payload holds streams that need releasing.
			if (_sdkEventDsc != null)
				_sdkEventDsc.Dispose();
			base.Dispose();
		}
		#endregion

		/// <summary>
		/// Каждый раз при добавлении нового типа, мы должны изменить
		/// GetMaxTypeVal. Это обеспечивает проверку при получении
		/// пакета от клиента и предотвращает ошибочные пакеты.
		/// 
		/// Переопределяет фукнцию базового класса.
		/// </summary>
		/// <returns></returns>
		protected override uint GetMaxTypeVal() {
			// The base class rejects received type values above this one. Raise it whenever a new
			// SDKPacketType is added.
			return 321;
		}

		/// <summary>
		/// Устанавливает параметры машины для пакета с типом
		/// SDKPacketTypes::eEventData
		/// </summary>
		/// <param name="car"></param>
		public void SetCar(CarDescription car, bool finalDetection)
		{
			_sdkEventDsc = new SDKNetDataEvent();
			_sdkEventDsc.SetCar(car, finalDetection);
		}
		
		public void SetCar(EventArgIfaceSDK ev)
		{
			_sdkEventDsc = new SDKNetDataEvent();
			_sdkEventDsc.SetCar(ev);
		}

		public void SetChannels(ChannelDescription[] dsc)
		{
			_sdkChannelDsc = new SDKNetDataChannel();
			_sdkChannelDsc.SetChannels(dsc);
		}

		/// <summary>
		/// Устанавливает внутренние данные пакета запроса к серверу
		/// на подключение
		/// </summary>
		/// <param name="request">Запрос на подключение</param>
		public void SetConnectionRequest(SDKNetDataConnectionRequest request)
		{
			// The request is stored as given, not copied.
			_connectionRequest = request;
		}
		/// <summary>
		/// Устанавливает внутренние параметры подтверждения подключения
		/// </summary>
		/// <param name="ack"></param>
		public void SetConnectionAck(SDKNetDataConnectionAck ack)
		{
			_connectionAck = ack;
		}

		public void SetCorrectionData(UInt64 id, string carNo, int direction)
		{
			_sdkCorrection = new SDKNetDataCorrection();
			_sdkCorrection.Id = id;
			_sdkCorrection.CarNo = carNo;
			_sdkCorrection.Direction = direction;
		}
	}
}
