using System.Xml;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Core.XML;

namespace Alrelin.AutoClient.Options
{
    /// <summary>
    /// Настройки таблицы, отображаемой в режиме "реального времени"
    /// </summary>
    public class RealTimeViewTableOptions : IXMLFormatable
    {
        private const string TEXT_NODE_NAME = "RealTime";
        private const string TEXT_ATTR_NAME = "columns";

        private XmlAttribute _columns = null;

        /// <summary>
        /// Настройки отображения столбцов
        /// </summary>
        public RealTimeViewTableOptionsStorage Value
        {
            // A new storage object is parsed on every read, so changing a returned object does
            // nothing until it is assigned back.
            get
            {
                // A freshly created empty attribute fails to parse and so yields the default
                // columns.
                return new RealTimeViewTableOptionsStorage(_columns.Value);
            }
            set
            {
                // Assigning a null value throws.
                _columns.Value = value.ToString();
            }
        }

        /// <summary>
        /// Создаёт экземпляр настроек отображения
        /// </summary>
        /// <param name="document">Экземпляр XML документа</param>
        /// <param name="parent">Родительский узел</param>
        public RealTimeViewTableOptions(XmlDocument document, XmlNode parent)
        {
            LoadFromXML(document, parent);
        }

        #region IXMLFormatable Members

        /// <summary>
        /// Загружает опции из XML
        /// </summary>
        /// <param name="parent">Родительский узел</param>
        public void LoadFromXML(XmlDocument document, XmlNode parent)
        {
            // The RealTime element and its columns attribute are created if absent.
            XmlNode node = XMLHelper.FindOrMakeNode(document, parent, TEXT_NODE_NAME);

            _columns = XMLHelper.FindOrMakeAttribute(document, node, TEXT_ATTR_NAME);
        }

        #endregion
    }
}
