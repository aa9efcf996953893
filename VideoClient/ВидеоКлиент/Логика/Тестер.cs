/*
 * Holds two test helpers. Тестер has an empty entry point. ТестерZoom keeps at most one running
 * instance, which uses a WinForms timer to call главнаяФорма.test_VideoPanel_Zoom at a fixed
 * interval until стоп is called.
 */
using CommonControls;
using CommonControls.Dialogs;
using System;
using System.Threading;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
    public class Тестер
    {
        IДиалогManager диалогManager;

        private Тестер(IДиалогManager диалогManager)
        {
            this.диалогManager = диалогManager;
        }

        void Dispose()
        {
        }

        /// <summary>
        /// Currently does nothing; no Тестер instance is created.
        /// </summary>
        public static void старт(IViewManager менеджерВидов)
        {
        }
    }

    public class ТестерZoom
    {
        /// <summary>
        /// The single running tester. Non-null exactly while a test is active, which is what
        /// Включен reports.
        /// </summary>
        static ТестерZoom instance;

        private главнаяФорма главнаяФорма;
        private System.Windows.Forms.Timer timer;

        private ТестерZoom(главнаяФорма главнаяФорма, int интервалПереключения)
        {
            this.главнаяФорма = главнаяФорма;
            // A WinForms timer raises Tick through the message loop of the creating thread, so
            // старт should be called on the UI thread.
            timer = new System.Windows.Forms.Timer();
            timer.Interval = интервалПереключения;
            timer.Tick += timer_Tick;
            timer.Start();
        }

        void Dispose()
        {
            timer.Stop();
            timer.Tick -= timer_Tick;
        }


        public static bool Включен
        {
            get { return instance != null; }
        }

        /// <summary>
        /// A second старт while running is ignored, and the original interval is kept. To change
        /// the interval, call стоп first.
        /// </summary>
        public static void старт(главнаяФорма главнаяФорма, int интервалПереключения)
        {
            if (instance == null)
            {
                instance = new ТестерZoom(главнаяФорма, интервалПереключения);
            }
        }

        public static void стоп()
        {
            // Calling стоп when nothing is running does nothing. Otherwise the timer is stopped
            // and unsubscribed before the instance is dropped.
            if (instance == null) return;
            instance.Dispose();
            instance = null;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            главнаяФорма.test_VideoPanel_Zoom();
        }
    }
}
