/*
 * A WinForms dialog that shows WPF views inside an element host and switches between a server
 * manager view, a server search view and an add/edit view. The constructor stores the
 * configuration, the server lookup function and the log system, builds the manager view model,
 * subscribes to its found, edited and added events, and then shows the manager view. Each event
 * handler puts a fresh view model and view into the host, and wires that view model's close event
 * to the close button handler. Closing a search or add/edit view returns to the manager view, and
 * closing the manager view closes the dialog.
 */
namespace DominationAnalytics.AnalyticsServer
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Media;
    using CommonControls.Dialogs;
    using DominationAnalytics.Utils;
    using GongSolutions.Wpf.DragDrop;
    using NetVideo.Analytics.SDK;
    using vi;

    public class AnalyticsServersDialog : ДиалогBase
    {
        #region Private Fields

        /// <summary>
        /// Lookup function that is given both to the manager view model and to every search view
        /// model this dialog creates.
        /// </summary>
        private readonly Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> _getServerFunc;
        private readonly IConfiguration _config;
        ILogSystem _logSystem;
        private System.Windows.Forms.Button _buttonЗакрыть;
        private System.Windows.Forms.Integration.ElementHost _elementHost;

        protected System.ComponentModel.Container components;

        #endregion Private Fields

        #region Properities

        private ViewModels.AnalyticsServersManagerVm AnalyticsServersManagerVm { get; }

        #endregion Properities

        #region Constructor

        public AnalyticsServersDialog(IConfiguration config, Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>> getServerFunc, ILogSystem logSystem)
        {
            _logSystem = logSystem;

            _getServerFunc = getServerFunc;

            _config = config;

            // Must run before ShowCreateServersAnalytics, because _elementHost is created here and
            // would otherwise be null when the view is assigned to it.
            InitializeComponent();

            AnalyticsServersManagerVm = new ViewModels.AnalyticsServersManagerVm(config, getServerFunc);

            AnalyticsServersManagerVm.ServerFoundEvent += ServModelServerFoundEvent;
            AnalyticsServersManagerVm.ServerEditedEvent += ServModelServerEditedEvent;
            AnalyticsServersManagerVm.ServerAddedEvent += ServModelServerAddedEvent;

            ShowCreateServersAnalytics();
        }

        #endregion Constructor

        private void ServModelServerAddedEvent(object sender, EventArgs e)
        {
            ShowAddServers();
        }

        private void ServModelServerFoundEvent(object sender, EventArgs e)
        {
            ShowFindServers();
        }

        private void ServModelServerEditedEvent(object sender, EventArgs e)
        {
            // Reads SelectedServer when the event fires, so the edit view gets whatever server the
            // manager has selected at that moment.
            ShowEditServer(AnalyticsServersManagerVm.SelectedServer);
        }

        private void ShowCreateServersAnalytics()
        {
            // A new view is created each time, but it always binds to the same manager view model,
            // so that view model's state is kept after returning from a sub-view.
            var view = new View.AnalyticsServersManagerView { DataContext = AnalyticsServersManagerVm };
            _elementHost.Child = view;
        }

        private void ShowAddServers()
        {
            // Passes null where ShowEditServer passes the selected server, so one view type serves
            // both adding and editing.
            var viewModel = new ViewModels.AddAnalyticsServersVm(_config, null, _logSystem);
            // Routing the view model's close event to the close button handler makes it return to
            // the manager view in the same way as a button click.
            viewModel.CloseViewModelEvent += button_Закрыть_Click;
            var view = new AddAnalyticsServerView { DataContext = viewModel };
            _elementHost.Child = view;
        }

        private void ShowFindServers()
        {
            var viewModel = new ViewModels.FindAnalyticsServerVm(_config, _getServerFunc, _logSystem);
            viewModel.CloseViewModelEvent += button_Закрыть_Click;
            var view = new View.FindAnalyticsServerView { DataContext = viewModel };
            _elementHost.Child = view;
        }

        private void ShowEditServer(AnalyticsServerVm server)
        {
            var viewModel = new ViewModels.AddAnalyticsServersVm(_config, server, _logSystem);

            viewModel.CloseViewModelEvent += button_Закрыть_Click;
            var view = new AddAnalyticsServerView { DataContext = viewModel };
            _elementHost.Child = view;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The button is added before the docked host, so it is in front in z-order and stays
        /// visible at the top-right corner over the hosted view.
        /// </summary>
        private void InitializeComponent()
        {
            this._buttonЗакрыть = new System.Windows.Forms.Button();
            this._elementHost = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            //
            // _buttonЗакрыть
            //
            this._buttonЗакрыть.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._buttonЗакрыть.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._buttonЗакрыть.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this._buttonЗакрыть.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._buttonЗакрыть.Location = new System.Drawing.Point(464, 2);
            this._buttonЗакрыть.Name = "_buttonЗакрыть";
            this._buttonЗакрыть.Size = new System.Drawing.Size(20, 20);
            this._buttonЗакрыть.TabIndex = 5;
            this._buttonЗакрыть.Click += new System.EventHandler(this.button_Закрыть_Click);
            this._buttonЗакрыть.Image = (System.Drawing.Image)Properties.Resources.Close;

            //
            // _elementHost
            //
            this._elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this._elementHost.Location = new System.Drawing.Point(0, 0);
            this._elementHost.Name = "_elementHost";
            this._elementHost.Size = new System.Drawing.Size(485, 314);
            this._elementHost.TabIndex = 7;
            this._elementHost.Text = "elementHost";
            this._elementHost.Child = null;
            //
            // AnalyticsServersDialog
            //
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this._buttonЗакрыть);
            this.Controls.Add(this._elementHost);
            this.Name = "AnalyticsServersDialog";
            this.Size = new System.Drawing.Size(485, 314);
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        private void button_Закрыть_Click(object sender, EventArgs e)
        {
            // Closing works in two levels: from a search or add/edit view it only goes back to the
            // manager view, and from the manager view it closes the dialog.
            if (_elementHost.Child is View.FindAnalyticsServerView || _elementHost.Child is AddAnalyticsServerView)
            {
                ShowCreateServersAnalytics();
                return;
            }

            // Unsubscribes before closing so the manager view model no longer holds handlers that
            // point back to this dialog.
            AnalyticsServersManagerVm.ServerFoundEvent -= ServModelServerFoundEvent;
            AnalyticsServersManagerVm.ServerEditedEvent -= ServModelServerEditedEvent;
            AnalyticsServersManagerVm.ServerAddedEvent -= ServModelServerAddedEvent;

            Закрыть();
        }
    }
}
