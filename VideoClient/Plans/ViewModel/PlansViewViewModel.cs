/*
 * The plan viewer's view model: it lists the loaded plans and, when a plan is selected,
 * initializes the plan's elements and fetches source data from Provider. It then seeds pin states,
 * subscribes to the plan's cameras and pins, and sets each element's enabled and connected flags.
 * Provider events for pin signals, camera state and server connect, disconnect or removal are
 * posted to the UI thread through MainWindow.Instance.BeginInvoke. They touch only elements of the
 * selected plan whose host is in _actualServerHosts. Elements talk back through SendMessage and
 * GetImage, and Dispose detaches the six Provider handlers the constructor attaches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls;
using Plans.Infrastructure;
using Plans.Model;
using Plans.Model.Base;
using Plans.Model.Types.PlanElement;
using Plans.ViewModel.Common;
using Plans.ViewModel.PlanElement;
using ElementType = Plans.Model.Types.PlanElement.ElementType;

namespace Plans.ViewModel
{
    public sealed class PlansViewViewModel : PlansViewDataBaseViewModel, IPlanElementViewModel, IMessager, IPlanElementDataProvider
    {
        /// <summary>
        /// Model used for navigation, for reading the common settings at first start and for saving
        /// visual settings after a drag.
        /// </summary>
        private readonly PersistentPlansModel _model;
        /// <summary>
        /// Hosts of the selected plan's elements, rebuilt on each selection with one entry per
        /// element, so duplicates are kept. The event handlers ignore any server not listed here.
        /// The list stays empty from the Clear until the refill after the await, so events arriving
        /// in that gap are ignored.
        /// </summary>
        private readonly List<string> _actualServerHosts = new List<string>();

        /// <summary>
        /// Backing dependency property for Profile; it defaults to false and the constructor copies
        /// Provider.Profile into it.
        /// </summary>
        public static readonly DependencyProperty ProfileProperty = DependencyProperty.Register(
            "Profile", 
            typeof(bool), 
            typeof (PlansViewViewModel),new PropertyMetadata(false));

        public PlansViewViewModel(PersistentPlansModel model)
            : base(model)
        {
            _model = model;

            // Handlers are attached before SetupStart runs, so a plan restored during SetupStart
            // already receives Provider events.
            Provider.PinInputSignal += ProviderOnPinInputSignal;
            Provider.PinOutputSignal += ProviderOnPinOutputSignal;
            Provider.ServerConnect += ProviderOnServerConnect;
            Provider.ServerDisconnect += ProviderOnServerDisconnectOrRemove;
            Provider.ServerRemove += ProviderOnServerDisconnectOrRemove;
            Provider.CameraOnPlanStateChanged += ProviderOnCameraOnPlanStateChanged;
            // The collection is built from the model's loaded plans once, at construction.
            Plans = new System.Collections.ObjectModel.ObservableCollection<Plans.Model.Types.Plan.Plan>(model.LoadedPlans);
            NavigationCommand = new CommandHandler(GoToEditMode);
            EditSelectedPlanCommand = new CommandHandler(EditSelectedPlan);
            // Both the setup and edit commands run EditSelectedPlan, so they navigate to the same
            // place.
            SetupSelectedPlanCommand = new CommandHandler(EditSelectedPlan);
            ExitFullScreenCommand = new CommandHandler(ExitFullScreen);
            LeftAreaDragCompletedCommand = new CommandWithOneParameterHandler<double>(LeftAreaDragCompleted);
            ShowTitleBar = false;
            Profile = Provider.Profile;
            // Runs last because it may assign SelectedPlan, which starts the subscription work in
            // OnPropertyChanged and needs the fields and commands above in place.
            SetupStart();
            
        }

        public override System.Windows.Input.ICommand NavigationCommand
        {
            get;
        }
        public System.Windows.Input.ICommand EditSelectedPlanCommand
        {
            get;
        }
        public System.Windows.Input.ICommand SetupSelectedPlanCommand
        {
            get;
        }
        public System.Windows.Input.ICommand ExitFullScreenCommand
        {
            get;
        }

        public System.Windows.Input.ICommand LeftAreaDragCompletedCommand
        {
            get;
        }

        public bool Profile
        {
            get
            {
                return (bool)GetValue(ProfileProperty);
            }
            set
            {
                SetValue(ProfileProperty, value); 
            }
        }

        /// <summary>
        /// Splits the uri into host and camera id and asks Provider for the camera object. It
        /// returns false when there is none, otherwise whether its Состояние equals
        /// ВклВыклType.Вкл.
        /// </summary>
        public bool CameraIsConnected(Uri uri)
        {
            var host = PlanUriParser.GetHost(uri);
            var cameraId = PlanUriParser.GetCameraId(uri);

            var camera = Provider.GetCameraObject(host, cameraId);
            if (camera == null)
            {
                return false;
            }
            return camera.Состояние == ВидеоКлиент.utils.ВклВыклType.Вкл;
        }

        /// <summary>
        /// On each non-null SelectedPlan change, the selection is rebuilt in a fixed order: drop
        /// old subscriptions, initialize elements, await source data, seed pin states, record
        /// hosts, subscribe, then set permissions. A null selection leaves the previous
        /// subscriptions in place. Being async void, any exception after the await is not seen by
        /// the caller.
        /// </summary>
        protected override async void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SelectedPlanProperty)
            {
                if (SelectedPlan != null)
                {
                    // Old subscriptions and hosts are cleared first, so nothing from the previous
                    // plan keeps updating after the switch.
                    Provider.UnsubscribeAll();
                    _actualServerHosts.Clear();

                    if (SelectedPlan.Elements != null)
                    {
                        foreach (var element in SelectedPlan.Elements)
                        {
                            // Each element gets this view model, which also serves as its Messager
                            // and DataProvider.
                            element.Initialize(this);
                        }
                    }

                    // The plan is captured before the await. If the selection changes while source
                    // data loads, the newer selection's own pass does the rest, and this pass
                    // stops.
                    var plan = SelectedPlan;
                    await Provider.GetSourceDataAsync();
                    if (!ReferenceEquals(plan, SelectedPlan))
                    {
                        return;
                    }

                    foreach (var pin in GetAllPins(SelectedPlan))
                    {
                        var state = Provider.GetPinState(pin.Uri);
                        // The flag is raised only for this assignment, the same way
                        // ProviderOnPinOutputSignal sets output pins.
                        pin.SkipStateChanged = true;
                        pin.State = state;
                        pin.SkipStateChanged = false;
                    }

                    if (SelectedPlan.Elements != null)
                    {
                        foreach (var item in SelectedPlan.Elements)
                        {
                            // Hosts are recorded only after the await, so the event handlers start
                            // reacting to this plan's servers from here on.
                            _actualServerHosts.Add(PlanUriParser.GetHost(item.Uri));
                        }
                    }

                    var inputPins = GetInputPins(SelectedPlan);
                    if (inputPins != null)
                    {
                        // Each element kind is subscribed by its Uri, and only when its getter
                        // returns a collection.
                        Provider.SubscribeInputs(inputPins.Select(p => p.Uri).ToArray());
                    }

                    var outputPins = GetOutputPins(SelectedPlan);
                    if (outputPins != null)
                    {
                        Provider.SubscribeOutputs(outputPins.Select(p => p.Uri).ToArray());
                    }

                    var cameras = GetCameras(SelectedPlan);
                    if (cameras != null)
                    {
                        Provider.SubscribeCameras(cameras.Select(p => p.Uri).ToArray());
                    }

                    if (SelectedPlan.Elements != null)
                    {
                        foreach (var el in SelectedPlan.Elements)
                        {
                            // Permissions are set last, after the subscriptions, so they read the
                            // Provider state present after GetSourceDataAsync.
                            SetUpPermission(el);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Computes the flags in three steps. IsEnabled is first whether the host is in
        /// ConnectedServers. If enabled and a camera object exists, its МожемПодключиться overrides
        /// that. IsConnected is updated only when still enabled, and is otherwise left as it was.
        /// Example: a connected host with no camera object gives IsEnabled true and, since
        /// CameraIsConnected then returns false, IsConnected false.
        /// </summary>
        private void SetUpPermission(Model.Types.PlanElement.PlanElement element)
        {
            var host = PlanUriParser.GetHost(element.Uri);
            var cameraId = PlanUriParser.GetCameraId(element.Uri);
            
            element.IsEnabled = Provider.ConnectedServers.Contains(host);
            
            if (element.IsEnabled)
            {
                var cameraObject = Provider.GetCameraObject(host, cameraId);
                if (cameraObject != null)
                {
                    element.IsEnabled = cameraObject.МожемПодключиться;
                }    
            }

            if (element.IsEnabled)
            {
                element.IsConnected = CameraIsConnected(element.Uri);
            }
        }

        /// <summary>
        /// Resolves the tree path to a plan, marks it selected and assigns it, which triggers the
        /// selection pass in OnPropertyChanged.
        /// </summary>
        public void SetSelctedPlan(SelectedPlanTreePath path)
        {
            var selectedPlan = GetSelectedPlanTreePath(path);
            selectedPlan.IsSelected = true;
            SelectedPlan = selectedPlan;
        }

        /// <summary>
        /// Runs on the UI thread. It finds the input pin whose Uri text exactly matches the
        /// signal's location and sets its State without the SkipStateChanged flag that the output
        /// handler uses.
        /// </summary>
        private void ProviderOnPinInputSignal(object sender, PinSignal pinSignal)
        {
            MainWindow.Instance.BeginInvoke(
                () =>
                {
                    var pins = GetInputPins(SelectedPlan);
                    if (pins != null)
                    {
                        // An existing array is reused; any other sequence is materialized once
                        // before the length check and search.
                        var pinsArray = pins as Model.Types.PlanElement.PlanElement[] ?? pins.ToArray();

                        if (pinsArray.Length != 0)
                        {
                            var targetPin = pinsArray.FirstOrDefault(p => p.Uri.OriginalString == 
                                pinSignal.Location.OriginalString);
                                
                            if (targetPin != null)
                            {
                                targetPin.State = pinSignal.State;
                            }       
                        }
                    }
                });
        }

        /// <summary>
        /// Recomputes enabled and connected flags for the selected plan's elements with the changed
        /// camera's host and camera id, via SetUpPermission. Cameras on hosts outside
        /// _actualServerHosts are ignored.
        /// </summary>
        private void ProviderOnCameraOnPlanStateChanged(object sender, CameraInfo cameraInfo)
        {
            MainWindow.Instance.BeginInvoke(() =>
            {
                try
                {
                    if (SelectedPlan == null || SelectedPlan.Elements.Count == 0)
                    {
                        return;
                    }

                    var cameraUri = cameraInfo.CameraUri;
                    var host = PlanUriParser.GetHost(cameraUri);

                    if (_actualServerHosts.Contains(host))
                    {
                        var elements = SelectedPlan.Elements;
                        if (elements.Count != 0)
                        {
                            var cameraId = PlanUriParser.GetCameraId(cameraUri);
                            var isConnected = cameraInfo.IsConnected;

                            foreach (var el in elements.Where(p =>
                                    (PlanUriParser.GetHost(p.Uri) == host)
                                    && (PlanUriParser.GetCameraId(p.Uri) == cameraId)))
                            {
                                SetUpPermission(el);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Logs the exception to the console and rethrows it on the dispatcher.
                    Console.WriteLine(e);
                    throw;
                }
                
            });
        }

        /// <summary>
        /// Acts only on the first start. It restores the plan saved by hash marker, then reapplies
        /// the saved tree path, and enters full screen if the common settings say so.
        /// </summary>
        private void SetupStart()
        {
            try
            {
                if (global::Plans.Infrastructure.Global.IsFirstStart)
                {
                    if (LoadedSelectedPlanHashMarker != null)
                    {
                        SelectedPlan =
                            AllLevelPlans.FirstOrDefault(p => p.SimpleHashMarker == LoadedSelectedPlanHashMarker);
                        if (SelectedPlan != null && LoadedSelectedPlanTreePath != null)
                        {
                            SetSelctedPlan(LoadedSelectedPlanTreePath);
                        }
                    }

                    var mainWindow = MainWindow.Instance;
                    bool fullScreen;
                    try
                    {
                        fullScreen = (bool) _model.LoadedCommonSettings[PlansSettings.Fullscreen];
                    }
                    catch (KeyNotFoundException)
                    {
                        // A missing Fullscreen key counts as windowed.
                        fullScreen = false;
                    }

                    if (fullScreen)
                    {
                        mainWindow.ToFullScreen();
                    }



                }
            }
            finally
            {
                // In finally, so the flag is cleared even if restoration throws, and later
                // instances skip this block.
                global::Plans.Infrastructure.Global.IsFirstStart = false;
            }
        }

        /// <summary>
        /// Applies a splitter drag to the left area width and keeps it between 100 and 500,
        /// clamping only in the direction of the drag. Example: width 150 with offset -80 gives 70,
        /// which is at most 100, so the width becomes 100. Width 450 with offset +30 gives 480,
        /// which is kept. Every path saves the visual settings. A zero offset adds nothing and
        /// still saves.
        /// </summary>
        private void LeftAreaDragCompleted(double widthOffset)
        {
            if (Math.Sign(widthOffset) < 0 && PlanViewLeftAreaWidth + widthOffset <= 100)
            {
                PlanViewLeftAreaWidth = 100;
                _model.SaveVisualSettings(ConstructCurrentSettings());
                return;
            }

            if (Math.Sign(widthOffset) > 0 && PlanViewLeftAreaWidth + widthOffset >= 500)
            {
                PlanViewLeftAreaWidth = 500;
                _model.SaveVisualSettings(ConstructCurrentSettings());
                return;
            }

            PlanViewLeftAreaWidth += widthOffset;
            _model.SaveVisualSettings(ConstructCurrentSettings());
        }

        /// <summary>
        /// On the UI thread, disables and disconnects every selected-plan element on the lost host
        /// and unsubscribes them by type. The host stays in _actualServerHosts so a later connect
        /// event for it is still handled.
        /// </summary>
        private void ProviderOnServerDisconnectOrRemove(object sender, ServerInfo serverInfo)
        {
            MainWindow.Instance.BeginInvoke(() =>
            {
                if (SelectedPlan == null || SelectedPlan.Elements.Count == 0)
                {
                    return;
                }
                var host = serverInfo.ServerHost;
                if (_actualServerHosts.Contains(host))
                {
                    var elements = SelectedPlan.Elements;
                    if (elements.Count != 0)
                    {
                        var camerasToSubscribe = new List<Uri>();
                        var inputPinsToSubscribe = new List<Uri>();
                        var outputPinsToSubscribe = new List<Uri>();
                        foreach (var el in elements.Where(p => PlanUriParser.GetHost(p.Uri) == host))
                        {
                            el.IsEnabled = false;
                            el.IsConnected = false;

                            // Types are checked separately; an element whose type is none of the
                            // three is only disabled.
                            if (el.Type == ElementType.Camera)
                            {
                                camerasToSubscribe.Add(el.Uri);
                            }
                            if (el.Type == ElementType.PinInput)
                            {
                                inputPinsToSubscribe.Add(el.Uri);
                            }
                            if (el.Type == ElementType.PinOutput)
                            {
                                outputPinsToSubscribe.Add(el.Uri);
                            }
                        }

                        Provider.UnSubscribeCameras(camerasToSubscribe.ToArray());
                        Provider.UnSubscribeInputs(inputPinsToSubscribe.ToArray());
                        Provider.UnSubscribeOutputs(outputPinsToSubscribe.ToArray());
                    }
                }
            });
        }
        /// <summary>
        /// Runs at Background dispatcher priority in two passes over the host's elements. The first
        /// pass enables them, letting a camera object's МожемПодключиться override. After a 500 ms
        /// delay, the second pass sets connection flags and resubscribes.
        /// </summary>
        private void ProviderOnServerConnect(object sender, ServerInfo serverInfo)
        {
            MainWindow.Instance.BeginInvoke(
                async () =>
                {
                    try
                    {
                        if (SelectedPlan == null || SelectedPlan.Elements.Count == 0)
                        {
                            return;
                        }
                        var host = serverInfo.ServerHost;
                        if (_actualServerHosts.Contains(host))
                        {
                            var elements = SelectedPlan.Elements;
                            if (elements.Count != 0)
                            {
                                foreach (var el in elements.Where(p => PlanUriParser.GetHost(p.Uri) == host))
                                {
                                    var cameraId = PlanUriParser.GetCameraId(el.Uri);
                                    // Enabling is set unconditionally here, and the camera object
                                    // may then turn it back off.
                                    el.IsEnabled = true;
                                    if (el.IsEnabled)
                                    {
                                        var cameraObject = Provider.GetCameraObject(host, cameraId);
                                        if (cameraObject != null)
                                        {
                                            el.IsEnabled = cameraObject.МожемПодключиться;
                                        }
                                    }
                                }

                                // The await frees the dispatcher for the delay; the selected plan
                                // and its elements are read again from the same captured list
                                // afterwards.
                                await TaskEx.Delay(TimeSpan.FromMilliseconds(500));

                                var camerasToSubscribe = new List<Uri>();
                                var inputPinsToSubscribe = new List<Uri>();
                                var outputPinsToSubscribe = new List<Uri>();
                                foreach (var el in elements.Where(p => PlanUriParser.GetHost(p.Uri) == host))
                                {
                                    if (el.IsEnabled)
                                    {
                                        // Connection state is read only for elements still enabled
                                        // after the first pass.
                                        el.IsConnected = CameraIsConnected(el.Uri);
                                    }
                                    if (el.Type == ElementType.Camera)
                                    {
                                        camerasToSubscribe.Add(el.Uri);
                                    }
                                    if (el.Type == ElementType.PinInput)
                                    {
                                        inputPinsToSubscribe.Add(el.Uri);
                                    }
                                    if (el.Type == ElementType.PinOutput)
                                    {
                                        outputPinsToSubscribe.Add(el.Uri);
                                    }
                                    
                                    // These calls run on every loop pass with the lists gathered
                                    // so far, so an element's Uri is passed again on each later
                                    // pass.
                                    Provider.SubscribeCameras(camerasToSubscribe.ToArray());
                                    Provider.SubscribeInputs(inputPinsToSubscribe.ToArray());
                                    Provider.SubscribeOutputs(outputPinsToSubscribe.ToArray());
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        throw;
                    }
                }, 
                System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Same lookup as the input handler, but the state is set with SkipStateChanged raised only
        /// for the assignment.
        /// </summary>
        private void ProviderOnPinOutputSignal(object sender, PinSignal pinSignal)
        {
            MainWindow.Instance.BeginInvoke(
                () =>
                {
                    var pins = GetOutputPins(SelectedPlan);
                    if (pins != null)
                    {
                        var pinsArray = pins as Model.Types.PlanElement.PlanElement[] ?? pins.ToArray();

                        if (pinsArray.Length != 0)
                        {
                            var targetPin = pinsArray.FirstOrDefault(p => p.Uri.OriginalString ==
                                pinSignal.Location.OriginalString);

                            if (targetPin != null)
                            {
                                targetPin.SkipStateChanged = true;
                                targetPin.State = pinSignal.State;
                                targetPin.SkipStateChanged = false;
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Navigates back to the plans page, passing the current selection's tree path.
        /// </summary>
        private void ExitFullScreen()
        {
            _model.NavigateTo(Pages.Plans, ConstrucSelectedPlanTreePath());
        }

        /// <summary>
        /// Passes the selected plan's tree path along with the edit page navigation.
        /// </summary>
        private void EditSelectedPlan()
        {
            var path = ConstrucSelectedPlanTreePath();
            _model.NavigateTo(Pages.PlansEdit, path);
        }

        /// <summary>
        /// Both Messager and DataProvider return this view model, which elements receive in
        /// Initialize.
        /// </summary>
        public IMessager Messager
        {
            get { return this; }
        }

        public IPlanElementDataProvider DataProvider
        {
            get { return this; }
        }

        /// <summary>
        /// Dispatches on the message type and casts to the matching message class. CameraShowView
        /// asks Provider to show the camera view and closes the main window unless DontCloseWindow
        /// is set. OuputPinChangeState is raised as an output pin signal through Provider. Any
        /// other type throws ArgumentOutOfRangeException.
        /// </summary>
        public void SendMessage(PlanElementMessage message)
        {
            switch (message.Type)
            {
                case ElementMessageType.CameraShowView:
                    var cameraShowViewMessage = (CameraShowViewMessage) message;
                    Provider.ShowView(cameraShowViewMessage.Uri);
                    if (!DontCloseWindow)
                    {
                        MainWindow.Instance.Close();                        
                    }
                    
                    break;

                case ElementMessageType.OuputPinChangeState:
                    var outputPinChangeStateMessage = (OutputPinChangeStateMessage)message;
                    Provider.OnPinOutputSignal(new PinSignal(outputPinChangeStateMessage.Uri, 
                        outputPinChangeStateMessage.State));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Passes the request straight to Provider and returns its task.
        /// </summary>
        public Task<byte[]> GetImage(Uri uri)
        {
            return Provider.GetImageAsync(uri);
        }

        /// <summary>
        /// Opens the edit page with no tree path, unlike EditSelectedPlan.
        /// </summary>
        private void GoToEditMode()
        {
            _model.NavigateTo(Pages.PlansEdit, null);
        }

        /// <summary>
        /// Turns off name editing on every plan except the new one, marks the new plan selected and
        /// assigns it, which starts the selection pass. A null newPlan only clears editing and sets
        /// SelectedPlan to null.
        /// </summary>
        protected override void SelectedItemChanged(Model.Types.Plan.Plan newPlan, Model.Types.Plan.Plan oldPlan)
        {
            foreach (var plan in AllLevelPlans.Where(p => !Equals(p, newPlan)))
            {
                plan.EditNameMode = false;
            }

            if (newPlan != null)
            {
                newPlan.IsSelected = true;
            }
            
            SelectedPlan = newPlan;
        }

        protected override void TextBoxEnterPressed(int? planId)
        {
            
        }

        /// <summary>
        /// Detaches the same six handlers, including both uses of
        /// ProviderOnServerDisconnectOrRemove, so Provider no longer calls into this instance.
        /// </summary>
        public override void Dispose()
        {
            Provider.PinInputSignal -= ProviderOnPinInputSignal;
            Provider.PinOutputSignal -= ProviderOnPinOutputSignal;
            Provider.ServerConnect -= ProviderOnServerConnect;
            Provider.ServerDisconnect -= ProviderOnServerDisconnectOrRemove;
            Provider.ServerRemove -= ProviderOnServerDisconnectOrRemove;
            Provider.CameraOnPlanStateChanged -= ProviderOnCameraOnPlanStateChanged;
        }
    }
}
