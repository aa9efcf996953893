/*
 * Exposes a single boolean, stored as the Value attribute of a Debug node under the given parent,
 * and reads and writes that attribute directly.
 */
using System.Xml;
using Alrelin.AppFramework.Core.XML;

namespace Alrelin.Auto.Core.Options
{
    public class DebugOptions: IXMLFormatable
    {
        private XmlNode _debugRoot;
        private XmlAttribute _debugAttr;

        private const string TEXT_ROOT_NODE = "Debug";
        private const string TEXT_ATTRIBUTE_NAME = "Value";

        /// <summary>
        /// bool.Parse accepts only True or False, ignoring case. Any other value, including an
        /// empty one, is overwritten with False and read as false, so reading can change the
        /// document.
        /// </summary>
        public bool Debug
        {
            get
            {
                try
                {
                    return bool.Parse(_debugAttr.Value);
                }
                catch
                {
                    bool value = false;
                    _debugAttr.Value = value.ToString();
                    return value;
                }
            }
            set
            {
                _debugAttr.Value = value.ToString();
            }
        }

        public DebugOptions(XmlDocument document, XmlNode parent)
        {
            LoadFromXML(document, parent);
        }

        #region IXMLFormatable Members

        public void LoadFromXML(XmlDocument document, XmlNode parent)
        {
            _debugRoot = XMLHelper.FindOrMakeNode(document, parent, TEXT_ROOT_NODE);
            _debugAttr = XMLHelper.FindOrMakeAttribute(document, _debugRoot, TEXT_ATTRIBUTE_NAME);
        }

        #endregion
    }
}
