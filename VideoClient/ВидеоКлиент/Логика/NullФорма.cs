/*
 * Implements IУправляемаяФорма as an inert form. Setters are ignored, and getters return fixed
 * values: empty text, empty location, normal state, not visible, not topmost and no icon. Commands
 * do nothing, and event subscriptions are discarded. The one exception is an optional control
 * supplied through Stub: Size reports that control's size and Resize subscriptions are forwarded
 * to it, so code that sizes against the form follows the real control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.Логика
{
    public class NullФорма : IУправляемаяФорма
    {
        /// <summary>
        /// Optional control that backs Size and Resize; while it is null, Size is empty and Resize
        /// handlers are dropped.
        /// </summary>
        private Control control;

        #region IУправляемаяФорма Members

        /// <summary>
        /// Write-only. Assigning a new control does not move Resize handlers already attached to
        /// the previous one, and handlers added before any assignment are lost, so it has to be set
        /// before subscribing.
        /// </summary>
        public Control Stub
        {
            set 
            { 
                control = value;
            }
        }

        string ВидеоКлиент.Логика.IУправляемаяФорма.Text
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        Size ВидеоКлиент.Логика.IУправляемаяФорма.Size
        {
            get
            {
                // Without a control the size is Size.Empty, that is 0×0.
                if (control == null)
                {
                    return Size.Empty;
                }
                return control.Size;
            }
            set
            {
            }
        }

        Point ВидеоКлиент.Логика.IУправляемаяФорма.Location
        {
            get
            {
                return Point.Empty;
            }
            set
            {
            }
        }

        FormWindowState ВидеоКлиент.Логика.IУправляемаяФорма.WindowState
        {
            get
            {
                return FormWindowState.Normal;
            }
            set
            {
            }
        }

        FormBorderStyle ВидеоКлиент.Логика.IУправляемаяФорма.FormBorderStyle
        {
            set
            {
            }
        }

        bool ВидеоКлиент.Логика.IУправляемаяФорма.KeyPreview
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Handlers for this event, and for the other events without a backing control, are
        /// accepted and discarded, so they never fire.
        /// </summary>
        event Action<bool> ВидеоКлиент.Логика.IУправляемаяФорма.TopMostChanged
        {
            add { }
            remove { }
        }

        event УправляемаяФорма.IsIconicChangedHandler ВидеоКлиент.Логика.IУправляемаяФорма.IsIconicChanged
        {
            add { }
            remove { }
        }

        event CancelEventHandler ВидеоКлиент.Логика.IУправляемаяФорма.Closing
        {
            add { }
            remove { }
        }

        event EventHandler ВидеоКлиент.Логика.IУправляемаяФорма.Move
        {
            add { }
            remove { }
        }

        event УправляемаяФорма.MovingSizingHandler ВидеоКлиент.Логика.IУправляемаяФорма.MovingSizing
        {
            add { }
            remove { }
        }

        event KeyEventHandler ВидеоКлиент.Логика.IУправляемаяФорма.KeyDown
        {
            add { }
            remove { }
        }

        event KeyEventHandler ВидеоКлиент.Логика.IУправляемаяФорма.KeyUp
        {
            add { }
            remove { }
        }

        event EventHandler ВидеоКлиент.Логика.IУправляемаяФорма.Resize
        {
            // Forwarded to the backing control's own Resize event, so the handler receives that
            // control as sender; if no control is set yet, the handler is silently lost.
            add
            {
                if (control != null)
                {
                    control.Resize += value;
                }
            }
            remove
            {
                // Removal only affects the current control; a handler attached while an earlier
                // Stub value was set stays attached to that earlier control.
                if (control != null)
                {
                    control.Resize -= value;
                }
            }
        }

        bool ВидеоКлиент.Логика.IУправляемаяФорма.Visible
        {
            get
            {
                // Always reports hidden, regardless of the backing control's visibility.
                return false;
            }
        }

        void ВидеоКлиент.Логика.IУправляемаяФорма.Activate()
        {
        }

        void ВидеоКлиент.Логика.IУправляемаяФорма.Restore()
        {
        }

        void ВидеоКлиент.Логика.IУправляемаяФорма.Minimaze()
        {
        }

        void ВидеоКлиент.Логика.IУправляемаяФорма.Maximaze()
        {
        }

        void ВидеоКлиент.Логика.IУправляемаяФорма.Show()
        {
        }

        void ВидеоКлиент.Логика.IУправляемаяФорма.Hide()
        {
        }

        bool ВидеоКлиент.Логика.IУправляемаяФорма.TopMost
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        bool ВидеоКлиент.Логика.IУправляемаяФорма.QueryEndSession
        {
            // Reported as false, so this object never signals an end-of-session query.
            get { return false; }
        }

        void ВидеоКлиент.Логика.IУправляемаяФорма.resize(Rectangle bounds)
        {
        }

        Icon ВидеоКлиент.Логика.IУправляемаяФорма.Icon
        {
            // Returns null, so callers reading the icon must cope with a missing one.
            get { return null; }
        }

        void ВидеоКлиент.Логика.IУправляемаяФорма.Close()
        {
        }


        #endregion
    }
}
