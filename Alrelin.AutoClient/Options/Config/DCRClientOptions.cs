using System;
using System.IO;
using System.Xml.Serialization;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Installation;
using Alrelin.Extentions.Loging;

namespace Alrelin.AutoClient.Options.Config
{
    /// <summary>
    /// Класс-хэлпер для работы с настройками соответствий канал-вид
    /// </summary>
    public class DCRClientOptions
    {
        /// <summary>
        /// Полный путь к файлу опций
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Created on first use without a lock, so it is meant for access from one thread.
        /// </summary>
        private static DCRClientOptions _helper;


        /// <summary>
        /// Имя файла опций
        /// </summary>
        internal const string optionFileName = "client_options.xml";

        /// <summary>
        /// Опции
        /// </summary>
        private ClientConfig _options;

        /// <summary>
        /// Создаёт экземпляр хэлпера
        /// </summary>
        private DCRClientOptions()
        {
            _fileName = GetFullOptionFileName();
            _options = Deserialize(_fileName);
        }
        
        /// <summary>
        /// Loads from an explicit path instead of the common data folder.
        /// </summary>
        internal DCRClientOptions(string fileName)
        {
            _options = Deserialize(fileName);
            _fileName = fileName;
        }

        /// <summary>
        /// Возвращает экземпляр хэлпера
        /// </summary>
        public static DCRClientOptions Instance
        {
            get
            {
                if (_helper == null)
                {
                    _helper = new DCRClientOptions();
                }
                return _helper;
            }
        }

        /// <summary>
        /// Возвращает полный путь к файлу с настройками
        /// </summary>
        /// <returns></returns>
        private static string GetFullOptionFileName()
        {
            return Path.Combine(PathHelper.GetCommonDataPathForThisApp(), optionFileName);
        }


        /// <summary>
        /// Возвращает используемые опции (Если опций не существует, создаётся пустой экземпляр)
        /// </summary>
        public ClientConfig Options
        {
            // A missing or unreadable file leaves _options null, and a default config is then made
            // here; it is written only when Save is called.
            get
            {
                if (_options == null)
                {
                    _options = new ClientConfig();
                }
                return _options;
            }
        }

        /// <summary>
        /// Серилизация главных опций ClientSwitcher'а
        /// </summary>
        /// <param name="fileName">Имя файла для опций</param>
        /// <param name="options">Опции для сериализации</param>
        private void Serialize(string fileName, ClientConfig options)
        {
            // The options are written into memory first and the file is replaced only when that
            // succeeded, so an error leaves the stored file as it was and reaches Save, which logs it.
            MemoryStream memory = new MemoryStream();
            StreamWriter stream = new StreamWriter(memory);
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ClientConfig));
                serializer.Serialize(stream, options);
                stream.Flush();
                File.WriteAllBytes(fileName, memory.ToArray());
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Десериализация главных опций ClientSwitcher'а
        /// </summary>
        /// <param name="fileName">Имя файла для опций</param>
        /// <returns>Созданные опции или null, если не удалось создать опции</returns>
        private ClientConfig Deserialize(string fileName)
        {
            ClientConfig options = null;

            try
            {
                FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ClientConfig));
                    options = (ClientConfig)serializer.Deserialize(stream);
                }
                catch (Exception)
                {
                }
                finally
                {
                    stream.Close();
                }
            }
            catch (Exception)
            {
            }

            return options;
        }


        /// <summary>
        /// Сохраняет настройки
        /// </summary>
        public void Save()
        {
            try
            {
                Serialize(_fileName, Options);
            }
            catch (Exception exc)
            {
                Log.AddLog(exc, "Ошибка при сохранении настроек");
            }
        }
    }
}
