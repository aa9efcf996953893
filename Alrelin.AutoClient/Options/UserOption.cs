using System;
using System.Xml;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Core.XML;
using Alrelin.AppFramework.Utils;

namespace Alrelin.AutoClient.Options
{
    /// <summary>
    /// Опция пользователя. Имя и пароль
    /// </summary>
    public class UserOption : IXMLFormatable
    {
        private const string TEXT_USER_NODE_NAME = "User" ;
        private const string TEXT_NAME_ATTR = "Name";
        private const string TEXT_PSW_ATTR = "Password" ;
	    
        private XmlAttribute _userName = null;
        private XmlAttribute _cryptedPsw = null;
        
        /// <summary>
        /// Имя пользователя
        /// </summary>
        public string Name
        {
            get { return _userName.Value; }
            set { _userName.Value = value; }
        }
        
        /// <summary>
        /// Пароль пользователя
        /// </summary>
        public string Password
        {
            // Returns the stored text as written, so it holds the coded form when the value came
            // from SetAutification.
            get { return _cryptedPsw.Value; }
            set { _cryptedPsw.Value = value; }
        }


        /// <summary>
        /// Устанавливает авторизационные данные
        /// </summary>
        /// <param name="user">Авторизируемый пользователь</param>
        /// <param name="pswCoded">true, если пароль зашифрован</param>
        public void SetAutification(User user, bool pswCoded)
        {
            string name = user.name;
            string psw = user.password;

            // Выбрасываем исключение, если что-то пытаются сделать с пустыми данными
            if (name == null || psw == null)
            {
                throw new Exception("Имя и пароль не могут быть пустыми");
            }

            // Шифруем, если нужно
            string cryptedPsw;
            if (!pswCoded)
            {
                cryptedPsw = Crypher.Instance.CodeString(psw);
            }
            else
            {
                cryptedPsw = user.password;
            }

            // Вставим в опции имя и закодированный пароль
            Name = name;
            Password = cryptedPsw;
        }

        /// <summary>
        /// Возвращает авторизационные данные
        /// </summary>
        /// <returns>Структура пользователя</returns>
        public User GetUserAutification()
        {
            User currUser;
            currUser.name = Name;
            currUser.password = Password;

            return currUser;
        }

        /// <summary>
        /// Создаёт экземпляр опций хоста
        /// </summary>
        /// <param name="parent">Родительский узел (Xml)</param>
        public UserOption(XmlDocument document, XmlNode parent)
        {
            LoadFromXML(document, parent);
        }

        #region IXMLFormatable Members

        /// <summary>
        /// The node and attributes are created when absent, so Name and Password then read as empty
        /// strings.
        /// </summary>
        public void LoadFromXML(XmlDocument document, XmlNode parent)
        {
            XmlNode node = XMLHelper.FindOrMakeNode(document, parent, TEXT_USER_NODE_NAME);

            _userName = XMLHelper.FindOrMakeAttribute(document, node, TEXT_NAME_ATTR);
            _cryptedPsw = XMLHelper.FindOrMakeAttribute(document, node, TEXT_PSW_ATTR);
        }

        #endregion
    }
}
