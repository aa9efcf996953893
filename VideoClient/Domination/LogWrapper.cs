/*
 * Forwards the client form's log entries and alarms to external listeners as events, converting
 * internal records into HOST values, numbers and ticks. The Log setter subscribes to the log's
 * client and server events, so entries flow only after it is assigned. show, hide and
 * KeepInvisible drive the form; KeepInvisible marshals to the form's thread when called from
 * elsewhere. OnТревога is called by DominationControlInternal for alarms and dispatches by
 * notifier type to one of three events.
 */
using System;
using System.Windows.Forms;
using Domination.Net;
using ВидеоКлиент;
using ВидеоКлиент.utils;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;

namespace Domination
{
    /// <summary>
    /// Declares ILogEvents as the COM source interface, so COM clients can subscribe to the public
    /// events below.
    /// </summary>
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(ILogEvents))]
    internal class LogWrapper : ILogControl
    {
        #region Private data

        private DominationControlInternal dominationControl;

        private Log log;
        /// <summary>
        /// Each assignment adds handlers to the given log without removing earlier ones, so it
        /// should be set once; assigning the same log twice delivers every entry twice.
        /// </summary>
        internal Log Log
        {
            set
            {
                log = value;
                log.OnClientLog += log_OnClientLog;
                log.OnServerLog += log_OnServerLog;
            }
        }

        #endregion Private data

        #region Ctor
        public LogWrapper(DominationControlInternal dominationControl)
        {
            this.dominationControl = dominationControl;
        }
        #endregion Ctor

        /// <summary>
        /// methods
        /// </summary>
        #region Реализация Domination.ILogControl
        void ILogControl.show()
        {
            ((главнаяФорма)dominationControl).LogShow(true);
        }

        /// <summary>
        /// show and hide call LogShow on the form directly, without checking InvokeRequired.
        /// </summary>
        void ILogControl.hide()
        {
            ((главнаяФорма)dominationControl).LogShow(false);
        }
        #endregion Реализация Domination.ILogControl

        /// <summary>
        /// properties
        /// </summary>

        #region Реализация Domination.ILogControl
        bool ILogControl.KeepInvisible
        {
            get
            {
                return getKeepInvisible();
            }
            set
            {
                setKeepInvisible(value);
            }
        }

        private delegate bool getKeepInvisibleInvoke();

        /// <summary>
        /// Invoke runs this method again on the form's thread and returns its bool. Without a log
        /// the answer is false.
        /// </summary>
        private bool getKeepInvisible()
        {
            if(dominationControl.InvokeRequired)
                return (bool)dominationControl.Invoke(new getKeepInvisibleInvoke(getKeepInvisible));
            
            return (log != null) ? log.ОставатьсяНевидимым : false;
        }

        private delegate void setKeepInvisibleInvoke(bool value);

        /// <summary>
        /// Without a log the value is dropped, so setting it before Log is assigned has no effect.
        /// </summary>
        private void setKeepInvisible(bool value)
        {
            if(dominationControl.InvokeRequired)
            {
                dominationControl.Invoke(new setKeepInvisibleInvoke(setKeepInvisible), new object[] { value });
                return;
            }

            if(log != null)
                log.ОставатьсяНевидимым = value;
        }
        #endregion Реализация Domination.ILogControl

        /// <summary>
        /// Событие записи клинтских событий
        /// </summary>
        public event ClientLogEventHandler ClientLogEvent;
        /// <summary>
        /// Событие записи серверных событий
        /// </summary>
        public event ServerLogEventHandler ServerLogEvent;
        /// <summary>
        /// Событие входной обработки адама
        /// </summary>
        public event AdamEventHandler AdamEvent;
        /// <summary>
        /// Событие обработки вэс
        /// </summary>
        public event VersEventHandler VersEvent;
        /// <summary>
        /// Событие обработки Живущих Contacts/out
        /// </summary>
        public event ContactsEventHandler ContactsEvent;

        #region private events realization
        /// <summary>
        /// Пересылка события лога к слушителям из Domination
        /// </summary>
        private void log_OnClientLog(global::vi.Событие событие, Log.КонтекстДобавленияСобытия контекст)
        {
            // With no source marker, listeners get an empty HOST, member -1 and ObjectType.Unkown.
            // A marker whose Host is not a NetAddress still supplies the member and type but
            // leaves the host empty.
            if(ClientLogEvent != null)
            {
                HOST host = new HOST();
                System.Int32 member = -1;
                ObjectType objectType = ObjectType.Unkown;
                if(событие.МаркерИсточника != null)
                {
                    NetAddress netAddress = событие.МаркерИсточника.Host as NetAddress;
                    if(netAddress != null)
                    {
                        host.ip = netAddress.Host;
                        host.port = (ushort)netAddress.Port;
                    }
                    member = событие.МаркерИсточника.Номер;
                    objectType = (ObjectType)событие.МаркерИсточника.Тип;
                }

                // The date goes out as DateTime ticks, and the event type is cast to EventType by
                // its numeric value.
                ClientLogEvent(host, member, objectType, событие.Дата.Ticks, (EventType)событие.ТипСобытия, событие.Описание);
            } 
        }
        /// <summary>
        /// Пересылка события лога к слушателям из Domination
        /// </summary>
        private void log_OnServerLog(СобытиеЖурнала событие, Log.КонтекстДобавленияСобытия контекстДобавленияСобытия)
        {
            if(ServerLogEvent != null)
            {
                HOST host = new HOST();
                if(событие.МаркерИсточника != null)
                {
                    NetAddress netAddress = событие.МаркерИсточника.Host as NetAddress;
                    if(netAddress != null)
                    {
                        host.ip = netAddress.Host;
                        host.port = (ushort)netAddress.Port;
                    }
                }

                // Uses the same host extraction as the client log, plus the record's login and its
                // IP as text.
                ServerLogEvent(host, событие.Login, событие.IP.ToString(), событие.Дата.Ticks, (EventType)событие.ТипСобытия, событие.Описание);
            }
        }

        /// <summary>
        /// Тревога. Нас тревожат! Слышите нас они тревожат!
        /// Пересылка события оповещения (тревоги от кого-либо) к слушателям из Domination
        /// </summary>
        public void OnТревога(IОбъектСОповещением оповещатель, ТревогаEventArgs args)
        {
            HOST host = new HOST();
            NetAddress netAddress = оповещатель.Маркер.Host as NetAddress;
            if(netAddress != null)
            {
                host.ip = netAddress.Host;
                host.port = (ushort)netAddress.Port;
            }

            // The checks run in order, and each also requires a subscriber. A notifier that is
            // both IPin and IКонтакт therefore raises ContactsEvent when AdamEvent has no
            // handlers, and a notifier matching none raises nothing.
            if((оповещатель is IPin) && AdamEvent != null)
            {
                IPin pin = (IPin)оповещатель;
                // The last argument is true when the pin is an IOutPin.
                AdamEvent(host, pin.ПорядковыйНомер, pin.Адрес, args.Time.Ticks, pin.Состояние, (pin is IOutPin));
            }
            else if((оповещатель is IКонтакт) && ContactsEvent != null)
            {
                IКонтакт контакт = (IКонтакт)оповещатель;
                ContactsEvent(host, контакт.ПорядковыйНомер, args.Time.Ticks, контакт.Состояние);
            }
            else if((оповещатель is IШлейф) && VersEvent != null)
            {
                IШлейф шлейф = (IШлейф)оповещатель;
                // The state of the шлейф is passed as its integer value together with its isDuty
                // and isFire flags.
                VersEvent(host, шлейф.ПорядковыйНомер, шлейф.Адрес, args.Time.Ticks, (int)шлейф.Состояние.state, шлейф.Состояние.isDuty, шлейф.Состояние.isFire);
            }
        }
        #endregion
    }
}
