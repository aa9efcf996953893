/*
 * Holds the Orion integration settings (whether and where to connect, and the camera mappings) and
 * converts them to and from the project profile's "Orion" XML node. Connecting and remote mode
 * share one "Connect" attribute, and each mapping writes itself into the same node.
 * ИнтеграцияSerializer finds that node, clears it before writing and saves the project.
 */
using System.Xml;
using System.Collections.Generic;
using vi;
using packetParser;

namespace ВидеоКлиент.Логика.Интеграция
{
    /// <summary>
    /// Instances come only from Создать, deserialize or Empty, since the constructor is private.
    /// </summary>
    public class НастройкиИнтеграции
    {
        /// <summary>
        /// Exposes the list object itself, so changes made through it alter these settings.
        /// </summary>
        public ICollection<ОтображениеКамерыВОрион> Отображения
        {
            get { return отображения; }
        }
        public bool Подключаться;
        public bool Удалённо;
        /// <summary>
        /// Host is written only in remote mode; on load a local connection gets "localhost".
        /// </summary>
        public string Host = string.Empty;
        private List<ОтображениеКамерыВОрион> отображения = new List<ОтображениеКамерыВОрион>();
        /// <summary>
        /// Callers use Создать or Empty instead.
        /// </summary>
        private НастройкиИнтеграции() { }
        /// <summary>
        /// A "Connect" attribute is written only when connecting; its value is the host when remote
        /// and empty when local, and it is absent when connection is off.
        /// </summary>
        public void serialize(XmlNode node, XmlDocument doc)
        {
            if (Подключаться)
            {
                var attribute_Connect = doc.CreateAttribute("Connect");
                if (Удалённо)
                {
                    attribute_Connect.Value = Host;
                }
                node.Attributes.Append(attribute_Connect);
            }
            foreach (var отображение in отображения)
            {
                отображение.serialize(node, doc);
            }
        }
        /// <summary>
        /// Reverses serialize: no attribute means off; an empty value means local with Host
        /// "localhost"; a non-empty value means remote with that host. For example, Connect="srv1"
        /// gives Подключаться and Удалённо true with Host "srv1".
        /// </summary>
        public static НастройкиИнтеграции deserialize(XmlNode node)
        {
            bool Подключаться = false;
            bool Удалённо = false;
            string Host = "localhost";

            var attribute_Connect = node.Attributes["Connect"];
            if (attribute_Connect != null)
            {
                Подключаться = true;
                Удалённо = attribute_Connect.Value != string.Empty;
                if (Удалённо)
                {
                    Host = attribute_Connect.Value;
                }
            }

            var отображения = new List<ОтображениеКамерыВОрион>();
            // Every child node is tried as a mapping; nodes that fail to parse are skipped without
            // logging.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                ОтображениеКамерыВОрион отображение = null;
                try
                {
                    отображение = ОтображениеКамерыВОрион.deserialize(childNode);
                }
                catch
                {
                    continue;
                }
                отображения.Add(отображение);
            }

            return Создать(Подключаться, Удалённо, Host, отображения);
        }
        /// <summary>
        /// Uses the given list as the mappings list rather than a copy.
        /// </summary>
        public static НастройкиИнтеграции Создать(
            bool Подключаться,
            bool Удалённо,
            string Host,
            List<ОтображениеКамерыВОрион> отображения)
        {
            return new НастройкиИнтеграции
            {
                Подключаться = Подключаться,
                Удалённо = Удалённо,
                Host = Host,
                отображения = отображения,
            };
        }
        /// <summary>
        /// Returns a new instance on each call, so callers never share one mappings list;
        /// connecting is off and Host is empty.
        /// </summary>
        public static НастройкиИнтеграции Empty { get { return new НастройкиИнтеграции(); } }
    }

    /// <summary>
    /// Loads and stores the settings in the project's "Orion" node.
    /// </summary>
    public class ИнтеграцияSerializer
    {
        public static НастройкиИнтеграции Deserialize(XMLProject project)
        {
            XmlDocument doc = project.Document;
            XmlNode node = project.GetNode("Orion");
            return НастройкиИнтеграции.deserialize(node);
        }
        public static void Serialize(XMLProject project, НастройкиИнтеграции настройкиИнтеграции)
        {
            XmlDocument doc = project.Document;
            XmlNode node = project.GetNode("Orion");
            // Clears the node's attributes and children first, so mappings left from earlier saves
            // don't remain.
            node.RemoveAll();

            // After writing, the project is cast to TProject to save it.
            настройкиИнтеграции.serialize(node, doc);
            ((TProject)project).Save();
        }
    }
}
