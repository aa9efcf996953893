/*
 * Hosts a DominationControl in a Windows Forms window and runs its life cycle. When the control is
 * created, a running (non-designer) instance works through these steps in order: BeforeStart
 * checks the Hasp key and the disk through a subclass-supplied error checker, AuthorizeDomination
 * ensures a user, StartDomination starts the control and wires its managers, and AfterStart opens
 * the channel-selection view. The OK button turns the cells of the current view into channel
 * descriptions and restarts recognition through virtual hooks that subclasses must override.
 * Closing the form runs StopAllThreads, which acts once, and CloseForm marshals to the UI thread.
 * A static field holds the main instance so Exit can shut it down from any thread.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.Common;
using Alrelin.DominationWrapper;
using Alrelin.Extentions.Loging;
using Domination;
using Alrelin.Common.Core;

namespace Alrelin.Common.Controls
{
	public class FormDominationBase : Form, IDisposable
	{
		private Panel panelDomControl;

		private Panel panelDomination;

		private Panel panelButtons;

		private Button buttonOK;

		private Button buttonCancel;

		private Panel panelMain;

		private Panel panelChannelsControl;

		private Label label2;

		private Label labelWarning;

		private Panel additionalChannelPanel;

		private Panel additionalMainPanel;

		protected DominationControl dominationControl;

		protected IDominationControl _idomControl;

		protected IViewManager3 _viewManager;

		protected IServersManager2 _serversManager;

		protected IImageDispatcher6 _imageDispatcher;

		protected ISubscriber _subscriber;

		private VirtualViewManager _myViewManager;

		/// <summary>
		/// Created in BeforeStart and set back to null by StopAllThreads, so a null value means
		/// checking has stopped or never started.
		/// </summary>
		private ErrorCheckerBase _errorChecker;

		/// <summary>
		/// True for a designer-only instance; it suppresses the whole startup sequence and Redraw.
		/// </summary>
		private bool _createdByDesiner_fixBug;

		private User _dominationUser;

		private ChannelDescription[] _channels;

		/// <summary>
		/// Upper bound on Hasp polling attempts in BeforeStart, one second apart, so an absent key
		/// delays startup by roughly ten seconds.
		/// </summary>
		private const int MaxErrorHaspCount = 10;

		/// <summary>
		/// Set by the non-designer constructor and cleared by Exit; volatile so the null test in
		/// Exit sees writes from other threads.
		/// </summary>
		protected static volatile FormDominationBase _instantMainForm;

		/// <summary>
		/// Standard Windows message codes for the query-end-session and end-session notifications
		/// handled in WndProc.
		/// </summary>
		private const int WM_QUERYENDSESSION = 17;

		private const int WM_ENDSESSION = 22;

		/// <summary>
		/// Makes StopAllThreads do its work only once; it is set after all steps finish.
		/// </summary>
		private bool _stopedAlready;

		public User DominationUser
		{
			get
			{
				return _dominationUser;
			}
			set
			{
				_dominationUser = value;
			}
		}

		protected ChannelDescription[] LoadedChannels
		{
			get
			{
				return _channels;
			}
		}

		/// <summary>
		/// TryEnter with a zero timeout means a caller that finds another Exit in progress returns
		/// at once instead of waiting. The finally block clears the instance, so any later call
		/// does nothing.
		/// </summary>
		public static void Exit(string message)
		{
			if (_instantMainForm != null && Monitor.TryEnter(_syncMFInstant, 0))
			{
				try
				{
					// Checked again inside the lock because another thread may have cleared the
					// instance between the first test and TryEnter.
					if (_instantMainForm != null)
					{
						_instantMainForm.StopAllThreads();
						if (message != null)
						{
							Log.AddString(string.Format("Вывод сообщения {0}", message));
							MessageBox.Show(_instantMainForm, message, App.Name, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
						_instantMainForm.CloseForm();
					}
				}
				finally
				{
					_instantMainForm = null;
					Monitor.Exit(_syncMFInstant);
				}
			}
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormDominationBase));
			this.panelDomControl = new System.Windows.Forms.Panel();
			this.panelMain = new System.Windows.Forms.Panel();
			this.panelDomination = new System.Windows.Forms.Panel();
			this.dominationControl = new Domination.DominationControl();
			this.additionalChannelPanel = new System.Windows.Forms.Panel();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.labelWarning = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.panelChannelsControl = new System.Windows.Forms.Panel();
			this.additionalMainPanel = new System.Windows.Forms.Panel();
			this.panelMain.SuspendLayout();
			this.panelDomination.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelDomControl
			// 
			this.panelDomControl.Location = new System.Drawing.Point(0, 1000);
			this.panelDomControl.Name = "panelDomControl";
			this.panelDomControl.Size = new System.Drawing.Size(288, 120);
			this.panelDomControl.TabIndex = 3;
			// 
			// panelMain
			// 
			this.panelMain.Controls.Add(this.panelDomination);
			this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMain.Location = new System.Drawing.Point(0, 0);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(992, 613);
			this.panelMain.TabIndex = 5;
			// 
			// panelDomination
			// 
			this.panelDomination.Controls.Add(this.dominationControl);
			this.panelDomination.Controls.Add(this.additionalChannelPanel);
			this.panelDomination.Controls.Add(this.panelButtons);
			this.panelDomination.Location = new System.Drawing.Point(24, 24);
			this.panelDomination.Name = "panelDomination";
			this.panelDomination.Size = new System.Drawing.Size(856, 320);
			this.panelDomination.TabIndex = 1;
			// 
			// dominationControl
			// 
			this.dominationControl.AutoLogin = false;
			this.dominationControl.BackColor = System.Drawing.SystemColors.Desktop;
			this.dominationControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dominationControl.Location = new System.Drawing.Point(0, 96);
			this.dominationControl.Name = "dominationControl";
			this.dominationControl.Size = new System.Drawing.Size(856, 152);
			this.dominationControl.TabIndex = 0;
			// 
			// additionalChannelPanel
			// 
			this.additionalChannelPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.additionalChannelPanel.Location = new System.Drawing.Point(0, 248);
			this.additionalChannelPanel.Name = "additionalChannelPanel";
			this.additionalChannelPanel.Size = new System.Drawing.Size(856, 72);
			this.additionalChannelPanel.TabIndex = 2;
			this.additionalChannelPanel.Visible = false;
			// 
			// panelButtons
			// 
			this.panelButtons.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelButtons.Controls.Add(this.labelWarning);
			this.panelButtons.Controls.Add(this.label2);
			this.panelButtons.Controls.Add(this.buttonCancel);
			this.panelButtons.Controls.Add(this.buttonOK);
			this.panelButtons.Controls.Add(this.panelChannelsControl);
			this.panelButtons.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelButtons.Location = new System.Drawing.Point(0, 0);
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size(856, 96);
			this.panelButtons.TabIndex = 1;
			this.panelButtons.Visible = false;
			// 
			// labelWarning
			// 
			this.labelWarning.Location = new System.Drawing.Point(440, 16);
			this.labelWarning.Name = "labelWarning";
			this.labelWarning.Size = new System.Drawing.Size(200, 64);
			this.labelWarning.TabIndex = 7;
			this.labelWarning.Text = "Предупреждение: Зафиксированные события, после изменения соответствующего им кана" +
	"ла, будут привязаны к некорректной камере";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(118, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "Выбор каналов";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Enabled = false;
			this.buttonCancel.Location = new System.Drawing.Point(88, 64);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Отмена";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(8, 64);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// panelChannelsControl
			// 
			this.panelChannelsControl.Location = new System.Drawing.Point(176, 0);
			this.panelChannelsControl.Name = "panelChannelsControl";
			this.panelChannelsControl.Size = new System.Drawing.Size(256, 88);
			this.panelChannelsControl.TabIndex = 6;
			// 
			// additionalMainPanel
			// 
			this.additionalMainPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.additionalMainPanel.Location = new System.Drawing.Point(0, 613);
			this.additionalMainPanel.Name = "additionalMainPanel";
			this.additionalMainPanel.Size = new System.Drawing.Size(992, 96);
			this.additionalMainPanel.TabIndex = 6;
			this.additionalMainPanel.Visible = false;
			// 
			// FormDominationBase
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(992, 709);
			this.Controls.Add(this.panelMain);
			this.Controls.Add(this.additionalMainPanel);
			this.Controls.Add(this.panelDomControl);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "FormDominationBase";
			this.Text = "Domination АВТО Сервер";
			this.panelMain.ResumeLayout(false);
			this.panelDomination.ResumeLayout(false);
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		[Obsolete("Метод только для дезайнера форм, которому необходим этот конструктор. Необходимо вызывать метод FormDominationBase(false)", false)]
		public FormDominationBase() : this(true)
		{
		}

		public FormDominationBase(bool IamCreatedByDesiner)
		{
			InitializeComponent();
			_createdByDesiner_fixBug = IamCreatedByDesiner;
			if (!IamCreatedByDesiner)
				_instantMainForm = this;
		}

		protected override void OnCreateControl()
		{
			// A start that failed closed (disposed) the form inside this call; Mono's CreateControl then calls it
			// once more on the disposed form, whose menu is gone.
			if (IsDisposed)
				return;
			base.OnCreateControl();
			if (!_createdByDesiner_fixBug)
			{
				// The && operator runs authorization only when the checks pass. AfterStart runs
				// only after StartDomination, because it needs the virtual view manager created
				// there.
				if (BeforeStart() && AuthorizeDomination())
				{
					StartDomination();
					AfterStart();
				}
				else CloseForm();
			}
		}

		/// <summary>
		/// If the key reports an error, a wait form is shown while the check is polled. For
		/// example, with a missing key errorCount goes from 1 to 10 with a one-second sleep each
		/// time and breaks at 11. DoEvents keeps the wait form responsive during the sleeps.
		/// </summary>
		protected virtual bool BeforeStart()
		{
			_errorChecker = GetErrorChecker();
			var error = _errorChecker.GetHaspError();
			if (error != null)
			{
				using (var haspCheckForm = new HaspCheckForm())
				{
					haspCheckForm.Show();
					try
					{
						int errorCount = 0;
						do
						{
							errorCount++;
							if (errorCount > MaxErrorHaspCount)
								break;

							System.Threading.Thread.Sleep(1000);
							System.Windows.Forms.Application.DoEvents();
							error = _errorChecker.GetHaspError();
						} while (error != null);
					}
					finally
					{
						haspCheckForm.Close();
					}
				}
			}
			// The error can still be set here when polling ran out of attempts.
			if (error != null)
			{
				MessageBox.Show("Работа программы невозможна. Ошибка при обращении к ключу Hasp.\n" + error, App.Name, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				CloseForm();
				return false;
			}
			if (!_errorChecker.CheckDisk())
			{
				CloseForm();
				return false;
			}
			// Handlers are attached only after the startup checks pass; ongoing checking starts
			// after that.
			_errorChecker.HaspError += _errorChecker_HaspError;
			_errorChecker.DiskError += _errorChecker_DiskError;

			this._errorChecker.Start();
			return true;
		}

		/// <summary>
		/// Shows the login dialog only when no user was supplied beforehand, and fails if the user
		/// is still empty afterwards.
		/// </summary>
		protected virtual bool AuthorizeDomination()
		{
			if (_dominationUser.IsEmpty && !ShowAuthorizationOnDominationServers())
				return false;
			return true;
		}

		/// <summary>
		/// The event handlers are attached before start is called. IsRealtime is read here, and the
		/// base getter throws, so subclasses must override it.
		/// </summary>
		protected virtual void StartDomination()
		{
			_idomControl = dominationControl;
			((IDominationControl2)_idomControl).impersonateSettings(App.Name);
			dominationControl.ServerStateChanged += DominationControlOnServerStateChanged;
			dominationControl.StartServiceThreads += dominationControl_StartServiceThreads;
			_idomControl.start(_dominationUser.name, _dominationUser.password);
			_idomControl.ToolBar.Visible = false;
			_idomControl.ObjectInspector.Visible = true;
			((IObjectInspector2)_idomControl.ObjectInspector).PropertyGridVisible = false;

			_viewManager = (IViewManager3)_idomControl.ViewManager;
			_serversManager = (IServersManager2)_idomControl.ServersManager;
			_myViewManager = new VirtualViewManager(dominationControl, IsRealtime);
			_subscriber = new Subscriber(dominationControl, IsRealtime);
			_imageDispatcher = (IImageDispatcher6)_idomControl.ImageDispatcher;
			Codec.SetImageDispather(_imageDispatcher);
		}

		private void DominationControlOnServerStateChanged(Domination.ServerState server, ServerAction action)
		{
		}

		/// <summary>
		/// Preselected channels are loaded only if they are non-null and pass
		/// ChannelDescription.Check. This path skips the OnLoadChannels hook and does not start
		/// recognition.
		/// </summary>
		protected virtual void AfterStart()
		{
			OpenVirtualView();
			var selectedChannels = GetSelectedChannels();
			if (selectedChannels != null && ChannelDescription.Check(selectedChannels))
				LoadChannelInternal(selectedChannels);
		}

		/// <summary>
		/// Subclasses must override this; BeforeStart calls it first, so the base version aborts
		/// startup with an exception.
		/// </summary>
		protected virtual ErrorCheckerBase GetErrorChecker()
		{
			throw new Exception("not implemented");
		}

		protected virtual bool IsRealtime
		{
			get { throw new Exception("IsRealtime not implemented yet"); }
		}

		protected virtual ChannelDescription[] GetSelectedChannels()
		{
			return null;
		}

		/// <summary>
		/// A cancelled dialog leaves the previous user unchanged, so the result reflects whatever
		/// user is now set.
		/// </summary>
		private bool ShowAuthorizationOnDominationServers()
		{
			using (FormAuthorisation fa = new FormAuthorisation())
			{
				if (fa.ShowDialog(this) == DialogResult.OK)
					_dominationUser = fa.User;
			}
			return !_dominationUser.IsEmpty;
		}

		protected override void WndProc(ref Message m)
		{
			// Pending messages are pumped before the form closes. The message is then still passed
			// on to the base handler.
			if (m.Msg == WM_QUERYENDSESSION || m.Msg == WM_ENDSESSION)
			{
				System.Windows.Forms.Application.DoEvents();
				CloseForm();
			}

			base.WndProc(ref m);
		}

		/// <summary>
		/// Threads are stopped before the base class raises the Closing event to subscribers.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (e.Cancel)
				return;
			StopAllThreads();
			base.OnClosing(e);
		}

		/// <summary>
		/// Stops the error checker, then the subclass hook, then the control. An
		/// ObjectDisposedException from stop is logged and swallowed so the shutdown still
		/// completes.
		/// </summary>
		protected void StopAllThreads()
		{
			if (this._stopedAlready) return;
			if (_errorChecker != null)
			{
				_errorChecker.Stop();
				_errorChecker = null;
			}
			OnStopAllThreadsBase();
			if (_idomControl != null)
			{
				try
				{
					_idomControl.stop();
				}
				catch (ObjectDisposedException ex)
				{
					Log.AddLog(ex);
				}
				_idomControl = null;
			}
			_stopedAlready = true;
		}

		protected virtual void OnStopAllThreadsBase() { }

		/// <summary>
		/// Calls from other threads are re-run synchronously on the UI thread through Invoke. The
		/// hooks bracket Close, which in turn triggers OnClosing and StopAllThreads.
		/// </summary>
		public void CloseForm()
		{
			if (this.InvokeRequired)
			{
				CloseFormHandler handler = CloseForm;
				this.Invoke(handler);
			}
			else
			{
				this.BeforeCloseFormBase();
				this.Close();
				this.OnCloseFormBase();

			}
		}

		protected virtual void BeforeCloseFormBase() { }
		protected virtual void OnCloseFormBase() { }

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			Redraw();
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Redraw();
		}

		protected virtual void OnRedraw()
		{
			if (_idomControl != null)
			{
				_idomControl.onMove();
			}
		}

		/// <summary>
		/// Forwards move and resize to the control's onMove, but only for a running instance whose
		/// handle has been created.
		/// </summary>
		protected void Redraw()
		{
			if (!_createdByDesiner_fixBug && Created)
			{
				OnRedraw();
			}

		}

		/// <summary>
		/// Off-screen position used to hide the selection panel without removing or disposing it.
		/// </summary>
		private static readonly System.Drawing.Point _c_inaccessibleDominationPanelLocation = new System.Drawing.Point(10000, 10000);

		protected void OpenVirtualView()
		{
			// A location of Point.Empty marks the view as already open. The designer places the
			// panel at (24,24), so the first call always opens it.
			if (panelDomination.Location == System.Drawing.Point.Empty)
				return;

			panelDomination.Location = Point.Empty;
			panelDomination.Dock = DockStyle.Fill;
			dominationControl.ObjectInspector.Visible = true;

			OnOpenVirtualViewBase();
		}

		/// <summary>
		/// Hides the view by undocking the panel and moving it off-screen; OnChannelChoose then
		/// reads false.
		/// </summary>
		protected void CloseVirtualView()
		{
			panelDomination.Dock = DockStyle.None;
			panelDomination.Location = _c_inaccessibleDominationPanelLocation;

			OnCloseVirtualViewBase();
		}

		protected virtual void OnOpenVirtualViewBase() { }
		protected virtual void OnCloseVirtualViewBase() { }

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			CloseVirtualView();
		}

		/// <summary>
		/// BeginInvoke posts the handler to the UI thread without blocking the checker's thread.
		/// Threads are stopped before the message box so no further errors arrive while it is
		/// shown.
		/// </summary>
		private void _errorChecker_HaspError(string message)
		{
			if (InvokeRequired)
			{
				ErrorCheckerBase.ErrorHandler eh = _errorChecker_HaspError;
				BeginInvoke(eh, message);
			}
			else
			{
				StopAllThreads();
				MessageBox.Show("Работа сервера распознавания невозможна.\n" + message, "Ошибка при обращении к ключу Hasp", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				CloseForm();
			}
		}

		private void _errorChecker_DiskError(string message)
		{
			if (InvokeRequired)
			{
				ErrorCheckerBase.ErrorHandler eh = _errorChecker_DiskError;
				BeginInvoke(eh, message);
			}
			else
			{
				CloseForm();
			}
		}

		protected bool OnChannelChoose
		{
			get
			{
				// True while the selection view is open, because OpenVirtualView is what puts the
				// panel at the origin.
				return panelDomination.Location == System.Drawing.Point.Empty;
			}
		}

		private void dominationControl_StartServiceThreads()
		{
			((ServerManagerBase)_myViewManager).Resubscribe();
			OnStartServiceThreadsBase();
		}

		protected void Resubscribe()
		{
			((ServerManagerBase)_myViewManager).Resubscribe();
		}

		protected virtual void OnStartServiceThreadsBase() { }

		/// <summary>
		/// The buttons panel starts hidden, so adding the first control also reveals it.
		/// </summary>
		protected void SetControlToChannelsControl(UserControl control)
		{
			ChannelsControls.Add(control);
			panelButtons.Visible = true;
		}

		protected Control.ControlCollection MainPanelControls
		{
			get { return this.panelMain.Controls; }
		}
		protected Control.ControlCollection ChannelsControls
		{
			get
			{
				return this.panelChannelsControl.Controls;
			}
		}

		protected Panel AdditionalChannelPanel
		{
			get
			{
				return this.additionalChannelPanel;
			}
		}
		protected Panel AdditionalMainPanel
		{
			get
			{
				return this.additionalMainPanel;
			}
		}

		protected void ButtonsEnabled(bool OK, bool cancel)
		{
			this.buttonOK.Enabled = OK;
			this.buttonCancel.Enabled = cancel;
		}
		protected bool ButtonsVisible
		{
			get
			{
				return this.buttonOK.Visible || this.buttonCancel.Visible;
			}
			set
			{
				this.buttonOK.Visible = value;
				this.buttonCancel.Visible = value;
			}
		}

		protected IPlayer GetPlayer()
		{
			IPlayController4 ppe = (IPlayController4)dominationControl.PlayController;
			return new Player(_subscriber, ppe);
		}

		/// <summary>
		/// Counts the cells in one pass, resets the enumerator and fills the array in a second
		/// pass. A cell without a source has -1. For example, sources 3,-1,5,-1 give bits 1,0,1,0.
		/// </summary>
		protected BitArray GetChoosenChannels()
		{
			int ii = 0;
			var ie = _viewManager.CurrentView.Cells;
			while (ie.MoveNext()) ii++;
			bool[] rrr = new bool[ii];
			ii = 0;
			ie.Reset();
			while (ie.MoveNext())
			{
				ICell cc = (ICell)ie.Current;
				rrr[ii] = cc.VideoSource != -1;
				ii++;
			}
			return new BitArray(rrr);
		}

		/// <summary>
		/// Builds one description per cell, using the cell's position as the index. Empty cells get
		/// a null ip, port 0 and camera -999; for example, cells with sources 7 and -1 give camera
		/// ids 7 and -999 at indexes 0 and 1.
		/// </summary>
		protected virtual ChannelDescription[] GetChannels()
		{
			int ii = 0;
			var ie = _viewManager.CurrentView.Cells;
			while (ie.MoveNext()) ii++;
			ChannelDescription[] result = new ChannelDescription[ii];
			int index = 0;
			ie.Reset();
			while (ie.MoveNext())
			{
				ICell cc = (ICell)ie.Current;
				string ip;
				ushort port;
				int cameraId;
				if (cc.VideoSource != -1)
				{
					ip = cc.Host.ip;
					port = cc.Host.port;
					cameraId = cc.VideoSource;
				}
				else
				{
					ip = null;
					port = 0;
					cameraId = -999;
				}
				result[index] = new ChannelDescription(ip, port, index, (string)null, cameraId);
				index++;
			}
			return result;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Every cell is un-zoomed before recognition restarts.
			var ie = _viewManager.CurrentView.Cells;
			while (ie.MoveNext())
			{
				ICell2 cc = (ICell2)ie.Current;
				cc.Zoomed = false;
			}
			TryToStartRecognize();
		}

		/// <summary>
		/// The order is stop, load channels, hide the view, then start. A null array returns false
		/// and leaves the running process untouched.
		/// </summary>
		protected virtual bool StartRecognize(ChannelDescription[] h)
		{
			if (h != null)
			{
				StopRecognizeProcess();
				LoadChannels(h);
				CloseVirtualView();
				StartRecognizeProcess(h, IsRealtime);
				return true;
			}
			return false;
		}

		protected virtual void StartRecognizeProcess(ChannelDescription[] h, bool realtime)
		{
			throw new Exception("StartRecognizeProcess not implemented yet");
		}

		protected virtual void StopRecognizeProcess()
		{
			throw new Exception("StopRecognizeProcess not implemented yet");
		}

		protected bool TryToStartRecognize()
		{
			var cd = GetChannels();
			return StartRecognize(cd);
		}

		/// <summary>
		/// Stores the array returned by LoadedChannels and pushes the sources into the virtual view
		/// manager, without raising OnLoadChannels.
		/// </summary>
		private void LoadChannelInternal(ChannelDescription[] ch)
		{
			_channels = ch;
			_myViewManager.SetSources(ch);

		}

		private void LoadChannels(ChannelDescription[] ch)
		{
			LoadChannelInternal(ch);
			OnLoadChannels(ch);
		}

		protected virtual void OnLoadChannels(ChannelDescription[] ch) { }

		/// <summary>
		/// Rejects a null array or any null entry before touching the view. It then switches the
		/// virtual view and loads the channels through the hook-raising path.
		/// </summary>
		protected void SetNewView(ChannelDescription[] h, bool realtime)
		{
			if (h == null)
				throw new Exception("Каналы не заданы");
			for (int iii = 0; iii < h.Length; iii++)
			{
				if (h[iii] == null)
					throw new Exception("Один из каналов не задан");
			}
			_myViewManager.SetNewView(realtime);
			LoadChannels(h);
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Clears the icon when disposing and sets the flag, so repeated calls return at once.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed) return;
			if (disposing)
			{
				this.Icon = null;
			}

			disposed = true;
		}

		#endregion
		private delegate void CloseFormHandler();
		/// <summary>
		/// Lock object that Exit takes with a zero timeout so only one shutdown runs at a time.
		/// </summary>
		private static object _syncMFInstant = new object();

		private bool disposed = false;
	}
}
