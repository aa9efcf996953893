/*
 * Shows a topmost notice that the server link is lost, counts down once a second, and reports the
 * outcome through IsOk and IsInBackground. Retry and the end of the countdown set IsOk. "В фоне"
 * sets IsInBackground and is visible only when allowBackground is true. Cancel or Escape leaves
 * both false. The timer starts when the form is shown and stops when it closes, so the countdown
 * covers only the time on screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.AutoClient.Controls
{
    /// <summary>
    /// The link to a server is lost: the connection is tried again when the countdown ends or on
    /// "Повторить" (IsOk), kept trying in the background (IsInBackground, where allowed), or given up.
    /// </summary>
    public class TimeoutForm : Form
    {
        private readonly Label _message;
        private readonly Timer _timer;
        private readonly string _text;
        /// <summary>
        /// Decremented on each tick. The label clamps it to 0 for display.
        /// </summary>
        private int _secondsLeft;

        public bool IsOk { get; private set; }

        public bool IsInBackground { get; private set; }

        public TimeoutForm(bool allowBackground)
            : this("Связь с сервером распознавания разорвана", 10, allowBackground)
        {
        }

        public TimeoutForm(string message, int seconds, bool allowBackground)
        {
            _text = message;
            _secondsLeft = seconds;
            _message = new Label { Location = new Point(8, 8), Size = new Size(344, 48) };
            Button retry = new Button { Text = "Повторить", Location = new Point(8, 64), Size = new Size(100, 24) };
            Button background = new Button { Text = "В фоне", Location = new Point(128, 64), Size = new Size(100, 24), Visible = allowBackground };
            Button cancel = new Button { Text = "Отмена", Location = new Point(252, 64), Size = new Size(100, 24), DialogResult = DialogResult.Cancel };
            // Close without a DialogResult makes ShowDialog report Cancel for Retry and "В фоне"
            // as well, so callers must read IsOk and IsInBackground.
            retry.Click += delegate { IsOk = true; Close(); };
            background.Click += delegate { IsInBackground = true; Close(); };
            Controls.AddRange(new Control[] { _message, retry, background, cancel });
            CancelButton = cancel;
            ClientSize = new Size(360, 96);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Text = "Нет связи";
            _timer = new Timer { Interval = 1000 };
            _timer.Tick += delegate
            {
                // With 10 seconds, the tenth tick reaches 0, sets IsOk and closes. A start value
                // of 0 or less closes on the first tick.
                if (--_secondsLeft <= 0)
                {
                    IsOk = true;
                    Close();
                }
                ShowMessage();
            };
            ShowMessage();
        }

        private void ShowMessage()
        {
            // The message and count go on two lines, for example "… разорвана.\r\nПовторное
            // подключение через 7 с.".
            _message.Text = string.Format("{0}.\r\nПовторное подключение через {1} с.", _text, Math.Max(0, _secondsLeft));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Started here rather than in the constructor so time does not run before the form
            // appears.
            _timer.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _timer.Stop();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
