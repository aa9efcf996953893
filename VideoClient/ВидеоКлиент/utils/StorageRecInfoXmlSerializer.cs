/*
 * Writes a StorageRecInfo to XML and reads it back. Serialize builds an in-memory document with
 * the sections inn, Камеры, Звуки, Начало, Конец, Контакты and Контролёры, and only then saves it
 * to the writer. Pins and loops (Шлейфы) have no sections of their own: each is nested under the
 * controller whose ПорядковыйНомер equals its Адрес. Deserialize reverses this, taking each nested
 * item's Адрес from its enclosing controller and giving every item the supplied host. Cameras,
 * sounds and controllers keep Имя and ПорядковыйНомер in child elements, while contacts, pins and
 * loops keep them in attributes through сохранитьЗаглушку and загрузитьЗаглушку.
 */
using System;
using System.Linq;
using Domination.Net;
using System.Xml;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;
using vi;
namespace ВидеоКлиент.utils
{
    public class StorageRecInfoXmlSerializer
    {
        /// <summary>
        /// Used both to write and to parse Начало and Конец, so a change here makes previously
        /// saved files unreadable.
        /// </summary>
        private const String DATETIME_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffffffzzzzzz";
		
		public StorageRecInfoXmlSerializer()
        {
        }

        /// <summary>
        /// Nothing reaches the writer until Doc.Save at the end, so an exception while building
        /// leaves the writer untouched.
        /// </summary>
        public static void Serialize(StorageRecInfo o, XmlWriter writer)
        {
            XmlDocument Doc = new XmlDocument();

            XmlNode StorageRecInfo = Doc.CreateNode(XmlNodeType.Element, "StorageRecInfo","");

            {
                XmlNode inn = Doc.CreateNode(XmlNodeType.Element, "inn", "");
                inn.InnerText = o.inn;
                StorageRecInfo.AppendChild(inn);
            }

            {
                XmlNode Камеры = Doc.CreateNode(XmlNodeType.Element, "Камеры", "");
                foreach (ВидеоЗаглушка ц in o.Камеры)
                {
                    XmlNode nw = Doc.CreateNode(XmlNodeType.Element, "anyType", "");
                    // The type attribute is in the XML Schema instance namespace, where
                    // Deserialize looks it up for controllers. For cameras the fixed value is
                    // written but never read back.
                    XmlAttribute xmlAttr = Doc.CreateAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");
                    xmlAttr.Value = "НоваяКамера";
                    nw.Attributes.Append(xmlAttr);
                    XmlNode Имя = Doc.CreateNode(XmlNodeType.Element, "Имя", "");
                    // The Имя element is always written. A null name produces an empty element,
                    // which reads back as an empty string and not null.
                    if (ц.Имя != null)
                        Имя.InnerText = ц.Имя;
                    nw.AppendChild(Имя);
                    XmlNode ПорядковыйНомер = Doc.CreateNode(XmlNodeType.Element, "ПорядковыйНомер", "");
                    ПорядковыйНомер.InnerText = ц.ПорядковыйНомер.ToString();
                    nw.AppendChild(ПорядковыйНомер);
                    Камеры.AppendChild(nw);
                }

                StorageRecInfo.AppendChild(Камеры);
            }

            {
                XmlNode Звуки = Doc.CreateNode(XmlNodeType.Element, "Звуки", "");
                foreach (АудиоЗаглушка ц in o.Звуки)
                {
                    XmlNode nw = Doc.CreateNode(XmlNodeType.Element, "anyType", "");
                    XmlAttribute xmlAttr = Doc.CreateAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");
                    xmlAttr.Value = "НовыйЗвук";
                    nw.Attributes.Append(xmlAttr);
                    XmlNode Имя = Doc.CreateNode(XmlNodeType.Element, "Имя", "");
                    if (ц.Имя != null)
                        Имя.InnerText = ц.Имя;
                    nw.AppendChild(Имя);
                    XmlNode ПорядковыйНомер = Doc.CreateNode(XmlNodeType.Element, "ПорядковыйНомер", "");
                    ПорядковыйНомер.InnerText = ц.ПорядковыйНомер.ToString();
                    nw.AppendChild(ПорядковыйНомер);
                    XmlNode AudioChannel = Doc.CreateNode(XmlNodeType.Element, "AudioChannel", "");
                    // Written with ToString and read back with vi.AudioChannel.Parse, so those two
                    // formats must stay compatible.
                    AudioChannel.InnerText = ц.AudioChannel.ToString();
                    nw.AppendChild(AudioChannel);

                    Звуки.AppendChild(nw);
                }

                StorageRecInfo.AppendChild(Звуки);
            }                     

            {
                XmlNode Начало = Doc.CreateNode(XmlNodeType.Element, "Начало", "");
                Начало.InnerText = XmlConvert.ToString(o.Начало, DATETIME_FORMAT);
                StorageRecInfo.AppendChild(Начало);
            }

            {
                XmlNode Конец = Doc.CreateNode(XmlNodeType.Element, "Конец", "");
                Конец.InnerText = XmlConvert.ToString(o.Конец, DATETIME_FORMAT);
                StorageRecInfo.AppendChild(Конец);
            }

            {
                XmlNode Контакты = Doc.CreateNode(XmlNodeType.Element, "Контакты", "");
                // Each contact becomes an element named after its runtime class, with its values
                // in attributes.
                foreach (КонтактЗаглушка ц in o.Контакты)
                {
                    сохранитьЗаглушку(Doc, ц, Контакты);
                }
                StorageRecInfo.AppendChild(Контакты);
            }


            {
                XmlNode Контролёры = Doc.CreateNode(XmlNodeType.Element, "Контролёры", "");
                foreach (КонтролёрЗаглушка ц in o.Контролёры)
                {
                    XmlNode nw = Doc.CreateNode(XmlNodeType.Element, "anyType", "");
                    XmlAttribute xmlAttr = Doc.CreateAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");
                    // The runtime class name is stored here. Deserialize prefixes it with
                    // "ВидеоКлиент.Imp.Hardware." to recreate the controller, so controller
                    // classes must live in that namespace and have a public parameterless
                    // constructor.
                    xmlAttr.Value = ц.GetType().Name;
                    nw.Attributes.Append(xmlAttr);
                    XmlNode Имя = Doc.CreateNode(XmlNodeType.Element, "Имя", "");
                    if (ц.Имя != null)
                        Имя.InnerText = ц.Имя;
                    nw.AppendChild(Имя);
                    XmlNode ПорядковыйНомер = Doc.CreateNode(XmlNodeType.Element, "ПорядковыйНомер", "");
                    ПорядковыйНомер.InnerText = ц.ПорядковыйНомер.ToString();
                    nw.AppendChild(ПорядковыйНомер);
                    if (ц is АдамЗаглушка)
                    {
                         // Nests every pin whose Адрес equals this controller's number. For
                         // example, controller 3 receives all pins with Адрес 3. A pin whose Адрес
                         // matches no АдамЗаглушка is not written at all.
                         foreach(PinЗаглушка pin in o.Pins)
                         {
                             if (pin.Адрес == ц.ПорядковыйНомер)
                             {
                                 сохранитьЗаглушку(Doc, pin, nw);
                             }
                         }
                    }
                    else if (ц is ВэрсЗаглушка)
                    {
                        // Loops are nested the same way under ВэрсЗаглушка controllers, matched by
                        // Адрес.
                        foreach (ШлейфЗаглушка шл in o.Шлейфы)
                        {
                            if (шл.Адрес == ц.ПорядковыйНомер)
                            {
                                сохранитьЗаглушку(Doc, шл, nw);
                            }
                        }
                    }
                    Контролёры.AppendChild(nw);
                }
                StorageRecInfo.AppendChild(Контролёры);
            }

            Doc.AppendChild(StorageRecInfo);
            Doc.Save(writer);
        }

        static private void saveValue(XmlDocument Doc, String valueName, Object value, XmlNode node)
        {
            XmlNode XmlNode = Doc.CreateNode(XmlNodeType.Element, valueName,"");
            XmlNode.InnerText = value.ToString();
            node.AppendChild(XmlNode);
        }

        static private void сохранитьЗаглушку(XmlDocument Doc, IЗаглушка pin, XmlNode контролёр)
        {
            // The element name is the runtime class name, which Deserialize matches against
            // InPinЗаглушка, OutPinЗаглушка and ШлейфЗаглушка.
            XmlNode nw = Doc.CreateNode(XmlNodeType.Element, pin.GetType().Name, "");

            XmlAttribute ПорядковыйНомер = Doc.CreateAttribute("ПорядковыйНомер");
            ПорядковыйНомер.Value = pin.ПорядковыйНомер.ToString();
            nw.Attributes.Append(ПорядковыйНомер);


            XmlAttribute Имя = Doc.CreateAttribute("Имя");
            // The Имя attribute takes pin.ToString(), not the Имя property, and the loader puts
            // that text back into Имя.
            Имя.Value = pin.ToString();
            nw.Attributes.Append(Имя);

            контролёр.AppendChild(nw);
        }

        /// <summary>
        /// A missing attribute leaves the object's existing value. A non-numeric ПорядковыйНомер
        /// makes int.Parse throw, and the exception propagates out of Deserialize. Host is always
        /// assigned.
        /// </summary>
        static private void загрузитьЗаглушку(IЗаглушка pin, XmlNode pins, PathString host)
        {
            XmlAttribute a = pins.Attributes["ПорядковыйНомер"];
            XmlAttribute b = pins.Attributes["Имя"];

            if (b != null)
            {
                pin.Имя = b.Value;
            }
            if (a != null)
            {
                pin.ПорядковыйНомер = int.Parse(a.Value);
            }
            pin.Host = host;
        }

        /// <summary>
        /// Returns null when the document has no top-level StorageRecInfo element.
        /// </summary>
        static public StorageRecInfo Deserialize(PathString host, XmlReader reader)
        {
            XmlDocument Doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            Doc.XmlResolver = null;
            Doc.Load(reader);

            StorageRecInfo rInfoNew = new StorageRecInfo();

            XmlNode StorageRecInfo = null;

            foreach (XmlNode n in Doc.ChildNodes)
            {
                if (n.Name == "StorageRecInfo")
                {
                    StorageRecInfo = n;
                    break;
                }
            }
            if (StorageRecInfo == null)
                return null;

            XmlNode inn = null;
            XmlNode Камеры = null;
            XmlNode Звуки = null;
            XmlNode Начало = null;
            XmlNode Конец = null;
            XmlNode Контакты = null;
            XmlNode Контролёры = null;

            // Sections may come in any order. If a name repeats, the last occurrence wins, and
            // unknown elements are ignored.
            foreach (XmlNode n in StorageRecInfo.ChildNodes)
            {
                if (n.Name == "inn")
                {
                    inn = n;
                }
                else if (n.Name == "Камеры")
                {
                    Камеры = n;
                }
                else if (n.Name == "Звуки")
                {
                    Звуки = n;
                }
                else if (n.Name == "Начало")
                {
                    Начало = n;
                }
                else if (n.Name == "Конец")
                {
                    Конец = n;
                }
                else if (n.Name == "Контакты")
                {
                    Контакты = n;
                }
                else if (n.Name == "Контролёры")
                {
                    Контролёры = n;
                }
            }

            if (inn != null)
                rInfoNew.inn = inn.InnerText;


            // Камеры and Звуки are used without a null check, so the document must contain both
            // sections.
            foreach (XmlNode nw in Камеры.ChildNodes)
            {
                ВидеоЗаглушка з = new ВидеоЗаглушка();
                
                XmlNode Имя=null, ПорядковыйНомер=null;

                // Child elements are matched by name in any order. The type attribute on camera
                // and sound nodes is not read.
                foreach (XmlNode c in nw.ChildNodes)
                {
                    if (c.Name == "Имя")
                    {
                        Имя = c;
                    }
                    else if (c.Name == "ПорядковыйНомер")
                    {
                        ПорядковыйНомер = c;
                    }
                }

                if (Имя != null)
                    з.Имя = Имя.InnerText;
                if (ПорядковыйНомер != null)
                    з.ПорядковыйНомер = int.Parse(ПорядковыйНомер.InnerText);

                з.Host = host;

                rInfoNew.Камеры.Add(з);
            }

            foreach (XmlNode nw in Звуки.ChildNodes)
            {
                АудиоЗаглушка з = new АудиоЗаглушка();
                
                XmlNode Имя=null, ПорядковыйНомер = null, AudioChannel = null;

                foreach (XmlNode c in nw.ChildNodes)
                {
                    if (c.Name == "Имя")
                    {
                        Имя = c;
                    }
                    else if (c.Name == "ПорядковыйНомер")
                    {
                        ПорядковыйНомер = c;
                    }
                    else if (c.Name == "AudioChannel")
                    {
                        AudioChannel = c;
                    }
                }

                if (Имя != null)
                    з.Имя = Имя.InnerText;
                if (ПорядковыйНомер != null)
                    з.ПорядковыйНомер = int.Parse(ПорядковыйНомер.InnerText);

                // The default channel is built from the serial number, with the flag true only
                // below 128. For example, 5 gives AudioChannel(5, true) and 200 gives
                // AudioChannel(200, false). An AudioChannel element overrides this default.
                з.AudioChannel = new vi.AudioChannel(з.ПорядковыйНомер, з.ПорядковыйНомер < 128);
                if (AudioChannel != null)
                    з.AudioChannel = vi.AudioChannel.Parse(AudioChannel.InnerText);
                
                з.Host = host;

                rInfoNew.Звуки.Add(з);
            }

            if (Начало != null)
                rInfoNew.Начало = XmlConvert.ToDateTime(Начало.InnerText, StorageRecInfoXmlSerializer.DATETIME_FORMAT);

            if (Конец != null)
                rInfoNew.Конец = XmlConvert.ToDateTime(Конец.InnerText, StorageRecInfoXmlSerializer.DATETIME_FORMAT);

            if (Контакты != null)
            {
                foreach (XmlNode nw in Контакты.ChildNodes)
                {
                    КонтактЗаглушка pin = new КонтактЗаглушка();

                    загрузитьЗаглушку(pin, nw, host);
                    rInfoNew.Контакты.Add(pin);
                }
            }

            // Pins and loops exist only nested under controllers, so without this section none are
            // loaded.
            if (Контролёры == null)
                return rInfoNew;

            foreach (XmlNode nw in Контролёры.ChildNodes)
            {
                КонтролёрЗаглушка контроллер = null;

                // Any failure to create the controller skips the node silently, together with its
                // nested pins or loops. Failures include a missing type attribute, an unknown
                // class, no public parameterless constructor, or a class that is not a
                // КонтролёрЗаглушка. Type.GetType with a bare namespace-qualified name searches
                // only the executing assembly and mscorlib.
                try {

                    XmlAttribute type = (XmlAttribute)nw.Attributes["type", "http://www.w3.org/2001/XMLSchema-instance"];
                    контроллер = (КонтролёрЗаглушка)Type.GetType("ВидеоКлиент.Imp.Hardware." + type.Value, true).GetConstructor(Type.EmptyTypes).Invoke(null);
                } catch {
                    continue;
                }
                XmlNode Имя = null, ПорядковыйНомер = null;

                foreach (XmlNode c in nw.ChildNodes)
                {
                    if (c.Name == "Имя")
                    {
                        Имя = c;
                    }
                    else if (c.Name == "ПорядковыйНомер")
                    {
                        ПорядковыйНомер = c;
                    }

                    // Stops scanning once both values are found, since the remaining children are
                    // pins or loops.
                    if (Имя != null && ПорядковыйНомер != null)
                        break;
                }

                if (Имя != null)
                    контроллер.Имя = Имя.InnerText;
                if (ПорядковыйНомер != null)
                    контроллер.ПорядковыйНомер = int.Parse(ПорядковыйНомер.InnerText);
                контроллер.Host = host;
                rInfoNew.Контролёры.Add(контроллер);

                if (контроллер is АдамЗаглушка)
                {
                    foreach (XmlNode pinNode in nw.ChildNodes)
                    {
                        PinЗаглушка pin = null;

                        // Only elements named exactly after the pin classes are treated as pins,
                        // so the Имя and ПорядковыйНомер children are skipped.
                        if (pinNode.Name == typeof(InPinЗаглушка).Name)
                        {
                            pin = new InPinЗаглушка();
                        }
                        else if (pinNode.Name == typeof(OutPinЗаглушка).Name)
                        {
                            pin = new OutPinЗаглушка();
                        }
                        if (pin != null)
                        {
                            загрузитьЗаглушку(pin, pinNode, host);
                            // Адрес is restored from the enclosing controller, which lets
                            // Serialize nest the pin under the same controller again.
                            pin.Адрес = контроллер.ПорядковыйНомер;
                            rInfoNew.Pins.Add(pin);
                        }
                    }
                }
                else if (контроллер is ВэрсЗаглушка)
                {
                    foreach (XmlNode шлейфNode in nw.ChildNodes)
                    {

                        // Loop nodes are recognised by class name, and their Адрес is restored
                        // from the enclosing controller.
                        if (шлейфNode.Name == typeof(ШлейфЗаглушка).Name)
                        {
                            ШлейфЗаглушка шл = new ШлейфЗаглушка();

                            загрузитьЗаглушку(шл, шлейфNode, host);
                            шл.Адрес = контроллер.ПорядковыйНомер;
                            rInfoNew.Шлейфы.Add(шл);
                        }
                    }
                }
            }

            return rInfoNew;
        }
    }
}
