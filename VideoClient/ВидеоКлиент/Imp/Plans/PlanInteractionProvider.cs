// ReSharper disable LoopCanBePartlyConvertedToQuery
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Domination.Net;
using packetParser;
using Plans.Infrastructure;
using ВидеоКлиент.Imp.Plans.Views;
using ВидеоКлиент.utils;
using CameraInfo = Plans.Infrastructure.CameraInfo;
using ВидеоКлиент.Security;
using ПолитикаБезопасности = ВидеоКлиент.Security.ПолитикаБезопасностиНастраиваемая;


namespace ВидеоКлиент.Imp.Plans
{
    public sealed class PlanInteractionProvider : IPlanInteractionProvider
    {
        #region Поля

        /// <summary>
        /// One lock object serves two purposes: it guards creation of the singleton, and it
        /// serializes the camera and output-pin collection handlers.
        /// </summary>
        private static readonly object SyncRoot = new object();

        // ReSharper disable once InconsistentNaming
        private static volatile PlanInteractionProvider _instance;

        #endregion

        #region SourceTree

        /// <summary>
        ///     Реализация синглтона.
        /// </summary>
        public static PlanInteractionProvider Instance
        {
            get
            {
                // The first check skips the lock once the instance exists, so later reads cost
                // only a volatile read.
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        // The second check, made under the lock, ensures that two threads which
                        // both passed the first check still create only one instance.
                        if (_instance == null)
                            _instance = new PlanInteractionProvider();
                    }
                }

                return _instance;
            }
        }

        #endregion

        #region Публичные свойства

        /// <summary>
        /// These fields stay null until Initialize runs. Of the members that use the servers
        /// manager, only GetSourceData checks it for null.
        /// </summary>
        private IServersManager _serversManager;
        private IViewManager _viewManager;
        /// <summary>
        /// The window marshals pin events onto its dispatcher, and its Closed event completes the
        /// task from StartPlansActivity.
        /// </summary>
        private Window _window;
        private ПолитикаБезопасности _politics;

        /// <summary>
        /// This event is raised later on the window dispatcher through BeginInvoke, not on the
        /// thread that changed the pin.
        /// </summary>
        public event EventHandler<PinSignal> PinInputSignal;
        public event EventHandler<PinSignal> PinOutputSignal;
        public event EventHandler<ServerInfo> ServerConnect;
        public event EventHandler<ServerInfo> ServerDisconnect;
        public event EventHandler<ServerInfo> ServerRemove;
        /// <summary>
        /// This event is raised synchronously on whichever thread raises the camera's Вкл or Выкл
        /// event.
        /// </summary>
        public event EventHandler<CameraInfo> CameraOnPlanStateChanged;

        /// <summary>
        /// The four server lists are concatenated. Distinct then drops entries the default equality
        /// comparer treats as equal, so a server held in two lists is yielded once.
        /// </summary>
        public IEnumerable<IНеподключённыйСервер> AllServers => _serversManager.Подключённые
            .Concat<IНеподключённыйСервер>(_serversManager.Подключаемые)
            .Concat(_serversManager.Найденные)
            .Concat(_serversManager.Неподключённые)
            .Distinct();

        /// <summary>
        /// Produces "host:port" strings, the same form that GetHost cuts out of a plan URI and that
        /// the server events put into ServerInfo.
        /// </summary>
        public IEnumerable<string> ConnectedServers => _serversManager.Подключённые
            .Select(s => $"{s.Host.Host}:{s.Host.Port}");

        /// <summary>
        /// Reads the policy directly, so accessing Profile before Initialize throws.
        /// </summary>
        public bool Profile => _politics.Профиль;
        // ReSharper disable once InconsistentNaming
        private ObservableCollection<GPIOInPin> ObservableInputPins { get; } = new ObservableCollection<GPIOInPin>();
        // ReSharper disable once InconsistentNaming
        private ObservableCollection<GPIOOutPin> ObservableOutputPins { get; } = new ObservableCollection<GPIOOutPin>();
        // ReSharper disable once InconsistentNaming
        private ObservableCollection<Видеовход> ObservableCameras { get; } = new ObservableCollection<Видеовход>();

        // ReSharper disable once CollectionNeverQueried.Local
        public List<Tuple<DominationObject, bool?>> LastQueryAllInputPins { get; } =
            new List<Tuple<DominationObject, bool?>>();

        // ReSharper disable once CollectionNeverQueried.Local
        public List<Tuple<DominationObject, bool?>> LastQueryAllOutputPins { get; } =
            new List<Tuple<DominationObject, bool?>>();

        #endregion

        #region Конструктор

        /// <summary>
        /// The constructor is private, so the only way to get an instance is the Instance property.
        /// </summary>
        private PlanInteractionProvider()
        {
        }

        #endregion

        #region Инициализация

        /// <summary>
        /// Stores the collaborators and wires every handler. Calling it a second time adds a second
        /// copy of each subscription, and one Dispose removes only one copy.
        /// </summary>
        public void Initialize(Window window, IServersManager serverManager, IViewManager viewManager, ПолитикаБезопасности politics)
        {
            _politics = politics;
            _window = window;
            _serversManager = serverManager;
            _viewManager = viewManager;
            // The collection handlers are attached here, before any Subscribe call can add items,
            // so every added pin or camera gets its state handlers.
            ObservableInputPins.CollectionChanged += ObservableInputPinsOnCollectionChanged;
            ObservableOutputPins.CollectionChanged += ObservableOutputPinsOnCollectionChanged;
            ObservableCameras.CollectionChanged += ObservableCamerasOnCollectionChanged;
            // The three server-manager events are forwarded to plan listeners as ServerInfo
            // carrying "host:port".
            _serversManager.ОтключениеСервера += ServersManagerOnОтключениеСервера;
            _serversManager.ПодключениеСервера += ServersManagerOnПодключениеСервера;
            _serversManager.УдалениеСервера += ServersManagerOnУдалениеСервера;
        }

        private void ServersManagerOnУдалениеСервера(IНеподключённыйСервер неподключённыйСервер)
        {
            // ReSharper disable once InconsistentlySynchronizedField
            NetAddress host = неподключённыйСервер.Host;
            var hostString = $"{host.Host}:{host.Port}";
            OnServerRemove(new ServerInfo(hostString));
        }

        private void ServersManagerOnПодключениеСервера(IСерверВДиспетчере серверВДиспетчере)
        {
            // ReSharper disable once InconsistentlySynchronizedField
            NetAddress host = серверВДиспетчере.Host;
            var hostString = $"{host.Host}:{host.Port}";
            OnServerConnect(new ServerInfo(hostString));
        }

        private void ServersManagerOnОтключениеСервера(IСерверВДиспетчере серверВДиспетчере)
        {
            // ReSharper disable once InconsistentlySynchronizedField
            NetAddress host = серверВДиспетчере.Host;
            var hostString = $"{host.Host}:{host.Port}";
            OnServerDisconnect(new ServerInfo(hostString));
        }

        /// <summary>
        /// Add and Remove read only the first changed item. That matches Add and RemoveAt, which
        /// each raise a single-item event. Replace and Move change nothing, and an unknown action
        /// throws.
        /// </summary>
        private void ObservableCamerasOnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            lock (SyncRoot)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // The null-conditional access combined with the type pattern skips events
                        // that have no items or whose item is not a Видеовход.
                        if (e.NewItems?[0] is Видеовход cameraAdd)
                        {
                            // ReSharper disable once InconsistentlySynchronizedField
                            cameraAdd.Вкл += CameraOnВкл;
                            // ReSharper disable once InconsistentlySynchronizedField
                            cameraAdd.Выкл += CameraOnВкл;
                        }

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (e.OldItems?[0] is Видеовход cameraRemove)
                        {
                            // ReSharper disable once InconsistentlySynchronizedField
                            cameraRemove.Вкл -= CameraOnВкл;
                            // ReSharper disable once InconsistentlySynchronizedField
                            cameraRemove.Выкл -= CameraOnВкл;
                        }

                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // On Reset the loop walks the collection as it stands after the reset.
                        // RemoveAllItems avoids this path by removing items one at a time.
                        foreach (Видеовход cameraReset in ObservableCameras)
                        {
                            // ReSharper disable InconsistentlySynchronizedField
                            cameraReset.Вкл -= CameraOnВкл;
                            cameraReset.Выкл -= CameraOnВкл;
                            // ReSharper restore InconsistentlySynchronizedField
                        }

                        break;
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Move:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Both Вкл and Выкл are routed here, so the reported state is read from Состояние at call
        /// time rather than taken from which event fired.
        /// </summary>
        private void CameraOnВкл(IВидеовход sender)
        {
            var uriStringBuilder = new StringBuilder();
            uriStringBuilder.Append("domination://");
            uriStringBuilder.Append(sender.Сервер.Host);
            uriStringBuilder.Append($"/channels/{sender.Маркер.Номер}/");
            // ReSharper disable once AssignNullToNotNullAttribute
            var uri = new Uri(uriStringBuilder.ToString(), UriKind.RelativeOrAbsolute);
            // The state is true only for Вкл. Every other value of Состояние reports false.
            bool state = sender.Состояние == ВклВыклType.Вкл;
            var cameraInfo = new CameraInfo(uri, state);
            OnCameraOnPlanStateChanged(cameraInfo);
        }

        /// <summary>
        ///     Объекты, загруженные
        ///     в SubscribeOutputs, выгружаются
        /// </summary>
        public void UnSubscribeOutputs(Uri[] ouputPins)
        {
            // Each URI is parsed the same way as in SubscribeOutputs. URIs that match no
            // subscribed pin are ignored.
            foreach (Uri uri in ouputPins)
            {
                // GetHost returns "host:port", which is split on ':'. If there is no port,
                // indexing element 1 throws; if the port is not numeric, Convert.ToInt32 throws
                // FormatException.
                var server = GetHost(uri).Split(':')[0];
                var serverPort = Convert.ToInt32(GetHost(uri).Split(':')[1]);
                var cameraId = GetCameraId(uri);
                var pinId = GetPinId(uri);
                // The match uses the pin's Host, the marker number of its GPIO, and its own marker
                // number. PredicateOut, by contrast, compares the camera's marker number.
                GPIOOutPin pinOutput = ObservableOutputPins.FirstOrDefault(o =>
                    o.Host.Host == server &&
                    o.Host.Port == serverPort &&
                    o.GPIO.Маркер.Номер == cameraId &&
                    o.Маркер.Номер == pinId);
                // Remove raises a Remove event, so the collection handler detaches this pin's
                // StateChanged handler and its camera's handlers.
                if (pinOutput != null)
                    ObservableOutputPins.Remove(pinOutput);
            }
        }

        /// <summary>
        ///     Объекты, загруженные
        ///     в SubscribeCameras, выгружаются
        /// </summary>
        public void UnSubscribeCameras(Uri[] camerasUri)
        {
            foreach (Uri uri in camerasUri)
            {
                var server = GetHost(uri).Split(':')[0];
                var serverPort = Convert.ToInt32(GetHost(uri).Split(':')[1]);
                var cameraId = GetCameraId(uri);
                // A camera is matched by its Host and marker number. A URI with no match is
                // skipped.
                var находитсяНаПлане = ObservableCameras.FirstOrDefault(o =>
                    o.Host.Host == server &&
                    o.Host.Port == serverPort &&
                    o.Маркер.Номер == cameraId);
                if (находитсяНаПлане != null)
                    ObservableCameras.Remove(находитсяНаПлане);
            }
        }

        /// <summary>
        ///     Объекты, загруженные
        ///     в SubscribeInputs, выгружаются
        /// </summary>
        public void UnSubscribeInputs(Uri[] inputPins)
        {
            foreach (Uri uri in inputPins)
            {
                var server = GetHost(uri).Split(':')[0];
                var serverPort = Convert.ToInt32(GetHost(uri).Split(':')[1]);
                var cameraId = GetCameraId(uri);
                var pinId = GetPinId(uri);
                // Input pins are matched on the same four fields as output pins in
                // UnSubscribeOutputs.
                GPIOInPin pinInput = ObservableInputPins.FirstOrDefault(p =>
                    p.Host.Host == server &&
                    p.Host.Port == serverPort &&
                    p.GPIO.Маркер.Номер == cameraId &&
                    p.Маркер.Номер == pinId);
                if (pinInput != null)
                    ObservableInputPins.Remove(pinInput);
            }
        }

        /// <summary>
        /// Each added output pin gets a StateChanged handler, and its GPIO camera gets Вкл and Выкл
        /// handlers. Removal detaches both, so a camera's on/off changes reach
        /// CameraOnPlanStateChanged even when the camera itself is not on the plan.
        /// </summary>
        private void ObservableOutputPinsOnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            lock (SyncRoot)
            {
                #region switch (e.Action)

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        ((BindableToPresenterPinBase) e.NewItems[0]).StateChanged += PinOutputOnStateChanged;
                        // The camera is cast directly to Видеовход. Casting a pin's camera of any
                        // other type throws InvalidCastException.
                        var cameraOut = (Видеовход) ((GPIOPin) e.NewItems[0]).GPIO.Camera;

                        // ReSharper disable once InconsistentlySynchronizedField
                        cameraOut.Вкл += CameraOnВкл;
                        // ReSharper disable once InconsistentlySynchronizedField
                        cameraOut.Выкл += CameraOnВкл;

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        ((BindableToPresenterPinBase) e.OldItems[0]).StateChanged -= PinOutputOnStateChanged;
                        var cameraRemove = (Видеовход) ((GPIOPin) e.OldItems[0]).GPIO.Camera;

                        // ReSharper disable once InconsistentlySynchronizedField
                        cameraRemove.Вкл -= CameraOnВкл;
                        // ReSharper disable once InconsistentlySynchronizedField
                        cameraRemove.Выкл -= CameraOnВкл;

                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // As in the camera handler, Reset detaches only from the pins still
                        // present in the collection.
                        foreach (GPIOOutPin gpioOutPin in ObservableOutputPins)
                        {
                            gpioOutPin.StateChanged -= PinOutputOnStateChanged;

                            var cameraReset = (Видеовход) gpioOutPin.GPIO.Camera;

                            // ReSharper disable InconsistentlySynchronizedField
                            cameraReset.Вкл -= CameraOnВкл;
                            cameraReset.Выкл -= CameraOnВкл;
                            // ReSharper restore InconsistentlySynchronizedField
                        }

                        break;
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Move:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                #endregion
            }
        }

        /// <summary>
        /// Mirrors the output handler for input pins, but runs without taking SyncRoot.
        /// </summary>
        private void ObservableInputPinsOnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            #region switch (e.Action)

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    ((BindableToPresenterPinBase) e.NewItems[0]).StateChanged += PinInputOnStateChanged;
                    // A camera reachable through several subscribed pins, or also subscribed
                    // directly, gets one handler per route. It then raises
                    // CameraOnPlanStateChanged once per route.
                    var cameraOut = (Видеовход) ((GPIOPin) e.NewItems[0]).GPIO.Camera;
                    // ReSharper disable once InconsistentlySynchronizedField
                    cameraOut.Вкл += CameraOnВкл;
                    // ReSharper disable once InconsistentlySynchronizedField
                    cameraOut.Выкл += CameraOnВкл;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    ((BindableToPresenterPinBase) e.OldItems[0]).StateChanged -= PinInputOnStateChanged;
                    var cameraIn = (Видеовход) ((GPIOPin) e.OldItems[0]).GPIO.Camera;
                    // ReSharper disable once InconsistentlySynchronizedField
                    cameraIn.Вкл -= CameraOnВкл;
                    // ReSharper disable once InconsistentlySynchronizedField
                    cameraIn.Выкл -= CameraOnВкл;
                    break;
                case NotifyCollectionChangedAction.Reset:
                    foreach (GPIOInPin gpioInPin in ObservableInputPins)
                    {
                        gpioInPin.StateChanged -= PinInputOnStateChanged;
                        var cameraInReset = (Видеовход) gpioInPin.GPIO.Camera;
                        // ReSharper disable InconsistentlySynchronizedField
                        cameraInReset.Вкл -= CameraOnВкл;
                        cameraInReset.Выкл -= CameraOnВкл;
                        // ReSharper restore InconsistentlySynchronizedField
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            #endregion
        }

        /// <summary>
        /// The URI is built from the pin's marker Host and from the ordinal numbers of the pin and
        /// its camera. For camera ordinal 3 and pin ordinal 1 the tail is "/channels/3/inputs/1".
        /// </summary>
        private void PinInputOnStateChanged(IBindableToPresenterPin bindableToPresenterPin)
        {
            // The hard cast holds because this handler is attached only to items of
            // ObservableInputPins, which holds GPIOInPin.
            var pin = (GPIOInPin) bindableToPresenterPin;
            bool? state = pin.State;
            Host host = pin.Маркер.Host;
            int pinId = pin.ПорядковыйНомер;
            var cameraId = pin.GPIO.Camera.ПорядковыйНомер;
            var uriStringBuilder = new StringBuilder();
            uriStringBuilder.Append($"domination://{host}/" +
                                    $"channels/{cameraId}/" +
                                    $"inputs/{pinId}");
            // ReSharper disable once AssignNullToNotNullAttribute
            var uri = new Uri(uriStringBuilder.ToString(), UriKind.RelativeOrAbsolute);
            // ReSharper disable once PossibleNullReferenceException
            _window.Dispatcher.BeginInvoke(new Action(() => OnPinInputSignal(new PinSignal(uri, state))));
        }

        /// <summary>
        /// This is the output counterpart of PinInputOnStateChanged; it differs only in the
        /// "outputs" segment and in the event it raises.
        /// </summary>
        private void PinOutputOnStateChanged(IBindableToPresenterPin bindableToPresenterPin)
        {
            var pin = (GPIOOutPin) bindableToPresenterPin;
            bool? state = pin.State;
            Host host = pin.Маркер.Host;
            int pinId = pin.ПорядковыйНомер;
            var cameraId = pin.GPIO.Camera.ПорядковыйНомер;
            var uriStringBuilder = new StringBuilder();
            uriStringBuilder.Append($"domination://{host}/" +
                                    $"channels/{cameraId}/" +
                                    $"outputs/{pinId}");
            // ReSharper disable once AssignNullToNotNullAttribute
            var uri = new Uri(uriStringBuilder.ToString(), UriKind.RelativeOrAbsolute);
            // ReSharper disable once PossibleNullReferenceException
            _window.Dispatcher.BeginInvoke(new Action(() => OnPinOutputSignalEvent(new PinSignal(uri, state))));
        }

        /// <summary>
        ///     Регистрация обьекта для получения состояния обьекта.
        ///     1. Конвертация uri в валидные идентификаторы.
        ///     2. На основе идентификаторов получаем объект
        ///     политиками данного обьекта
        ///     3. Объект подписывается на изменение состояния
        ///     объекта.
        /// </summary>
        /// <param name="inputPins">входные ПИНы</param>
        public void SubscribeInputs(Uri[] inputPins)
        {
            // Clearing first makes every call replace the previous set. Each removal detaches the
            // old pins' handlers before the new ones are attached.
            RemoveAllItems(ObservableInputPins);
            // The pins are captured once per call. URIs that point at servers which are not
            // connected, or at cameras that cannot be connected, find no pin and are skipped
            // silently.
            GPIOInPin[] dominationInPins = GetAllInputPinsDomination();
            foreach (Uri uri in inputPins)
            {
                var server = GetHost(uri).Split(':')[0];
                var serverPort = Convert.ToInt32(GetHost(uri).Split(':')[1]);
                var cameraId = GetCameraId(uri);
                var pinId = GetPinId(uri);
                // If the same URI appears twice, the same pin is added twice. Its handler is then
                // attached twice, and each change is reported twice.
                GPIOInPin pin = dominationInPins.FirstOrDefault(PredicateIn(server, serverPort, cameraId, pinId));
                if (pin != null)
                    ObservableInputPins.Add(pin);
            }
        }

        /// <summary>
        ///     Нотификация о состоянии выходных данных.
        /// </summary>
        /// <param name="ouputPins">выходные ПИНы</param>
        public void SubscribeOutputs(Uri[] ouputPins)
        {
            // Same flow as SubscribeInputs, but for the output pins of connected servers.
            RemoveAllItems(ObservableOutputPins);
            GPIOOutPin[] dominationOutPins = GetAllOutputPinsDomination();
            foreach (Uri uri in ouputPins)
            {
                var server = GetHost(uri).Split(':')[0];
                var serverPort = Convert.ToInt32(GetHost(uri).Split(':')[1]);
                var cameraId = GetCameraId(uri);
                var pinId = GetPinId(uri);
                GPIOOutPin pin = dominationOutPins.FirstOrDefault(PredicateOut(server, serverPort, cameraId, pinId));
                if (pin != null)
                    ObservableOutputPins.Add(pin);
            }
        }

        /// <summary>
        ///     Сконфигурировать объекты на плане
        /// </summary>
        /// <param name="cameras">входные камеры</param>
        public void SubscribeCameras(Uri[] cameras)
        {
            // Same flow again, for cameras. A camera is matched through its server's Host and its
            // marker number.
            RemoveAllItems(ObservableCameras);
            Видеовход[] allCameras = GetAllCameras();
            foreach (Uri uri in cameras)
            {
                var server = GetHost(uri).Split(':')[0];
                var serverPort = Convert.ToInt32(GetHost(uri).Split(':')[1]);
                var cameraId = GetCameraId(uri);
                Видеовход camera = allCameras.FirstOrDefault(c =>
                    (c.Сервер.Host.Host == server) &&
                    (c.Сервер.Host.Port == serverPort) &&
                    (c.Маркер.Номер == cameraId));
                if (camera != null)
                    ObservableCameras.Add(camera);
            }
        }

        /// <summary>
        /// Returns a closure that fixes the four identifiers. A pin matches only when host, port,
        /// its camera's marker number and its own marker number are all equal.
        /// </summary>
        private static Func<GPIOInPin, bool> PredicateIn(string server,
            int serverPort,
            int cameraId,
            int pinId)
        {
            return p =>
            {
                var правильныйАдрес = p.Host.Host == server;
                var правильныйПорт = p.Host.Port == serverPort;
                var правильныйСервер = p.GPIO.Camera.Маркер.Номер == cameraId;
                var правильныйПин = p.Маркер.Номер == pinId;
                return правильныйАдрес && правильныйПорт && правильныйСервер && правильныйПин;
            };
        }

        /// <summary>
        /// Identical to PredicateIn except for the pin type.
        /// </summary>
        private static Func<GPIOOutPin, bool> PredicateOut(string server,
            int serverPort,
            int cameraId,
            int pinId)
        {
            return p =>
            {
                var правильныйАдрес = p.Host.Host == server;
                var правильныйПорт = p.Host.Port == serverPort;
                var правильныйСервер = p.GPIO.Camera.Маркер.Номер == cameraId;
                var правильныйПин = p.Маркер.Номер == pinId;
                return правильныйАдрес && правильныйПорт && правильныйСервер && правильныйПин;
            };
        }

        /// <summary>
        /// Collects connectable Видеовход devices from connected servers that implement IСервер.
        /// Connected entries of other types are ignored.
        /// </summary>
        private Видеовход[] GetAllCameras()
        {
            IСервер[] servers = _serversManager.Подключённые.OfType<IСервер>().ToArray();
            // This early return yields the same empty array the loop would produce with no
            // servers.
            if (servers.Length == 0)
                return Enumerable.Empty<Видеовход>().ToArray();
            var allVideoDevice = new List<Видеовход>();
            foreach (IСервер device in servers)
            {
                allVideoDevice.AddRange(device.Видеоустройства.OfType<Видеовход>().Where(c => c.МожемПодключиться));
            }

            return allVideoDevice.ToArray();
        }

        /// <summary>
        ///     Получить все входные пины
        ///     Подключённые устройства
        /// </summary>
        private GPIOInPin[] GetAllInputPinsDomination()
        {
            // Only connected servers that implement IСервер are considered, and only their
            // IPКамера devices that report МожемПодключиться.
            IСервер[] servers = _serversManager.Подключённые.OfType<IСервер>().ToArray();
            if (servers.Length == 0) return Enumerable.Empty<GPIOInPin>().ToArray();
            var devices = new List<GPIOInPin>();
            foreach (IСервер server in servers)
            {
                IEnumerable<IPКамера> cameras = server.Видеоустройства.OfType<IPКамера>().Where(c => c.МожемПодключиться);
                foreach (IPКамера cameraXml in cameras)
                {
                    GPIOInPin gpioInPin;
                    foreach (IGPIOInPin pin in cameraXml.GPIO.InPins)
                    {
                        // Pins that are not the concrete GPIOInPin type are skipped, because the
                        // observable collection and its handlers need that type.
                        gpioInPin = pin as GPIOInPin;
                        if (gpioInPin != null)
                            devices.Add(gpioInPin);
                    }
                }
            }

            return devices.ToArray();
        }

        /// <summary>
        ///     Получить все выходные пины
        ///     для подключённых устройств
        /// </summary>
        private GPIOOutPin[] GetAllOutputPinsDomination()
        {
            // This mirrors GetAllInputPinsDomination for output pins.
            IСервер[] servers = _serversManager.Подключённые.OfType<IСервер>().ToArray();
            if (servers.Length == 0) return Enumerable.Empty<GPIOOutPin>().ToArray();
            var devices = new List<GPIOOutPin>();
            foreach (IСервер server in servers)
            {
                IEnumerable<IPКамера> cameras = server.Видеоустройства.OfType<IPКамера>().Where(c => c.МожемПодключиться);
                foreach (IPКамера cameraXml in cameras)
                {
                    GPIOOutPin gpioOutPin;
                    foreach (IGPIOOutPin pin in cameraXml.GPIO.OutPins)
                    {
                        gpioOutPin = pin as GPIOOutPin;
                        if (gpioOutPin != null)
                            devices.Add(gpioOutPin);
                    }
                }
            }

            return devices.ToArray();
        }

        /// <summary>
        /// Empties all three collections item by item, so every pin and camera handler is detached.
        /// It does not touch the server-event subscriptions.
        /// </summary>
        public void UnsubscribeAll()
        {
            RemoveAllItems(ObservableInputPins);
            RemoveAllItems(ObservableOutputPins);
            RemoveAllItems(ObservableCameras);
        }

        /// <summary>
        /// Removes items one by one so that each removal raises Remove with the old item.
        /// </summary>
        private static void RemoveAllItems<T>(ObservableCollection<T> collection)
        {
            // Removing from the end means each RemoveAt shifts nothing. An empty collection
            // returns at once.
            while (collection.Count > 0)
                collection.RemoveAt(collection.Count - 1);
        }

        /// <summary>
        /// Works in the reverse direction: it writes a state coming from the plan onto the matching
        /// output pin of a connected server. Any lookup that fails ends the call silently.
        /// </summary>
        public void OnPinOutputSignal(PinSignal signal)
        {
            Uri uri = signal.Location;
            bool? state = signal.State;
            var server = GetHost(uri).Split(':')[0];
            var serverPort = Convert.ToInt32(GetHost(uri).Split(':')[1]);
            var cameraId = GetCameraId(uri);
            var pinId = GetPinId(uri);
            IСервер[] serversXml = _serversManager.Подключённые.OfType<IСервер>().ToArray();
            if (serversXml.Length == 0) return;
            // The match casts each server's Host to NetAddress, then compares its host and port
            // with the parsed "host:port".
            IСервер serverXml =
                serversXml.FirstOrDefault(s => (((NetAddress) s.Host).Host == server) && (((NetAddress) s.Host).Port == serverPort));
            if (serverXml == null) return;
            IPКамера[] camerasXml = serverXml.Видеоустройства.OfType<IPКамера>().ToArray();
            if (camerasXml.Length == 0) return;
            // A camera is chosen by marker number among the server's IPКамера devices. Whether the
            // camera can connect is not checked here.
            IPКамера cameraXml = camerasXml.FirstOrDefault(c => c.Маркер.Номер == cameraId);
            if (cameraXml == null) return;
            // ReSharper disable once PossibleNullReferenceException
            var gpioOutPin = cameraXml.GPIO.OutPins.FirstOrDefault(p => p.Маркер.Номер == pinId) as GPIOOutPin;
            if (gpioOutPin != null)
                gpioOutPin.State = state;
        }

        private int GetPinId(Uri pinUri)
        {
            // ReSharper disable once PossibleNullReferenceException
            return Convert.ToInt32(GetRawHost(pinUri).Split('/')[4]);
        }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public DominationObject[] GetSourceData()
        {
            // очистить буфер последнего запроса
            LastQueryAllInputPins.Clear();
            // GetPinState reads only these two lists, so it reflects the states from the most
            // recent GetSourceData call.
            LastQueryAllOutputPins.Clear();
            // Before Initialize the servers manager is null, and an empty array is returned
            // instead of throwing.
            if (_serversManager != null)
            {
                IСервер[] servers = _serversManager.Подключённые.OfType<IСервер>().ToArray();
                if (servers.Length == 0) return Enumerable.Empty<DominationObject>().ToArray();
                var devices = new List<DominationObject>();
                foreach (IСервер server in servers)
                {
                    // конфигурация сервера
                    string serverName = server.ToString();
                    Host host = server.Host;
                    var serverStringBuilder = new StringBuilder();
                    serverStringBuilder.Append("domination://");
                    serverStringBuilder.Append(host);
                    string serverRootUrl = serverStringBuilder.ToString();
                    var serverUri = new Uri(serverRootUrl, UriKind.RelativeOrAbsolute);
                    var dominationServer = new DominationObject
                    {
                        Name = serverName,
                        Location = serverUri
                    };
                    var cameraList = new List<DominationObject>();
                    // конфигурация камер конкретного сервера
                    IEnumerable<Видеовход> cameras = server.Видеоустройства.OfType<Видеовход>()
                        .Where(c => c.МожемПодключиться);
                    foreach (Видеовход cameraXml in cameras)
                    {
                        string cameraName = cameraXml.ToString();
                        var cameraStringBuilder = new StringBuilder(serverRootUrl);
                        cameraStringBuilder.Append($"/channels/{cameraXml.Маркер.Номер}");
                        string cameraRootUrl = cameraStringBuilder.ToString();
                        var dominationCamera = new DominationObject
                        {
                            Name = cameraName,
                            Location = new Uri(cameraRootUrl, UriKind.RelativeOrAbsolute)
                        };
                        var cameraChildrenList = new List<DominationObject>();
                        // Only cameras that implement IIPКамера contribute pins. Other cameras get
                        // an empty Children array.
                        var iPКамера = cameraXml as IIPКамера;
                        if (iPКамера != null)
                        {
                            foreach (IGPIOInPin pin in iPКамера.GPIO.InPins)
                            {
                                // конфигурация входных pins'ов конкретной камеры
                                var pinInputStringBuilder = new StringBuilder(cameraRootUrl);
                                string pinInputName = pin.Title;
                                pinInputStringBuilder.Append($"/inputs/{pin.Маркер.Номер}");
                                string pinInputUrl = pinInputStringBuilder.ToString();
                                var dominationInPin = new DominationObject
                                {
                                    Name = pinInputName,
                                    Location = new Uri(pinInputUrl, UriKind.RelativeOrAbsolute)
                                };
                                // The pin's state at query time is cached next to its URI for
                                // later lookups by GetPinState.
                                LastQueryAllInputPins.Add(Tuple.Create(dominationInPin, pin.State));
                                cameraChildrenList.Add(dominationInPin);
                            }

                            foreach (IGPIOOutPin pin in iPКамера.GPIO.OutPins)
                            {
                                // конфигурация выходных pins'ов конкретной камеры
                                var pinOutputStringBuilder = new StringBuilder(cameraRootUrl);
                                string pinOutputName = pin.Title;
                                pinOutputStringBuilder.Append($"/outputs/{pin.Маркер.Номер}");
                                string pinOutputUrl = pinOutputStringBuilder.ToString();
                                var dominationOutPin = new DominationObject
                                {
                                    Name = pinOutputName,
                                    Location = new Uri(pinOutputUrl, UriKind.RelativeOrAbsolute)
                                };
                                LastQueryAllOutputPins.Add(Tuple.Create(dominationOutPin, pin.State));
                                cameraChildrenList.Add(dominationOutPin);
                            }
                        }

                        dominationCamera.Children = cameraChildrenList.ToArray();
                        cameraList.Add(dominationCamera);
                        // Children is reassigned on each camera iteration with the growing list. A
                        // server without connectable cameras never has Children assigned.
                        dominationServer.Children = cameraList.ToArray();
                    }

                    devices.Add(dominationServer);
                }
                    
                return devices.ToArray();
            }

            // в случае неудачи у нас в ответ
            // отдается "пустой массив"
            return Enumerable.Empty<DominationObject>().ToArray();
        }

        public void ShowView(Uri cameraUri)
        {
            // The URI authority is parsed with this IPAddress type's TryParse, and the camera
            // number comes from path index 2.
            IPAddress address = IPAddress.TryParse(cameraUri.Authority);
            int cameraId = GetCameraId(cameraUri);
            _viewManager.добавитьКамеруВВиртуальныйВид(address, cameraId, ResultCallback);
        }

        /// <summary>
        /// The view manager's result code is accepted and discarded.
        /// </summary>
        private void ResultCallback(ErrorCodes result)
        {
        }

        public Task<byte[]> GetImageAsync(Uri cameraUri)
        {
            // Whatever URI is passed, this returns an already completed task holding an empty
            // array.
            return TaskEx.FromResult(new byte[0]);
        }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public bool? GetPinState(Uri pinUri)
        {
            // IsInputPin chooses the cached list and throws for a URI whose fourth segment is
            // neither "inputs" nor "outputs". The match uses Uri equality against the Location
            // built by GetSourceData.
            Tuple<DominationObject, bool?> pin = IsInputPin(pinUri)
                ? LastQueryAllInputPins.FirstOrDefault(u => u.Item1.Location == pinUri)
                : LastQueryAllOutputPins.FirstOrDefault(u => u.Item1.Location == pinUri);
            // Null is returned both for an unknown URI and for a pin whose cached state is null.
            if (pin == null) return null;
            return pin.Item2;
        }

        private string GetRawHost(Uri uri)
        {
            // Returns the text after the first "://". A string without "://" makes index 1 throw
            // IndexOutOfRangeException.
            return uri.OriginalString.Split(new[] {"://"}, StringSplitOptions.None)[1];
        }

        private string GetHost(Uri uri)
        {
            return GetRawHost(uri).Split('/')[0];
        }

        /// <summary>
        /// Index 2 holds the camera number, as in ".../channels/3/...". The trailing slash from
        /// CameraOnВкл only adds an empty segment after it.
        /// </summary>
        private int GetCameraId(Uri uri)
        {
            // ReSharper disable once PossibleNullReferenceException
            return Convert.ToInt32(GetRawHost(uri).Split('/')[2]);
        }

        private bool IsInputPin(Uri uri)
        {
            // Index 3 is the kind segment. A camera-only URI has an empty segment there, or none
            // at all, so it either throws "wrong schema" or fails on the index.
            switch (GetRawHost(uri).Split('/')[3])
            {
                case "inputs":
                    return true;
                case "outputs":
                    return false;
                default:
                    throw new Exception("wrong schema");
            }
        }

        public Task StartPlansActivity()
        {
            var tcs = new TaskCompletionSource<bool>();
            // The Closed handler is attached before Show, so a close is never missed. The task
            // only ever completes with true and never faults.
            _window.Closed += (_, __) => tcs.TrySetResult(true);
            _window.Show();
            return tcs.Task;
        }

        public Видеовход GetCameraObject(string host, int cameraId)
        {
            // The host is expected as "host:port". Without a colon, indexing element 1 throws.
            string[] splitHost = host.Split(':');
            var port = Convert.ToInt32(splitHost[1]);
            var hostString = splitHost[0];
            // The search covers AllServers, not just connected ones, but only an entry
            // implementing IСервер can yield a camera.
            IСервер server =
                AllServers.FirstOrDefault(s => (s.Host.Port == port) && (s.Host.Host == hostString)) as IСервер;
            // Returns null when there is no such server, when no device has this marker number, or
            // when the device is not a Видеовход.
            return server?.Видеоустройства.FirstOrDefault(c => c.Маркер.Номер == cameraId) as Видеовход;
        }

        // ReSharper disable once InconsistentNaming
        private void OnPinInputSignal(PinSignal e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invoke.
            EventHandler<PinSignal> handler = PinInputSignal;
            handler?.Invoke(this, e);
        }

        public Task<DominationObject[]> GetSourceDataAsync()
        {
            // Task.Factory.StartNew runs GetSourceData on TaskScheduler.Current, which is the
            // thread pool unless the call comes from a task on another scheduler.
            return Task.Factory.StartNew<DominationObject[]>(GetSourceData);
        }

        private void OnPinOutputSignalEvent(PinSignal e)
        {
            EventHandler<PinSignal> handler = PinOutputSignal;
            handler?.Invoke(this, e);
        }

        private void OnServerConnect(ServerInfo e)
        {
            EventHandler<ServerInfo> handler = ServerConnect;
            handler?.Invoke(this, e);
        }

        private void OnServerDisconnect(ServerInfo e)
        {
            EventHandler<ServerInfo> handler = ServerDisconnect;
            handler?.Invoke(this, e);
        }

        private void OnServerRemove(ServerInfo e)
        {
            EventHandler<ServerInfo> handler = ServerRemove;
            handler?.Invoke(this, e);
        }

        private void OnCameraOnPlanStateChanged(CameraInfo e)
        {
            EventHandler<CameraInfo> handler = CameraOnPlanStateChanged;
            handler?.Invoke(this, e);
        }

        #endregion

        #region Реализация IDisposable

        /// <summary>
        ///     Освобождение ресурсов 
        /// </summary>
        public void Dispose()
        {
            // отписаться от всех событий
            UnsubscribeAll();
            // UnsubscribeAll must run before these removals. Its Remove events still need the
            // collection handlers in order to detach pin and camera handlers.
            ObservableInputPins.CollectionChanged -= ObservableInputPinsOnCollectionChanged;
            ObservableOutputPins.CollectionChanged -= ObservableOutputPinsOnCollectionChanged;
            ObservableCameras.CollectionChanged -= ObservableCamerasOnCollectionChanged;
            // Dispose requires that Initialize ran first, because the servers manager is
            // dereferenced here without a null check.
            _serversManager.ОтключениеСервера -= ServersManagerOnОтключениеСервера;
            _serversManager.ПодключениеСервера -= ServersManagerOnПодключениеСервера;
            _serversManager.УдалениеСервера -= ServersManagerOnУдалениеСервера;
        }

        #endregion
    }
}
