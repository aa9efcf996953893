using System.Xml;

namespace Alrelin.AppFramework.Core.XML
{
    /// <summary>
    /// Часть настроек, хранимая в узле XML-документа проекта
    /// </summary>
    public interface IXMLFormatable
    {
        void LoadFromXML(XmlDocument document, XmlNode parent);
    }
}
