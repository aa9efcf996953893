/*
 * Finds or creates a View child under the given parent and a Form child beneath it, then hands the
 * Form node to a ViewOptionsStorage that keeps the window settings as attributes. Calling
 * LoadFromXML again rebinds the object to the nodes under the new parent and replaces the storage.
 */
using System.Windows.Forms;
using System.Xml;

namespace Alrelin.AppFramework.Core.XML
{
    /// <summary>
    /// Корневой класс для параметров представления вполне конкретной формы на дисплее
    /// </summary>
    public class ViewOptions : IXMLFormatable
    {
        private ViewOptionsStorage _storage;
        private XmlNode _viewRoot;
        private XmlNode _bounds;
        private const string TEXT_ROOT_NODE = "View";
        private const string TEXT_BOUNDS_NODE = "Form";

        #region Public Properties

        /// <summary>
        /// Хранилище параметров
        /// </summary>
        public ViewOptionsStorage Options
        {
            get { return _storage; }
        }

        #endregion

        #region ctr and load

        public ViewOptions(XmlDocument document, XmlNode parent)
        {
            LoadFromXML(document, parent);
        }

        public void LoadFromXML(XmlDocument document, XmlNode parent)
        {
            _viewRoot = XMLHelper.FindOrMakeNode(document, parent, TEXT_ROOT_NODE);
            // The storage attributes sit on the Form node, not on the View node.
            _bounds = XMLHelper.FindOrMakeNode(document, _viewRoot, TEXT_BOUNDS_NODE);
            _storage = new ViewOptionsStorage(document, _bounds);
        }

        #endregion
    }
}
