/*
 * Builds a panel for one channel where the operator enters a plate number, a direction, a camera
 * address and two image paths. "Передать" raises GenerateMessage with an EventArgIfaceSDK built
 * from the current entries. AddRow lays the rows out top to bottom by advancing a shared y offset.
 * The direction's list index is mapped to -1, 1 or 0 only when the event is built. ChannelIndex
 * and ChannelName come from the zero-based index given to the constructor.
 */
using System;
using System.Windows.Forms;
using Alrelin.BL.Net.SDK;

namespace Alrelin.Auto.Controls
{
    /// <summary>
    /// Panel of one channel of the SDK recognizer: the operator types a plate number, its
    /// direction, the camera address and the image files, and "Передать" raises GenerateMessage
    /// with them as an EventArgIfaceSDK, as if the channel had recognised the car.
    /// </summary>
    public class SDKChannelInterfaceControl : UserControl
    {
        public event EventHandler GenerateMessage;

        private readonly int _channelIndex;
        /// <summary>
        /// Passed unchanged as MayDBConnect on every raised event. The control does not otherwise
        /// use it.
        /// </summary>
        private readonly bool _mayConnectToDB;
        private readonly TextBox _carNo = new TextBox();
        private readonly ComboBox _direction = new ComboBox();
        private readonly TextBox _ip = new TextBox();
        private readonly TextBox _carImage = new TextBox();
        private readonly TextBox _carNoImage = new TextBox();
        private readonly Button _send = new Button();
        private readonly Label _channelLabel = new Label();

        public SDKChannelInterfaceControl(int channelIndex, bool mayConnectToDB)
        {
            _channelIndex = channelIndex;
            _mayConnectToDB = mayConnectToDB;
            Size = new System.Drawing.Size(260, 190);

            int y = 8;
            // ChannelName reads _channelIndex, so the index must be assigned first, as it is
            // above.
            _channelLabel.Text = ChannelName;
            AddRow("Канал", _channelLabel, ref y);
            AddRow("Номер", _carNo, ref y);
            _direction.DropDownStyle = ComboBoxStyle.DropDownList;
            // This item order fixes the mapping in Direction: index 1 gives -1, index 2 gives 1,
            // and anything else gives 0.
            _direction.Items.AddRange(new object[] { "неизвестно", "вверх", "вниз" });
            _direction.SelectedIndex = 0;
            AddRow("Направление", _direction, ref y);
            AddRow("IP камеры", _ip, ref y);
            AddRow("Кадр", _carImage, ref y);
            AddRow("Номер (кадр)", _carNoImage, ref y);
            _send.Text = "Передать";
            // After six rows, y is 8 + 6 × 27 = 170, so the button sits under the last row,
            // aligned to the right edge of the fields.
            _send.SetBounds(172, y, 80, 23);
            _send.Click += (s, e) => OnGenerateMessage();
            Controls.Add(_send);
        }

        private void AddRow(string caption, Control control, ref int y)
        {
            Label l = new Label { Text = caption };
            // The caption is set 3 px lower so its text lines up with the 21 px field. Each row
            // takes 27 px.
            l.SetBounds(8, y + 3, 80, 20);
            control.SetBounds(92, y, 160, 21);
            Controls.Add(l);
            Controls.Add(control);
            y += 27;
        }

        public int ChannelIndex
        {
            get { return _channelIndex; }
        }

        public string ChannelName
        {
            // One-based for display: index 0 gives "Канал 1".
            get { return "Канал " + (_channelIndex + 1); }
        }

        /// <summary>As CarDescription.carDirection holds it: up -1, down 1, unknown 0.</summary>
        private int Direction
        {
            get
            {
                switch (_direction.SelectedIndex)
                {
                    case 1: return -1;
                    case 2: return 1;
                    default: return 0;
                }
            }
        }

        /// <summary>The cell showing this channel got the focus: the plate is typed next.</summary>
        public void SetFocus()
        {
            _carNo.Focus();
        }

        /// <summary>
        /// Only removes the label highlight. It does not move the focus anywhere.
        /// </summary>
        public void ClearFocus()
        {
            HighliteLabel(false);
        }

        /// <summary>Marks the channel's name while its cell is chosen in configuration mode.</summary>
        public void HighliteLabel(bool highlite)
        {
            _channelLabel.BackColor = highlite ? System.Drawing.SystemColors.Highlight : System.Drawing.SystemColors.Control;
            _channelLabel.ForeColor = highlite ? System.Drawing.SystemColors.HighlightText : System.Drawing.SystemColors.ControlText;
        }

        private void OnGenerateMessage()
        {
            EventArgIfaceSDK e = new EventArgIfaceSDK
            {
                ChannelIndex = _channelIndex,
                ChannelName = ChannelName,
                CarNo = _carNo.Text,
                Direction = Direction,
                Ip = _ip.Text,
                CarImage = _carImage.Text,
                CarNoImage = _carNoImage.Text,
                MayDBConnect = _mayConnectToDB
            };
            // Values are read at click time. With no handler attached, the click does nothing.
            GenerateMessage?.Invoke(this, e);
        }
    }
}
