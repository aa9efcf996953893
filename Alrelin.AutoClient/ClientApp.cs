using System;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.AutoClient.Controls;
using Alrelin.AutoClient.Options;

namespace Alrelin.AutoClient
{
    /// <summary>
    /// Класс запуска приложения.
    /// </summary>
    public class ClientApp
    {
        /// <summary>
        /// Set once by the static constructor from the result of App.InicializeApplication; Main
        /// starts the form only when it is true.
        /// </summary>
        private static readonly bool _inic;

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        static ClientApp()
        {
            #region Подписка на события приложения

            // Handlers are attached before InicializeApplication runs, so any events raised during
            // initialization reach them.
            App.UnhandledExeptionThrown += App_UnhandledExceptionThrown;
            App.ApplicationClosing += App_ApplicationClosing;
            // Простое перехватывание ошибок.
            AppDomain.CurrentDomain.UnhandledException += UnhandledException;

            #endregion

            // The static constructor runs before Main, so _inic already holds the initialization
            // result when Main reads it.
            _inic = App.InicializeApplication(ApplicationType.WinForms, false);
        }

        /// <summary>
        /// Запуск приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (_inic)
            {
                App.Run(new FormMain());
                // Runs only after App.Run returns, so options are saved once the main form's loop
                // has ended.
                ProjectOptions.Instance.SaveIfExists();
            }
        }

        #region Перехват событий

        private static string App_UnhandledExceptionThrown(Exception exception)
        {
            // The message carries only exception.Message, with no type or stack trace.
            return string.Format("Необработанная ошибка, один из потоков прерван : {0}", exception.Message);
        }

        private static void App_ApplicationClosing(string message)
        {
            // Hands the closing message to FormMain to end the application.
            FormMain.ExitApplication(message);
        }

        /// <summary>
        /// Стандартный глобальный обработчик ошибок
        /// </summary>
        /// <param name="sender">Источник ошибки</param> 
        /// <param name="e">Данные об ошибке</param> 
        private static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Passes the AppDomain-level error on to the framework's handler.
            App.ProcessUnhandledException(sender, e);
        }

        #endregion
    }
}
