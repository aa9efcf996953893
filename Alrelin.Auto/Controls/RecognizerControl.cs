/*
 * Hosts the recognition video panel and routes car-number correction events either to per-channel
 * realtime correction forms or to one shared event edit form. The constructor stores the instance
 * in a static field, builds one correction form per configured channel and subscribes to the alert
 * and correction dispatchers. Which correction events it subscribes to depends on whether the
 * application runs as realtime server. Handlers raised on other threads re-post themselves to the
 * UI thread with BeginInvoke before touching forms. Static restart methods marshal full or
 * single-channel recognizer restarts onto that same instance, serialized by a shared lock object.
 */
namespace Alrelin.Auto.Controls
{
    using VideoPanelType = Alrelin.Common.Video.VideoPanelType;
    using System;
    using Alrelin.AppFramework;    
    using System.Windows.Forms;
    using Alrelin.Extentions.Loging;
    
    using Alrelin.Common;
    using Alrelin.Auto.Controls.CarNoCorrection;
    using Alrelin.Common.Controls;
    using Alrelin.Auto.MyVideo;
    using Alrelin.BL.BD;
    using Alrelin.Common.Video;
    using Mirivio.Extentions.Configuration;
    using Mirivio.Extentions.Configuration.Implimentation;
    using Alrelin.Auto.Core;
    
    using Alrelin.DominationWrapper;
    using System.Windows.Forms.Design;
    using Domination;
    

    public class RecognizerControl : RecognizerControlBase
    {
        /// <summary>
        /// A single modal editor shared by all channels, used for alert editing, registered-car
        /// detection and, outside the realtime server, correction requests.
        /// </summary>
        CarNoCorrection.EventEditForm _eventEditForm;
        /// <summary>
        /// One form per channel, with the array index equal to the channel index, sized by
        /// MaxChannelCount at construction.
        /// </summary>
        CarNoCorrectionRealtimeForm[] _carNoCorrectionForm;
        private IServerConfig _config;
        /// <summary>
        /// Cleared only after a full restart has been invoked without an exception, and checked
        /// after each single-channel restart.
        /// </summary>
        static bool _s_needRestartAllThreads;

        /// <summary>
        /// Waits until the lock is free, then runs the restart synchronously on the UI thread of
        /// the most recently constructed control. Any exception, including one from Invoke, is
        /// logged and leaves the flag unchanged.
        /// </summary>
        public static void RestartAllRecognizeThreads()
        {
            lock (_syncRestart)
            {
                try
                {
                    var restartMethod = new RestartAllRecognizeThreadsHandler(RestartRecognizeInternal);
                    _s_recognizerControl.Invoke(restartMethod);
                    _s_needRestartAllThreads = false;
                }
                catch (Exception e)
                {
                    Log.Add(e);
                }
            }
        }

        /// <summary>
        /// Рестарт одного канала в случае ошибки детектора
        /// </summary>
        /// <param name="channelNo">Номер канала</param>
        public static void RestartRecognizeThread(int channelNo)
        {
            // Zero timeout: if another restart holds the lock, this request is dropped instead of
            // queued.
            if (!System.Threading.Monitor.TryEnter(_syncRestart, 0))
            {
                // Была остановка канала, заблокировался объект синхронизации и рестарт recognize детектора невозможен
                return;
            }
            try
            {
                var restartMethod = new RestartChannelHandler(RestartChannel);
                _s_recognizerControl.Invoke(restartMethod, channelNo);

                // Calling the full restart here takes the lock again on the thread that already
                // holds it, which Monitor allows.
                if (_s_needRestartAllThreads)
                {
                    RestartAllRecognizeThreads();
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(_syncRestart);
            }
        }

        private static void RestartRecognizeInternal()
        {
            Recognizer.BreakAll();

            var result = Recognizer.Start();
            // Any result other than Success is fatal: the error code goes into the message, the
            // critical flag is raised and the application exits.
            if (result == Recognizer.StartErrorCode.Success)
            {
                _s_recognizerControl.CloseAllForm();
                _s_recognizerControl.RestartRecognize();
            } 
            else 
            {
                string strError = string.Format("Ошибка библиотеки распознования. Код ошибки {0}.\r\nРабота программы невозможна", result);
                ApplicationBase.CriticalError = true;
                FormDominationBase.Exit(strError);
            }
        }

        /// <summary>
        /// Closes every channel's correction form, not only this channel's, before restarting
        /// recognition in this channel.
        /// </summary>
        private static void RestartChannel(int channelNo)
        {
            _s_recognizerControl.CloseAllForm();
            _s_recognizerControl.RestartRecognizeInChannel(channelNo);
        }

        /// <summary>
        /// Shared by both restart paths: the full restart waits on it, while the single-channel
        /// restart gives up if it is taken.
        /// </summary>
        static object _syncRestart = new object();
        
        private readonly bool _IamRealtimeServer;
        /// <summary>
        /// Set by each constructor call, so the static restart methods act on the most recently
        /// created control.
        /// </summary>
        static RecognizerControl _s_recognizerControl;

        public RecognizerControl(IImageDispatcher6 imageDisp, ISubscriber subscr)
            : base(imageDisp, subscr)
        {
            _config = ConfigManager.Instance.Current;
            _s_recognizerControl = this;
            _eventEditForm = new Alrelin.Auto.Controls.CarNoCorrection.EventEditForm();
            
            // Later handlers index this array by channel index, so incoming indexes must stay
            // below MaxChannelCount.
            _carNoCorrectionForm = new CarNoCorrectionRealtimeForm[_config.MaxChannelCount];
            for (int idx = 0; idx < _config.MaxChannelCount; idx++)
            {
                _carNoCorrectionForm[idx] = new Alrelin.Auto.Controls.CarNoCorrection.CarNoCorrectionRealtimeForm(idx, this);
                _carNoCorrectionForm[idx].UserCorrection += new EventHandler(RecognizerControl_UserCorrection);
                _carNoCorrectionForm[idx].CorrectionBreak += new EventHandler(RecognizerControl_CorrectionBreak);
            }

            AlertDispather.Instance.AlertChanged += new AlertDispather.AlertChangedHandler(Instance_AlertChanged);
            AlertDispather.Instance.RegCarDetected += new AlertDispather.CarLostMessageHandler(Instance_RegCarDetected);
            _IamRealtimeServer = App.ApplicationType == ApplicationType.RealtimeServer;

            // The realtime server shows corrections in the per-channel forms. Other application
            // types send correction requests to the shared edit form, with its last argument set
            // to true.
            if (_IamRealtimeServer)
            {
                RealtimeCarCorrectionDispatcher.Instance.ShowCorrectNeeded += new RealtimeCarCorrectionDispatcher.ShowCorrectNeededHandler(Instance_ShowCorrectNeeded);
                RealtimeCarCorrectionDispatcher.Instance.CorrectionCloseNeeded += new RealtimeCarCorrectionDispatcher.CorrectionCloseNeededHandler(Instance_CorrectionCloseNeeded);
            }
            else
            {
                RealtimeCarCorrectionDispatcher.Instance.CorrectionNeeded += new RealtimeCarCorrectionDispatcher.CorrectionCloseNeededHandler(Instance_CorrectionNeeded);
            }
            EventEditForm.ShowEventEditForm += new EventHandler(EventEditForm_ShowEventEditForm);
        }

        protected override VideoPanelBase CreateVideoPanel(VideoPanelType type)
        {
            return new MyVideoPanel(type);
        }
       
        /// <summary>
        /// The dialog opens only if it is not already showing and SetChannel accepts the channel.
        /// It is modal and owned by this control.
        /// </summary>
        protected override void OnEditChannelAlert(int channelIndex)
        {
            if (!_eventEditForm.IsActive && _eventEditForm.SetChannel(channelIndex))
            {
                _eventEditForm.ShowDialog(this);
            }
        }

        void Instance_AlertChanged(bool[] alerts)
        {
            // In single-channel layout the one panel takes the alert of the channel it shows; for
            // example, panel 0 showing channel 2 gets alerts[2]. Otherwise panel i gets alerts[i],
            // so the array must not be longer than the panel count.
            if (VideoPanel.VideoPanelType == VideoPanelType.SingleChannel)
            {
                var ch = VideoPanel[0].ChannelIndex;
                VideoPanel[0].Alert = alerts[ch];
            }
            else
            {
                for (int alertIdx = 0; alertIdx < alerts.Length; alertIdx++)
                {
                    VideoPanel[alertIdx].Alert = alerts[alertIdx];
                }
            }
        }

        void Instance_RegCarDetected(ref CarDescription car)
        {
            // When raised off the UI thread, the same handler is posted asynchronously and this
            // call returns; the real work runs on the second call, on the UI thread.
            if (this.InvokeRequired)
            {
                var h = new AlertDispather.CarLostMessageHandler(Instance_RegCarDetected);
                BeginInvoke(h, new object [] {car});
                return;
            }

            // Same call as in Instance_CorrectionNeeded, except that the last argument is false.
            _eventEditForm.SetCorrectionCar(ref car, this, false);
        }

        void Instance_ShowCorrectNeeded(string currentCarNo, int channelIndex)
        {
            // Requests are ignored unless the video panel is in working mode. This check runs on
            // the raising thread, before marshaling.
            if (!VideoPanel.WorkingMode)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                var h = new RealtimeCarCorrectionDispatcher.ShowCorrectNeededHandler(Instance_ShowCorrectNeeded);
                BeginInvoke(h, new object [] {currentCarNo, channelIndex});
                return;
            }

            // Only the form of the given channel is updated, with the recognized number.
            _carNoCorrectionForm[channelIndex].CarNo = currentCarNo;
        }

        void Instance_CorrectionCloseNeeded(ref CarDescription car)
        {
            if (this.InvokeRequired)
            {
                var h = new RealtimeCarCorrectionDispatcher.CorrectionCloseNeededHandler(Instance_CorrectionCloseNeeded);
                BeginInvoke(h, new object [] {car});
                return;
            }

            // The car's own channelIndex selects which form is told that the car is lost.
            _carNoCorrectionForm[car.channelIndex].OnCarLost(ref car);
        }

        void Instance_CorrectionNeeded(ref CarDescription car)
        {
            if (this.InvokeRequired)
            {
                var h = new RealtimeCarCorrectionDispatcher.CorrectionCloseNeededHandler(Instance_CorrectionNeeded);
                BeginInvoke(h, new object [] {car});
                return;
            }
            _eventEditForm.SetCorrectionCar(ref car, this, true);
        }

        /// <summary>
        /// The cast assumes VideoPanel is a MyVideoPanel, as produced by CreateVideoPanel.
        /// </summary>
        public override void FlushDatabase()
        {
            ((MyVideoPanel)this.VideoPanel).FlushDatabase();
        }

        void RecognizerControl_CorrectionBreak(object sender, EventArgs e)
        {
            // The sender is a per-channel form, and its ID is passed to the dispatcher's break
            // handler.
            CarNoCorrectionRealtimeForm carNoCorrectionForm = (CarNoCorrectionRealtimeForm)sender;
            RealtimeCarCorrectionDispatcher.Instance.OnCorrectionBreak(carNoCorrectionForm.ID);
        }

        void RecognizerControl_UserCorrection(object sender, EventArgs e)
        {
            // Forwards the number the user edited, together with the form's ID.
            CarNoCorrectionRealtimeForm carNoCorrectionForm = (CarNoCorrectionRealtimeForm)sender;
            RealtimeCarCorrectionDispatcher.Instance.OnUserCorrection(carNoCorrectionForm.CarNo, carNoCorrectionForm.ID);
        }
     
        /// <summary>
        /// From a non-UI thread the close is only posted, and this call returns before any form is
        /// closed.
        /// </summary>
        public override void CloseAllForm()
        {
            if (this.InvokeRequired)
            {
                var h = new CloseAllFormHandler(CloseAllForm);
                BeginInvoke(h);
                return;
            }

            // Each form is closed through SavingClose, over the full MaxChannelCount range.
            for (int idx = 0; idx < _config.MaxChannelCount; idx++)
            {
                _carNoCorrectionForm[idx].SavingClose();
            }
        }

        /// <summary>
        /// Subscribed to a static event of EventEditForm, so showing the edit form also closes the
        /// per-channel correction forms.
        /// </summary>
        void EventEditForm_ShowEventEditForm(object sender, EventArgs e)
        {
            CloseAllForm();
        }

        /// <summary>
        /// Delegate types used to marshal calls through Invoke and BeginInvoke.
        /// </summary>
        private delegate void CloseAllFormHandler();
        private delegate void RestartAllRecognizeThreadsHandler();
        private delegate void RestartChannelHandler(int channelNo);
    }
}
