using System;
using System.Collections;
using packetParser;
using vi;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The camera as a source of alarms (the local rules' editor picks cameras as such sources):
    /// the server's detector signals (alarm, motion, with their zones), the signal's loss and
    /// return, the IP camera's analytics events. Each raises the camera's alarm (journal and sound,
    /// while the camera's alarm level is on), the local rules given to the camera
    /// (АргументыСобытияДляКамеры) and the server's ТревогаНаКамере.
    /// </summary>
    public partial class Видеовход : IОбъектСОповещением
    {
        private readonly NamedObject локСобытия_SyncRoot = new NamedObject("Видеовход.локСобытия_SyncRoot");
        private readonly ArrayList локСобытия = new ArrayList();
        private string сообщение = string.Empty;

        public event ТревогаHandler Тревога;
        public event ТревогаHandler ТревогаДляActiveX;
        public event IОбъектСОповещениемHandler ОповещениеОТревогахИзменено;
        public event IОбъектСОповещениемHandler ЗвукТревогиИзменён;

        string IОбъектСОповещением.Сообщение
        {
            get { return сообщение; }
        }

        /// <summary>The sound file played on the camera's alarms.</summary>
        public string СигналTревоги
        {
            get { return звукТревоги ?? string.Empty; }
            set
            {
                звукТревоги = value;
                var h = ЗвукТревогиИзменён;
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

        private void OnОповещениеОТревогахИзменено()
        {
            var h = ОповещениеОТревогахИзменено;
            if (h != null)
                h(this);
        }

        /// <summary>What happened to the camera (its zones for the detectors).</summary>
        private void оповестить(EEventType тип, uint зоны)
        {
            var происходящее = new АргументыСобытияДляКамеры(Маркер, тип, зоны) { НазванияЗонДетектора = НазванияЗонДетектора };
            сообщение = происходящее.ПостроитьСообщение(this);
            if (УровеньТревоги != ТипСобытияEnum.НетСобытия)
                ОбъектСТревогойHelper.OnТревога(this, Тревога, ТревогаДляActiveX, DateTime.Now);
            ОбъектСТревогойHelper.проверитьЛокальныеСобытия(this, происходящее, локСобытия, локСобытия_SyncRoot);
            СобытиеКамеры событие;
            switch (тип)
            {
                case EEventType.etMotion: событие = СобытиеКамеры.Движение; break;
                case EEventType.etSignalLost: событие = СобытиеКамеры.СигналПотерян; break;
                case EEventType.etSignalRestore: событие = СобытиеКамеры.СигналВосстановлен; break;
                default: событие = СобытиеКамеры.Тревога; break;
            }
            сервер.OnТревогаНаКамере(this, зоны, событие);
        }
    }
}
