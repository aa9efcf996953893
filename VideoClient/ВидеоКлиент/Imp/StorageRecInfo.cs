/*
 * Tracks what a recording folder contains: cameras, audio channels, contacts, controllers, pins,
 * loops, loop groups and the start/end span. The base class keeps these as untyped lists, and its
 * add methods either refresh the name of a matching entry or append a new stub bound to host.
 * StorageRecInfo reads and writes this data as info.xml inside a folder. Its inn-taking
 * constructor merges what was saved and throws if the folder is tagged with a different inn.
 * StorageRecInfoLinux builds the data from "video" and "hw" resource files under rc\current and
 * adds a fixed set of audio stubs.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Domination.Net;
using commonUtils;
using ВидеоКлиент.Логика.ПодключениеВинта;

namespace ВидеоКлиент.Imp
{
    public class StorageRecInfoBase
    {
        private ArrayList камеры = new ArrayList();
        private ArrayList звуки = new ArrayList();
        /// <summary>
        /// The two bounds start at opposite extremes, so an object with no recorded span has Начало
        /// later than Конец.
        /// </summary>
        private DateTime начало = DateTime.MaxValue;
        private DateTime конец = DateTime.MinValue;
        private ArrayList контакты = new ArrayList();
        private ArrayList контролёры = new ArrayList();
        private ArrayList pins = new ArrayList();
        private ArrayList шлейфы = new ArrayList();
        private ArrayList группыШлейфов = new ArrayList();

        protected StorageRecInfoBase()
        {
        }

        public ArrayList Камеры
        {
            get { return камеры; }
            set { камеры = value; }
        }

        public ArrayList Звуки
        {
            get { return звуки; }
            set { звуки = value; }
        }

        /// <summary>
        /// There is no setter; the protected host field is assigned only by derived constructors
        /// and загрузить.
        /// </summary>
        public Host Host
        {
            get { return host; }
        }

        public DateTime Начало
        {
            get { return начало; }
            set { начало = value; }
        }

        public DateTime Конец
        {
            get { return конец; }
            set { конец = value; }
        }

        public ArrayList Контакты
        {
            get { return контакты; }
            set { контакты = value; }
        }

        public ArrayList Контролёры
        {
            get { return контролёры; }
            set { контролёры = value; }
        }

        public ArrayList Pins
        {
            get { return pins; }
            set { pins = value; }
        }


        public ArrayList Шлейфы
        {
            get { return шлейфы; }
            set { шлейфы = value; }
        }

        public ArrayList ГруппыШлейфов
        {
            get { return группыШлейфов; }
            set { группыШлейфов = value; }
        }

        public string inn;

        protected Host host;

        /// <summary>
        /// Linear search by ПорядковыйНомер, so a number is never added twice; a match only has its
        /// name synced to контакт.ToString(). Every element of контакты must be a КонтактЗаглушка,
        /// or the foreach cast throws InvalidCastException.
        /// </summary>
        public void добавитьКонтакт(Hardware.IКонтакт контакт)
        {
            foreach (Hardware.КонтактЗаглушка заглушка in контакты)
                if (заглушка.ПорядковыйНомер == контакт.ПорядковыйНомер)
                {
                    if (заглушка.Имя != контакт.ToString())
                        заглушка.Имя = контакт.ToString();
                    return;
                }
            Hardware.КонтактЗаглушка заглушка2 = new Hardware.КонтактЗаглушка(host, контакт.ПорядковыйНомер);
            заглушка2.Имя = контакт.ToString();
            контакты.Add(заглушка2);
        }

        /// <summary>
        /// Same match-by-number rule, but a new entry is the controller's own создатьЗаглушку()
        /// result instead of a stub built here.
        /// </summary>
        public void добавитьКонтролёр(Hardware.IКонтроллёр контроллёр)
        {
            foreach (Hardware.КонтролёрЗаглушка заглушка in контролёры)
                if (заглушка.ПорядковыйНомер == контроллёр.ПорядковыйНомер)
                {
                    if (заглушка.Имя != контроллёр.ToString())
                        заглушка.Имя = контроллёр.ToString();
                    return;
                }
            контролёры.Add(контроллёр.создатьЗаглушку());
        }

        /// <summary>
        /// A loop is identified by the pair Адрес and ПорядковыйНомер. For example, two loops
        /// numbered 1 on different addresses are both kept.
        /// </summary>
        public void добавитьШлейф(Hardware.IШлейф шлейф)
        {
            foreach (Hardware.ШлейфЗаглушка заглушка in шлейфы)
                if (заглушка.Адрес == шлейф.Адрес && заглушка.ПорядковыйНомер == шлейф.ПорядковыйНомер)
                {
                    if (заглушка.Имя != шлейф.ToString())
                        заглушка.Имя = шлейф.ToString();
                    return;
                }
            шлейфы.Add(шлейф.создатьЗаглушку());
        }

        /// <summary>
        /// A pin counts as already present only when Адрес, ПорядковыйНомер and Категория all
        /// match.
        /// </summary>
        public void добавитьPin(Hardware.IPin pin)
        {
            foreach (Hardware.PinЗаглушка заглушка in pins)
                if (заглушка.Адрес == pin.Адрес && заглушка.ПорядковыйНомер == pin.ПорядковыйНомер &&
                    заглушка.Категория == pin.Категория)
                {
                    if (заглушка.Имя != pin.ToString())
                        заглушка.Имя = pin.ToString();
                    return;
                }
            pins.Add(pin.создатьЗаглушку());
        }

        /// <summary>
        /// имя may be null via the one-argument overload. An existing entry with a different name
        /// then has its name overwritten with null.
        /// </summary>
        public void добавитьКамеру(int порядковыйНомер, string имя)
        {
            foreach (ВидеоЗаглушка заглушка in Камеры)
                if (заглушка.ПорядковыйНомер == порядковыйНомер)
                {
                    if (заглушка.Имя != имя)
                        заглушка.Имя = имя;
                    return;
                }
            ВидеоЗаглушка заглушка2 = new ВидеоЗаглушка(host, порядковыйНомер);
            заглушка2.Имя = имя;
            Камеры.Add(заглушка2);
        }


        public void добавитьКамеру(IИсточникВидеоСигнала камера)
        {
            добавитьКамеру(камера.ПорядковыйНомер, камера.ToString());
        }

        public void добавитьКамеру(int порядковыйНомер)
        {
            добавитьКамеру(порядковыйНомер, null);
        }

        /// <summary>
        /// Checks presence by number only and never touches names.
        /// </summary>
        public bool ужеСодержимКамеру(int порядковыйНомер)
        {
            foreach (ВидеоЗаглушка заглушка in Камеры)
            {
                if (заглушка.ПорядковыйНомер == порядковыйНомер)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Audio entries are matched by AudioChannel equality, not by number. порядковыйНомер only
        /// matters when a new stub is created.
        /// </summary>
        public void добавитьЗвук(vi.AudioChannel audioChannel, int порядковыйНомер, string имя)
        {
            foreach (АудиоЗаглушка заглушка in Звуки)
                if (заглушка.AudioChannel.Equals(audioChannel))
                {
                    if (заглушка.Имя != имя)
                        заглушка.Имя = имя;
                    return;
                }
            АудиоЗаглушка заглушка2 = new АудиоЗаглушка(host, порядковыйНомер, audioChannel);
            заглушка2.Имя = имя;
            Звуки.Add(заглушка2);
        }

        public void добавитьЗвук(IИсточникАудиоСигнала звук)
        {
            добавитьЗвук(звук.AudioChannel, звук.ПорядковыйНомер, звук.ToString());
        }

        public void добавитьЗвук(vi.AudioChannel audioChannel, int порядковыйНомер)
        {
            добавитьЗвук(audioChannel, порядковыйНомер, null);
        }
    }

    public class StorageRecInfo : StorageRecInfoBase
    {
        /// <summary>
        /// Combined with the folder path by both загрузить and сохранить.
        /// </summary>
        public const string ИМЯ_ФАЙЛА = "info.xml";

        public StorageRecInfo()
        {
        }

        public StorageRecInfo(PathString путь)
        {
            host = путь;
        }

        /// <summary>
        /// The saved data is loaded before host and inn are assigned. The mismatch check runs only
        /// when both inns are non-empty. For example, saved "A" with passed "B" throws, while a
        /// saved empty inn with passed "B" simply adopts "B". The lists are appended to, so the
        /// loaded stub objects are shared, not copied.
        /// </summary>
        public StorageRecInfo(PathString путь, string inn)
        {
            StorageRecInfoBase info = загрузить(путь);

            if (info != null)
            {
                if (!String.IsNullOrEmpty(info.inn) && !String.IsNullOrEmpty(inn) && info.inn != inn)
                    throw new Exception("В папке \"" + путь + "\" уже есть записи с другого сервера.");
            }

            host = путь;
            this.inn = inn;

            if (info != null)
            {
                // ГруппыШлейфов is among the copied lists, so loop groups read from the file
                // carry over into this instance.
                Камеры.AddRange(info.Камеры);
                Звуки.AddRange(info.Звуки);
                Начало = info.Начало;
                Конец = info.Конец;
                Контакты.AddRange(info.Контакты);
                Контролёры.AddRange(info.Контролёры);
                Pins.AddRange(info.Pins);
                Шлейфы.AddRange(info.Шлейфы);
                ГруппыШлейфов.AddRange(info.ГруппыШлейфов);
            }
        }

        /// <summary>
        /// Returns null both when info.xml is absent and when opening or deserializing throws,
        /// because the bare catch swallows every exception. Callers therefore cannot tell a missing
        /// file from an unreadable one.
        /// </summary>
        public static StorageRecInfo загрузить(PathString путь)
        {
            StorageRecInfo info = null;
            string fileName = Path.Combine(путь.ToString(), StorageRecInfo.ИМЯ_ФАЙЛА);
            if (!File.Exists(fileName))
                return null;
            FileStream file = null;
            try
            {
                file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                XmlTextReader reader = new XmlTextReader(file);
                // A null resolver stops the reader from fetching external resources referenced by
                // the XML.
                reader.XmlResolver = null;
                info = utils.StorageRecInfoXmlSerializer.Deserialize(путь, reader);
                // The host always becomes the folder that was read, whatever the deserializer set.
                if (info != null)
                    info.host = путь;
            }
            catch
            {
            }
            finally
            {
                if (file != null)
                    file.Close();
            }
            return info;
        }

        /// <summary>
        /// Writes UTF-16 XML. On any failure the partly written file is deleted and the exception
        /// is rethrown, so a failed save leaves no info.xml behind.
        /// </summary>
        public void сохранить(PathString path)
        {
            XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter(Path.Combine(path.ToString(), ИМЯ_ФАЙЛА), Encoding.Unicode);
                utils.StorageRecInfoXmlSerializer.Serialize(this, writer);
            }
            catch (Exception ex)
            {
                File.Delete(Path.Combine(path.ToString(), ИМЯ_ФАЙЛА));
                throw ex;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }
    }

    public class StorageRecInfoLinux : StorageRecInfoBase
    {
        /// <summary>
        /// The folder is appended to путь by plain string concatenation, so путь must already end
        /// with a separator.
        /// </summary>
        private const string папкаСОписаниемРесурсов = @"rc\current";
        private const string файлСОписаниемКамер = "video";
        private const string файлСОписаниемHW = "hw";

        protected StorageRecInfoLinux(Host путь)
        {
            host = путь;
        }

        /// <summary>
        /// The video file is mandatory: if it is missing or fails to parse, the method returns
        /// null. The hw file is optional, and its parse errors are ignored. In that case the result
        /// holds the video data and audio stubs only.
        /// </summary>
        public static StorageRecInfoLinux загрузить(PathString путь, Host host)
        {
            string videoFile = путь + папкаСОписаниемРесурсов + Path.DirectorySeparatorChar + файлСОписаниемКамер;
            string hwFile = путь + папкаСОписаниемРесурсов + Path.DirectorySeparatorChar + файлСОписаниемHW;

            if (File.Exists(videoFile) == false)
                return null;
            StorageRecInfoLinux info = new StorageRecInfoLinux(host);
            StorageRecInfoLinuxSerializer serializer = new StorageRecInfoLinuxSerializer(путь, info);
            try
            {
                using (commonUtils.ServerRegistryScanner scaner = new ServerRegistryScanner(videoFile))
                    serializer.DeserializeVideo(scaner);
            }
            catch
            {
                return null;
            }

            // Adds numbers 0 to 129 in order. For example, i = 5 gives AudioChannel(5, false),
            // while 128 and 129 pass true as the second argument.
            for (int i = 0; i < 130; i++)
                info.Звуки.Add(new АудиоЗаглушка(host, i, new vi.AudioChannel (i, i >= 128)));

            if (File.Exists(hwFile) == false)
                return info;
            try
            {
                using (commonUtils.ServerRegistryScanner scaner = new ServerRegistryScanner(hwFile))
                    serializer.DeserializeHW(scaner);
            }
            catch
            {
            }

            return info;
        }
    }
}
