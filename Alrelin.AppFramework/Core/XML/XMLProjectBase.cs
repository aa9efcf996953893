using Alrelin.AppFramework.Installation;
using System;
using System.Xml;


using System.IO;
using Alrelin.Extentions.Loging;
namespace Alrelin.AppFramework.Core.XML
{
    public abstract class XMLProjectBase
    {
        private const string    TEXT_ROOT_ENTRY_NAME    = "Options";
        private const string    TEXT_VERSION_ATTRIBUTE  = "Version";

        private readonly Version        _version;
        private readonly XmlDocument    _doc;
        private readonly XmlNode        _rootNode;
        private readonly string         _fileName;

        protected XmlDocument           Doc
        { 
            get { return _doc; } 
        }

        protected XmlNode   RootNode
        {
            get { return _rootNode; }
        }

        /// <summary>
        /// Only the file-name part of fileName is kept, and the file always lives in this
        /// application's common data folder. If the file is missing or fails to load, a fresh
        /// document with an Options root is used. The section node is then found or made under the
        /// document's root element.
        /// </summary>
        public  XMLProjectBase(Version version, string fileName, string rootNodeName)
        {
            string basePath = PathHelper.GetCommonDataPathForThisApp();
            fileName = Path.GetFileName(fileName);
            fileName = Path.Combine(basePath, fileName);
            _version = version;
            _fileName = fileName;
            _doc = new XmlDocument();
            try
            {
                _doc.Load(fileName);
            }
            catch(Exception)
            {
                XmlNode rootNode = _doc.CreateElement(TEXT_ROOT_ENTRY_NAME);
                _doc.AppendChild(rootNode);
            }
            XmlNode parent = _doc.DocumentElement;
            _rootNode = XMLHelper.FindOrMakeNode(_doc, parent, rootNodeName);
        }

        /// <summary>
        /// The section is named after App.ApplicationType.
        /// </summary>
        public XMLProjectBase(Version version, string fileName) : this(version, fileName, App.ApplicationType.ToString())
        {
        }

        /// <summary>
        /// A failure to create the folder is ignored, so any error comes from _doc.Save.
        /// </summary>
        void SaveInternal(string fileName)
        {
            try
            {
                var dir = Path.GetDirectoryName(fileName);
                if(!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            catch
            {}
            _doc.Save(fileName);
        }

        /// <summary>
        /// Stamps the version onto the root element on every save. If the direct write throws,
        /// PathHelper.UndirectSaveFile retries through SaveInternal. The first exception is logged
        /// and false returned only when that retry also fails.
        /// </summary>
        public bool Save()
        {
            XMLHelper.FindOrMakeAttribute(_doc, _doc.DocumentElement, TEXT_VERSION_ATTRIBUTE).Value = _version.ToString();
            try
            {
                SaveInternal(_fileName);
            }
            catch(Exception e)
            {
                if(!PathHelper.UndirectSaveFile(SaveInternal, _fileName))
                {
                    Log.AddLog(e, "Ошибка при сохранении файла опций на диск");
                    return false;
                }
            }

            return true;
        }
    }
}
