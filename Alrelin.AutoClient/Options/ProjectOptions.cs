using System;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Core.XML;

namespace Alrelin.AutoClient.Options
{
    /// <summary>
    /// Содержит настройки для клиентского сервиса
    /// </summary>
    public class ProjectOptions : XMLProjectBase
    {
        /// <summary>
        /// Version handed to the base class along with the file name.
        /// </summary>
        private static readonly Version CurrentVersion = new Version(1, 0, 0);

        private const string OptionFileName = "options.xmll";

        #region Singleton

        private static object _syncInst = new object();

        /// <summary>
        /// Marked volatile so the unlocked check in Instance sees a fully built object created by
        /// another thread.
        /// </summary>
        private static volatile ProjectOptions _instance;

        /// <summary>
        /// Возвращает хранилице опций для сервиса ClientService
        /// </summary>
        public static ProjectOptions Instance
        {
            get
            {
                // Double-checked locking: after the first call no lock is taken, and the second
                // check stops two threads that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (_syncInst)
                    {
                        if (_instance == null)
                        {
                            _instance = new ProjectOptions();
                        }
                    }
                }

                return _instance;
            }
        }
        
        /// <summary>
        /// Сохраняет опции, если хоть один раз было обращение к полю
        /// </summary>
        public void SaveIfExists()
        {
            // Takes the same lock as creation so it cannot see a half-finished first creation.
            lock (_syncInst)
            {
                var option = _instance;
                if (option != null)
                {
                    option.Save();
                }
            }
        }


        #endregion

        private AuthenticationOptions _auth = null;
        private ViewOptions _view = null;
        private RealTimeViewTableOptions _realtimeColumnsOptions;

        /// <summary>
        /// Опции, связанные с аунификацией
        /// </summary>
        public AuthenticationOptions Authentication
        {
            get { return _auth; }
        }

        /// <summary>
        /// Опции вида главной формы
        /// </summary>
        public ViewOptions MainFormView
        {
            get { return _view; }
        }

        /// <summary>
        /// Настройки колонок РВ таблицы
        /// </summary>
        public RealTimeViewTableOptions RealTimeTableColumnsViewOptions
        {
            get { return _realtimeColumnsOptions; }
        }


        /// <summary>
        /// Создаёт экземпляр опций
        /// </summary>
        public ProjectOptions()
            : base(CurrentVersion, OptionFileName)
        {
            // All sections share the base class document and root node, so a single save writes
            // every section.
            _auth = new AuthenticationOptions(Doc, RootNode);
            _view = new ViewOptions(Doc, RootNode);
            _realtimeColumnsOptions = new RealTimeViewTableOptions(Doc, RootNode);
        }
    }
}
