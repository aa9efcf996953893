using System;
using System.Threading;
using System.Windows.Forms;
using Alrelin.Extentions.Loging;

namespace Alrelin.AppFramework
{
    /// <summary>
    /// Вид приложения комплекса
    /// </summary>
    public enum ApplicationType
    {
        Auto,
        Archive,
        Server,
        RealtimeServer,
        Client,
        RemoteClient,
        ComAccessor,
        Demo,
        Win,
        WinForms,
    }

    /// <summary>
    /// Пользователь (имя и пароль) для подключения к серверам Domination
    /// </summary>
    [Serializable]
    public struct User
    {
        public string name;
        public string password;

        public User(string name, string password)
        {
            this.name = name;
            this.password = password;
        }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(name); }
        }
    }

    /// <summary>
    /// Приложение комплекса: вид, имя, запуск главного окна и обработка необработанных исключений
    /// </summary>
    public static class App
    {
        /// <summary>
        /// Возвращает текст для пользователя, если приложение надо закрыть, или null
        /// </summary>
        public delegate string UnhandledExceptionThrownHandler(Exception exception);

        public delegate void ApplicationClosingHandler(string message);

        public static event UnhandledExceptionThrownHandler UnhandledExeptionThrown;
        public static event ApplicationClosingHandler ApplicationClosing;

        private static ApplicationType _applicationType = ApplicationType.Server;
        private static string _name = GetAppName(ApplicationType.Server);
        private static Mutex _instanceMutex;

        public static ApplicationType ApplicationType
        {
            get { return _applicationType; }
        }

        public static string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Дата сборки элемента Domination, с которым собран комплекс; установленный элемент
        /// должен быть собран не ранее (номер сборки библиотеки элемента - дни от 1 января 2000)
        /// </summary>
        public static DateTime DominationControlBuildDate
        {
            get
            {
                Version ver = typeof(Domination.ILoginManager).Assembly.GetName().Version;
                return new DateTime(2000, 1, 1).AddDays(ver.Build);
            }
        }

        public static string GetAppName(ApplicationType type)
        {
            switch (type)
            {
                case ApplicationType.Archive:
                    return "Domination АВТО Архив";
                case ApplicationType.Client:
                case ApplicationType.RemoteClient:
                case ApplicationType.WinForms:
                    return "Domination АВТО Клиент";
                case ApplicationType.ComAccessor:
                    return "Domination АВТО SDK";
                default:
                    return "Domination АВТО Сервер";
            }
        }

        /// <summary>
        /// singleInstance: второй экземпляр того же приложения не запускается
        /// </summary>
        public static bool InicializeApplication(ApplicationType type, bool singleInstance)
        {
            _applicationType = type;
            _name = GetAppName(type);
            if (singleInstance)
            {
                bool created;
                _instanceMutex = new Mutex(true, _name, out created);
                if (!created)
                {
                    MessageBox.Show(string.Format("Программа {0} уже запущена.", _name), _name, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            Application.EnableVisualStyles();
            Application.ThreadException += (sender, e) => ProcessUnhandledException(sender, new UnhandledExceptionEventArgs(e.Exception, false));
            return true;
        }

        public static void Run(Form mainForm)
        {
            Application.Run(mainForm);
        }

        /// <summary>
        /// Исключение пишется в лог; если подписчик вернул текст, приложение закрывается с этим текстом
        /// </summary>
        public static void ProcessUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            Log.AddLog(exception, "Необработанное исключение");
            var handler = UnhandledExeptionThrown;
            string message = handler == null ? null : handler(exception);
            if (message == null)
                return;
            var closing = ApplicationClosing;
            if (closing != null)
                closing(message);
        }
    }
}
