/*
 * Main window of the client: the Domination video control fills the left side, and a right-hand
 * panel shows the chosen car's snapshots, the event list and an archive or realtime tab. Start,
 * run from OnCreateControl, builds AutoClientLogic and subscribes to its events; most handlers may
 * be raised off the UI thread and re-post themselves with BeginInvoke, while SetNewImages instead
 * locks and sets properties thread-safely. A connection state from the logic reaches
 * _logic_ConnectingStateChanged, which calls SetMode to show or hide panels, tabs and rights, then
 * prompts the user. _modeState, _prevConnectingState and _inClient are shared by these steps, and
 * settings actions first pass ShowAuthDialog.
 */
using System;
using Alrelin.Auto.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Installation;
using Alrelin.AppFramework.Utils;
using Alrelin.AppFramework.WinApi;
using Alrelin.AutoClient.Options.Config;
using Alrelin.BL;
using Alrelin.BL.BaseControls;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Channels;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.Exeptions;
using Alrelin.DominationWrapper;
using Mirivio.Extentions.Configuration.Implimentation;
using Domination;
using Mirivio.Extentions.Configuration;


namespace Alrelin.AutoClient.Controls
{
    /// <summary>
    /// Only one main window is expected: the constructor stores itself in _s_instance so that the
    /// static ExitApplication can reach it from anywhere.
    /// </summary>
    internal class FormMain : Form
    {
        #region variables

        private System.ComponentModel.IContainer components;
        private DominationControl dominationControl1;
        private Panel panelDomControl;
        private MainMenu mainMenu;
        private MenuItem menuItem1;
        /// <summary>
        /// Placeholder picture shown when a description has no image. It stays null until Start
        /// loads it, so the SetNewImages call made from the constructor leaves both boxes empty.
        /// </summary>
        private Bitmap _nonePicBitmap;
        private Panel panelData;
        private Splitter splitter2;
        private MenuItem menuItem5;
        private PictureBox pictureBoxCarNumber;
        private PictureBox pictureBoxCar;
        private MenuItem menuItem4;
        private Panel panel1;
        private Button buttonCarByMask;
        private Button buttonPlayBack;
        private Button buttonPlay;
        private Button button1;
        private Panel panel;
        private ImageList imageListCarState;
        private ImageList imageListButtons;
        private RealtimeViewsControl _realtimeViewsControl;
        private AutoClientLogic _logic;
        private MenuItem menuItemConnect;

        /// <summary>
        /// Last state recorded by _logic_ConnectingStateChanged (not updated on a reset). It
        /// decides whether a lost connection gets the timeout prompt and whether the settings form
        /// is told a connection existed.
        /// </summary>
        private ConnectingState _prevConnectingState;
        private ClientConfig _clientConfig;
        private IServerConfig _serverConfig;

        /// <summary>
        /// Volatile because ExitApplication reads it without a lock before TryEnter, possibly from
        /// a thread other than the UI thread.
        /// </summary>
        private static volatile FormMain _s_instance;
        /// <summary>
        /// Guards the shutdown in ExitApplication only; it is never held for long because TryEnter
        /// is called with zero timeout.
        /// </summary>
        private static object _syncMFInstance = new object();

        private TabControl tabControl1;
        private TabPage tabPageRT;
        private Panel panelListView;

        /// <summary>
        /// Last player state reported by DominationHelper_PlayerChangeState. The play buttons
        /// compare against it to choose between starting a direction and stopping.
        /// </summary>
        private PlayMode _myState = PlayMode.Stop;
        private Button buttonFrameBack;
        private Button buttonFrameForvard;
        private MenuItem menuItemBlock;
        /// <summary>
        /// True only while a Reconnect started by Start or the reconnect menu item is running, so
        /// it affects only state events handled before that call returns.
        /// </summary>
        private bool _myConnect;
        private MenuItem menuItemArchive;
        private bool _onLoad;
        private Panel panelPics;
        /// <summary>
        /// While true, tabControl1_SelectedIndexChanged returns at once; SetMode sets it around its
        /// own tab selection.
        /// </summary>
        private bool _myndexChanged;
        private Label labelListSize;
        private SaveFileDialog saveFileDialog;
        /// <summary>
        /// True for the whole of Start, including when it ends with an exception, so the resize
        /// handlers skip layout until Start applies it at the end.
        /// </summary>
        private bool _onStart;
        private MenuItem menuItemRealTime;
        private MenuItem menuItemClientEn;

        private const string TEXT_NONE_BMP_NAME = "nonePic.bmp";
        private bool _playButtonsEnabled = true;

        private Button buttonSaveAs;
        private MenuItem menuItem2;
        private MenuItem menuItem3;
        private MenuItem menuItem6;
        private MenuItem menuItem7;
        private MenuItem menuItem8;
        private MenuItem menuItem9;
        private MenuItem menuItem10;
        private Button button2;
        private Button button3;
        private Label labelCarInfo;
        private Label labelTime;
        private Label labelDate;
        private MenuItem menuItemScr;
        private MenuItem menuItemConnConf;
        private MenuItem menuItemShowOnAlert;
        private MenuItem menuItemTopMost;
        private MenuItem menuItemLegend;
        private TabPage tabPageArch;

        /// <summary>
        /// Serializes SetNewImages, which is called both from logic events and from the UI thread.
        /// </summary>
        private object _locker = new object();
        /// <summary>
        /// Description currently on screen; while it is set, this form holds exactly one AddRef on
        /// it.
        /// </summary>
        private Alrelin.BL.BD.CarDescription _loadedDescription;
        private MenuItem menuItemRemoteReg;
       
        private const int _minDomCtrlWidth = 300;
        /// <summary>
        /// State last applied by SetMode. It is stored before anything else so that
        /// ApplyUserRights, called from SetMode, sees the new value.
        /// </summary>
        private ConnectingState _modeState;

        
        #endregion

        #region construct

        public FormMain()
        {
            InitializeComponent();
            dominationControl1.УправляемаяФорма = this;

            pictureBoxCar.BackColor = Alrelin.AppFramework.BaseControls.DefaultColor.Value;
            pictureBoxCarNumber.BackColor = Alrelin.AppFramework.BaseControls.DefaultColor.Value;

            _clientConfig = DCRClientOptions.Instance.Options;            

            // Makes menuItemBlock_Click ignore events while the checked state is restored from the
            // registry.
            _onLoad = true;
            // Server configuration read once here; Start takes the splash image from it.
            _serverConfig = ConfigManager.Instance.Current;
            try
            {


                menuItemBlock.Checked = Registry.Client.CryptedPassword != null;
                menuItemShowOnAlert.Checked = _clientConfig.ShowOnAlert;
                // Starts in NoConfig until Start runs the first reconnect; _logic is still null
                // here, which SetMode and ApplyUserRights allow for.
                SetMode(ConnectingState.notConnected);

            }
            finally
            {
                // Cleared in finally so the block menu item works again even if reading the
                // registry throws.
                _onLoad = false;
            }
            // Shows the current clock time until the player starts reporting archive time through
            // DominationHelper_TimeChanged.
            ShowTime(DateTime.Now);
            // Assigned last, so an ExitApplication call made while the constructor is still
            // running finds null and does nothing.
            _s_instance = this;

        }

        #endregion


        /// <summary>
        /// Stops the logic, optionally reports the message and closes the main form. TryEnter with
        /// zero timeout makes a concurrent or repeated call return at once instead of waiting, and
        /// the instance is cleared so the shutdown happens at most once.
        /// </summary>
        public static void ExitApplication(string message) 
        {
            if (_s_instance != null) 
            {
                if (System.Threading.Monitor.TryEnter(_syncMFInstance, 0)) 
                {
                    try 
                    {
                        // Checked again under the lock; another caller may have cleared it between
                        // the first check and TryEnter.
                        if (_s_instance != null) 
                        {
                            // An error raised while Start builds the logic closes the form before there is one.
                            if (_s_instance._logic != null)
                                _s_instance._logic.FullStop();
                            if (message != null) 
                            {
                                // The form is the owner of the box, so the message appears over
                                // the main window before it closes.
                                MessageBox.Show(_s_instance, message, App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            // Close raises the closing handlers: OnClosing saves the form
                            // parameters and FormMain_Closing calls FullStop on the same logic
                            // again.
                            _s_instance.Close();
                            // Cleared after Close so every later caller stops at the first null
                            // check.
                            _s_instance = null;
                        }
                    }
                    finally 
                    {
                        System.Threading.Monitor.Exit(_syncMFInstance);
                    }
                }
            }
        }

        /// <summary>
        /// Designer-style layout. Handler names do not match their controls: buttonSaveAs uses
        /// button2_Click, the hidden test buttons button2 and button3 use button2_Click_1 and
        /// button3_Click, menuItemClientEn uses menuItem3_Click and menuItem3 uses
        /// menuItem3_Click_1. Likewise menuItemConnConf uses menuItem6_Click and menuItemScr uses
        /// menuItem11_Click. panelPics starts hidden, and SetMode shows it only in serverConnected.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
            this.panelDomControl = new System.Windows.Forms.Panel();
            this.panel = new System.Windows.Forms.Panel();
            this.dominationControl1 = new Domination.DominationControl();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.panelData = new System.Windows.Forms.Panel();
            this.panelListView = new System.Windows.Forms.Panel();
            this.panelPics = new System.Windows.Forms.Panel();
            this.labelCarInfo = new System.Windows.Forms.Label();
            this.labelListSize = new System.Windows.Forms.Label();
            this.pictureBoxCar = new System.Windows.Forms.PictureBox();
            this.pictureBoxCarNumber = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageArch = new System.Windows.Forms.TabPage();
            this.buttonFrameBack = new System.Windows.Forms.Button();
            this.buttonFrameForvard = new System.Windows.Forms.Button();
            this.buttonPlayBack = new System.Windows.Forms.Button();
            this.buttonPlay = new System.Windows.Forms.Button();
            this.labelDate = new System.Windows.Forms.Label();
            this.labelTime = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.buttonCarByMask = new System.Windows.Forms.Button();
            this.buttonSaveAs = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.tabPageRT = new System.Windows.Forms.TabPage();
            this.imageListCarState = new System.Windows.Forms.ImageList(this.components);
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemClientEn = new System.Windows.Forms.MenuItem();
            this.menuItemConnConf = new System.Windows.Forms.MenuItem();
            this.menuItemArchive = new System.Windows.Forms.MenuItem();
            this.menuItemRealTime = new System.Windows.Forms.MenuItem();
            this.menuItemScr = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItemConnect = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItemRemoteReg = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItemShowOnAlert = new System.Windows.Forms.MenuItem();
            this.menuItemTopMost = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItemBlock = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItemLegend = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.imageListButtons = new System.Windows.Forms.ImageList(this.components);
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.panelDomControl.SuspendLayout();
            this.panel.SuspendLayout();
            this.panelData.SuspendLayout();
            this.panelPics.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageArch.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDomControl
            // 
            this.panelDomControl.Controls.Add(this.panel);
            this.panelDomControl.Controls.Add(this.splitter2);
            this.panelDomControl.Controls.Add(this.panelData);
            this.panelDomControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDomControl.Location = new System.Drawing.Point(0, 0);
            this.panelDomControl.Name = "panelDomControl";
            this.panelDomControl.Size = new System.Drawing.Size(816, 545);
            this.panelDomControl.TabIndex = 17;
            // 
            // panel
            // 
            this.panel.Controls.Add(this.dominationControl1);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(429, 545);
            this.panel.TabIndex = 10;
            // 
            // dominationControl1
            // 
            this.dominationControl1.AutoLogin = false;
            this.dominationControl1.AutoSearch = false;
            this.dominationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dominationControl1.Location = new System.Drawing.Point(0, 0);
            this.dominationControl1.Name = "dominationControl1";
            this.dominationControl1.Size = new System.Drawing.Size(429, 545);
            this.dominationControl1.TabIndex = 0;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter2.Location = new System.Drawing.Point(429, 0);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(3, 545);
            this.splitter2.TabIndex = 9;
            this.splitter2.TabStop = false;
            // 
            // panelData
            // 
            this.panelData.Controls.Add(this.panelListView);
            this.panelData.Controls.Add(this.panelPics);
            this.panelData.Controls.Add(this.panel1);
            this.panelData.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelData.Location = new System.Drawing.Point(432, 0);
            this.panelData.Name = "panelData";
            this.panelData.Size = new System.Drawing.Size(384, 545);
            this.panelData.TabIndex = 7;
            this.panelData.Resize += new System.EventHandler(this.panelData_Resize);
            // 
            // panelListView
            // 
            this.panelListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelListView.Location = new System.Drawing.Point(0, 264);
            this.panelListView.Name = "panelListView";
            this.panelListView.Size = new System.Drawing.Size(384, 161);
            this.panelListView.TabIndex = 21;
            // 
            // panelPics
            // 
            this.panelPics.Controls.Add(this.labelCarInfo);
            this.panelPics.Controls.Add(this.labelListSize);
            this.panelPics.Controls.Add(this.pictureBoxCar);
            this.panelPics.Controls.Add(this.pictureBoxCarNumber);
            this.panelPics.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPics.Location = new System.Drawing.Point(0, 0);
            this.panelPics.Name = "panelPics";
            this.panelPics.Size = new System.Drawing.Size(384, 264);
            this.panelPics.TabIndex = 22;
            this.panelPics.Visible = false;
            this.panelPics.Resize += new System.EventHandler(this.panelPics_Resize);
            // 
            // labelCarInfo
            // 
            this.labelCarInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelCarInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelCarInfo.Location = new System.Drawing.Point(0, 224);
            this.labelCarInfo.Name = "labelCarInfo";
            this.labelCarInfo.Size = new System.Drawing.Size(384, 20);
            this.labelCarInfo.TabIndex = 3;
            // 
            // labelListSize
            // 
            this.labelListSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelListSize.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelListSize.Location = new System.Drawing.Point(0, 244);
            this.labelListSize.Name = "labelListSize";
            this.labelListSize.Size = new System.Drawing.Size(384, 20);
            this.labelListSize.TabIndex = 0;
            // 
            // pictureBoxCar
            // 
            this.pictureBoxCar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxCar.Location = new System.Drawing.Point(0, 64);
            this.pictureBoxCar.Name = "pictureBoxCar";
            this.pictureBoxCar.Size = new System.Drawing.Size(288, 144);
            this.pictureBoxCar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxCar.TabIndex = 2;
            this.pictureBoxCar.TabStop = false;
            // 
            // pictureBoxCarNumber
            // 
            this.pictureBoxCarNumber.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxCarNumber.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxCarNumber.Name = "pictureBoxCarNumber";
            this.pictureBoxCarNumber.Size = new System.Drawing.Size(288, 64);
            this.pictureBoxCarNumber.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxCarNumber.TabIndex = 1;
            this.pictureBoxCarNumber.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tabControl1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 425);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(384, 120);
            this.panel1.TabIndex = 19;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageArch);
            this.tabControl1.Controls.Add(this.tabPageRT);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(384, 120);
            this.tabControl1.TabIndex = 11;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPageArch
            // 
            this.tabPageArch.Controls.Add(this.buttonFrameBack);
            this.tabPageArch.Controls.Add(this.buttonFrameForvard);
            this.tabPageArch.Controls.Add(this.buttonPlayBack);
            this.tabPageArch.Controls.Add(this.buttonPlay);
            this.tabPageArch.Controls.Add(this.labelDate);
            this.tabPageArch.Controls.Add(this.labelTime);
            this.tabPageArch.Controls.Add(this.button1);
            this.tabPageArch.Controls.Add(this.buttonCarByMask);
            this.tabPageArch.Controls.Add(this.buttonSaveAs);
            this.tabPageArch.Controls.Add(this.button3);
            this.tabPageArch.Controls.Add(this.button2);
            this.tabPageArch.Location = new System.Drawing.Point(4, 22);
            this.tabPageArch.Name = "tabPageArch";
            this.tabPageArch.Size = new System.Drawing.Size(376, 94);
            this.tabPageArch.TabIndex = 0;
            this.tabPageArch.Text = "Архив";
            // 
            // buttonFrameBack
            // 
            this.buttonFrameBack.Image = ((System.Drawing.Image)(resources.GetObject("buttonFrameBack.Image")));
            this.buttonFrameBack.Location = new System.Drawing.Point(8, 54);
            this.buttonFrameBack.Name = "buttonFrameBack";
            this.buttonFrameBack.Size = new System.Drawing.Size(30, 30);
            this.buttonFrameBack.TabIndex = 10;
            this.buttonFrameBack.Click += new System.EventHandler(this.buttonFrameBack_Click);
            // 
            // buttonFrameForvard
            // 
            this.buttonFrameForvard.Image = ((System.Drawing.Image)(resources.GetObject("buttonFrameForvard.Image")));
            this.buttonFrameForvard.Location = new System.Drawing.Point(97, 54);
            this.buttonFrameForvard.Name = "buttonFrameForvard";
            this.buttonFrameForvard.Size = new System.Drawing.Size(30, 30);
            this.buttonFrameForvard.TabIndex = 11;
            this.buttonFrameForvard.Click += new System.EventHandler(this.buttonFrameForvard_Click);
            // 
            // buttonPlayBack
            // 
            this.buttonPlayBack.Image = ((System.Drawing.Image)(resources.GetObject("buttonPlayBack.Image")));
            this.buttonPlayBack.Location = new System.Drawing.Point(38, 54);
            this.buttonPlayBack.Name = "buttonPlayBack";
            this.buttonPlayBack.Size = new System.Drawing.Size(30, 30);
            this.buttonPlayBack.TabIndex = 3;
            this.buttonPlayBack.Click += new System.EventHandler(this.buttonPlayBack_Click);
            // 
            // buttonPlay
            // 
            this.buttonPlay.Image = ((System.Drawing.Image)(resources.GetObject("buttonPlay.Image")));
            this.buttonPlay.Location = new System.Drawing.Point(68, 54);
            this.buttonPlay.Name = "buttonPlay";
            this.buttonPlay.Size = new System.Drawing.Size(29, 30);
            this.buttonPlay.TabIndex = 5;
            this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click);
            // 
            // labelDate
            // 
            this.labelDate.Location = new System.Drawing.Point(12, 24);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(117, 32);
            this.labelDate.TabIndex = 13;
            this.labelDate.Text = "понедельник, 1 января 2000";
            // 
            // labelTime
            // 
            this.labelTime.Location = new System.Drawing.Point(12, 10);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(117, 16);
            this.labelTime.TabIndex = 12;
            this.labelTime.Text = "00:00:00";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(136, 31);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(118, 23);
            this.button1.TabIndex = 7;
            this.button1.Text = "время выхода";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // buttonCarByMask
            // 
            this.buttonCarByMask.Location = new System.Drawing.Point(136, 8);
            this.buttonCarByMask.Name = "buttonCarByMask";
            this.buttonCarByMask.Size = new System.Drawing.Size(118, 23);
            this.buttonCarByMask.TabIndex = 0;
            this.buttonCarByMask.Text = "поиск автомобилей";
            this.buttonCarByMask.Click += new System.EventHandler(this.buttonCarByMask_Click);
            // 
            // buttonSaveAs
            // 
            this.buttonSaveAs.Location = new System.Drawing.Point(136, 54);
            this.buttonSaveAs.Name = "buttonSaveAs";
            this.buttonSaveAs.Size = new System.Drawing.Size(118, 23);
            this.buttonSaveAs.TabIndex = 0;
            this.buttonSaveAs.Text = "сохранить отчет";
            this.buttonSaveAs.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(264, 72);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(80, 16);
            this.button3.TabIndex = 13;
            this.button3.Text = "тест RT";
            this.button3.Visible = false;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(264, 56);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(80, 16);
            this.button2.TabIndex = 12;
            this.button2.Text = "тест архив";
            this.button2.Visible = false;
            this.button2.Click += new System.EventHandler(this.button2_Click_1);
            // 
            // tabPageRT
            // 
            this.tabPageRT.Location = new System.Drawing.Point(4, 22);
            this.tabPageRT.Name = "tabPageRT";
            this.tabPageRT.Size = new System.Drawing.Size(376, 94);
            this.tabPageRT.TabIndex = 1;
            this.tabPageRT.Text = "Реальное время";
            // 
            // imageListCarState
            // 
            this.imageListCarState.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListCarState.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListCarState.ImageStream")));
            this.imageListCarState.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem2});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemClientEn,
            this.menuItemConnConf,
            this.menuItemArchive,
            this.menuItemRealTime,
            this.menuItemScr,
            this.menuItem10,
            this.menuItemConnect,
            this.menuItem7,
            this.menuItemRemoteReg,
            this.menuItem6,
            this.menuItemShowOnAlert,
            this.menuItemTopMost,
            this.menuItem5,
            this.menuItemBlock,
            this.menuItem4});
            this.menuItem1.Text = "Программа";
            // 
            // menuItemClientEn
            // 
            this.menuItemClientEn.Index = 0;
            this.menuItemClientEn.Text = "Управление клиентом";
            this.menuItemClientEn.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItemConnConf
            // 
            this.menuItemConnConf.Index = 1;
            this.menuItemConnConf.Text = "Настройка подключения";
            this.menuItemConnConf.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // menuItemArchive
            // 
            this.menuItemArchive.Index = 2;
            this.menuItemArchive.Text = "Настройка архивных видов";
            this.menuItemArchive.Click += new System.EventHandler(this.menuItemArchive_Click);
            // 
            // menuItemRealTime
            // 
            this.menuItemRealTime.Index = 3;
            this.menuItemRealTime.Text = "Настройка вида реального времени";
            this.menuItemRealTime.Click += new System.EventHandler(this.menuItemRealTime_Click);
            // 
            // menuItemScr
            // 
            this.menuItemScr.Index = 4;
            this.menuItemScr.Text = "Настройка снимков";
            this.menuItemScr.Click += new System.EventHandler(this.menuItem11_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 5;
            this.menuItem10.Text = "-";
            // 
            // menuItemConnect
            // 
            this.menuItemConnect.Index = 6;
            this.menuItemConnect.Text = "Переподключиться";
            this.menuItemConnect.Click += new System.EventHandler(this.menuItemConnect_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 7;
            this.menuItem7.Text = "-";
            // 
            // menuItemRemoteReg
            // 
            this.menuItemRemoteReg.Index = 8;
            this.menuItemRemoteReg.Text = "Удаленная регистрация автомобиля";
            this.menuItemRemoteReg.Click += new System.EventHandler(this.menuItemRemoteReg_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 9;
            this.menuItem6.Text = "-";
            // 
            // menuItemShowOnAlert
            // 
            this.menuItemShowOnAlert.Index = 10;
            this.menuItemShowOnAlert.Text = "Всплывать при распознавании";
            this.menuItemShowOnAlert.Click += new System.EventHandler(this.menuItemShowOnAlert_Click);
            // 
            // menuItemTopMost
            // 
            this.menuItemTopMost.Index = 11;
            this.menuItemTopMost.Text = "Поверх всех окон";
            this.menuItemTopMost.Click += new System.EventHandler(this.menuItemTopMost_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 12;
            this.menuItem5.Text = "-";
            // 
            // menuItemBlock
            // 
            this.menuItemBlock.Index = 13;
            this.menuItemBlock.Text = "Блокировка настроек";
            this.menuItemBlock.Click += new System.EventHandler(this.menuItemBlock_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 14;
            this.menuItem4.Text = "Выход";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem3,
            this.menuItemLegend,
            this.menuItem8,
            this.menuItem9});
            this.menuItem2.Text = "Помощь";
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 0;
            this.menuItem3.Text = "Вызов справки";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click_1);
            // 
            // menuItemLegend
            // 
            this.menuItemLegend.Index = 1;
            this.menuItemLegend.Text = "Легенда";
            this.menuItemLegend.Click += new System.EventHandler(this.menuItemLegend_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 2;
            this.menuItem8.Text = "-";
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 3;
            this.menuItem9.Text = "О программе";
            this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
            // 
            // imageListButtons
            // 
            this.imageListButtons.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListButtons.ImageStream")));
            this.imageListButtons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Excel files (*.xls)|*.xls";
            // 
            // FormMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(816, 545);
            this.Controls.Add(this.panelDomControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu;
            this.Name = "FormMain";
            this.Text = "Domination АВТО Клиент";
            this.Resize += new System.EventHandler(this.FormMain_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FormMain_Closing);
            this.Move += new System.EventHandler(this.FormMain_Move);
            this.panelDomControl.ResumeLayout(false);
            this.panel.ResumeLayout(false);
            this.panelData.ResumeLayout(false);
            this.panelPics.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageArch.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The logic is built here rather than in the constructor, so Start runs only once the form
        /// and its child controls are being created.
        /// </summary>
        protected override void OnCreateControl() 
        {
            base.OnCreateControl();
            Start();
        }

        /// <summary>
        /// Form parameters are saved before base.OnClosing raises the Closing event, so they are
        /// written even if a handler then cancels the close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) 
        {
            Options.ProjectOptions.Instance.MainFormView.Options.LoadParamsFromForm(this);
            base.OnClosing(e);
        }

        /// <summary>
        /// Releases the reference held by SetNewImages on the displayed description.
        /// </summary>
        protected override void Dispose(bool disposing) 
        {
            if (_loadedDescription != null) 
            {
                _loadedDescription.Release();
                _loadedDescription = null;
            }

            // The description is released on both paths; components are disposed only when
            // disposing is true.
            if (disposing) 
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs once from OnCreateControl: shows the splash form, builds the logic and subscribes
        /// to its events, then connects. _onStart suppresses the resize handlers until the layout
        /// is applied.
        /// </summary>
        private void Start()
        {
            _onStart = true;

            // Splash form built from the server configuration's loading image; it is closed in the
            // try on success, or in finally on failure.
            Form header = new DominationHeadForm(_serverConfig.LoadingServerImg);
            try
            {
                header.Show();
                // Lets the splash form paint before the blocking setup below.
                Application.DoEvents();

                MoveOldProfilesFromProgramDirectory();

                // The logic gets the Domination control and this form. Every event subscribed
                // below either marshals itself to the UI thread or sets properties thread-safely.
                _logic = new AutoClientLogic(dominationControl1, this);
                _logic.NewImages += new AutoClientLogic.CarImagesHandles(SetNewImages);
                _logic.ConnectingStateChanged += _logic_ConnectingStateChanged;
                _logic.DominationHelper.PlayerChangeState += DominationHelper_PlayerChangeState;
                _logic.TimeChanged += DominationHelper_TimeChanged;
                _logic.ListWidthChanged += _logic_ListWidthChanged;
                _logic.NewCarsComing += _logic_NewCarsComing;
                _logic.ListItemsCountChanged += _logic_ListItemsCountChanged;

                // The same view manager is later given to FormViewsOpt in menuItemArchive_Click.
                IViewManager3 vm = (IViewManager3)dominationControl1.ViewManager;
                _realtimeViewsControl = new RealtimeViewsControl(vm);
                _realtimeViewsControl.ViewNameChanging += _realtimeViewsControl_ViewNameChanging;
                tabPageRT.Controls.Add(_realtimeViewsControl);

                header.Close();
                header.Dispose();
                header = null;

                // Marks the reconnect as user-started so a lost server does not raise the timeout
                // prompt.
                _myConnect = true;
                // Reconnect can raise ConnectingStateChanged and so reach SetMode and its prompts
                // before this call returns.
                _logic.Reconnect();
                _myConnect = false;


                // Opens the saved realtime view if the realtime tab is already selected;
                // SelectView itself checks this.
                SelectView();

                // Loaded from a resource stored beside FormMain's type. SetNewImages(null) then
                // shows it in both boxes and clears the info label.
                _nonePicBitmap = new Bitmap(typeof(FormMain), TEXT_NONE_BMP_NAME);
                SetNewImages(null);

                // The play buttons stay disabled until the first PlayerChangeState event enables
                // them.
                SetPlayButtonsEnabled(false);

                // The saved form parameters may change TopMost, so the menu check is read back
                // from the form afterwards.
                Options.ProjectOptions.Instance.MainFormView.Options.LoadParamToForm(this);
                menuItemTopMost.Checked = TopMost;
            }
            finally
            {
                _onStart = false;
                // Closes the splash form only if an exception skipped the normal close in the try.
                if (header != null)
                {
                    header.Close();
                    header.Dispose();
                    Application.DoEvents();
                }
            }

            // panelData_Resize runs first because it sets the picture panel's height, which
            // panelPics_Resize then divides between the two images.
            panelData_Resize(null, null);
            panelPics_Resize(null, null);
        }

        

        private void panelData_Resize(object sender, EventArgs e) 
        {
            // Layout values are not final while Start runs; Start calls both resize handlers
            // itself once it finishes.
            if (_onStart)
                return;

            // Picture panel wants the data panel's width (a square image area) plus the two
            // labels, but is capped so the tab control and a quarter of the form height stay for
            // the list. Example: width 384, labels 20+20, height 545, tabs 120, form 600 gives
            // min(424, 545-120-150=275) = 275.
            int h = panelData.Width + labelCarInfo.Height + labelListSize.Height;
            // The cap can go below the wanted height when the form is short. Example: data panel
            // height 300, tabs 120, form 400 gives 300-120-100 = 80 for the pictures and labels.
            if (h > panelData.Height - tabControl1.Height - this.Height / 4)
                h = panelData.Height - tabControl1.Height - this.Height / 4;

            panelPics.Height = h;
        }

        private void panelPics_Resize(object sender, EventArgs e)
        {
            if (_onStart)
                return;

            // One quarter of the free height goes to the plate image and three quarters to the car
            // image. Example: panel 264, labels 40 leaves 224: plate 56, car 168, car width
            // 168*4/3 = 224.
            pictureBoxCarNumber.Height = (panelPics.Height - labelCarInfo.Height - labelListSize.Height) / 4;
            pictureBoxCar.Height = (panelPics.Height - labelCarInfo.Height - labelListSize.Height) * 3 / 4;
            // Car image keeps a 4:3 aspect; the plate box gets the same width so both line up.
            pictureBoxCar.Width = pictureBoxCar.Height * 4 / 3;
            pictureBoxCarNumber.Width = pictureBoxCar.Width;
            // The plate box sits at the top and the car box directly under it, both at the left
            // edge.
            pictureBoxCarNumber.Location = new Point(0, 0);
            pictureBoxCar.Location = new Point(0, pictureBoxCarNumber.Height);
        }


        /// <summary>
        /// Created guards against Move and Resize raised while the form is still being built;
        /// onMove is passed on only once the form exists.
        /// </summary>
        private void FormMain_Move(object sender, EventArgs e)
        {
            if (Created)
            {
                dominationControl1.onMove();
            }
        }

        private void FormMain_Closing(object sender, CancelEventArgs e)
        {
            // FullStop runs only if no earlier handler has cancelled the close; _logic is null
            // when Start failed before creating it.
            if (!e.Cancel)
            {
                if (_logic != null)
                    _logic.FullStop();
            }
        }

        private void FormMain_Resize(object sender, EventArgs e)
        {
            if (Created)
            {
                dominationControl1.onMove();
            }
        }

        private void buttonCarByMask_Click(object sender, EventArgs e)
        {
            // The filter dialog is owned by this form.
            _logic.ShowFilterDialog(this);
        }

        private void menuItem3_Click(object sender, EventArgs e)
        {
            // Entering client control mode needs the settings password when one is set; leaving it
            // does not. On leaving, the view checkboxes are refreshed for the current tab.
            if (!_inClient)
            {
                if (!ShowAuthDialog())
                    return;
            }
            else if (tabControl1.SelectedTab == tabPageRT)
            {
                _realtimeViewsControl.RefreshChBox(_logic.DominationHelper.CurrentViewName);
            }
            else
            {
                _realtimeViewsControl.RefreshChBox(null);
            }

            // ShowOrHideControls takes no argument, so _inClient and the helper's visibility must
            // change together. Every place here that changes _inClient also calls it, except
            // menuItemBlock_Click, which does not update the menu check.
            _inClient = !_inClient;
            _logic.DominationHelper.ShowOrHideControls();
            menuItemClientEn.Checked = !menuItemClientEn.Checked;
        }

        private void menuItem4_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The popup starts from the logic's current delay.
            _timePreRunForm = new TimePreRunForm(_logic.Delay);
            _timePreRunForm.TimeSpanChanged += t_TimeSpanChanged;
            _timePreRunForm.Deactivate += t_Deactivate;
            // Placed directly above the button. The button stays disabled until the popup loses
            // focus, which closes and disposes it in t_Deactivate.
            _timePreRunForm.Location = button1.PointToScreen(new Point(0, -_timePreRunForm.Height));
            _timePreRunForm.TopMost = TopMost;
            _timePreRunForm.Show();

            button1.FlatStyle = FlatStyle.Popup;
            button1.Enabled = false;
        }

        /// <summary>
        /// Each change from the popup is applied to the logic at once, with no confirm step.
        /// </summary>
        private void t_TimeSpanChanged(TimeSpan span)
        {
            _logic.Delay = span;
        }

        private void t_Deactivate(object sender, EventArgs e)
        {
            button1.FlatStyle = FlatStyle.Standard;
            button1.Enabled = true;

            // Handlers are removed and the field cleared, so the next click on button1 creates a
            // fresh popup.
            _timePreRunForm.Close();
            _timePreRunForm.TimeSpanChanged -= t_TimeSpanChanged;
            _timePreRunForm.Deactivate -= t_Deactivate;
            _timePreRunForm.Dispose();
            _timePreRunForm = null;
        }

        private void ShowTime(DateTime time)
        {
            // 24-hour time, for example 14:05:09.
            labelTime.Text = string.Format("{0:HH}:{0:mm}:{0:ss}", time);
            // Long date pattern of the current culture, matching the designer text.
            labelDate.Text = time.ToString("D");
        }

        private void buttonPlayBack_Click(object sender, EventArgs e)
        {
            // Clicking play-back while already playing back stops the player; from any other state
            // it starts playing back. buttonPlay_Click does the same for forward.
            if (_myState != PlayMode.Back)
            {
                _logic.SetPlayerMode(PlayMode.Back);
                return;
            }
            _logic.SetPlayerMode(PlayMode.Stop);
        }

        private void buttonPlay_Click(object sender, EventArgs e)
        {
            if (_myState != PlayMode.Forward)
            {
                _logic.SetPlayerMode(PlayMode.Forward);
                return;
            }
            _logic.SetPlayerMode(PlayMode.Stop);
        }

        private void buttonFrameBack_Click(object sender, EventArgs e)
        {
            // Single-frame steps are sent directly and do not depend on _myState.
            _logic.SetPlayerMode(PlayMode.BackOneFrame);
        }

        private void buttonFrameForvard_Click(object sender, EventArgs e)
        {
            _logic.SetPlayerMode(PlayMode.ForwardOneFrame);
        }

        private void menuItemConnect_Click(object sender, EventArgs e)
        {
            // Same user-started flag as in Start, so a failure during this reconnect does not
            // trigger the timeout prompt.
            _myConnect = true;
            _logic.Reconnect();
            _myConnect = false;
        }

        /// <summary>
        /// True while client control mode is on, meaning the Domination controls are shown for
        /// direct use.
        /// </summary>
        private bool _inClient;
        /// <summary>
        /// Non-null only while the exit-time popup opened by button1_Click is open.
        /// </summary>
        private TimePreRunForm _timePreRunForm;

        private void SetButtonsEnabled(bool enabled)
        {
            buttonCarByMask.Enabled = enabled;
            button1.Enabled = enabled;
            buttonPlayBack.Enabled = enabled;
            buttonPlay.Enabled = enabled;

            labelDate.Visible = enabled;
            labelTime.Visible = enabled;
            if (enabled)
            {
                // When enabled, the labels show the current date and time in short formats, which
                // differ from ShowTime's long date and seconds.
                labelDate.Text = DateTime.Now.ToShortDateString();
                labelTime.Text = DateTime.Now.ToShortTimeString();
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_myndexChanged)
                return;
            // Event handlers here may be raised from worker threads; they re-post themselves with
            // BeginInvoke and return.
            if (InvokeRequired)
            {
                EventHandler eh = new EventHandler(tabControl1_SelectedIndexChanged);
                BeginInvoke(eh, new object[] {sender, e});
                return;
            }

            // The snapshot is cleared on every tab switch, since the selected car belongs to the
            // list that is leaving.
            SetNewImages(null);
            if (tabControl1.SelectedTab == tabPageArch)
            {
                // The archive tab uses a single 1x1 view and the archive list; the realtime tab
                // reopens the saved view or a 1x1 realtime view with the realtime list. Each list
                // control is moved between tabs, not recreated.
                _logic.DominationHelper.OpenNewView1x1(false);
                if (panelListView.Controls.Contains(_logic.RealtimeListViewControl))
                    panelListView.Controls.Remove(_logic.RealtimeListViewControl);
                if (!panelListView.Controls.Contains(_logic.ArchiveListViewControl))
                    panelListView.Controls.Add(_logic.ArchiveListViewControl);
            }
            else
            {
                // View name saved by _realtimeViewsControl_ViewNameChanging; an empty name falls
                // back to a new 1x1 realtime view.
                string viewName = DCRClientOptions.Instance.Options.RealtimeViewName;
                if (!string.IsNullOrEmpty(viewName))
                    _realtimeViewsControl.Select(viewName);
                else
                    _logic.DominationHelper.OpenNewView1x1(true);

                _realtimeViewsControl.RefreshChBox(null);
                if (panelListView.Controls.Contains(_logic.ArchiveListViewControl))
                    panelListView.Controls.Remove(_logic.ArchiveListViewControl);
                if (!panelListView.Controls.Contains(_logic.RealtimeListViewControl))
                    panelListView.Controls.Add(_logic.RealtimeListViewControl);
            }

            // The count label is refreshed for the list that is now shown.
            RefreshListCount();
        }

        private void _logic_ListItemsCountChanged()
        {
            if (InvokeRequired)
            {
                AutoClientLogic.VoidHandler voidDelegate = _logic_ListItemsCountChanged;
                BeginInvoke(voidDelegate);
                return;
            }

            RefreshListCount();
        }

        private void RefreshListCount()
        {
            int tc;
            // The count is taken from the list of the selected tab, so it changes meaning when the
            // tab is switched.
            if (tabControl1.SelectedTab == tabPageArch)
                tc = _logic.LinesCountInArchList;
            else
                tc = _logic.LinesCountInRtList;

            // Zero has its own wording instead of "0 записей".
            if (tc == 0)
            {
                labelListSize.Text = "В списке нет записей";
                return;
            }

            // Russian plural agreement for the count. Examples: 1, 21, 101 give "запись"; 2–4,
            // 22–24 give "записи"; 11–14, 111–114, 5–20 and 0-ending numbers give "записей".
            string cs;
            // Example: 23 gives dgt 3 and dgt2 23, so "записи"; 112 gives dgt 2 and dgt2 12, so
            // "записей"; 111 gives dgt 1 and dgt2 11, so "записей".
            int dgt = tc % 10;
            int dgt2 = tc % 100;
            // 11 ends in 1 but takes the genitive plural, hence the tens check.
            if (dgt == 1 && dgt2 != 11)
                cs = "запись";
            else if (dgt > 1 && dgt < 5)
            {
                // 12–14 end in 2–4 but still take "записей".
                if (dgt2 < 11 || dgt2 > 14)
                    cs = "записи";
                else
                    cs = "записей";
            }
            else
                cs = "записей";

            labelListSize.Text = $"В списке {tc} {cs}";
        }

        /// <summary>
        /// Shows one car's snapshots, or the placeholder bitmap for null. Holds one reference on
        /// the shown description: AddRef on the new one, then Release on the previous one in
        /// finally, so a description is never released while its images are still being set.
        /// </summary>
        private void SetNewImages(Alrelin.BL.BD.CarDescription car)
        {
            // NewImages is subscribed without BeginInvoke, so this method can run on a logic
            // thread; property changes therefore go through SetPropertyThreadSafe.
            lock (_locker)
            {
                // The previous description is kept aside and released only after the new images
                // are assigned, so the picture boxes never point at images of an already released
                // description.
                var oldDesc = _loadedDescription;
                try
                {
                    if (car != null)
                    {
                        // Passing the same car twice is balanced: AddRef here and Release of the
                        // same object in finally leave its count unchanged.
                        _loadedDescription = car;
                        // This reference is balanced by the Release of oldDesc on the next call,
                        // or by Dispose.
                        _loadedDescription.AddRef();
                    }
                    else
                    {
                        _loadedDescription = null;
                    }

                    // A null car makes both images null, so both boxes fall back to the
                    // placeholder.
                    Image carImage = _loadedDescription?.carImage;
                    Image noImage = _loadedDescription?.carNoImage;

                    if (carImage != null)
                    {
                        pictureBoxCar.SetPropertyThreadSafe(() => pictureBoxCar.SizeMode, PictureBoxSizeMode.StretchImage);
                        pictureBoxCar.SetPropertyThreadSafe(() => pictureBoxCar.Image, carImage);
                    }
                    else 
                    {
                        // The placeholder is drawn unscaled (Normal) instead of being stretched
                        // like a real snapshot.
                        pictureBoxCar.SetPropertyThreadSafe(() => pictureBoxCar.SizeMode, PictureBoxSizeMode.Normal);
                        pictureBoxCar.SetPropertyThreadSafe(() => pictureBoxCar.Image, _nonePicBitmap);
                    }

                    pictureBoxCar.Invalidate();

                    if (noImage != null)
                    {
                        pictureBoxCarNumber.SetPropertyThreadSafe(() => pictureBoxCarNumber.SizeMode, PictureBoxSizeMode.StretchImage);
                        pictureBoxCarNumber.SetPropertyThreadSafe(() => pictureBoxCarNumber.Image, noImage);
                        
                    }
                    else 
                    {
                        pictureBoxCarNumber.SetPropertyThreadSafe(() => pictureBoxCarNumber.SizeMode, PictureBoxSizeMode.Normal);
                        pictureBoxCarNumber.SetPropertyThreadSafe(() => pictureBoxCarNumber.Image, _nonePicBitmap);
                    }

                    pictureBoxCarNumber.Invalidate();
                    // Null car clears the info label.
                    labelCarInfo.SetPropertyThreadSafe(() => labelCarInfo.Text, car?.carInfo);
                }
                finally {
                    oldDesc?.Release();
                }
            }
        }

        /// <summary>
        /// Reacts to connection state changes from the logic, marshalled to the UI thread. Each
        /// state may show a prompt; "reset" reconnects, "showConfig" opens the connection settings.
        /// </summary>
        private void _logic_ConnectingStateChanged(ConnectingState state)
        {
            if (InvokeRequired)
            {
                AutoClientLogic.ConnectingStateChangedHandler eh = _logic_ConnectingStateChanged;
                BeginInvoke(eh, new object[] { state });
                return;
            }

            // The UI is switched to the new state before any prompt, so panels and tabs already
            // match it while a dialog is open.
            SetMode(state);

            bool showConfig = false, reset = false;
            switch (state)
            {
                case ConnectingState.sqlConnected:
                    // A timeout prompt appears only when an established connection is lost on its
                    // own, not during a user-requested reconnect (_myConnect) or when the previous
                    // state was not Work.
                    if (!_myConnect && _prevConnectingState == ConnectingState.serverConnected)
                    {
                        // Subscriptions are dropped before the modal timeout dialog, so no further
                        // results arrive while it waits.
                        _logic.Unsbuscribe();
                        using (TimeoutForm tf = new TimeoutForm(false))
                        {
                            tf.ShowDialog();
                            if (tf.IsOk)
                            {
                                reset = true;
                                // Leaves the switch without the offline notice; the reconnect runs
                                // below.
                                break;
                            }
                        }
                    }

                    MessageBox.Show(this, "Связь с сервером распознавания автомобильных номеров отсутствует, программа работает в автономном режиме.\r\n" +
                                          "Работа возможна только с зафиксированными событиями.",
                                    App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                case ConnectingState.notConnected:
                    // Yes opens the connection settings, No reconnects, and Cancel leaves both
                    // flags false, so only the state is recorded.
                    switch (MessageBox.Show(this, "Нет связи с сервером базы данных. Возможно, сервер перезагружается.\r\n\r\n" +
                                                  "Произвести настройку подключения сейчас?\r\n" +
                                                  "Да - изменить конфигурацию подключения\r\n" +
                                                  "Нет - переподключиться\r\n" +
                                                  "Отмена - не производить никаких действий",
                                            App.Name, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning))
                    {
                        case DialogResult.Yes:
                            showConfig = true;
                            break;
                        case DialogResult.No:
                            reset = true;
                            break;
                    }
                    break;
                case ConnectingState.userNotExists:
                    string message;
                    string userName = _logic.UserName;
                    // An empty user name means nothing is configured yet, so the prompt asks for
                    // setup instead of naming a user.
                    if (string.IsNullOrEmpty(userName)) 
                    {
                        message = "Необходимо выполнить настройку подключения к базе данных.";
                    }
                    else
                    {
                        message = $"Пользователь \"{userName}\" не зарегистрирован.\r\nПроизвести настройку подключения сейчас?";
                    }
                    if (DialogResult.Yes != MessageBox.Show(this, message, App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                        break;
                    showConfig = true;
                    break;
                case ConnectingState.wrongPassword:
                    if (DialogResult.Yes != MessageBox.Show(this, $"Неверный пароль подключения к серверу для пользователя \"{_logic.UserName}\".\r\n" +
                                                                   $"Произвести настройку подключения сейчас?",
                                                            App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning)) break;
                    showConfig = true;
                    break;
                case ConnectingState.wrongVersionNumber:
                    // Forced to NoConfig so the settings dialog opened from here treats the client
                    // as not connected. Answering No returns early and leaves this value in place.
                    _prevConnectingState = ConnectingState.notConnected;
                    if (DialogResult.Yes != MessageBox.Show(this, "Работа с заданной базой данных невозможна. Версия клиента не совпадает базы данных.\r\n" +
                                                                   "Произвести настройку подключения сейчас?",
                                                            App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Error))
                    {
                        return;
                    }

                    showConfig = true;
                    break;
                case ConnectingState.readOptionsError:
                    string message2;
                    string userName2 = _logic.UserName;
                    if (string.IsNullOrEmpty(userName2))
                    {
                        message2 = "Необходимо выполнить настройку подключения к базе данных.";
                    }
                    else
                    {
                        message2 = "Произошла ошибка считывания настроек подключения. Описание ошибки содержится в файле \"_trace\"\r\n" +
                                   "Произвести настройку подключения сейчас?";
                    }
                    if (DialogResult.Yes != MessageBox.Show(this, message2, App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                        break;
                    showConfig = true;
                    break;
                // Nothing to prompt; recording it as previous is what lets a later sqlConnected
                // raise the timeout prompt.
                case ConnectingState.serverConnected:
                    break;
                default:
                    // Any newly added ConnectingState must get a case here, or this throws.
                    throw new Exception("_logic_ConnectingStateChanged, wrong state");
            }
            // On reset the previous state is not recorded, so the timeout prompt can appear again
            // if the reconnect also fails after Work.
            if (!reset)
            {
                _prevConnectingState = state;
                if (showConfig)
                    menuItem6_Click(null, null);
            }
            else
            {
                // The new states produced by this reconnect come back through this same handler.
                _logic.Reconnect();
            }
        }

        /// <summary>
        /// Applies a connection state to the UI: picture panel, reconnect item, archive tab and
        /// user rights. For Work and NoDataServerAnser it also checks channel access, and can fall
        /// back to NoConfig recursively.
        /// </summary>
        private void SetMode(ConnectingState state)
        {
            _modeState = state;

            // Any shown snapshot is cleared on every state change.
            SetNewImages(null);

            switch (state)
            {
                case ConnectingState.serverConnected:
                    // The picture panel is shown only with a full connection; the archive tab is
                    // added back in both connected states.
                    panelPics.Visible = true;
                    menuItemConnect.Enabled = false;
                    if (!tabControl1.Contains(tabPageArch))
                        tabControl1.TabPages.Add(tabPageArch);
                    SelectView();
                    break;
                case ConnectingState.sqlConnected:
                    panelPics.Visible = false;
                    menuItemConnect.Enabled = true;
                    if (!tabControl1.Contains(tabPageArch))
                        tabControl1.TabPages.Add(tabPageArch);
                    break;
                // Without a connection the archive tab is removed and client control mode is left,
                // so the Domination controls are hidden again.
                default:
                    panelPics.Visible = false;
                    menuItemConnect.Enabled = true;
                    if (tabControl1.Contains(tabPageArch))
                        tabControl1.TabPages.Remove(tabPageArch);
                    // _logic can be null when the constructor calls SetMode before Start has run.
                    if (_inClient && _logic != null)
                    {
                        _inClient = false;
                        _logic.DominationHelper.ShowOrHideControls();
                        menuItemClientEn.Checked = false;
                    }
                    ApplyUserRights();
                    return;
            }

            ApplyUserRights();

            ChannelAccessDescription[] descriptions;
            try
            {
                // Only serverConnected and sqlConnected reach this point, and those come only from
                // the logic's events, so _logic is set here.
                descriptions = UserRequester.GetAllDescription(_logic.UserName);
            }
            catch (SQLServerOpenException)
            {
                // If the database cannot be opened while reading rights, falls back to NoConfig;
                // that branch returns without reaching here again, so the recursion ends.
                SetMode(ConnectingState.notConnected);
                return;
            }
            bool realTime = false;
            bool archive = false;
            // A right counts if any channel grants it. Example: one realtime-only channel and one
            // archive-only channel set both flags.
            foreach (ChannelAccessDescription description in descriptions)
            {
                if (description.RealtimeEnabled)
                    realTime = true;
                if (description.ArchiveEnabled)
                    archive = true;
            }
            // With no realtime channel, or with no data server, the archive must be available;
            // otherwise the user has nothing usable and the mode drops to NoConfig.
            if (!realTime || (state == ConnectingState.sqlConnected))
            {
                if (!archive)
                {
                    MessageBox.Show(this, string.Format("Пользователю {0} не доступен ни один из каналов.", _logic.UserName), "Доступ запрещен", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    SetMode(ConnectingState.notConnected);
                    return;
                }
            }
            // Overrides the Enabled value ApplyUserRights just set, when no channel allows
            // realtime.
            if (!realTime && _logic != null)
            {
                _logic.RealtimeListViewControl.Enabled = false;
            }
            if (!archive && _logic != null)
            {
                _logic.ArchiveListViewControl.Enabled = false;
                SelectView();
            }
            // Suppresses the tab-change handler while the tab is chosen by code, then runs it once
            // explicitly so the list and view switch exactly one time.
            _myndexChanged = true;
            // The realtime tab is preferred whenever it exists; the archive tab is chosen
            // otherwise.
            if (tabControl1.TabPages.Contains(tabPageRT))
                tabControl1.SelectedTab = tabPageRT;
            else if (tabControl1.TabPages.Contains(tabPageArch))
                tabControl1.SelectedTab = tabPageArch;
            _myndexChanged = false;
            tabControl1_SelectedIndexChanged(null, null);
        }

        private void SelectView()
        {
            // Only changes the view when the realtime tab is active and the views control already
            // exists, since SetMode can run from the constructor before Start creates it.
            if (_realtimeViewsControl == null || tabPageRT != tabControl1.SelectedTab)
                return;

            string viewName = DCRClientOptions.Instance.Options.RealtimeViewName;
            _realtimeViewsControl.Select(viewName);
        }

        private void DominationHelper_PlayerChangeState(PlayMode state)
        {
            if (InvokeRequired)
            {
                PlayerEventHandler pceh = DominationHelper_PlayerChangeState;
                BeginInvoke(pceh, new object[] { state });
                return;
            }
            // Re-enables the play buttons that Start and _logic_ListWidthChanged disabled.
            SetPlayButtonsEnabled(true);
            switch (state)
            {
                case PlayMode.Back:
                    // Images 0 and 1 are the idle play and play-back icons; image 2 marks the
                    // button that is currently playing.
                    buttonPlay.Image = imageListButtons.Images[0];
                    buttonPlayBack.Image = imageListButtons.Images[2];
                    break;
                case PlayMode.Forward:
                    buttonPlay.Image = imageListButtons.Images[2];
                    buttonPlayBack.Image = imageListButtons.Images[1];
                    break;
                default:
                    buttonPlay.Image = imageListButtons.Images[0];
                    buttonPlayBack.Image = imageListButtons.Images[1];
                    break;
            }

            // Stored after the icons, so the next click on a play button compares against this
            // state.
            _myState = state;
        }

        private void DominationHelper_TimeChanged(DateTime time)
        {
            if (InvokeRequired)
            {
                DominationHelperBase.TimeChangedHandler eh = DominationHelper_TimeChanged;
                BeginInvoke(eh, new object[] { time });
                return;
            }
            ShowTime(time);
        }

        private void _realtimeViewsControl_ViewNameChanging(string viewName)
        {
            if (InvokeRequired)
            {
                RealtimeViewsControl.ViewNameHandler eh = _realtimeViewsControl_ViewNameChanging;
                BeginInvoke(eh, new object[] { viewName });
                return;
            }
            // The view is switched, then its name is saved at once so that tab switches and
            // SelectView reopen it.
            _logic.DominationHelper.ChangeView(viewName);
            DCRClientOptions.Instance.Options.RealtimeViewName = viewName;
            DCRClientOptions.Instance.Save();
        }

        private void menuItem6_Click(object sender, EventArgs e)
        {
            // The connection settings need the settings password when one is stored.
            if (!ShowAuthDialog())
                return;
            // The settings form is told whether a connection existed before the last change.
            var isConnect = _prevConnectingState == ConnectingState.sqlConnected ||
                                  _prevConnectingState == ConnectingState.serverConnected;
            // Playback is stopped before the modal settings dialog is shown.
            _logic.DominationHelper.StopPlay();
            using (OptionsForm optsf = new OptionsForm(isConnect))
            {
                _logic.DominationHelper.StopPlay();
                optsf.ShowDialog(this);
                // A requested disconnect skips the reconnect even if options also changed.
                if (optsf.DisconnectNeeded)
                {
                    _logic.Disconnect();
                    return;
                }
                // Only changed options lead to a reconnect, and existing subscriptions are dropped
                // first.
                if (optsf.IsOptionsChanched)
                {
                    _logic.Unsbuscribe();
                    _logic.Reconnect();
                }
            }
        }

        /// <summary>
        /// Returns true at once when no settings password is stored; otherwise only an OK from the
        /// password dialog passes.
        /// </summary>
        private bool ShowAuthDialog()
        {
            string blockPassword = Registry.Client.CryptedPassword;
            if (blockPassword == null)
                return true;
            using (AdminPswdForm pswdDlg = new AdminPswdForm(blockPassword, true))
            {
                return (DialogResult.OK == pswdDlg.ShowDialog(this));
            }
        }

        private void ApplyUserRights()
        {
            // Read from the registry on each call, so a password set or removed in
            // menuItemBlock_Click takes effect at once.
            string blockPassword = Registry.Client.CryptedPassword;
            // The archive works without the data server; realtime needs the full Work state.
            bool canArchive = ((_modeState == ConnectingState.sqlConnected) || (_modeState == ConnectingState.serverConnected));
            bool canRealtime = (_modeState == ConnectingState.serverConnected);
            if (_logic != null)
            {
                _logic.RealtimeListViewControl.Enabled = canRealtime;
                _logic.ArchiveListViewControl.Enabled = canArchive;
                // Remote registration needs the full connection and the logic's own permission;
                // without a logic it is always off.
                menuItemRemoteReg.Enabled = canRealtime && _logic.MayRemoteOwnerReg;
            }
            else
            {
                menuItemRemoteReg.Enabled = false;
            }
            // With a password set, client control mode is always switched off so the Domination
            // controls are not left exposed.
            if ((blockPassword != null) && _inClient && _logic != null)
            {
                _logic.DominationHelper.ShowOrHideControls();
                menuItemClientEn.Checked = false;
                _inClient = false;
            }
        }

        private void menuItemBlock_Click(object sender, EventArgs e)
        {
            // Set only while the constructor restores the checked state.
            if (_onLoad)
                return;

            // Both setting and removing the password need the current one, if any.
            if (!ShowAuthDialog())
                return;
            try
            {
                if (menuItemBlock.Checked)
                {
                    // Removing the password stores null, which ShowAuthDialog and ApplyUserRights
                    // treat as "not locked".
                    Registry.Client.CryptedPassword = null;
                    menuItemBlock.Checked = false;
                }
                else
                {
                    // Without auto-login in Domination, locking the settings could leave no way to
                    // log in, so the user is warned. Declining turns client control mode on so
                    // auto-login can be set there.
                    if (!DominationWatcher.IsAutoEnterWasSetted("Domination АВТО Клиент") &&
                        (DialogResult.Yes !=
                         MessageBox.Show(TEXT_WARNING_AUTO_ENTER_NOT_SET, App.Name, MessageBoxButtons.YesNo,
                                         MessageBoxIcon.Warning)))
                    {
                        if (!_inClient)
                        {
                            _logic.DominationHelper.ShowOrHideControls();
                            _inClient = true;
                        }
                        return;
                    }

                    using (FormBlockPasswordSetter pswdDlg = new FormBlockPasswordSetter())
                    {
                        DialogResult result = pswdDlg.ShowDialog(this);
                        if (result == DialogResult.OK)
                        {
                            string pass = pswdDlg.Password;
                            // Only the encoded password is stored in the registry.
                            pass = Crypher.Instance.CodeString(pass);
                            Registry.Client.CryptedPassword = pass;
                            menuItemBlock.Checked = true;
                        }
                    }
                }
                // Re-applied so that a newly set password switches client control mode off at
                // once.
                ApplyUserRights();
            }
            catch (UnauthorizedAccessException ex)
            {
                MessageBox.Show($"Нет доступа к реестру. Для того, чтобы установить пароль, необходимо запустить программу с правами администратора: {ex.Message}",
                                App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void menuItemArchive_Click(object sender, EventArgs e)
        {
            if (!ShowAuthDialog())
                return;
            IViewManager3 vm = (IViewManager3)dominationControl1.ViewManager;
            string userName = _logic.DominationHelper.CurrentUserName;
            // Archive views are edited for the user currently logged in to Domination.
            using (FormViewsOpt formViews = new FormViewsOpt(vm, userName))
            {
                formViews.ShowDialog(this);
            }
        }

        private void menuItemRealTime_Click(object sender, EventArgs e)
        {
            if (!ShowAuthDialog())
                return;
            DialogResult result;
            using (OptionsRealTimeViewForm optionsForm = new OptionsRealTimeViewForm())
            {
                result = optionsForm.ShowDialog(this);
            }
            // The new realtime view is applied only after an OK result, once the options form has
            // been disposed.
            if (result == DialogResult.OK)
                _logic.SetNewRealtimeView();
        }

        private void menuItem11_Click(object sender, EventArgs e)
        {
            if (!ShowAuthDialog())
                return;
            // Screenshot folder settings; nothing here acts on the dialog's result.
            using (FormScreenFolderOpt opt = new FormScreenFolderOpt())
            {
                opt.ShowDialog(this);
            }
        }

        private void _logic_ListWidthChanged(int width)
        {
            if (InvokeRequired)
            {
                ClientListView.ClientListView.ListWidthChangedHandler lwch = _logic_ListWidthChanged;
                BeginInvoke(lwch, new object[] {width});
                return;
            }
            // Playback is paused and its buttons disabled after a list width change; they are
            // enabled again on the next player state event.
            _logic.SetPlayerMode(PlayMode.Stop);
            SetPlayButtonsEnabled(false);
            // The list width is used only while the form is wider than two thirds of it; otherwise
            // the data panel is limited to two thirds of the form width.
            if (Width > width * 2 / 3)
                panelData.Width = width;
            else
                panelData.Width = Width * 2 / 3;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // The dialog filter offers only .xls files. Cancelling leaves the report unsaved.
            if (DialogResult.OK != saveFileDialog.ShowDialog(this))
                return;
            string fileName = saveFileDialog.FileName;
            // Only the archive list is exported, whichever tab is shown.
            ExcelHelper.SaveXLS((ListView)_logic.ArchiveListViewControl, fileName);
        }

        private void menuItem9_Click(object sender, EventArgs e)
        {
            using (AboutForm dlg = new AboutForm())
            {
                dlg.Caption = "Domination АВТО Клиент";
                dlg.ShowDialog(this);
            }            
        }

        private void menuItem3_Click_1(object sender, EventArgs e)
        {
            // Opens the help file installed under GuideInstaller.InternalHelpName.
            Help.ShowHelp(this, GuideInstaller.InternalHelpName);
        }

        private void button2_Click_1(object sender, EventArgs e)
        {
            // Hidden test button: the first click starts moving the archive list selection every
            // 333 ms (about three rows a second), and the next click stops and disposes the timer.
            if (t == null) 
            {
                // This is the Windows Forms Timer, so t_Tick runs on the UI thread and may touch
                // the list directly.
                t = new Timer();
                t.Tick += t_Tick;
                t.Interval = 333;
                t.Enabled = true;
                t.Start();
            }
            else 
            {
                t.Tick -= t_Tick;
                t.Enabled = false;
                t.Stop();
                t.Dispose();
                t = null;
            }
        }

        private void t_Tick(object sender, EventArgs e)
        {
            SelectNextIdex((ListView)_logic.ArchiveListViewControl);
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // The same toggle as button2_Click_1, but it cycles the realtime list through t2.
            if (t2 == null) 
            {
                t2 = new Timer();
                t2.Tick += t2_Tick;
                t2.Interval = 333;
                t2.Enabled = true;
                t2.Start();
            }
            else 
            {
                t2.Tick -= t2_Tick;
                t2.Enabled = false;
                t2.Stop();
                t2.Dispose();
                t2 = null;               
            }     
        }

        private void t2_Tick(object sender, EventArgs e)
        {
            SelectNextIdex((ListView)_logic.RealtimeListViewControl);
        }

        /// <summary>
        /// Selects the next list row, wrapping from the last to the first; with nothing selected
        /// SelectedIndices[0] throws, idx stays -1 and the first row is chosen.
        /// </summary>
        private void SelectNextIdex(ListView lv) 
        {
            try
            {
                if (lv.Items.Count == 0)
                    return;
                int idx = -1;
                try
                {
                    idx = lv.SelectedIndices[0];
                }
                catch
                {
                    // ignored
                }
                // Example: with 5 rows, index 4 wraps to 0 and index 2 moves to 3; with no
                // selection, -1 becomes 0.
                if (idx == lv.Items.Count - 1)
                {
                    idx = 0;
                }
                else
                {
                    idx++;
                }
                // The old selection is cleared first so that only the new row stays selected.
                lv.SelectedItems.Clear();
                lv.Items[idx].Selected = true;
                lv.EnsureVisible(idx);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Test timers; each is non-null only while its cycling is running.
        /// </summary>
        private Timer t;
        private Timer t2;

        private delegate void SetImagesCallback(Alrelin.BL.BD.CarDescription car);

        /// <summary>
        /// Lets SetPlayButtonsEnabled post itself to the UI thread.
        /// </summary>
        private delegate void BooleanDelegate(bool val);

        private void SetPlayButtonsEnabled(bool enabled)
        {
            if (InvokeRequired)
            {
                BooleanDelegate bd = SetPlayButtonsEnabled;
                BeginInvoke(bd, new object[] { enabled });
                return;
            }
            // Skips redundant updates; the initial value true makes Start's call with false take
            // effect.
            if (_playButtonsEnabled == enabled)
                return;

            _playButtonsEnabled = enabled;
            // Only the four player buttons change; the search, exit-time and report buttons keep
            // their state.
            buttonFrameBack.Enabled = enabled;
            buttonFrameForvard.Enabled = enabled;
            buttonPlay.Enabled = enabled;
            buttonPlayBack.Enabled = enabled;

        }

        private void _logic_NewCarsComing()
        {
            if (InvokeRequired)
            {
                AutoClientLogic.VoidHandler voidDelegate = _logic_NewCarsComing;
                BeginInvoke(voidDelegate);
                return;
            }

            // Brings a minimized window back when new cars arrive and switches to the realtime tab
            // if it exists.
            if (WindowState == FormWindowState.Minimized && Created)
            {
                // Only a minimized window is restored; a window already open but in the background
                // is left as it is.
                Windows.ShowWindow(Handle, Windows.CmdShow.SW_RESTORE);
                if (tabControl1.Controls.Contains(tabPageRT))
                    tabControl1.SelectedTab = tabPageRT;
            }
                    
        }

        private void menuItemShowOnAlert_Click(object sender, EventArgs e)
        {
            // The option is toggled and saved at once, and the menu check is then read back from
            // the saved value.
            DCRClientOptions.Instance.Options.ShowOnAlert = !DCRClientOptions.Instance.Options.ShowOnAlert;
            DCRClientOptions.Instance.Save();
            menuItemShowOnAlert.Checked = DCRClientOptions.Instance.Options.ShowOnAlert;
        }

        private void menuItemTopMost_Click(object sender, EventArgs e)
        {
            // Applies to this window only; the exit-time popup copies it when opened in
            // button1_Click.
            TopMost = !TopMost;
            menuItemTopMost.Checked = TopMost;
        }

        private void menuItemLegend_Click(object sender, EventArgs e)
        {
            using (Alrelin.Auto.Controls.Lists.LegendListForm lform = new Alrelin.Auto.Controls.Lists.LegendListForm(false))
            {
                lform.ShowDialog(this);
            }
        }

        private void menuItemRemoteReg_Click(object sender, EventArgs e) 
        {
            // The menu item is disabled by ApplyUserRights when no logic exists, and the null
            // check covers any other call.
            _logic?.ShowRemoteRegCarDialog(null);
        }

        /// <summary>
        /// Shown by menuItemBlock_Click when Domination auto-login is not set; the Yes answer
        /// continues with locking the settings.
        /// </summary>
        private const string TEXT_WARNING_AUTO_ENTER_NOT_SET = "Флаг \"Входить автоматически\" в клиенте Domination не установлен. " +
                                                               "Настоятельно рекомендуется установить автоматический вход до блокировки настроек программы. \r\n\r\n" +
                                                               "Для автоматической авторизации на серверах Domination необходимо активировать управление клиентом (пункт меню \"Программа->Управление клиентом\"), " +
                                                               "в меню клиента Domination выбрать \"Проект->Входить автоматически\".\r\n\r\n" +
                                                               "Проигнорировать предупреждение и блокировать все настройки?";

        private void MoveOldProfilesFromProgramDirectory()
        {
            // Called from Start before the logic is created; it passes the executable's folder,
            // the application type and the file names to copy, here client_options.xml.
            PathHelper.CopyOldProfileToCommonAppDataDir(Path.GetDirectoryName(Application.ExecutablePath), Alrelin.AppFramework.App.ApplicationType, new[]
            {
                "client_options.xml",
            });
        }
    }
}
