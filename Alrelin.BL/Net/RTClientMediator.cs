/*
 * Sits between the client application and a DARTClient realtime connection. It moves between three
 * modes (notConnected, archiveOnly and fullRealtime) and passes the client's events on. Cars
 * detected in realtime get new ids starting one million above the value CarsRequester.MaxId
 * returned, and they are kept in a memory buffer. As a result, ids at or above that point name
 * buffered cars. SetMode, Stop, the connection-lost handler and the request methods all take the
 * same named lock, so a mode change can't interleave with requests or with teardown.
 */
using System;
using Alrelin.AppFramework;
using System.Net;
using Alrelin.AppFramework.Net;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using System.Data;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.Exeptions;
using System.Net.Sockets;
using Alrelin.AppFramework.Core.Lock;

namespace Alrelin.BL.Net
{
    public class RTClientMediator
    {
        #region данные

        private DARTClient _rtClient;
        private CarDescriptionMemoryBuffer _buffer;
        /// <summary>
        /// The next id to give a car detected in realtime; it rises by one with each detection.
        /// </summary>
        private UInt64 _currentDetectedId;
        /// <summary>
        /// The CarsRequester.MaxId value taken when the mediator was initialized; it is the base of
        /// the in-memory id range.
        /// </summary>
        private UInt64 _seqNumber;
        private const UInt64 _deltaSeq = 1000 * 1000;

        private IPEndPoint _rtEndPoint;
        private IPEndPoint _serviceEndPoint;
        private readonly NamedObject _syncRoot = new NamedObject(@"синхронизация сетевой части клиента (RTClientMediator)");
        //Id - номер для определения какой клиент запустил сообщения
        private int _id;
        private ClientType _type;

        #endregion данные

        #region свойства

        public int Id => _id;

        // сетевые адреса до клиента, и после него
        public IPEndPoint EndPointRT1
        {
            get { return _rtEndPoint; }
            set { _rtEndPoint = value; }
        }

        public IPEndPoint ServiceEndPoint
        {
            get { return _serviceEndPoint; }
            set { _serviceEndPoint = value; }
        }

        public UInt64 CriticalId => _seqNumber;

        public ClientType Type => _type;

        #endregion свойства

        #region события

        public event CarDescriptionExHandler CarDetected;
        public event EventHandler Close;
        public event CarRenameHandler CarRename;
        public event CarDescription.CarDescriptionHandler CarRequestReaded;

        #endregion события

        #region конструкторы и деинициализация

        public RTClientMediator(ClientType type, Alrelin.AppFramework.User user, int id)
        {
            // _type starts as notConnected, so SetMode runs Inicialize whenever the requested type
            // is a connected one.
            _id = id;
            // для инициализации
            _type = ClientType.notConnected;
            SetMode(type, user);
        }

        private void Inicialize()
        {
            // Example: if MaxId returns 4200, the first buffered car gets id 1004200. A new buffer
            // is created here, and any earlier one is dropped.
            _seqNumber = CarsRequester.MaxId();
            _currentDetectedId = _seqNumber + _deltaSeq;
            _buffer = new CarDescriptionMemoryBuffer();
        }

        private void DeInicialize()
        {
            _buffer?.Clear();
        }

        #endregion конструкторы и деинициализация

        #region публичные методы

        public void SetMode(ClientType type, Alrelin.AppFramework.User user)
        {
            using (TimedLock lock_object = TimedLock.Lock(_syncRoot))
            {
                // Initialization runs only when leaving notConnected, so switching from one
                // connected mode to another keeps the id counter and the buffer.
                if (_type == ClientType.notConnected && type != ClientType.notConnected)
                    Inicialize();

                if (type == ClientType.fullRealtime)
                    try
                    {
                        // Any earlier client is unsubscribed and stopped before a new one is made,
                        // so no more than one client feeds events into this mediator.
                        RTClientStop();
                        if (_rtEndPoint == null)
                            throw new ServerNotFoundException();
                        _rtClient = new DARTClient(user, _rtEndPoint);
                        _rtClient.ServerConnectionLost += _rtClient_RealtimeClientStop;
                        _rtClient.NewCarRecognized += _rtClient_NewCarRecognized;
                        _rtClient.CarDetected += _rtClient_CarDetected;
                        _rtClient.CarRename += _rtClient_CarRename;
                        _rtClient.CarRequestReaded += _rtClient_CarRequestReaded;
                        _rtClient.Start();
                    }
                    catch (ServerNotFoundException)
                    {
                        // в случае не нахождения порта
                        _type = ClientType.archiveOnly;
                        // The local type is changed as well, so the final assignment below stores
                        // archiveOnly and not fullRealtime. Exceptions of other types leave
                        // SetMode without changing _type.
                        type = ClientType.archiveOnly;
                        _rtClient = null;
                        Close?.Invoke(this, EventArgs.Empty);
                    }
                    catch (SocketException)
                    {
                        // в случае ошибки сети
                        _type = ClientType.archiveOnly;
                        type = ClientType.archiveOnly;
                        _rtClient = null;
                        Close?.Invoke(this, EventArgs.Empty);
                    }
                else
                    RTClientStop();


                // Moving to notConnected clears the buffer, while the id counter keeps its value
                // until the next Inicialize.
                if (type == ClientType.notConnected)
                    DeInicialize();

                _type = type;
            }
        }

        #endregion публичные методы

        #region приватные методы

        private void _rtClient_RealtimeClientStop()
        {
            // Called when DARTClient loses its server connection. Close subscribers run while the
            // lock is still held.
            using (TimedLock lock_object = TimedLock.Lock(_syncRoot))
            {
                //если останавливается realtime клиент, то режим работы устанавливается в ClientType.archiveOnly
                _type = ClientType.archiveOnly;
                RefuseRtClient();
                _rtClient = null;
                Close?.Invoke(this, EventArgs.Empty);
            }
        }

        private void RefuseRtClient()
        {
            _rtClient.ServerConnectionLost -= _rtClient_RealtimeClientStop;
            _rtClient.NewCarRecognized -= _rtClient_NewCarRecognized;
            _rtClient.CarDetected -= _rtClient_CarDetected;
            _rtClient.CarRename -= _rtClient_CarRename;
            _rtClient.CarRequestReaded -= _rtClient_CarRequestReaded;
        }

        private void RTClientStop()
        {
            if (_rtClient != null)
            {
                // Handlers are detached before Stop, so events raised during shutdown don't reach
                // this mediator.
                RefuseRtClient();
                _rtClient.Stop();
                _rtClient = null;
            }
        }

        //событие, возникающее в момент распознания нового номера (Start-val).
        private void _rtClient_NewCarRecognized(ulong carId)
        {
            // Without a service endpoint the car can't be fetched, so the recognition is ignored.
            if (_serviceEndPoint == null)
                return;

            CarsRequester cr = new CarsRequester();

            // The description is fetched over the network and passed to CarDetected with true as
            // its second argument (buffered detections pass false). It is released in finally even
            // if a handler throws.
            CarDescription carDescription = cr.GetOneCarFomNet(carId, false, false, _serviceEndPoint);
            try
            {
                //генерим событие
                CarDetected?.Invoke(ref carDescription, true);
            }
            finally
            {
                carDescription.Release();
            }
        }

        /// <summary> Данная функция обязательно должна вызываться по событию CarDetected в
        /// этом же потоке, иначе низкий приоритет останется </summary>
        public void RemoveFromBuffer(ulong carId)
        {
            // Does nothing if no buffer has been created yet.
            _buffer?.DeleteByIndex(carId);
        }

        private void _rtClient_CarDetected(ref CarDescription description)
        {
            //выкручиваемся из проблемы одниковых Id
            description.carId = _currentDetectedId;
            ++_currentDetectedId;
            _buffer.AddCar(ref description);
            CarDetected?.Invoke(ref description, false);
        }

        private void _rtClient_CarRename(ulong carId, string newCarNo, int direction)
        {
            CarRename?.Invoke(carId, newCarNo, direction);
        }

        #endregion приватные методы

        #region запросы в БД

        public DataTable GetCarsByRequest(ref RequestFilter filter)
        {
            return CarsRequester.GetCars(ref filter);
        }

        public ParkingRequester.OutOfParkingList GetOutOfParkingList(RequestFilter filter)
        {
            // Setting any of the division, mark, model or owner fields selects the query that
            // includes personal data.
            if (filter.division != null || filter.mark != null || filter.model != null || filter.ownerName != null)
                return ParkingRequester.GetParkingListWithPersonalData(filter);
            else
                return ParkingRequester.GetOutOfParkingList(filter);

        }

        #endregion запросы в БД

        #region методы для буфера

        public bool IsThisCarInMemory(ulong id)
        {
            // Uses the same threshold that Inicialize sets. Before the first Inicialize _seqNumber
            // is 0, so any id from 1000000 up counts as in memory.
            return id >= _seqNumber + _deltaSeq;
        }

        /// <summary> Этот метод в себе содержит низкоуровневую синхронизацию, поэтому его нельзя выполнять
		/// в высоком (THreadPriority.Highest) приоритете (используется в модуле отчетов) </summary>
        public CarDescription GetFromMemoryBuffer(ulong id)
        {
            // Needs a connected mode to have run Inicialize first; until then _buffer is null.
            return _buffer.GetCarById(id);
        }

        #endregion
        #region запросы

        public void SendCarRequest(UInt64 id)
        {
            // When no realtime client is running, the request is dropped without a sign.
            using (TimedLock lock_object = TimedLock.Lock(_syncRoot))
                _rtClient?.SendCarRequest(id);
        }

        public void RemoteAddAutoOwner(AutoOwner owner)
        {
            using (TimedLock lock_object = TimedLock.Lock(_syncRoot))
                _rtClient?.RemoteAddAutoOwner(owner);
        }

        public void RemoteEditEvent(CarRemoteEditInfo info)
        {
            using (TimedLock lock_object = TimedLock.Lock(_syncRoot))
                _rtClient?.RemoteEditEvent(info);
        }

        #endregion запросы

        public void Stop()
        {
            // Stops the client and clears the buffer but leaves _type as it was.
            using (TimedLock lock_object = TimedLock.Lock(_syncRoot))
            {
                RTClientStop();
                DeInicialize();
            }
        }

        private void _rtClient_CarRequestReaded(ref CarDescription description)
        {
            CarRequestReaded?.Invoke(ref description);
        }
    }
}
