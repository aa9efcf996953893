using System.Xml;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Core.XML;
using Alrelin.AppFramework.Utils;

namespace Alrelin.AutoClient.Options
{
    /// <summary>
    /// Опции, связанные с аунификацией
    /// </summary>
    public class AuthenticationOptions : IXMLFormatable
    {
        /// <summary>
        /// Name of the element under the parent node that holds the host and user settings.
        /// </summary>
        private const string TEXT_AUTH_ROOT_NODE = "Authentication";

        private HostOption _host = null;
        private UserOption _user = null;

        /// <summary>
        /// Опции, относящиеся к хосту
        /// </summary>
        public HostOption Host
        {
            get { return _host; }
        }

        /// <summary>
        /// Опции, относящиеся к пользователю
        /// </summary>
        public UserOption User
        {
            get { return _user; }
        }

        /// <summary>
        /// Создаёт экземпляр аутинфикации
        /// </summary>
        /// <param name="parent">Родительский узел</param>
        public AuthenticationOptions(XmlDocument document, XmlNode parent)
        {
            // Loading in the constructor means Host and User are set as soon as the object exists.
            LoadFromXML(document, parent);
        }

        #region IXMLFormatable Members

        /// <summary>
        /// Загружает опции из XML документа
        /// </summary>
        /// <param name="parent">Родительский узел</param>
        public void LoadFromXML(XmlDocument document, XmlNode parent)
        {
            // The Authentication element is created if it is missing, so a fresh document still
            // gets a full subtree.
            var node = XMLHelper.FindOrMakeNode(document, parent, TEXT_AUTH_ROOT_NODE);

            // Host and User each find or create their own child element under Authentication.
            _host = new HostOption(document, node);
            _user = new UserOption(document, node);
        }


        #endregion
    }
}
