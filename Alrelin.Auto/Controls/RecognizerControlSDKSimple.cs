/*
 * A stand-alone user control that shows one SDKChannelInterfaceControl per configured channel,
 * each wrapped in a bordered panel on a two-by-two grid, with no video panel behind it. It
 * implements IRecognizerControl. ChangeMode toggles a flag and raises ChangeWorkingMode, while the
 * start, pause, stop and other interface members do nothing, and Start returns false. The layout
 * is recomputed in the constructor and whenever onMove is called.
 */
namespace Alrelin.Auto.Controls
{
    using System.Drawing;
    using System.Windows.Forms;
    using Alrelin.BL.BD;
    using Mirivio.Extentions.Configuration;
    using Alrelin.AppFramework;

    /// <summary>
    /// Класс, предназначенный для работы с аппаратурой и видеофайлов
    /// </summary>
    public class RecognizerControlSDKSimple : UserControl, IRecognizerControl
    {
        /// <summary>
        /// Bordered containers, one per channel. Each holds the matching control from _scics docked
        /// to fill it, and the panels are what ResizeControls positions.
        /// </summary>
        private Panel[] _panels;
        
        /// <summary>
        /// Панели, в которых находится видео с камер
        /// </summary>
        private SDKChannelInterfaceControl[] _scics;

        private IServerConfig _config;

        private bool _isWorkingMode;
        
        /// <summary>
        /// Конструктор
        /// </summary>
        public RecognizerControlSDKSimple(bool mayConnectToDB)
        {
            InitializeComponent();

            _config = Mirivio.Extentions.Configuration.Implimentation.ConfigManager.Instance.Current;

            _panels = new Panel[_config.MaxChannelCount];

            _scics = new SDKChannelInterfaceControl[_config.MaxChannelCount];
            for (int i = 0; i < _config.MaxChannelCount; i++)
            {
                _panels[i] = new Panel();
                _panels[i].Dock = DockStyle.None;
                _panels[i].BorderStyle = BorderStyle.Fixed3D;

                SDKChannelInterfaceControl scic = new SDKChannelInterfaceControl(i, mayConnectToDB);
                scic.Dock = DockStyle.Fill;
                scic.GenerateMessage += new System.EventHandler(scic_GenerateMessage);
                _scics[i] = scic;

                _panels[i].Controls.Add(scic);
                this.Controls.Add(_panels[i]);
            }

            this.Dock = DockStyle.Fill;

            ResizeControls();
        }

        /// <summary>
        /// Метод изменения размеров панелей с видео
        /// </summary>
        private void ResizeControls()
        {
            // Same quarter grid as RecognizerControlSDK, but over this control's own client area
            // and applied to the panels; the inner controls follow by docking. Example: the
            // designer size of 392x304 gives 196x152 panels.
            Rectangle cr = this.ClientRectangle;
            Rectangle[] resRects;
            int maxChCount = _config.MaxChannelCount;

            int xx0 = cr.X;
            int yy0 = cr.Y;
            int w2 = cr.Width / 2;
            int h2 = cr.Height / 2;
            resRects = new System.Drawing.Rectangle[4]
            {
                new Rectangle(xx0, yy0, w2, h2),
                new Rectangle(xx0 + w2, yy0, w2, h2),
                new Rectangle(xx0, yy0 + h2, w2, h2),
                new Rectangle(xx0 + w2, yy0 + h2, w2, h2),
            };

            for (int i = 0; i < maxChCount; i++)
            {
                Size ssize = new Size(resRects[i].Width, resRects[i].Height);
                Point pos = new Point(resRects[i].X, resRects[i].Y);
                _panels[i].Size = ssize;
                _panels[i].Location = pos;
            }
        }

        /// <summary>
        /// Событие, возникающее при обработки сообщения тревоги
        /// </summary>
        public event System.EventHandler MessageGenerated;
        /// <summary>
        /// Вызывается для генерации события MessageGenerated
        /// </summary>
        private void scic_GenerateMessage(object sender, System.EventArgs e)
        {
            if (MessageGenerated != null)
            {
                MessageGenerated(sender, e);
            }
        }

        protected override void OnEnabledChanged(System.EventArgs e)
        {
            base.OnEnabledChanged(e);

            bool enabled = Enabled;

            // Enables or disables both the panel and its control for every channel.
            for (int i = 0; i < _config.MaxChannelCount; i++)
            {
                _panels[i].Enabled = enabled;
                _scics[i].Enabled = enabled;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // RecognizeControlSDK
            // 
            this.Name = "RecognizeControlSDK";
            this.Size = new System.Drawing.Size(392, 304);
        }
        #endregion

        /// <summary>
        /// Событие смены рабочего режима
        /// </summary>
        public event ChangeModeHandler ChangeWorkingMode;
        
        /// <summary>
        /// Метод, обрабатывающий сообщение о смене размеров панели.
        /// </summary>
        public void onMove()
        {
            // Layout is recomputed here and in the constructor.
            ResizeControls();
        }

        /// <summary>
        /// Empty IRecognizerControl members.
        /// </summary>
        public void FlushDatabase()
        {}

        public void StopAll()
        {}

        public void CloseAllForm()
        {}

        /// <summary>
        /// Always reports started, even though Start does nothing and returns false.
        /// </summary>
        public bool HadBeenStarted => true;

        public void ChangeMode()
        {
            // Toggles working mode. The flag starts false, so the first call switches to working
            // mode and notifies subscribers with true.
            _isWorkingMode = !_isWorkingMode;
            if (ChangeWorkingMode != null)
            {
                ChangeWorkingMode(_isWorkingMode);
            }
        }

        public void onKeyDown(KeyEventArgs e)
        {}

        public bool IsWorkingMode => this._isWorkingMode;

        public bool Start(AppFramework.ChannelDescription[] channels, bool realtime) { return false; }

        public void Pause()
        {}

        public void SetDirectXOutput(bool enabled)
        {
        }
    }
}
