/*
 * Shows a live MJPEG stream from an AXIS camera in an embedded ActiveX media control and sends
 * zoom, focus, iris and image commands to the camera's ptz.cgi over HTTP. The static Показать
 * entry point checks control rights, keeps one window at a time in the static диалог field, builds
 * the form, restores bounds and splitter state from the IUIModeAccessor, and then shows it. The
 * constructor calls Start, which sets credentials and URLs on the control and begins playback.
 * Each button and slider handler then goes through sendRequest and sendCommand, which reuse the
 * credentials held by the control and fire asynchronous GET requests. The accessor is shared
 * state: the navigation mode, bounds and panel layout are written back to it as the user changes
 * them, so the next window reopens the same way.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Net;

using vi;


namespace ВидеоКлиент.utils.Dialogs
{
        public class AXIS_PTZ_Dialog : System.Windows.Forms.Form
        {
                /// <summary>
                /// Store supplied by the caller for the window's layout and navigation mode; the
                /// dialog reads it when opening and writes to it while the user works, so the
                /// values outlive a single window instance.
                /// </summary>
                public interface IUIModeAccessor
                {
                        /// <summary>
                        /// Read by Показать, where an empty rectangle selects the caller's bounds
                        /// instead; written in OnClosing.
                        /// </summary>
                        Rectangle  DialogBounds { get; set; }
                        /// <summary>
                        /// true selects the control's ptz-relative mode (Джойстик button), false
                        /// selects ptz-absolute (Центр button).
                        /// </summary>
                        bool       UIModeIsRelative { get; set; }
                        /// <summary>
                        /// Last positive panel height; splitter_SplitterMoved writes it only while
                        /// the panel is open, and Показать passes it to SetSplitter.
                        /// </summary>
                        int        SplitPosition { get; set; }
                        /// <summary>
                        /// Set to false by splitter_SplitterMoved when the splitter position
                        /// reaches zero.
                        /// </summary>
                        bool       PanelVisible { get; set; }
                }


                /// <summary>
                /// Kept for the whole life of the window; OnClosing, NavigationModeChanged and
                /// splitter_SplitterMoved all write through it.
                /// </summary>
                private IUIModeAccessor uiModeAccessor;
                /// <summary>
                /// The AXIS ActiveX control plays the stream and also holds the login and password
                /// that sendCommand reads back for HTTP commands.
                /// </summary>
                private AxAXISMEDIACONTROLLib.AxAxisMediaControl AMC;
                private System.Windows.Forms.Panel panel_ForToolBar;
                private CoolSplitter splitter;
                private System.Windows.Forms.Panel panel_ToolBar;
                private System.Windows.Forms.GroupBox groupBox_Zoom;
                private System.Windows.Forms.GroupBox groupBox_Focus;
                private System.Windows.Forms.GroupBox groupBox_IRIS;
                private System.Windows.Forms.Button button_ZoomDec;
                private System.Windows.Forms.Button button_ZoomInc;
                private System.Windows.Forms.GroupBox groupBox_Navigation;
                private System.Windows.Forms.RadioButton radioButton_Joystick;
                private System.Windows.Forms.RadioButton radioButton_Center;
                private System.Windows.Forms.Button button_FocusInc;
                private System.Windows.Forms.Button button_FocusDec;
                private System.Windows.Forms.Button button_IRISInc;
                private System.Windows.Forms.Button button_IRISDec;
                /// <summary>
                /// Camera whose IP and AXIS account feed every URL; Показать compares it with == to
                /// decide whether the open window already shows this camera.
                /// </summary>
                private Imp.IPКамера       камера;
                private RangeControl rangeControl_Zoom;
                private System.Windows.Forms.GroupBox groupBox_BackLightComp;
                private System.Windows.Forms.Button button_BackLightComp_Enable;
                private System.Windows.Forms.Button button_BackLightComp_Disable;
                private System.Windows.Forms.GroupBox groupBox_IRFilter;
                private System.Windows.Forms.Button button_IRFilter_Auto;
                private System.Windows.Forms.Button button_IRFilter_Disable;
                private System.Windows.Forms.Button button_IRFilter_Enable;
                private RangeControl rangeControl_Focus;
                private RangeControl rangeControl_IRIS;
                private GroupBox groupBox_AutoFocus;
                private GroupBox groupBox1;
                private Button button_AutoFocus_Disable;
                private Button button_AutoFocus_Enable;
                private Button button_AutoIRIS_Disable;
                private Button button_AutoIRIS_Enable;
                /// <summary>
                /// Receives the critical and debug events this dialog logs about its camera.
                /// </summary>
                private ILogSystem logSystem;

                /// <summary>
                /// InitializeComponent must run before any AMC, radio button or splitter access
                /// below, because it creates those controls; Start at the end begins playback, so a
                /// constructed dialog is already streaming.
                /// </summary>
                public AXIS_PTZ_Dialog(Imp.IPКамера          камера,
                                       ILogSystem            logSystem,
                                       IUIModeAccessor       uiModeAccessor)
                {
                        this.камера = камера;
                        this.logSystem = logSystem;
                        this.uiModeAccessor = uiModeAccessor;

                        InitializeComponent();

                        // The title is the camera's string form, the same text used in the log
                        // messages.
                        Text = камера.ToString();

                        AMC.ClientOverlay = 7;

                        // The picture is stretched to the control, its context menu is allowed,
                        // and the listed entries are removed from the default toolbar.
                        AMC.StretchToFit = true;
                        AMC.EnableContextMenu = true;
                        AMC.ToolbarConfiguration = "default,-play,-fullsceen,-ptz,-mute,-volume";

                        // The mode and both radio buttons are set before the handlers are
                        // attached, so this initial state does not fire NavigationModeChanged and
                        // write the same value back.
                        AMC.UIMode = uiModeAccessor.UIModeIsRelative ? "ptz-relative" : "ptz-absolute";
                        radioButton_Center.Checked = !uiModeAccessor.UIModeIsRelative;
                        radioButton_Joystick.Checked = uiModeAccessor.UIModeIsRelative;
                        radioButton_Center.CheckedChanged += new System.EventHandler(this.NavigationModeChanged);
                        radioButton_Joystick.CheckedChanged += new System.EventHandler(this.NavigationModeChanged);


                        // Splitter layout is applied later by Показать through SetSplitter, after
                        // the bounds are set.
                        splitter.ReverseSymbol = true;


                        // Start runs inside the constructor, so an exception from the control
                        // propagates out of new, where Показать catches and logs it.
                        Start();
                }

                /// <summary>
                /// Forwards the stored panel height and visibility, as read from IUIModeAccessor,
                /// to the splitter.
                /// </summary>
                public void SetSplitter(int splitPosition, bool panelVisible)
                {
                        splitter.SetPosition(splitPosition, panelVisible);
                }

                /// <summary>
                /// Saves the window bounds and, unless closing was cancelled, stops the video
                /// stream.
                /// </summary>
                protected override void OnClosing(CancelEventArgs e)
                {
                        // Bounds are saved before the base call so they are stored even if a
                        // handler cancels the close.
                        uiModeAccessor.DialogBounds = Bounds;
                                
                        // Runs the Closing handlers, any of which may set e.Cancel.
                        base.OnClosing(e);

                        if (!e.Cancel)
                        {
                                // Errors from Stop are ignored so a failing stream cannot block
                                // the window from closing.
                                try
                                {
                                        AMC.Stop();
                                }
                                catch
                                { }
                        }

                        // Clears the single-instance reference so the next Показать builds a fresh
                        // window.
                        диалог = null;
                }

                /// <summary>
                /// Single window instance for the application; set by Показать and cleared in
                /// OnClosing, so a non-null value means a window is open or its creation stopped
                /// part-way.
                /// </summary>
                private static AXIS_PTZ_Dialog диалог = null;
                /// <summary>
                /// Entry point for callers: owner supplies the icon and the TopMost setting, and
                /// bounds is the fallback rectangle when nothing was saved. Steps run in a fixed
                /// order: rights check, reuse or close the current window, construct, apply icon,
                /// bounds, splitter and TopMost, create the control handle, then Show. Any
                /// exception before Show ends in a debug log entry and no window.
                /// </summary>
                public static void Показать(Imp.IPКамера  камера, 
                                            Form          owner,
                                            Rectangle     bounds,
                                            ILogSystem    logSystem,
                                            IUIModeAccessor     uiModeAccessor)                                            
                {
                        // Without control rights the window is never opened; the refusal is only
                        // logged as a critical event for this camera.
                        if (!камера.МожемУправлять)
                        {
                                String msg = "Недостаточно прав для управления камерой \"" + 
                                             камера                             + "\"";                         
                                logSystem.log_добавитьСобытие(new Событие(msg,
                                                                          ТипСобытияEnum.Критическое_событие,
                                                                          камера.Маркер
                                                                          ));
                                return;
                        }


                        // Only one PTZ window exists at a time, held in the static field диалог; a
                        // second camera replaces the first window.
                        if (диалог != null)
                        {
                                // Same camera: the existing window is brought forward and no new
                                // stream is started.
                                if (диалог.камера == камера)
                                {
                                        // если данное окно открыто, то расслабляемся
                                        диалог.Activate();                
                                        return;
                                }

                                // если открыто некоторое другое окно, то закрываем его
                                диалог.Close();
                        }



                        try
                        {
                                // The owner's TopMost is switched off while the AXIS control is
                                // created and restored right after, so the owner does not stay
                                // above the new window during construction.
                                bool owner_is_TopMost = owner.TopMost;
                                if (owner_is_TopMost)
                                {
                                        owner.TopMost = false;
                                }

                                // Closing the previous window above runs its OnClosing
                                // synchronously, which stops its stream and clears диалог before
                                // this assignment.
                                диалог = new AXIS_PTZ_Dialog(камера,
                                                             logSystem,
                                                             uiModeAccessor);
                                                             
                                if (owner_is_TopMost)
                                {
                                        owner.TopMost = true;
                                }

                                // The owner is used only for its icon and its TopMost flag; it is
                                // not assigned to the form's Owner property.
                                диалог.Icon = owner.Icon;                               

                                // An empty saved rectangle means no layout was stored yet, so the
                                // caller's bounds are used; otherwise the last closed position
                                // wins.
                                диалог.Bounds = uiModeAccessor.DialogBounds.IsEmpty ? 
                                                bounds :
                                                uiModeAccessor.DialogBounds;
                                                
                                // SplitPosition and PanelVisible are those last written by
                                // splitter_SplitterMoved of an earlier window, or whatever the
                                // accessor holds at first.
                                диалог.SetSplitter(uiModeAccessor.SplitPosition, 
                                                   uiModeAccessor.PanelVisible);

                                // A topmost owner would hide a normal window, so the dialog copies
                                // TopMost from the owner.
                                if (owner.TopMost)
                                {
                                        диалог.TopMost = true;
                                }

                                // The control is created inside the try so a failing ActiveX host
                                // is logged and the window is not shown; диалог may then still
                                // hold the half-built instance.
                                диалог.CreateControl();                           
                        }
                        catch (Exception e)
                        {
                                // Errors from construction, layout or CreateControl are logged as
                                // debug messages rather than critical ones, and the method returns
                                // without calling Show.
                                String msg = "Ошибка создания элемента AXIS Media Control : " + e.Message;
                                logSystem.log_добавитьСобытие(new Событие (msg,
                                                                           ТипСобытияEnum.Отладочное_Сообщение,
                                                                           камера.Маркер));
                                return;
                        }


                        // Reached only when the whole setup inside the try completed.
                        диалог.Show();
                }






                /// <summary>
                /// Stops any running stream, applies credentials and the camera URLs, then restarts
                /// playback; Stop comes first so URL changes do not hit a playing stream.
                /// </summary>
                public void Start()
                {                        
                        AMC.Stop();

                        
                        // The account comes from the camera's AXIS Media Control settings; the
                        // stored password is decrypted with a new RijndaelManaged instance on each
                        // Start.
                        String login = камера.Настройки_AXIS_Media_Control.УчётнаяЗаписьAXIS_PTZ.Имя;
                        // An empty login leaves the control's credentials untouched; sendCommand
                        // reads them back from AMC, so commands are sent without credentials in
                        // that case.
                        if (login != String.Empty)
                        {
                                AMC.MediaUsername = login;                                   
                                AMC.MediaPassword = Utils.CryptHelper.decrypt(камера.Настройки_AXIS_Media_Control.УчётнаяЗаписьAXIS_PTZ.Пароль, new System.Security.Cryptography.RijndaelManaged()); 
                        }

                        // Both URLs are built from the same IP, so the PTZ endpoint here and the
                        // one in sendRequest always target the same camera.
                        AMC.PTZControlURL = "http://" + камера.Настройки_AXIS_Media_Control.IP + "/axis-cgi/com/ptz.cgi";
                        // MJPEG stream endpoint on the same host as the PTZ URL above.
                        AMC.MediaURL =      "http://" + камера.Настройки_AXIS_Media_Control.IP + "/axis-cgi/mjpg/video.cgi";
                        
                        // Playback starts with the URLs and credentials just set.
                        AMC.Play();
                }



#region InitializeComponent()
        /// <summary>
        /// Designer-style layout: the video control fills the form, while the splitter and a 200 px
        /// scrollable tool panel dock at the bottom. Each button, slider and the splitter is wired
        /// to its handler here, except the two radio buttons, which the constructor wires after
        /// setting their initial state.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AXIS_PTZ_Dialog));
            this.AMC = new AxAXISMEDIACONTROLLib.AxAxisMediaControl();
            this.panel_ForToolBar = new System.Windows.Forms.Panel();
            this.panel_ToolBar = new System.Windows.Forms.Panel();
            this.groupBox_AutoFocus = new System.Windows.Forms.GroupBox();
            this.button_AutoFocus_Disable = new System.Windows.Forms.Button();
            this.button_AutoFocus_Enable = new System.Windows.Forms.Button();
            this.groupBox_IRFilter = new System.Windows.Forms.GroupBox();
            this.button_IRFilter_Auto = new System.Windows.Forms.Button();
            this.button_IRFilter_Disable = new System.Windows.Forms.Button();
            this.button_IRFilter_Enable = new System.Windows.Forms.Button();
            this.groupBox_BackLightComp = new System.Windows.Forms.GroupBox();
            this.button_BackLightComp_Disable = new System.Windows.Forms.Button();
            this.button_BackLightComp_Enable = new System.Windows.Forms.Button();
            this.groupBox_Navigation = new System.Windows.Forms.GroupBox();
            this.radioButton_Center = new System.Windows.Forms.RadioButton();
            this.radioButton_Joystick = new System.Windows.Forms.RadioButton();
            this.groupBox_IRIS = new System.Windows.Forms.GroupBox();
            this.rangeControl_IRIS = new RangeControl();
            this.button_IRISInc = new System.Windows.Forms.Button();
            this.button_IRISDec = new System.Windows.Forms.Button();
            this.groupBox_Zoom = new System.Windows.Forms.GroupBox();
            this.button_ZoomInc = new System.Windows.Forms.Button();
            this.button_ZoomDec = new System.Windows.Forms.Button();
            this.rangeControl_Zoom = new RangeControl();
            this.groupBox_Focus = new System.Windows.Forms.GroupBox();
            this.rangeControl_Focus = new RangeControl();
            this.button_FocusInc = new System.Windows.Forms.Button();
            this.button_FocusDec = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button_AutoIRIS_Enable = new System.Windows.Forms.Button();
            this.button_AutoIRIS_Disable = new System.Windows.Forms.Button();
            this.splitter = new CoolSplitter();
            ((System.ComponentModel.ISupportInitialize)(this.AMC)).BeginInit();
            this.panel_ForToolBar.SuspendLayout();
            this.panel_ToolBar.SuspendLayout();
            this.groupBox_AutoFocus.SuspendLayout();
            this.groupBox_IRFilter.SuspendLayout();
            this.groupBox_BackLightComp.SuspendLayout();
            this.groupBox_Navigation.SuspendLayout();
            this.groupBox_IRIS.SuspendLayout();
            this.groupBox_Zoom.SuspendLayout();
            this.groupBox_Focus.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // AMC
            // 
            this.AMC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AMC.Enabled = true;
            this.AMC.Location = new System.Drawing.Point(0, 0);
            this.AMC.Name = "AMC";
            this.AMC.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("AMC.OcxState")));
            this.AMC.Size = new System.Drawing.Size(624, 445);
            this.AMC.TabIndex = 0;
            // 
            // panel_ForToolBar
            // 
            this.panel_ForToolBar.AutoScroll = true;
            this.panel_ForToolBar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_ForToolBar.Controls.Add(this.panel_ToolBar);
            this.panel_ForToolBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_ForToolBar.Location = new System.Drawing.Point(0, 461);
            this.panel_ForToolBar.Name = "panel_ForToolBar";
            this.panel_ForToolBar.Size = new System.Drawing.Size(624, 200);
            this.panel_ForToolBar.TabIndex = 1;
            // 
            // panel_ToolBar
            // 
            this.panel_ToolBar.Controls.Add(this.groupBox_AutoFocus);
            this.panel_ToolBar.Controls.Add(this.groupBox_IRFilter);
            this.panel_ToolBar.Controls.Add(this.groupBox_BackLightComp);
            this.panel_ToolBar.Controls.Add(this.groupBox_Navigation);
            this.panel_ToolBar.Controls.Add(this.groupBox_IRIS);
            this.panel_ToolBar.Controls.Add(this.groupBox_Zoom);
            this.panel_ToolBar.Controls.Add(this.groupBox_Focus);
            this.panel_ToolBar.Controls.Add(this.groupBox1);
            this.panel_ToolBar.Location = new System.Drawing.Point(0, 0);
            this.panel_ToolBar.Name = "panel_ToolBar";
            this.panel_ToolBar.Size = new System.Drawing.Size(592, 280);
            this.panel_ToolBar.TabIndex = 0;
            // 
            // groupBox_AutoFocus
            // 
            this.groupBox_AutoFocus.Controls.Add(this.button_AutoFocus_Disable);
            this.groupBox_AutoFocus.Controls.Add(this.button_AutoFocus_Enable);
            this.groupBox_AutoFocus.Location = new System.Drawing.Point(8, 8);
            this.groupBox_AutoFocus.Name = "groupBox_AutoFocus";
            this.groupBox_AutoFocus.Size = new System.Drawing.Size(104, 56);
            this.groupBox_AutoFocus.TabIndex = 7;
            this.groupBox_AutoFocus.TabStop = false;
            this.groupBox_AutoFocus.Text = "Автофокус";
            // 
            // button_AutoFocus_Disable
            // 
            this.button_AutoFocus_Disable.Location = new System.Drawing.Point(56, 24);
            this.button_AutoFocus_Disable.Name = "button_AutoFocus_Disable";
            this.button_AutoFocus_Disable.Size = new System.Drawing.Size(40, 23);
            this.button_AutoFocus_Disable.TabIndex = 6;
            this.button_AutoFocus_Disable.Text = "Выкл";
            this.button_AutoFocus_Disable.Click += new System.EventHandler(this.button_AutoFocus_Disable_Click);
            // 
            // button_AutoFocus_Enable
            // 
            this.button_AutoFocus_Enable.Location = new System.Drawing.Point(8, 24);
            this.button_AutoFocus_Enable.Name = "button_AutoFocus_Enable";
            this.button_AutoFocus_Enable.Size = new System.Drawing.Size(40, 23);
            this.button_AutoFocus_Enable.TabIndex = 5;
            this.button_AutoFocus_Enable.Text = "Вкл";
            this.button_AutoFocus_Enable.Click += new System.EventHandler(this.button_AutoFocus_Enable_Click);
            // 
            // groupBox_IRFilter
            // 
            this.groupBox_IRFilter.Controls.Add(this.button_IRFilter_Auto);
            this.groupBox_IRFilter.Controls.Add(this.button_IRFilter_Disable);
            this.groupBox_IRFilter.Controls.Add(this.button_IRFilter_Enable);
            this.groupBox_IRFilter.Location = new System.Drawing.Point(8, 136);
            this.groupBox_IRFilter.Name = "groupBox_IRFilter";
            this.groupBox_IRFilter.Size = new System.Drawing.Size(224, 56);
            this.groupBox_IRFilter.TabIndex = 5;
            this.groupBox_IRFilter.TabStop = false;
            this.groupBox_IRFilter.Text = "ИК-фильтр";
            // 
            // button_IRFilter_Auto
            // 
            this.button_IRFilter_Auto.Location = new System.Drawing.Point(128, 24);
            this.button_IRFilter_Auto.Name = "button_IRFilter_Auto";
            this.button_IRFilter_Auto.Size = new System.Drawing.Size(48, 23);
            this.button_IRFilter_Auto.TabIndex = 5;
            this.button_IRFilter_Auto.Text = "Авто";
            this.button_IRFilter_Auto.Click += new System.EventHandler(this.button_IRFilter_Auto_Click);
            // 
            // button_IRFilter_Disable
            // 
            this.button_IRFilter_Disable.Location = new System.Drawing.Point(72, 24);
            this.button_IRFilter_Disable.Name = "button_IRFilter_Disable";
            this.button_IRFilter_Disable.Size = new System.Drawing.Size(48, 23);
            this.button_IRFilter_Disable.TabIndex = 4;
            this.button_IRFilter_Disable.Text = "Выкл";
            this.button_IRFilter_Disable.Click += new System.EventHandler(this.button_IRFilter_Disable_Click);
            // 
            // button_IRFilter_Enable
            // 
            this.button_IRFilter_Enable.Location = new System.Drawing.Point(16, 24);
            this.button_IRFilter_Enable.Name = "button_IRFilter_Enable";
            this.button_IRFilter_Enable.Size = new System.Drawing.Size(48, 23);
            this.button_IRFilter_Enable.TabIndex = 3;
            this.button_IRFilter_Enable.Text = "Вкл";
            this.button_IRFilter_Enable.Click += new System.EventHandler(this.button_IRFilter_Enable_Click);
            // 
            // groupBox_BackLightComp
            // 
            this.groupBox_BackLightComp.Controls.Add(this.button_BackLightComp_Disable);
            this.groupBox_BackLightComp.Controls.Add(this.button_BackLightComp_Enable);
            this.groupBox_BackLightComp.Location = new System.Drawing.Point(8, 72);
            this.groupBox_BackLightComp.Name = "groupBox_BackLightComp";
            this.groupBox_BackLightComp.Size = new System.Drawing.Size(224, 56);
            this.groupBox_BackLightComp.TabIndex = 4;
            this.groupBox_BackLightComp.TabStop = false;
            this.groupBox_BackLightComp.Text = "Компенсация задней подсветки";
            // 
            // button_BackLightComp_Disable
            // 
            this.button_BackLightComp_Disable.Location = new System.Drawing.Point(72, 23);
            this.button_BackLightComp_Disable.Name = "button_BackLightComp_Disable";
            this.button_BackLightComp_Disable.Size = new System.Drawing.Size(48, 24);
            this.button_BackLightComp_Disable.TabIndex = 1;
            this.button_BackLightComp_Disable.Text = "Выкл";
            this.button_BackLightComp_Disable.Click += new System.EventHandler(this.button_BackLightComp_Disable_Click);
            // 
            // button_BackLightComp_Enable
            // 
            this.button_BackLightComp_Enable.Location = new System.Drawing.Point(16, 23);
            this.button_BackLightComp_Enable.Name = "button_BackLightComp_Enable";
            this.button_BackLightComp_Enable.Size = new System.Drawing.Size(48, 24);
            this.button_BackLightComp_Enable.TabIndex = 0;
            this.button_BackLightComp_Enable.Text = "Вкл";
            this.button_BackLightComp_Enable.Click += new System.EventHandler(this.button_BackLightComp_Enable_Click);
            // 
            // groupBox_Navigation
            // 
            this.groupBox_Navigation.Controls.Add(this.radioButton_Center);
            this.groupBox_Navigation.Controls.Add(this.radioButton_Joystick);
            this.groupBox_Navigation.Location = new System.Drawing.Point(8, 200);
            this.groupBox_Navigation.Name = "groupBox_Navigation";
            this.groupBox_Navigation.Size = new System.Drawing.Size(112, 72);
            this.groupBox_Navigation.TabIndex = 3;
            this.groupBox_Navigation.TabStop = false;
            this.groupBox_Navigation.Text = "Управление";
            // 
            // radioButton_Center
            // 
            this.radioButton_Center.Location = new System.Drawing.Point(8, 48);
            this.radioButton_Center.Name = "radioButton_Center";
            this.radioButton_Center.Size = new System.Drawing.Size(96, 16);
            this.radioButton_Center.TabIndex = 1;
            this.radioButton_Center.Text = "Центр";
            // 
            // radioButton_Joystick
            // 
            this.radioButton_Joystick.Location = new System.Drawing.Point(8, 24);
            this.radioButton_Joystick.Name = "radioButton_Joystick";
            this.radioButton_Joystick.Size = new System.Drawing.Size(96, 16);
            this.radioButton_Joystick.TabIndex = 0;
            this.radioButton_Joystick.Text = "Джойстик";
            // 
            // groupBox_IRIS
            // 
            this.groupBox_IRIS.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_IRIS.Controls.Add(this.rangeControl_IRIS);
            this.groupBox_IRIS.Controls.Add(this.button_IRISInc);
            this.groupBox_IRIS.Controls.Add(this.button_IRISDec);
            this.groupBox_IRIS.Location = new System.Drawing.Point(240, 136);
            this.groupBox_IRIS.Name = "groupBox_IRIS";
            this.groupBox_IRIS.Size = new System.Drawing.Size(344, 56);
            this.groupBox_IRIS.TabIndex = 2;
            this.groupBox_IRIS.TabStop = false;
            this.groupBox_IRIS.Text = "Диафрагма";
            // 
            // rangeControl_IRIS
            // 
            this.rangeControl_IRIS.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rangeControl_IRIS.Color = System.Drawing.Color.Gray;
            this.rangeControl_IRIS.Cursor = System.Windows.Forms.Cursors.Hand;
            this.rangeControl_IRIS.Location = new System.Drawing.Point(32, 23);
            this.rangeControl_IRIS.Maximin = 50;
            this.rangeControl_IRIS.Minimum = -50;
            this.rangeControl_IRIS.Name = "rangeControl_IRIS";
            this.rangeControl_IRIS.Size = new System.Drawing.Size(280, 24);
            this.rangeControl_IRIS.TabIndex = 6;
            this.rangeControl_IRIS.Scroll += new System.Windows.Forms.ScrollEventHandler(this.rangeControl_IRIS_Scroll);
            // 
            // button_IRISInc
            // 
            this.button_IRISInc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_IRISInc.Location = new System.Drawing.Point(312, 24);
            this.button_IRISInc.Name = "button_IRISInc";
            this.button_IRISInc.Size = new System.Drawing.Size(24, 23);
            this.button_IRISInc.TabIndex = 4;
            this.button_IRISInc.Text = ">";
            this.button_IRISInc.Click += new System.EventHandler(this.button_IRISInc_Click);
            // 
            // button_IRISDec
            // 
            this.button_IRISDec.Location = new System.Drawing.Point(8, 24);
            this.button_IRISDec.Name = "button_IRISDec";
            this.button_IRISDec.Size = new System.Drawing.Size(24, 23);
            this.button_IRISDec.TabIndex = 3;
            this.button_IRISDec.Text = "<";
            this.button_IRISDec.Click += new System.EventHandler(this.button_IRISDec_Click);
            // 
            // groupBox_Zoom
            // 
            this.groupBox_Zoom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Zoom.Controls.Add(this.button_ZoomInc);
            this.groupBox_Zoom.Controls.Add(this.button_ZoomDec);
            this.groupBox_Zoom.Controls.Add(this.rangeControl_Zoom);
            this.groupBox_Zoom.Location = new System.Drawing.Point(240, 8);
            this.groupBox_Zoom.Name = "groupBox_Zoom";
            this.groupBox_Zoom.Size = new System.Drawing.Size(344, 56);
            this.groupBox_Zoom.TabIndex = 0;
            this.groupBox_Zoom.TabStop = false;
            this.groupBox_Zoom.Text = "Zoom";
            // 
            // button_ZoomInc
            // 
            this.button_ZoomInc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_ZoomInc.Location = new System.Drawing.Point(312, 24);
            this.button_ZoomInc.Name = "button_ZoomInc";
            this.button_ZoomInc.Size = new System.Drawing.Size(24, 23);
            this.button_ZoomInc.TabIndex = 1;
            this.button_ZoomInc.Text = ">";
            this.button_ZoomInc.Click += new System.EventHandler(this.button_ZoomInc_Click);
            // 
            // button_ZoomDec
            // 
            this.button_ZoomDec.Location = new System.Drawing.Point(8, 24);
            this.button_ZoomDec.Name = "button_ZoomDec";
            this.button_ZoomDec.Size = new System.Drawing.Size(24, 23);
            this.button_ZoomDec.TabIndex = 0;
            this.button_ZoomDec.Text = "<";
            this.button_ZoomDec.Click += new System.EventHandler(this.button_ZoomDec_Click);
            // 
            // rangeControl_Zoom
            // 
            this.rangeControl_Zoom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rangeControl_Zoom.Color = System.Drawing.Color.Gray;
            this.rangeControl_Zoom.Cursor = System.Windows.Forms.Cursors.Hand;
            this.rangeControl_Zoom.Location = new System.Drawing.Point(32, 24);
            this.rangeControl_Zoom.Maximin = 100;
            this.rangeControl_Zoom.Minimum = 0;
            this.rangeControl_Zoom.Name = "rangeControl_Zoom";
            this.rangeControl_Zoom.Size = new System.Drawing.Size(280, 24);
            this.rangeControl_Zoom.TabIndex = 4;
            this.rangeControl_Zoom.Scroll += new System.Windows.Forms.ScrollEventHandler(this.rangeControl_Zoom_Scroll);
            // 
            // groupBox_Focus
            // 
            this.groupBox_Focus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Focus.Controls.Add(this.rangeControl_Focus);
            this.groupBox_Focus.Controls.Add(this.button_FocusInc);
            this.groupBox_Focus.Controls.Add(this.button_FocusDec);
            this.groupBox_Focus.Location = new System.Drawing.Point(240, 72);
            this.groupBox_Focus.Name = "groupBox_Focus";
            this.groupBox_Focus.Size = new System.Drawing.Size(344, 56);
            this.groupBox_Focus.TabIndex = 1;
            this.groupBox_Focus.TabStop = false;
            this.groupBox_Focus.Text = "Фокус";
            // 
            // rangeControl_Focus
            // 
            this.rangeControl_Focus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rangeControl_Focus.Color = System.Drawing.Color.Gray;
            this.rangeControl_Focus.Cursor = System.Windows.Forms.Cursors.Hand;
            this.rangeControl_Focus.Location = new System.Drawing.Point(32, 24);
            this.rangeControl_Focus.Maximin = 50;
            this.rangeControl_Focus.Minimum = -50;
            this.rangeControl_Focus.Name = "rangeControl_Focus";
            this.rangeControl_Focus.Size = new System.Drawing.Size(280, 24);
            this.rangeControl_Focus.TabIndex = 5;
            this.rangeControl_Focus.Scroll += new System.Windows.Forms.ScrollEventHandler(this.rangeControl_Focus_Scroll);
            // 
            // button_FocusInc
            // 
            this.button_FocusInc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_FocusInc.Location = new System.Drawing.Point(312, 24);
            this.button_FocusInc.Name = "button_FocusInc";
            this.button_FocusInc.Size = new System.Drawing.Size(24, 23);
            this.button_FocusInc.TabIndex = 3;
            this.button_FocusInc.Text = ">";
            this.button_FocusInc.Click += new System.EventHandler(this.button_FocusInc_Click);
            // 
            // button_FocusDec
            // 
            this.button_FocusDec.Location = new System.Drawing.Point(8, 24);
            this.button_FocusDec.Name = "button_FocusDec";
            this.button_FocusDec.Size = new System.Drawing.Size(24, 23);
            this.button_FocusDec.TabIndex = 2;
            this.button_FocusDec.Text = "<";
            this.button_FocusDec.Click += new System.EventHandler(this.button_FocusDec_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button_AutoIRIS_Enable);
            this.groupBox1.Controls.Add(this.button_AutoIRIS_Disable);
            this.groupBox1.Location = new System.Drawing.Point(120, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(112, 56);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Автодиафрагма";
            // 
            // button_AutoIRIS_Enable
            // 
            this.button_AutoIRIS_Enable.Location = new System.Drawing.Point(8, 24);
            this.button_AutoIRIS_Enable.Name = "button_AutoIRIS_Enable";
            this.button_AutoIRIS_Enable.Size = new System.Drawing.Size(40, 23);
            this.button_AutoIRIS_Enable.TabIndex = 6;
            this.button_AutoIRIS_Enable.Text = "Вкл";
            this.button_AutoIRIS_Enable.Click += new System.EventHandler(this.button_AutoIRIS_Enable_Click);
            // 
            // button_AutoIRIS_Disable
            // 
            this.button_AutoIRIS_Disable.Location = new System.Drawing.Point(56, 24);
            this.button_AutoIRIS_Disable.Name = "button_AutoIRIS_Disable";
            this.button_AutoIRIS_Disable.Size = new System.Drawing.Size(40, 23);
            this.button_AutoIRIS_Disable.TabIndex = 5;
            this.button_AutoIRIS_Disable.Text = "Выкл";
            this.button_AutoIRIS_Disable.Click += new System.EventHandler(this.button_AutoIRIS_Disable_Click);
            // 
            // splitter
            // 
            this.splitter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter.Location = new System.Drawing.Point(0, 445);
            this.splitter.MinExtra = 0;
            this.splitter.MinSize = 0;
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(624, 16);
            this.splitter.TabIndex = 2;
            this.splitter.TabStop = false;
            this.splitter.Click += new System.EventHandler(this.splitter_Click);
            this.splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_SplitterMoved);
            // 
            // AXIS_PTZ_Dialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(624, 661);
            this.Controls.Add(this.AMC);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.panel_ForToolBar);
            this.MinimizeBox = false;
            this.Name = "AXIS_PTZ_Dialog";
            ((System.ComponentModel.ISupportInitialize)(this.AMC)).EndInit();
            this.panel_ForToolBar.ResumeLayout(false);
            this.panel_ToolBar.ResumeLayout(false);
            this.groupBox_AutoFocus.ResumeLayout(false);
            this.groupBox_IRFilter.ResumeLayout(false);
            this.groupBox_BackLightComp.ResumeLayout(false);
            this.groupBox_Navigation.ResumeLayout(false);
            this.groupBox_IRIS.ResumeLayout(false);
            this.groupBox_Zoom.ResumeLayout(false);
            this.groupBox_Focus.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
#endregion







                /// <summary>
                /// Called for both radio buttons, so it also runs for the button being unchecked;
                /// reading radioButton_Center makes both calls end in the same state.
                /// </summary>
                private void NavigationModeChanged(object sender, System.EventArgs e)
                {                        
                        // Центр maps to absolute mode and Джойстик to relative; the accessor is
                        // updated together with the control so the next window opens in the same
                        // mode.
                        if (radioButton_Center.Checked)
                        {
                                AMC.UIMode = "ptz-absolute";
                                uiModeAccessor.UIModeIsRelative = false;
                        }
                        else
                        {
                                AMC.UIMode = "ptz-relative";
                                uiModeAccessor.UIModeIsRelative = true;
                        }                        
                }






                /// <summary>
                /// Every PTZ parameter is sent to camera 1 on the device at the configured IP.
                /// </summary>
                private void sendRequest(String _params)
                {
                        sendCommand("/axis-cgi/com/ptz.cgi?camera=1&" + _params);
                }

                /// <summary>
                /// Sends an HTTP GET without waiting for the reply; only errors raised while
                /// creating or starting the request are logged, as debug messages.
                /// </summary>
                private void sendCommand(String _params)
                {
                        // _params must begin with a slash because it is appended directly after
                        // the IP.
                        String url = "http://" + камера.Настройки_AXIS_Media_Control.IP + _params;

                        try
                        {
                                // WebRequest.Create throws on a malformed URL, such as one built
                                // from an empty IP; that exception lands in the catch below.
                                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);                                
                                
                                // Credentials are attached only when Start stored a non-empty
                                // login in the control.
                                if ((AMC.MediaUsername != null) && (AMC.MediaUsername != String.Empty))
                                {
                                        // The password is also read back from the control, meaning
                                        // the decrypted value that Start set.
                                        request.Credentials =  new NetworkCredential(AMC.MediaUsername, AMC.MediaPassword);
                                }
                                
                                // The request runs asynchronously so a slow camera does not freeze
                                // the window.
                                request.BeginGetResponse(new AsyncCallback(responseHandler), request);
                        }
                        catch (Exception e)
                        {
                                String msg = "Ошибка посылки управляющей команды камере \"" + 
                                             камера + 
                                             "\" : " + e.Message;                                     
                                logSystem.log_добавитьСобытие(new Событие (msg,
                                                                           ТипСобытияEnum.Отладочное_Сообщение,
                                                                           камера.Маркер));
                                // The command is dropped after logging; nothing retries it.
                                return;
                        }
                }

                /// <summary>
                /// Completion callback for BeginGetResponse: the response body is never read, only
                /// disposed, so the connection is released. Every failure here is swallowed and
                /// nothing is logged.
                /// </summary>
                private void responseHandler(IAsyncResult ar)
                {
                        try
                        {
                                // The request object passed as state to BeginGetResponse comes
                                // back here.
                                HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
                                using (WebResponse response = request.EndGetResponse(ar))
                                { }
                        }
                        catch (WebException e)
                        {
                                // An HTTP error status, such as 401 for wrong credentials, arrives
                                // as a WebException whose Response must be closed to free the
                                // connection.
                                if (e.Response != null)
                                {
                                        e.Response.Close();
                                }
                        }
                        catch
                        { }
                }

                private void button_ZoomInc_Click(object sender, System.EventArgs e)
                {
                        // Relative steps: zoom and focus move by 2500 per click, the iris by 250,
                        // negative values going the other way.
                        sendRequest("rzoom=2500");
                }

                private void button_ZoomDec_Click(object sender, System.EventArgs e)
                {
                        sendRequest("rzoom=-2500");
                }

                private void button_FocusInc_Click(object sender, System.EventArgs e)
                {
                        sendRequest("rfocus=2500");
                }

                private void button_FocusDec_Click(object sender, System.EventArgs e)
                {
                        sendRequest("rfocus=-2500");                        
                }

                private void button_IRISInc_Click(object sender, System.EventArgs e)
                {
                        sendRequest("riris=250");
                }

                private void button_IRISDec_Click(object sender, System.EventArgs e)
                {
                        sendRequest("riris=-250");                        
                }

                private void rangeControl_Zoom_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
                {
                        // The zoom slider runs 0..100, matching the bar width of 100, so its value
                        // is sent unchanged; e.g. 40 gives barcoord=40,1.
                        sendRequest("zoombar=100,horisontal&barcoord=" + e.NewValue + ",1");                        
                }

                private void rangeControl_Focus_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
                {
                        // The focus slider runs -50..50; subtracting Minimum maps it onto the
                        // 0..100 bar, e.g. -50 -> 0, 0 -> 50, 20 -> 70.
                        sendRequest("focusbar=100,horisontal&barcoord=" + (e.NewValue - rangeControl_Focus.Minimum) + ",1");                        
                }

                private void rangeControl_IRIS_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
                {
                        // Same mapping as focus: iris slider -50..50 becomes 0..100, e.g. 10 ->
                        // 60.
                        sendRequest("irisbar=100,horisontal&barcoord=" + (e.NewValue - rangeControl_IRIS.Minimum) + ",1");                        
                }






                /// <summary>
                /// Each on/off button sends one fixed parameter; the camera's current state is
                /// never read back, so the buttons do not reflect the active setting.
                /// </summary>
                private void button_AutoFocus_Enable_Click(object sender, System.EventArgs e)
                {
                        sendRequest("autofocus=on");
                }

                private void button_AutoFocus_Disable_Click(object sender, System.EventArgs e)
                {
                        sendRequest("autofocus=off");
                }

                private void button_AutoIRIS_Enable_Click(object sender, System.EventArgs e)
                {
                        sendRequest("autoiris=on");
                }

                private void button_AutoIRIS_Disable_Click(object sender, System.EventArgs e)
                {
                        sendRequest("autoiris=off");
                }                

                private void button_BackLightComp_Enable_Click(object sender, System.EventArgs e)
                {
                        sendRequest("backlight=on");
                }

                private void button_BackLightComp_Disable_Click(object sender, System.EventArgs e)
                {
                        sendRequest("backlight=off");
                }
                
                /// <summary>
                /// The IR cut filter has three states, so its group has an Auto button alongside on
                /// and off.
                /// </summary>
                private void button_IRFilter_Enable_Click(object sender, System.EventArgs e)
                {
                        sendRequest("ircutfilter=on");
                }

                private void button_IRFilter_Disable_Click(object sender, System.EventArgs e)
                {
                        sendRequest("ircutfilter=off");
                }

                private void button_IRFilter_Auto_Click(object sender, System.EventArgs e)
                {
                        sendRequest("ircutfilter=auto");
                }

                /// <summary>
                /// Clicking the splitter toggles the tool panel; the window height changes by the
                /// panel height so the video area keeps its size.
                /// </summary>
                private void splitter_Click(object sender, System.EventArgs e)
                {
                        if (splitter.SplitPosition > 0)
                        {                                
                                // Panel open: the window shrinks by the current panel height, e.g.
                                // 200 px.
                                Height -= splitter.SplitPosition;                                
                        }
                        else
                        {
                                // Panel collapsed: the window grows back by the height the panel
                                // had before collapsing.
                                Height += splitter.RestoredSplitPosition;
                        }
                }                

                /// <summary>
                /// Stores the panel state for the next window.
                /// </summary>
                private void splitter_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
                {
                        // A position is stored only while positive, so collapsing keeps the last
                        // open height for the next restore.
                        if (splitter.SplitPosition > 0)
                        {
                                // Example: dragging the panel to 150 px stores 150 and visible;
                                // collapsing it afterwards leaves 150 stored and only sets visible
                                // to false.
                                uiModeAccessor.SplitPosition = splitter.SplitPosition;
                                uiModeAccessor.PanelVisible = true;
                        }
                        else
                        {
                                uiModeAccessor.PanelVisible = false;
                        }
                }




        }
}
