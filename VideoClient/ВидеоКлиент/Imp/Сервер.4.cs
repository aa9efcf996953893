using System;
using System.Collections;
using System.ComponentModel;
using vi;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The server as a source of alarms: it connected, it was lost, it lost a disk. Each raises
    /// the client's alarm (journal and the server's alarm sound) and the local rules given to the
    /// server (АргументыСобытияДляСервера).
    /// </summary>
    public partial class Сервер : IОбъектСОповещением
    {
        private readonly NamedObject локСобытия_SyncRoot = new NamedObject("Сервер.локСобытия_SyncRoot");
        private readonly ArrayList локСобытия = new ArrayList();
        private ТипСобытияEnum уровеньТревоги = ТипСобытияEnum.Информация;
        private string сообщение = string.Empty;

        public event ТревогаHandler Тревога;
        public event ТревогаHandler ТревогаДляActiveX;
        public event IОбъектСОповещениемHandler ОповещениеОТревогахИзменено;
        public event IОбъектСОповещениемHandler ЗвукТревогиИзменён;

        /// <summary>
        /// A camera of the server raised an alarm (its zones and kind): the main form hands it to
        /// the ActiveX host and the Orion link.
        /// </summary>
        public event ТревогаНаКамереHandler ТревогаНаКамере;

        internal void OnТревогаНаКамере(IВидеовход камера, uint маскаЗон, СобытиеКамеры событиеКамеры)
        {
            var h = ТревогаНаКамере;
            if (h != null)
                h(камера, маскаЗон, событиеКамеры);
        }

        /// <summary>
        /// What the last alarm of the server says.
        /// </summary>
        string IОбъектСОповещением.Сообщение
        {
            get { return сообщение; }
        }

        /// <summary>
        /// The sound file the client plays on the server's alarms ("server.alarmsound").
        /// </summary>
        [Category("Служебные")]
        [utils.Convertors.DisplayName("Сигнал тревоги")]
        [Editor(typeof(utils.Editors.СигналТревогиEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string СигналTревоги
        {
            get { return получитьНастройку("alarmsound", string.Empty).Trim('"'); }
            set
            {
                изменитьНастройку("alarmsound", value);
                var h = ЗвукТревогиИзменён;
                if (h != null)
                    h(this);
            }
        }

        [Browsable(false)]
        public ТипСобытияEnum УровеньТревоги
        {
            get { return уровеньТревоги; }
            set
            {
                уровеньТревоги = value;
                var h = ОповещениеОТревогахИзменено;
                if (h != null)
                    h(this);
            }
        }

        public void очиститьСписокЛокСобытий()
        {
            using (TimedLock.Lock(локСобытия_SyncRoot))
                локСобытия.Clear();
        }

        public void добавитьЛокСобытие(LocalEvent локСобытие)
        {
            using (TimedLock.Lock(локСобытия_SyncRoot))
                локСобытия.Add(локСобытие);
        }

        /// <summary>
        /// Raises the alarm and the local rules of what happened to the server.
        /// </summary>
        private void оповестить(string текст, ТипСобытияEnum уровень, bool подключение, bool отключение, bool потеряВинта)
        {
            сообщение = текст;
            уровеньТревоги = уровень;
            ОбъектСТревогойHelper.OnТревога(this, Тревога, ТревогаДляActiveX, DateTime.Now);
            ОбъектСТревогойHelper.проверитьЛокальныеСобытия(this,
                new АргументыСобытияДляСервера(Маркер, подключение, отключение, потеряВинта), локСобытия, локСобытия_SyncRoot);
        }

        private void оповеститьОПодключении()
        {
            оповестить("Сервер " + ToLongNameString() + " подключён", ТипСобытияEnum.Информация, true, false, false);
        }

        private void оповеститьОбОтключении()
        {
            оповестить("Связь с сервером " + ToLongNameString() + " потеряна", ТипСобытияEnum.Предупреждение, false, true, false);
        }

        internal void оповеститьОПотереВинта(string текст)
        {
            оповестить(текст, ТипСобытияEnum.Предупреждение, false, false, true);
        }
    }
}
