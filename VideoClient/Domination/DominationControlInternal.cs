/*
 * Adapts the video client form to the Domination control surface: it starts the client, reports,
 * opens and switches views, and adds, removes and lists servers and storages. Helper objects (log
 * wrapper, play controller, toolbar, view manager) arrive through write-only setters.
 * наляпатьКонтролы wires them to the form's log, player panel and toolbar panel and dereferences
 * them, so they must be set before it runs. start deserializes constants, runs the base start and
 * asks the client and server list threads to call back; the second callback to arrive raises
 * StartServiceThreads on the form's thread. Most public entry points re-invoke themselves on the
 * UI thread before they touch the form's server and storage dispatchers and the working project.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using ExportPanel;
using packetParser;
using vi;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Security;
using ВидеоКлиент.Imp.Axis;
using Domination.View;

namespace Domination
{
    internal partial class DominationControlInternal : КлиентскаяФорма 
    {
        #region Приваты

        #region Начальная инициализация

        /// <summary>
        /// Объект синхронизации процесса запуска контрола - ожидания потоков и pipe'а.
        /// </summary>
        private NamedObject startEventSync;

        #endregion

        /// <summary>
        /// The form's log is handed to this wrapper in наляпатьКонтролы, and the wrapper also
        /// receives the alarms passed to оповещатель_ТревогаДляActiveX.
        /// </summary>
        private LogWrapper logControl; // мне мало gui перегрузки. хочется ещё и функционал получить.
        //Сие означает, что нужно перегружать ещё и методы класса.
        //Логика, так сказать, нуждается в переопределении.

        private PlayController playController;
        private ToolBar toolBar; 
        private CurrentViewManager currentViewManager;

        #endregion Приваты

        #region Инициализация
        /// <summary>
        /// These are write-only injection points. LogWrapper, PlayController and ToolBar are
        /// dereferenced in наляпатьКонтролы and CurrentViewManager in OnCamAdded, so each must be
        /// assigned before those run.
        /// </summary>
        internal LogWrapper LogWrapper { set { logControl = value; } }

        internal PlayController PlayController { set { playController = value; } }

        internal ToolBar ToolBar { set { toolBar = value; } }

        internal CurrentViewManager CurrentViewManager { set { currentViewManager = value; } }

        public DominationControlInternal()
        {
            // Guards the two list-started flags: start writes them on the calling thread, and the
            // list callbacks write them on their own threads.
            startEventSync = new NamedObject("Control.startEventSync");


            // Replaces the static resolver instance, which affects every reader of
            // AxisDependencyResolver.Instance, not just this form.
            ВидеоКлиент.Imp.Axis.AxisDependencyResolver.Instance = new PoorManAxisDependencyResolver();
            // The factories are stored as lambdas, so nothing is created here. Each object is
            // built when base code invokes its factory, and the sound wrapper reads Handle at that
            // moment.
            CreateExportPanel = () => new ПанельЭкспорта();
            InitSoundFunc = () => new SoundWrapper(Handle, 3200, 16000, 1);
            InitOrionConnectionFunc = (b,s,arg3, arg4, arg5) => new OrionConnectionWrapper(b, s, arg3, arg4, arg5);
        }
        #endregion Инициализация

        #region Переопределенные методы

        /// <summary>
        /// Пиндосим дополнительные контролы на эту форму.
        /// </summary>
        protected override void наляпатьКонтролы()
        {
            // The base call runs first so the menu items, log and panels exist before they are
            // hidden or handed to the helpers.
            base.наляпатьКонтролы();
            menuItem_Выход.Visible = false;

            logControl.Log = this.log;
            playController.ПанельПроигрывателя = this.панельПроигрывателя;
            toolBar.Panel = this.panel_менюИТулбаров;
            toolBar.MenuItem_Help = menuItem_Помощь;
            //скрываем тулбар карт, пока он бесполезен
            this.toolBarButton_Map.Visible = false;
        }

        internal bool АвтопоискСерверов { get { return base.АвтопоискСерверов; } set { base.АвтопоискСерверов = value;}}

        public override void start(string login, string password)
        {
            byte[] serializationBuf = new byte[16] { 192, 10, 16,3, 1, 8, 6, 8, 11, 13, 10, 11, 0, 0, 0, 0 };
            ProtectedConsts.Deserialize(serializationBuf);
            // The packet constants, as the client programs (TimeSync's Main) hand them on before start.
            packetConsts.Deserialize(magicDataStream);

            // Both constant sets are deserialized before the base start, and the list callbacks
            // are requested only after it returns.
            base.start(login, password);

            // The lock is held across the reset and both requests. A callback that fires at once
            // on its list thread therefore waits until the flags are false and only then sets its
            // own. Without the lock, a quick callback's true could be overwritten by the reset,
            // and StartServiceThreads would never be raised.
            using(TimedLock lck = TimedLock.Lock(startEventSync))
            {
                clientList_Started = false;
                serverList_Started = false;

                ((Connections.WorkThread)ClientList).BeginInvoke(new NoArgsHandler(OnClientListStarted));
                ServerList.beginInvoke(new NoArgsHandler(OnServerListStarted));
            }
        }

        static readonly byte[] magicDataStream = {
            0x56, 0x49, 0x50, 0x41, 0x4b, 0x53, 0x52, 0x55, 0x10, 0x00, 0x00, 0x00, 0x0c, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x10, 0x00, 0xc0, 0x00, 0x00, 0x00, 0x80, 0x00, 0x00, 0x00 };

        private bool clientList_Started;
        private bool serverList_Started;

        public event StartServiceThreadsHandler StartServiceThreads;

        /// <summary>
        /// The flag is set and both flags are read in one locked step, so only the callback that
        /// arrives second sees both true. For example, if the server list reported first, its
        /// callback saw false for the client list; this call then sees true and true and raises the
        /// event.
        /// </summary>
        private void OnClientListStarted()
        {
            bool start = false;

            using(TimedLock lck = TimedLock.Lock(startEventSync))
            {
                clientList_Started = true;
                start = clientList_Started && serverList_Started;
            }

            // The event is raised outside the lock and queued with BeginInvoke, so the list thread
            // neither holds startEventSync nor waits for the handlers, which run on the form's
            // thread.
            if(start && StartServiceThreads != null)
            {
                BeginInvoke(new StartServiceThreadsHandler(StartServiceThreads));
            }
        }

        /// <summary>
        /// Mirror of OnClientListStarted for the server list; whichever of the two runs second
        /// raises StartServiceThreads.
        /// </summary>
        private void OnServerListStarted()
        {
            bool start = false;

            using(TimedLock lck = TimedLock.Lock(startEventSync))
            {
                serverList_Started = true;
                start = clientList_Started && serverList_Started;
            }

            if(start && StartServiceThreads != null)
            {
                BeginInvoke(new StartServiceThreadsHandler(StartServiceThreads));
            }
        }

        /// <summary>
        /// Вызывается, когда реабла вылезает за рамки контейнера
        /// </summary>
        public void onMove()
        {
            // Posts itself to the UI thread with BeginInvoke and returns at once, so the caller
            // does not wait for the bounds to be recalculated.
            if(InvokeRequired)
            {
                BeginInvoke(new NoArgsHandler(onMove));
                return;
            }
            if(VideoPanelsManager?.PrimaryVideoPanel != null)
            {
                VideoPanelsManager.PrimaryVideoPanel.CalculateBounds();
            }
        }

        public ViewType[] ViewsDescription
        {
            get
            {
                // The list depends on вошлиАнонимно, so an anonymous session may see a different
                // set. The result has one entry per view, in list order.
                ReadOnlyCollection<ВидType> viewList = рабочийПроект.GetViewList(вошлиАнонимно);
                ViewType[] res = new ViewType[viewList.Count];

                int i = 0;
                foreach(ВидType view in viewList)
                {
                    res[i].Name = view.имя;
                    // Only the first panel configuration is reported: a view whose Panels[0] is a
                    // 2 by 3 grid yields Rows 2, Columns 3 and its grid type cast to PanelClass.
                    res[i].VideoPanelConfiguration.Class = (PanelClass)view.Panels[0].Type;
                    res[i].VideoPanelConfiguration.Rows = view.Panels[0].Rows;
                    res[i].VideoPanelConfiguration.Columns = view.Panels[0].Columns;
                    res[i].RealTime = view.вРеальномВремени;
                    res[i].MaxLoad = view.MaxНагрузка;
                    ++i;
                }
                return res;
            }
        }

        public string[] Views
        {
            get
            {
                // Names only, read from the same list as ViewsDescription, so the two line up
                // index by index as long as the project's view list is unchanged.
                ReadOnlyCollection<ВидType> viewList = рабочийПроект.GetViewList(вошлиАнонимно);
                string[] res = new string[viewList.Count];

                int i = 0;
                foreach(ВидType view in viewList)
                {
                    res[i++] = view.имя;
                }
                return res;
            }
        }

        private delegate void changeViewInvoke(string view);

        /// <summary>
        /// Смена вида 
        /// </summary>
        /// <param name="view">новый вид</param>
        public void changeView(string view)
        {
            // Uses the synchronous Invoke, so a caller on another thread blocks until сменаВида
            // has finished.
            if(InvokeRequired)
            {
                Invoke(new changeViewInvoke(changeView), new object[] { view });
                return;
            }
            сменаВида(view);
        }

        /// <summary>
        /// Событие, возникающее после смены вида.
        /// </summary>
        public event ViewChangedHandler CurrentViewChanged;

        protected override void OnИзменёнВид()
        {
            // CurrentViewChanged handlers run only after the base handling has returned.
            base.OnИзменёнВид();
            if(CurrentViewChanged != null)
            {
                CurrentViewChanged();
            }
        }

        /// <summary>
        /// Событие, возникающее после того, как к ячейке подключена камера
        /// </summary>
        public event CamAddedHandler CamAdded;

        protected override void OnCamAdded(ВидеоКлиент.Imp.IВидеовход камера, VideoOutput.IVideoCell cell)
        {
            // CellWraper receives cell as TVideoCell, which is null when the cell is some other
            // IVideoCell implementation.
            base.OnCamAdded(камера, cell);
            if(CamAdded != null)
            {
                CamAdded(currentViewManager, new CellWraper(cell as Cells.TVideoCell, currentViewManager, this));
            }
        }

        private delegate void openVirtualViewInvoke(ViewType view);


        public void openVirtualView(ViewType view)
        {
            if(InvokeRequired)
            {
                Invoke(new openVirtualViewInvoke(openVirtualView), new object[] {view});
                return;
            }
            // Reverses the ViewsDescription mapping: the grid class, rows and columns become the
            // single panel configuration of a new ВидType. Besides that, only the name and the
            // real-time flag are copied.
            ВидType viewtype = new ВидType(view.Name);
            viewtype.Panels = new VideoOutput.PanelConfiguration[1]
                                  {
                                      new VideoOutput.PanelConfiguration
                                          {Type = (VideoOutput.GridType)view.VideoPanelConfiguration.Class, Rows = view.VideoPanelConfiguration.Rows, Columns = view.VideoPanelConfiguration.Columns}
                                  };
            viewtype.вРеальномВремени = view.RealTime;

            ((ВидеоКлиент.Логика.IМенеджерВидов)this).открытьВиртуальныйВид(viewtype);
        }

        internal Cells.VideoPanelsManager videoPanel
        {
            get { return VideoPanelsManager; }
        }

        /// <summary>
        /// Приостанавливает вывод видео во всех ячейках.
        /// </summary>
        public void SuspendVideoOutput()
        {
            // Each panel is cast to Cells.TVideoPanel, so a panel of any other IVideoPanel type
            // raises InvalidCastException.
            foreach(VideoOutput.IVideoPanel panel in VideoPanelsManager.Panels)
                ((Cells.TVideoPanel)panel).Suspend();
        }

        /// <summary>
        /// Возобновляет вывод видео во всех ячейках
        /// </summary>
        public void ResumeVideoOutput()
        {
            foreach(VideoOutput.IVideoPanel panel in VideoPanelsManager.Panels)
                ((Cells.TVideoPanel)panel).Resume();
        }


        private delegate bool ServerOperationInvoke(HOST host);

        public bool addServer(HOST host)
        {
            if(InvokeRequired)
                return (bool)Invoke(new ServerOperationInvoke(addServer), new object[] { host });

            // An empty or null ip is rejected before ToHost. With port 8000, ToHost yields a
            // NetAddress and the server branch runs; with port 0 it yields a PathString and the
            // storage branch runs.
            if(String.IsNullOrEmpty(host.ip))
                return false;

            Net.Host converted = ToHost(host);
            Net.PathString storagePS = converted as Net.PathString;
            Net.NetAddress serverNA = converted as Net.NetAddress;

            if(storagePS != null)
            {
                // A storage that is already known returns true without being connected again, so
                // repeated calls succeed.
                if(диспетчерХранилищ.Найти(storagePS) != null)
                    return true;
                диспетчерХранилищ.подключитьХранилище(storagePS);
                // The storage is also recorded in the working project as a server entry.
                рабочийПроект.SetServer(new vi.ServerAttributes(converted, true, Domination.Net.PathString.Empty, false));
                return true;
            }
            if(serverNA != null)
            {
                if(подключитьСервер(serverNA) != null)
                    return true;
            }

            // Reached when ToHost produced neither kind of host, or when подключитьСервер returned
            // null.
            return false;
        }

        #region Реализация Domination.IDominationControl

        #region Domination.IDominationControl.ServerManger

        /// <summary>
        /// The port alone decides the kind of host: any non-zero port means a network address, and
        /// port 0 means the ip text is parsed as a path.
        /// </summary>
        internal static Net.Host ToHost(HOST host)
        {
            if(host.port != 0)
                return Net.NetAddress.Create(host.ip, host.port);
            else
                return Net.PathString.TryParse(host.ip);
        }

        public bool removeServer(HOST host)
        {
            if(InvokeRequired)
                return (bool)Invoke(new ServerOperationInvoke(removeServer), new object[] { host });

            Net.Host converted = ToHost(host);
            Net.PathString storagePS = converted as Net.PathString;
            Net.NetAddress serverNA = converted as Net.NetAddress;

            if(storagePS != null)
            {
                Хранилище store = диспетчерХранилищ.Найти(storagePS);
                if(store == null)
                    return false;
                диспетчерХранилищ.удалить(store);
                рабочийПроект.RemoveServer(converted);
                return true;
            }
            else
            {
                // The lookup searches NoneConnectableStates and the result must be a Сервер. A
                // NetAddress that matches nothing, or a host of neither kind, returns false.
                Сервер сервер = (serverNA != null) ? диспетчерСерверов.найти(serverNA, СостоянияСерверов.NoneConnectableStates) as Сервер : null;

                if(сервер == null)
                    return false;

                      // Removal from the dispatcher, the common shutdown steps and removal from
                      // the project follow the same order as in удалитьСервера.
                      диспетчерСерверов.удалитьСервер(сервер);
                      общиеДействияПриВыключенииУдаленииСерверов(сервер.Host, true);
                      рабочийПроект.RemoveServer(сервер.Host);
                      return true;
            }
        }

        public IEnumerator Servers
        {
            get
            {
                IEnumerable<ServerState> result;
                if(диспетчерСерверов != null)
                {
                    // Each group is tagged with the state of the collection it comes from, so a
                    // server is reported as Disconnected, Connecting or Connected according to
                    // where it sits.
                    var disconnected = from item in диспетчерСерверов.Неподключённые select создатьСостояниеСервера(item, СостоянияСерверов.Неподключённый);
                    var found = from item in диспетчерСерверов.Найденные select создатьСостояниеСервера(item, СостоянияСерверов.Найден);
                    var queued = from item in диспетчерСерверов.Подключаемые select создатьСостояниеСервера(item, СостоянияСерверов.Подключаемый);
                    var connected = from item in диспетчерСерверов.Подключённые select создатьСостояниеСервера(item, СостоянияСерверов.Подключённый);

                    // ToList takes a snapshot, so the returned enumerator is unaffected by later
                    // dispatcher changes. The order is disconnected, found, connecting, connected.
                    result = disconnected.Concat(found).Concat(queued).Concat(connected).ToList();
                }
                else
                    result = new List<ServerState>();
                return result.GetEnumerator();
            }
        }

        public void removeAllServers()
        {
            if(InvokeRequired)
            {
                Invoke(new NoArgsHandler(removeAllServers));
                return;
            }

            удалитьСервера(диспетчерСерверов.Неподключённые);
            удалитьСервера(диспетчерСерверов.Найденные);
            удалитьСервера(диспетчерСерверов.Подключаемые);
            удалитьСервера(диспетчерСерверов.Подключённые);
        }

        private void добавитьСервера(ref ArrayList result, ICollection сервера, СостоянияСерверов состояние)
        {
            foreach(ВидеоКлиент.Imp.IНеподключённыйСервер сервер in сервера)
                result.Add(создатьСостояниеСервера(сервер, состояние));
        }

        private void удалитьСервера(IEnumerable<ВидеоКлиент.Imp.IНеподключённыйСервер> сервера)
        {
            foreach(ВидеоКлиент.Imp.IНеподключённыйСервер сервер in сервера)
            {
                // Servers held by the dispatcher go through удалитьСервер and all others through
                // удалитьНеподключённый. Both kinds then get the common shutdown steps and are
                // removed from the project.
                if(сервер is IСерверВДиспетчере)
                    диспетчерСерверов.удалитьСервер((IСерверВДиспетчере)сервер);
                else
                    диспетчерСерверов.удалитьНеподключённый(сервер);
                общиеДействияПриВыключенииУдаленииСерверов(сервер.Host, true);
                рабочийПроект.RemoveServer(сервер.Host);
            }
        }

        public bool AutoSearch
        {
            get
            {
                return АвтопоискСерверов;
            }
            set
            {
                // The runtime flag is changed first. The project's user settings are then read,
                // updated and written back so the choice is stored in the project, and finally the
                // combined profile and local policy settings are reapplied.
                АвтопоискСерверов = value;
                ПользовательскиеУстановкиType v = ((TProject)Project).GetПользовательскиеУстановки();
                v.АвтопоискСерверов = value;
                ((TProject)Project).SetПользовательскиеУстановки(v);
                совместныеУстановкиПрофиляИЛокПолитикиБезопасности();
            }
        }

        #region addServer2
        /// <summary>
        /// Добавить веб-сервер в конфигурацию IP Dome
        /// </summary>
        /// <param name="host">параметры, которые необходимо добавить</param>
        /// <returns>интерфейс вебсервера, если операция прошла успешно</returns>
        public IServer addServer2(HOST host)
        {
            if(String.IsNullOrEmpty(host.ip))
                return null;

            // Unlike addServer, port 0 is not treated as a storage path here: the host is always
            // built as a network address, and this method does not marshal to the UI thread.
            Net.NetAddress na = Net.NetAddress.Create(host.ip, (int)host.port);
            Сервер сервер = null;
            if(na != null)
            {
                // Find and connect happen under the dispatcher's SyncRoot, so two concurrent calls
                // for the same address cannot both connect a new server.
                using(TimedLock lock_ServerList = TimedLock.Lock(ДиспетчерСерверов.SyncRoot))
                {
                    сервер = ДиспетчерСерверов.найти(na, СостоянияСерверов.NoneConnectableStates) as Сервер;
                    if(сервер == null)
                    {
                        сервер = (Сервер)ДиспетчерСерверов.подключить(na);
                    }
                }
            }
            if(сервер == null)
                return null;

            return new Imp.ServerWrapper(сервер, this);
        }

        /// <summary>
        /// Список подключённых вебсерверов
        /// </summary>
        public IEnumerator ConnectedServers
        {
            get
            {
                ArrayList serverList = new ArrayList();
                // OfType keeps only Сервер entries, and each read builds new ServerWrapper objects
                // in a fresh ArrayList.
                foreach(Сервер сервер in ДиспетчерСерверов.Подключённые.OfType<Сервер>())
                {
                    serverList.Add(new Imp.ServerWrapper(сервер, this));
                }
                return serverList.GetEnumerator();
            }
        }
        #endregion addServer2
        #endregion Domination.IDominationControl.ServerManger

        public event ServerStateChangedHandler ServerStateChanged;

        /// <summary>
        /// Логика предоставляет нам, но мы не должны ему позволять этого делать
        /// </summary>
        public new DominationControl.LogShowDelegateType LogShow
        {
            set { }
        }
        #endregion Реализация Domination.IDominationControl

        protected override void создатьВнутреннийОбъекты()
        {
            base.создатьВнутреннийОбъекты();
            ДиспетчерСерверов.ИзменилосьСостояниеСервера += new ДиспетчерСерверов.ИзменилосьСостояниеСервераHandler(ДиспетчерСерверов_ИзменилосьСостояниеСервера);
        }


        private ServerState создатьСостояниеСервера(IНеподключённыйСервер сервер, СостоянияСерверов состояние)
        {
            ServerState result = new ServerState();

            result.Server.ip = сервер.Host.Host;
            // The port is truncated to ushort, so a value above 65535 wraps around.
            result.Server.port = (ushort)сервер.Host.Port;
            switch(состояние)
            {
            // Неподключённый, Найден and any unexpected state all map to Disconnected.
            case СостоянияСерверов.Неподключённый:
            case СостоянияСерверов.Найден:
                result.State = ConnectionState.Disconnected;
                break;
            case СостоянияСерверов.Подключаемый:
                result.State = ConnectionState.Connecting;
                break;
            case СостоянияСерверов.Подключённый:
                result.State = ConnectionState.Connected;
                break;
            default:
                result.State = ConnectionState.Disconnected;
                break;
            }
            result.ID = null;
            if(сервер is Сервер)
                result.ID = ((Сервер)сервер).INN;
            else if(сервер is НайденныйСервер)
                result.ID = ((НайденныйСервер)сервер).INN;
            // An empty INN is normalised to null. Callers therefore see null both when the INN is
            // empty and when the server is neither a Сервер nor a НайденныйСервер.
            if(result.ID == String.Empty)
                result.ID = null;
            return result; 
        }
        
        protected override void оповещатель_ТревогаДляActiveX(IОбъектСОповещением оповещатель, ВидеоКлиент.Imp.ТревогаEventArgs args)
        {
            // Alarms go to the log wrapper, which turns them into its AdamEvent, ContactsEvent and
            // VersEvent.
            logControl.OnТревога(оповещатель, args);
        }

        private ISoundWrapper createSoundWrapper()
        {
            return new SoundWrapper(Handle, 3200, 16000, 1);
        }
    }
        #endregion Событие

}
