/*
 * Imports a server configuration from an XML .cfg file through a chain of side dialogs: a file
 * chooser, then an import-parameters dialog, then the import itself. The file name and the
 * parameters object are kept in fields between these callbacks. импорт first trims the parameters
 * to what the server version supports and builds a ФильтрНастроек from them. It then reads the
 * text settings, detector zones, macros and events sections in that order and sends each to the
 * server. Faulty elements are logged and skipped, while an exception stops the remaining sections
 * and is logged, and anything already sent stays sent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Dialogs;
using commonUtils;
using CommonControls.Dialogs;
using macros;
using Clients;
using packetParser;
using IДиалог = CommonControls.Dialogs.IДиалог;

namespace ВидеоКлиент.Логика.ИпортЭкспортКонфигурации
{   
    public partial class МеханизмИмпорта
    {
        Сервер сервер;
        IДиалогManager диалогManager;
        ILogSystem системаЛогирования;
        /// <summary>
        /// Set by the file-chooser step and read by импорт, with the parameters dialog step in
        /// between.
        /// </summary>
        string имяФайла;
        Параметры параметры = new Параметры();
        /// <summary>
        /// Read from the root attribute on each import. When true, every setting is written without
        /// asking фильтрНастроек.
        /// </summary>
        bool залитьВсёБезФильтрации;
        ФильтрНастроек фильтрНастроек;        

        private const string НАРУШЕНА_СТРУКТУРА = "Нарушена структура файла конфигурации.";

        /// <summary>Attribute of the root: true pours every setting in, past the filter.</summary>
        private const string имяВсёБезФильтрации = "всёБезФильтрации";

        public МеханизмИмпорта(Сервер сервер, IДиалогManager диалогManager, ILogSystem системаЛогирования)
        {
            this.сервер = сервер;
            this.диалогManager = диалогManager;
            this.системаЛогирования = системаЛогирования;

        }

        /// <summary>
        /// Starts the chain by showing the *.cfg chooser opened in the application data folder. The
        /// work continues in продолжениеДиалогаВыбораФайла.
        /// </summary>
        public void вызвать()
        {
            ВыборФайлаДиалог диалог = new ВыборФайлаДиалог("*.cfg");
            диалог.InitialDirectory = Helpers.AppDataPath;
            диалогManager.показатьДиалогСбоку(диалог, продолжениеДиалогаВыбораФайла);
            
        }

        /// <summary>
        /// Stops on cancel, and also on a file that does not exist, which is logged as a refusal.
        /// Otherwise параметры is reset to the import defaults, so choices from an earlier run do
        /// not carry over, and the user edits them in the parameters dialog.
        /// </summary>
        void продолжениеДиалогаВыбораФайла(IДиалог sender, IДиалогManager диалогManager)
        {
            диалогManager.закрытьДиалогСбоку();
            var диалог = (ВыборФайлаДиалог)sender;
            if (диалог.dialogResult != DialogResult.OK)
                return;

            имяФайла = диалог.FileName;         
            if (!File.Exists(имяФайла))
            {
                String сообщение = "Файл \"" + имяФайла + "\" не существует.";
                системаЛогирования.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.ОТКАЗ));
                return;
            }

            параметры.настроитьПоумолчаниюДляИмпорта();
            ПараметрыЭкспортаИмпортаДиалог параметрыДиалог = new ПараметрыЭкспортаИмпортаДиалог(параметры, сервер);
            параметрыДиалог.Заголовок = "Параметры импорта";
            диалогManager.показатьДиалогСбоку(параметрыДиалог, продолжениеДиалогаПараметров);
        }
        
        /// <summary>
        /// The import runs only when the parameters dialog was confirmed with OK.
        /// </summary>
        void продолжениеДиалогаПараметров(IДиалог sender, IДиалогManager диалогManager)
        {
            диалогManager.закрытьДиалогСбоку();
            if (((ПараметрыЭкспортаИмпортаДиалог)sender).dialogResult != DialogResult.OK)
                return;
            
            импорт();        
        }

        void импорт()
        {
            // Options are ANDed with the server's abilities, so a user choice is dropped when the
            // server version lacks the feature. Macros and events both depend on macro support,
            // and registration information is never imported.
            параметры.СерверПоддерживаетЗоныДетекции = сервер.Версия.ПоддерживаемЗоныДетекции;                       
            параметры.КопироватьМакросы &= сервер.Версия.ПоддерживаемМакросы;
            параметры.КопироватьСобытия &= сервер.Версия.ПоддерживаемМакросы;
            параметры.КопироватьНастройкиУстройствВводаВывода &= сервер.Версия.ПоддерживаемВВодВывод;
            параметры.КопироватьРегистрационнуюИнформацию = false;
            фильтрНастроек = new ФильтрНастроек(параметры);

            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, XmlDocument does not fetch external DTDs or entities that the
                // file references.
                document.XmlResolver = null;
                document.Load(имяФайла);
                // The first child node must be named настройкиСервера, otherwise the whole import
                // stops with the structure error.
                XmlNode nodeRoot = document.FirstChild;
                if (nodeRoot.Name != "настройкиСервера")
                    throw new Exception(НАРУШЕНА_СТРУКТУРА);

                залитьВсёБезФильтрации = прочитатьАтрибут(nodeRoot, имяВсёБезФильтрации);
                импортироватьТекстовыеНастройки(nodeRoot);
                if (параметры.КопироватьНастройкиДетекторов)
                    импортироватьЗоныДетекторов(nodeRoot);
                if (параметры.КопироватьМакросы)
                    импортироватьМакросы(nodeRoot);
                if (параметры.КопироватьСобытия)
                    импортироватьСобытия(nodeRoot);
            }
            catch (Exception exception)
            {
                // Any exception ends the import here and is logged as an error, including the
                // structure errors thrown in this try block and in
                // импортироватьТекстовыеНастройки.
                системаЛогирования.log_добавитьСобытие(new Событие(exception.Message, ТипСобытияEnum.ОШИБКА));
            }

        }

        /// <summary>
        /// Returns true only when the attribute exists and Boolean.Parse reads its value as true. A
        /// missing or unparseable value gives false.
        /// </summary>
        private bool прочитатьАтрибут(XmlNode node, string attrName)
        {
            XmlAttribute attr = node.Attributes[attrName];
            if (attr == null)
                return false;
            try
            {
                return Boolean.Parse(attr.Value);
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Walks every child of the настройки section and sends the settings to the server,
        /// collecting three kinds of deferred work that is sent after the loop. A missing section
        /// is a structure error that ends the whole import.
        /// </summary>
        void импортироватьТекстовыеНастройки(XmlNode rootNode)
        {
            XmlNode nodeGroup = XMLProject.FindNodeByName(rootNode, "настройки");
            if (nodeGroup == null)
                throw new Exception("Нарушена структура файла конфигурации. Нет раздела общих настроек.");
            
            // catsOnOff holds camera "enabled" settings to send last. ipCamsWithoutUrls finds IP
            // cameras whose url or url2 is absent from the file. camSettings groups camera titles
            // by setting prefix, so that one title per camera is sent.
            var catsOnOff = new List<Tuple<string, string>>();
            var ipCamsWithoutUrls = new IPCamsWithoutUrlsDetector();
            var camSettings = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
            foreach (XmlNode nodeElement in nodeGroup.ChildNodes)
            {
                if (nodeElement.Name != "настройка")
                {
                    системаЛогирования.log_добавитьСобытие(new Событие("Неверный элемент \"" + nodeElement.Name +
                    "\" в разделе общих настроек. Элемент пропущен.", ТипСобытияEnum.ОШИБКА));
                    continue;
                }
                XmlAttribute nodeAttrName = nodeElement.Attributes["имя"];
                // The name must be present and non-empty, but the value only has to exist, so an
                // empty value is still imported.
                if (nodeAttrName == null || String.IsNullOrEmpty(nodeAttrName.Value))
                {
                    системаЛогирования.log_добавитьСобытие(new Событие("Ошибка в описании настройки. " +
                    "Настройка пропущена.", ТипСобытияEnum.ОШИБКА));
                    continue;
                }

                XmlAttribute nodeAttrValue = nodeElement.Attributes["значение"];
                if (nodeAttrValue == null)
                {
                    системаЛогирования.log_добавитьСобытие(new Событие("Ошибка в описании настройки \"" +
                        nodeAttrName.Value + "\". Настройка пропущена.", ТипСобытияEnum.ОШИБКА));
                    continue;
                }

                string настройка = nodeAttrName.Value;
                string value = nodeAttrValue.Value;
                // A setting the filter rejects is skipped entirely, including by the URL detector,
                // unless the root asked for everything.
                if (!залитьВсёБезФильтрации && !фильтрНастроек.настройкаПроходитДляЗаписи(настройка))
                    continue;
                
                //выключить все камеры перед изменением источников и автоподключением и продолжить выполнение.
                int номерКамеры;
                // Every camera setting switches its IP camera off first. Repeated calls for the
                // same camera do no extra work, because выключитьIPКамеру only writes when the
                // camera is not already off.
                if (ФильтрНастроек.этоНастройкаКамеры(настройка, out номерКамеры))
                {
                    выключитьIPКамеру(номерКамеры);
                    // Enabled settings are held back and sent after everything else, so a camera
                    // comes back on only after its sources are written. They also bypass the URL
                    // detector and the title handling.
                    if (настройка.EndsWith("enabled"))
                    {
                        catsOnOff.Add(Tuple.Create(настройка, value));
                        continue;
                    }                    
                }

                ipCamsWithoutUrls.ProcessValue(настройка);
                // Caption and title1251 settings both end up under the key ".title1251" for their
                // prefix. Caption uses TryAdd and title1251 uses AddOrUpdate, so an explicit
                // title1251 wins in either order. Example: "video.input.[2].caption.text"=A
                // followed by "video.input.[2].title1251"=B stores B; in the reverse order TryAdd
                // fails and B stays.
                if(настройка.EndsWith(".caption.text"))
                {
                    value = DominationEncoding.ReencodeFrom1251(value);
                    var camPrefix = настройка.Substring(0, настройка.Length - ".caption.text".Length);
                    camSettings.GetOrAdd(camPrefix, _ => new ConcurrentDictionary<string, string>())
                        .TryAdd(".title1251", value);
                }
                else if(настройка.EndsWith("title1251"))
                {
                    // The value is re-encoded the same way as a caption before it replaces any
                    // stored title.
                    value = DominationEncoding.ReencodeFrom1251(value);
                    var camPrefix = настройка.Substring(0, настройка.Length - ".title1251".Length);
                    camSettings.GetOrAdd(camPrefix, _ => new ConcurrentDictionary<string, string>())
                        .AddOrUpdate(".title1251", value, (key, oldValue) => value);
                }
                else
                {
                    SetSettings(настройка, value);
                }
            }

            // For each IP camera whose url or url2 did not appear among the imported settings, the
            // server is sent a GetConfig for that name.
            foreach (string v in ipCamsWithoutUrls.GetResult())            
                сервер.послатьКомманду(VideoProtocol.GetConfig, v);

            // Enabled states go out after every other setting from the loop, as plain name=value
            // commands without the quoting that SetSettings applies.
            foreach (var cat in catsOnOff)
                сервер.послатьКомманду(VideoProtocol.SetConfig, cat.Item1 + "=" + cat.Item2);
            
            // Titles go last through SetSettings, with prefix and key joined back into the full
            // name. The order between cameras follows dictionary enumeration, which is
            // unspecified.
            foreach (var subsystem in camSettings)
                foreach (var setting in subsystem.Value)
                    SetSettings(subsystem.Key + setting.Key, setting.Value);
        }

        /// <summary>
        /// Sends one setting as SetConfig name=value, with the value passed through
        /// TControlClient.добавлениеОтсутствующихКавычек. For names with the listed suffixes
        /// (title, credentials, URLs, tokens, ONVIF addresses and spaces), a GetConfig for the same
        /// name is sent first whenever the connection does not report it as a string value.
        /// </summary>
        private void SetSettings(string настройка, string значение)
        {
            if (настройка.EndsWith("title1251") || настройка.EndsWith("username") || настройка.EndsWith("cam_password") ||
                настройка.EndsWith("url") || настройка.EndsWith("url2") || настройка.EndsWith(".token") ||
                настройка.EndsWith(".onvifProfileToken") || настройка.EndsWith(".onvifVideoSourceToken") || настройка.EndsWith(".onvifPtzxAddr") ||
                настройка.EndsWith(".onvifImagingxAddr") || настройка.EndsWith(".onvifContPanTiltVelSpace") ||
                настройка.EndsWith(".onvifContZoomVelSpace"))
            {
                if (!сервер.соединение.IsStringValue(настройка))                
                    сервер.послатьКомманду(VideoProtocol.GetConfig, настройка);                
            }                       
            сервер.послатьКомманду(VideoProtocol.SetConfig, настройка + "=" + TControlClient.добавлениеОтсутствующихКавычек(настройка, значение));

        }

        /// <summary>
        /// Reads the зоныДетектора section, whose camera elements hold zone elements, each with a
        /// номер and a comma-separated маска of bytes, and sends each zone to the server as decoder
        /// data. A missing section only produces a warning.
        /// </summary>
        void импортироватьЗоныДетекторов(XmlNode rootNode)
        {
            XmlNode nodeGroup = XMLProject.FindNodeByName(rootNode, "зоныДетектора");
            if (nodeGroup == null)
            {
                системаЛогирования.log_добавитьСобытие(new Событие("Нет раздела настроек зон детекторов. Настройки зон детекторов не скопированы.", ТипСобытияEnum.ПРЕДУПРЕЖДЕНИЕ));
                return;
            }
            foreach (XmlNode nodeElementCatNum in nodeGroup.ChildNodes)
            {
                byte номерКамеры = 0;
                // Parsing fails on a missing attribute, a non-number or a value above 255, and the
                // exception is caught. The camera element is then logged and skipped.
                try { номерКамеры = Byte.Parse(nodeElementCatNum.Attributes["номер"].Value); }
                catch
                {
                    системаЛогирования.log_добавитьСобытие(new Событие("Неверный элемент \"" + nodeElementCatNum.Name +
                    "\" в разделе настроек зон детекторов. Элемент пропущен.", ТипСобытияEnum.ОШИБКА));
                    continue;
                }
                // Cameras the filter does not select are skipped without any message.
                if (!фильтрНастроек.камераДолжнаБытьСкопирована(номерКамеры))
                    continue;
                if (номерКамеры < 0)
                    continue;

                foreach (XmlNode nodeElementZoneNum in nodeElementCatNum.ChildNodes)
                {
                    byte номерЗоны = 0;
                    try { номерЗоны = Byte.Parse(nodeElementZoneNum.Attributes["номер"].Value); }
                    catch
                    {
                        системаЛогирования.log_добавитьСобытие(new Событие("Неверный элемент \"" + nodeElementZoneNum.Name +
                        "\" в разделе настроек зон детекторов камеры [" + nodeElementCatNum.Name +
                        "]. Элемент пропущен.", ТипСобытияEnum.ОШИБКА));
                        continue;
                    }
                    // Only zones 0 to 3 are imported, and higher numbers are dropped silently.
                    if (номерЗоны >= 4)
                        continue;

                    XmlAttribute nodeAttrMask = nodeElementZoneNum.Attributes["маска"];
                    if (nodeAttrMask == null || String.IsNullOrEmpty(nodeAttrMask.Value))
                    {
                        системаЛогирования.log_добавитьСобытие(new Событие("Ошибка в описании зоны [" + nodeElementZoneNum.Name +
                            "] детектора камеры [" + nodeElementCatNum.Name + "]. Зона пропущена.", ТипСобытияEnum.ОШИБКА));
                        continue;
                    }
                    // Each comma-separated part becomes one byte. A part that fails to parse is
                    // logged, leaves 0 in its slot, and the zone is still sent: "10,x,30" sends
                    // {10, 0, 30}.
                    String[] str = nodeAttrMask.Value.Split(',');
                    byte[] Mask = new byte[str.Length];
                    for (int i = 0; i < str.Length; i++)
                    {
                        try { Mask[i] = Byte.Parse(str[i]); }
                        catch
                        {
                            системаЛогирования.log_добавитьСобытие(new Событие("Ошибка в описании зоны [" + nodeElementZoneNum.Name +
                            "] детектора камеры [" + nodeElementCatNum.Name + "]. Зона импортирована не полностью.",
                            ТипСобытияEnum.ОШИБКА));
                        }
                    }
                    сервер.установитьДанныеДекодера(номерКамеры, номерЗоны, Mask);

                }
            }
        }
        
        /// <summary>
        /// Deserializes each child of the макросы section and saves the macros on the server one at
        /// a time. A macro that fails is logged and skipped, and the rest continue.
        /// </summary>
        void импортироватьМакросы(XmlNode rootNode)
        {
            XmlNode nodeGroup = XMLProject.FindNodeByName(rootNode, "макросы");
            if (nodeGroup == null)
            {
                системаЛогирования.log_добавитьСобытие(new Событие("Нет раздела макросов. Макросы не скопированы.", ТипСобытияEnum.ПРЕДУПРЕЖДЕНИЕ));
                return;
            }
            foreach (XmlNode node in nodeGroup.ChildNodes)
            {
                TMacros macros = null;
                try { macros = TMacros.deserizlize(node); }
                catch (Exception e)
                {
                    системаЛогирования.log_добавитьСобытие(new Событие(e.Message + " Макрос [" + node.Name + "] пропущен.",
                    ТипСобытияEnum.ОШИБКА));
                    continue;
                }
                сервер.сохранитьМакрос(macros);
            }
        }

        /// <summary>
        /// Unlike macros, events are gathered first and handed to the server as one list of the
        /// entries that deserialized. If the section is present but no entry is valid, an empty
        /// list is sent.
        /// </summary>
        void импортироватьСобытия(XmlNode rootNode)
        {
            XmlNode nodeGroup = XMLProject.FindNodeByName(rootNode, "события");
            if (nodeGroup == null)
            {
                системаЛогирования.log_добавитьСобытие(new Событие("Нет раздела событий. События не скопированы.",
                    ТипСобытияEnum.ПРЕДУПРЕЖДЕНИЕ));
                return;
            }
            List<SEvent> events = new List<SEvent>();
            foreach (XmlNode node in nodeGroup.ChildNodes)
            {
                try { events.Add(SEvent.deserialize(node)); }
                catch (Exception e)
                {
                    системаЛогирования.log_добавитьСобытие(new Событие(e.Message + ". Событие пропущено.",
                        ТипСобытияEnum.ОШИБКА));
                }
            }
            сервер.установитьСписокСобытий(events);
        }
        
        /// <summary>
        /// Holds the read lock of the device collection while switching the camera off. A device
        /// that is not an IPКамера is left alone, and a camera that is already off is not written
        /// again.
        /// </summary>
        void выключитьIPКамеру(int номерКамеры)
        {
            using (var lock_ = ReadLock.Lock(сервер.Видеоустройства.SyncRoot))
            {
                var камера = сервер.Видеоустройства[номерКамеры] as IPКамера;
                if (камера != null && камера.Состояние != ВклВыклType.Выкл)
                    камера.Состояние = ВклВыклType.Выкл;
            }
        }
    }
}
