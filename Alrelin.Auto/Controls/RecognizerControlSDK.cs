/*
 * Hosts the SDK video panel and keeps one SDKChannelInterfaceControl per configured channel, laid
 * out as a two-by-two grid over panelI. On start, each channel is bound to its video cell, and
 * each channel not reported as Correct has its interface control passed to the video panel for
 * that cell. Message events from the channel controls are re-raised as MessageGenerated, and
 * changes to Enabled are pushed down to them.
 */
namespace Alrelin.Auto.Controls
{
    using VideoPanelType = Alrelin.Common.Video.VideoPanelType;
    using System.Windows.Forms;
    using global::Alrelin.DominationWrapper;
    using Mirivio.Extentions.Configuration;
    using Domination;
    using Alrelin.AppFramework;
    using Alrelin.Common.Video;

    public class RecognizerControlSDK : RecognizerControlBase
    {
        /// <summary>
        /// Indexed by channel number; created once in the constructor with MaxChannelCount entries.
        /// </summary>
        private SDKChannelInterfaceControl[] _scics;

        private IServerConfig _config;

        public RecognizerControlSDK(IImageDispatcher6 imageDisp, ISubscriber subscr, bool mayConnectToDB)
            : base (imageDisp, subscr)
        {
            _config = Mirivio.Extentions.Configuration.Implimentation.ConfigManager.Instance.Current;

            _scics = new SDKChannelInterfaceControl[_config.MaxChannelCount];
            for (int i = 0; i < _config.MaxChannelCount; i++)
            {
                SDKChannelInterfaceControl scic = new SDKChannelInterfaceControl(i, mayConnectToDB);
                scic.Dock = DockStyle.None;
                scic.GenerateMessage += new System.EventHandler(scic_GenerateMessage);
                _scics[i] = scic;
            }

            this.Dock = DockStyle.Fill;

            panelI.Move += panelI_Move;
            panelI.Resize += panelI_Resize;
            ResizeControls();
        }

        /// <summary>
        /// Supplies the base class with an SDK video panel; OnStart casts its cells to
        /// CellRecognizedBase and the panel to VideoPanelSDK.
        /// </summary>
        protected override VideoPanelBase CreateVideoPanel(VideoPanelType type)
        {
            return new MyVideo.VideoPanelSDK(type);
        }
        
        /// <summary>
        /// Channel i goes to video cell i.
        /// </summary>
        protected override void OnStart(ChannelDescription[] channels)
        {
            for (int i = 0; i < channels.Length; ++i)
            {
                ((MyVideo.CellRecognizedBase)VideoPanel[i]).RecStart(ImageDisp, channels[i], Subscriber);               // запуск канала для добавления изображения
                VideoPanel.SetName(channels[i].channelName, i);
                if (!channels[i].Correct)
                {
                    ((MyVideo.VideoPanelSDK)VideoPanel).SetControl(_scics[i], i);
                }
            }
        }

        /// <summary>
        /// Splits panelI's client area into four equal quarters, row by row, and gives channel i
        /// quarter i. Example: a 640x480 area gives 320x240 cells at (0,0), (320,0), (0,240) and
        /// (320,240). With odd sizes, integer division leaves the last pixel uncovered.
        /// </summary>
        private void ResizeControls()
        {
            System.Drawing.Rectangle cr = panelI.ClientRectangle;

            int xx0 = cr.X;
            int yy0 = cr.Y;
            int w2 = cr.Width / 2;
            int h2 = cr.Height / 2;
            System.Drawing.Rectangle[] resRects = new System.Drawing.Rectangle[4]
            {
                new System.Drawing.Rectangle(xx0, yy0, w2, h2),
                new System.Drawing.Rectangle(xx0 + w2, yy0, w2, h2),
                new System.Drawing.Rectangle(xx0, yy0 + h2, w2, h2),
                new System.Drawing.Rectangle(xx0 + w2, yy0 + h2, w2, h2)
            };

            for (int i = 0; i < _config.MaxChannelCount; i++)
            {
                System.Drawing.Size ssize = new System.Drawing.Size(resRects[i].Width,resRects[i].Height);
                System.Drawing.Point pos = new System.Drawing.Point(resRects[i].X, resRects[i].Y);
                _scics[i].Size = ssize;
                _scics[i].Location = pos;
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

        /// <summary>
        /// Copies the new Enabled value onto every channel control.
        /// </summary>
        protected override void OnEnabledChanged(System.EventArgs e)
        {
            base.OnEnabledChanged(e);

            bool enabled = Enabled;

            for (int i = 0; i < _config.MaxChannelCount; i++)
            {
                _scics[i].Enabled = enabled;
            }
        }

        /// <summary>
        /// Moving or resizing panelI relays out the channel controls; exceptions from the layout
        /// are swallowed.
        /// </summary>
        private void panelI_Move(object sender, System.EventArgs e)
        {
            try
            {
                ResizeControls();
            }
            catch { }
        }

        private void panelI_Resize(object sender, System.EventArgs e)
        {
            try
            {
                ResizeControls();
            }
            catch { }
        }
    }
}
