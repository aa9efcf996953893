using System;
using System.Windows.Forms;

namespace Alrelin.AppFramework.BalloonCS
{
    /// <summary>
    /// Всплывающая подсказка-выноска (заголовок и текст) над элементом управления
    /// </summary>
    public class HoverBalloon : IDisposable
    {
        private readonly ToolTip _toolTip = new ToolTip { IsBalloon = true };
        private Control _control;
        private string _text;

        /// <summary>
        /// Привязать подсказку к элементу; showAlways - показывать и при неактивной форме
        /// </summary>
        public void SetToolTip(Control control, bool showAlways)
        {
            _control = control;
            _toolTip.ShowAlways = showAlways;
            _toolTip.SetToolTip(control, _text);
        }

        public string Title
        {
            get { return _toolTip.ToolTipTitle; }
            set { _toolTip.ToolTipTitle = value; }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                if (_control != null)
                    _toolTip.SetToolTip(_control, value);
            }
        }

        /// <summary>
        /// Элемент с этим окном изменил размер: подсказка заново привязывается к его области
        /// </summary>
        public void Resize(IntPtr handle)
        {
            if (_control != null && _control.IsHandleCreated && _control.Handle == handle)
                _toolTip.SetToolTip(_control, _text);
        }

        public void Dispose()
        {
            _toolTip.Dispose();
        }
    }
}
