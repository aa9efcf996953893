/*
 * Keeps one shared settings object, loaded from config.xml in a folder under the roaming
 * ApplicationData directory. The first read of Instance builds it under a lock, and the
 * constructor loads the file at once, so Current is set before any caller gets the object. A
 * missing or unreadable file gives default settings, which are saved straight away. Save writes to
 * a temporary file before replacing the real one.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Alrelin.Extentions.Loging;

namespace Mirivio.Extentions.Configuration.Implimentation
{
    /// <summary>
    /// Единственный экземпляр конфигурации; файл настроек общий для программ комплекса
    /// (&lt;ApplicationData&gt;\Torlarex\Domination Auto Common\config.xml).
    /// </summary>
    public class ConfigManager : IConfigManager
    {
        private static readonly object _lockObj = new object();
        private static ConfigManager _instance;
        private readonly string _fileName;
        private Config _current;

        public static ConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                            _instance = new ConfigManager();
                    }
                }
                return _instance;
            }
        }

        private ConfigManager()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                      Path.Combine("Torlarex", "Domination Auto Common"));
            _fileName = Path.Combine(dir, "config.xml");
            Load();
        }

        public Config Current
        {
            // The same object is returned each time, so callers' changes stay in memory until Save
            // is called.
            get { return _current; }
        }

        /// <summary>
        /// Нет файла или он испорчен - настройки по умолчанию, которые сразу сохраняются
        /// (ключ приложения должен оставаться прежним).
        /// </summary>
        private void Load()
        {
            try
            {
                if (File.Exists(_fileName))
                {
                    using (var fs = File.OpenRead(_fileName))
                        _current = (Config)new XmlSerializer(typeof(Config)).Deserialize(fs);
                    // Returning here skips the default settings below, which are reached only when
                    // the file is missing or fails to load.
                    return;
                }
            }
            catch (Exception ex)
            {
                // A corrupt file falls through to the defaults, and the Save that follows
                // overwrites it.
                Log.AddLog(ex, "Файл настроек испорчен: " + _fileName);
            }
            _current = new Config();
            try
            {
                Save();
            }
            catch (Exception ex)
            {
                // A failed save is only logged; the defaults still stay in memory.
                Log.AddLog(ex);
            }
        }

        public void Save()
        {
            // Monitor locks are reentrant, so the first Save, reached from the constructor while
            // Instance holds this lock, does not block.
            lock (_lockObj)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_fileName));
                // Serializing to a temporary file leaves the old config intact if serialization
                // throws; the old file is deleted first because File.Move fails when the target
                // exists.
                string tmp = _fileName + ".tmp";
                using (var fs = File.Create(tmp))
                    new XmlSerializer(typeof(Config)).Serialize(fs, _current);
                if (File.Exists(_fileName))
                    File.Delete(_fileName);
                File.Move(tmp, _fileName);
            }
        }

        public void SetDemoPasswords()
        {
            // Both the root and main passwords become the old root password.
            _current.RootPassword = _current.RootPasswordOld;
            _current.Password = _current.RootPasswordOld;
            Save();
        }

        public bool IsExistUserData()
        {
            // A non-empty Password is required, but an empty RootPassword still counts as present.
            return !string.IsNullOrEmpty(_current.Password) && _current.RootPassword != null;
        }
    }
}
