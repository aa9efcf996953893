/*
 * Keeps a form's bounds, maximized state and topmost flag as three attributes on one XML node and
 * copies them to or from a live Windows Forms form. Each property parses its attribute on every
 * read and returns Rectangle.Empty or false for malformed text, so a fresh node reads as defaults.
 * LoadParamToForm applies the stored values or seeds storage from the form. LoadParamsFromForm
 * records the current state and keeps the earlier size while the form is maximized.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Alrelin.AppFramework.WinApi;

namespace Alrelin.AppFramework.Core.XML
{
    /// <summary>
    /// Объект, в котором хранится информация о форме со всеми интересующими нас параметрами
    /// </summary>
    public class ViewOptionsStorage : IXMLFormatable
    {
        private const string TEXT_BOUNDS_ATTRIBUTE = "Bounds";
        private XmlAttribute _bounds;
        private const string TEXT_MAXIMAZED_ATTRIBUTE = "Maximized";
        private XmlAttribute _maximized;
        private const string TEXT_TOPMOST_ATTRIBUTE = "TopMost";
        private XmlAttribute _topMost;

        #region Public Properties

        public Rectangle Bounds
        {
            get
            {
                string str = _bounds.Value;
                try
                {
                    // Expects text in X;Y;Width;Height order, as the setter writes it. Fewer than
                    // four parts or non-numeric text falls into the catch and returns
                    // Rectangle.Empty.
                    string[] hz = str.Split(';');
                    return new Rectangle(int.Parse(hz[0]), int.Parse(hz[1]), int.Parse(hz[2]), int.Parse(hz[3]));
                }
                catch (Exception)
                {
                    return Rectangle.Empty;
                }
            }
            set
            {
                // Argument 0 is the separator, so X=10, Y=20, Width=800, Height=600 gives
                // "10;20;800;600".
                _bounds.Value = String.Format("{1}{0}{2}{0}{3}{0}{4}",
                    ';', value.X, value.Y, value.Width, value.Height);
            }
        }

        public bool Maximized
        {
            get
            {
                try
                {
                    // bool.Parse accepts "True" or "False" in any letter case, which matches what
                    // the setter's ToString writes; any other text reads as false.
                    return bool.Parse(_maximized.Value);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                _maximized.Value = value.ToString();
            }
        }

        public bool TopMost
        {
            get
            {
                try
                {
                    return bool.Parse(_topMost.Value);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                _topMost.Value = value.ToString();
            }
        }

        #endregion

        #region ctr and load

        public ViewOptionsStorage(XmlDocument document, XmlNode parent)
        {
            LoadFromXML(document, parent);
        }

        public void LoadFromXML(XmlDocument document, XmlNode parent)
        {
            _bounds = XMLHelper.FindOrMakeAttribute(document, parent, TEXT_BOUNDS_ATTRIBUTE);
            _maximized = XMLHelper.FindOrMakeAttribute(document, parent, TEXT_MAXIMAZED_ATTRIBUTE);
            _topMost = XMLHelper.FindOrMakeAttribute(document, parent, TEXT_TOPMOST_ATTRIBUTE);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Конвертация ViewOptionsStorage в форму с её параметрами
        /// </summary>
        /// <param name="form">форма интерфейса, для которой хотим применить все параметры</param>
        public void LoadParamToForm(Form form)
        {
            Rectangle _bounds = Bounds;
            // An empty rectangle means nothing is stored yet, so the form's current bounds are
            // written back as the starting value.
            if (!_bounds.IsEmpty)
                form.Bounds = _bounds;
            else
                Bounds = form.Bounds;
            // Bounds are applied first, and then the window is maximized through the native
            // ShowWindow call on form.Handle. Forms without a maximize box stay unmaximized.
            if (Maximized && form.MaximizeBox)
                Windows.ShowWindow(form.Handle, Windows.CmdShow.SW_SHOWMAXIMIZED);
            form.TopMost = TopMost;
        }

        /// <summary>
        /// Конвертация параметов формы в параметры данного объекта
        /// </summary>
        /// <param name="form">форма интерфейса, параметры которой хотим сохранить для данного профиля</param>
        public void LoadParamsFromForm(Form form)
        {
            // A minimized form reports off-screen bounds, so nothing is recorded and the stored
            // values stay as they are.
            if (form.WindowState != FormWindowState.Minimized)
            {
                Rectangle _bounds = form.Bounds;
                if (form.WindowState == FormWindowState.Maximized)
                {
                    Maximized = true;
                    // в развёрнутом окне сохраняем прежние размеры
                    Rectangle rh = Bounds;
                    _bounds.Width = rh.Width;
                    _bounds.Height = rh.Height;
                }
                else
                    Maximized = false;
                Bounds = _bounds;
                TopMost = form.TopMost;
            }
        }

        #endregion
    }
}
