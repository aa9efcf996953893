/*
 * Bridges the video client and the Orion security system by turning Orion commands into view,
 * alarm-subscription and recording changes, and camera events back into Orion notifications. init
 * loads the settings, opens the connection through a supplied factory and hooks a once-a-second
 * timer; Dispose undoes these steps. OnReply handles incoming commands, while the public camera
 * callbacks and тревога push attach, detach, signal and alarm events out through SendEvent.
 * Per-camera flags live in a Hashtable keyed by the Orion camera number and guarded by one lock.
 * That lock is also taken around every walk over the configured mappings.
 */
using System;
using System.Collections;
using System.Net;
using System.ComponentModel;
using vi;
using ВидеоКлиент.Imp;
using packetParser;

namespace ВидеоКлиент.Логика.Интеграция
{
    public class ИнтеграцияСОрион
    {
        /// <summary>
        /// Message types on the Orion link; OnReply returns tpRecevedISOK to accept a command and
        /// cmCommsErr to reject it.
        /// </summary>
        private enum OrionEvents { tpSRVEVENT, cmInitialize, tpRecevedISOK, tpInfoConnect, cmCommMon, cmCommCams, cmCommsErr = 7, tpOrionIsDestroy = 10, tpCLIsOver, tpQrStatusCamera, tpAnswerStatusCamera }
        // действия в Домину эквивалентны событиям для Ориона
        private enum OrionAction
        {
            /// <summary>
            /// Action codes sent with SendEvent and received in OnReply; the explicit values start
            /// each new numeric group.
            /// </summary>
            EVCAMATT = 1200, EVCAMDETCH, EVCAMSTALERT, EVCAMSPALERT, EVCAMARM, EVCAMDIS, EVCAMRECST, EVCAMRECSP, EVISSDISC, EVISSCON, EVMESISS, EVDETACT = 1215, EVDETDISACTIVE, EVCAMERALOST, EVDETTIMEACTIVE, EVDETTIMEOFF, EVCAMANGLE, EVSLOPECAM, EVCAMZOOMON, EVCAMZOOMOFF, EVMONON = 1230, EVMONOFF, EVCONNCLIENT = 1250, EVDISCONNCLIENT
        }
        /// <summary>
        /// Signature of the callback handed to the connection factory; its int result is the reply
        /// code returned to Orion.
        /// </summary>
        private delegate int OnReplyHandler(int eventCode, int actionCode, int camID);
        private delegate void OnDebugMessageHandler(int clientType, int eventCode);

        // уровень тревоги, означающий, что тревоги выключены
        private const ТипСобытияEnum уровеньТревогиВыключен = (ТипСобытияEnum)(-1);

        /// <summary>
        /// Profile that the integration settings are read from and written back to.
        /// </summary>
        private vi.XMLProject проект;
        private vi.ILogSystem logSystem;
        /// <summary>
        /// Null whenever there is no live link; every outgoing path checks it before sending.
        /// </summary>
        private IOrionConnectionWrapper orionConnection;
        /// <summary>
        /// Client IPv4 address as built by the constructor and passed to the connection factory.
        /// </summary>
        private UInt32 ip;
        private ДиспетчерСерверов диспетчерСерверов;
        private IViewManager менеджерВидов;
        private IУправляемаяФорма форма;
        private IТаймер секундныйТаймер;
        /// <summary>
        /// Flags kept per Orion camera number so that each notification is sent once per change
        /// rather than once per callback.
        /// </summary>
        private class СостояниеКамеры
        {
            /// <summary>
            /// Set once the attach state has gone out for the current connection; cleared when the
            /// camera disconnects so the next connect sends it again.
            /// </summary>
            public bool ПосылалиСигналОПодключении;
            /// <summary>
            /// БылаПотеряСигнала and БылоВосстановлениеСигнала are flipped as a pair in тревога, so
            /// consecutive lost or consecutive restored events send only one notification.
            /// </summary>
            public bool БылаПотеряСигнала;
            public bool БылоВосстановлениеСигнала;
            /// <summary>
            /// Lets записьПоКамере ignore a repeated start or stop command.
            /// </summary>
            public bool ЗаписьВключена;
            /// <summary>
            /// Slots hold each working mode's "Всегда" recording value from before Orion switched
            /// recording on, indexed by mode position, so it can be restored.
            /// </summary>
            public int[] СкоростьЗаписиПредыдущая = { -1, -1, -1, -1 };
            // Кол-во секунд. -1 то означает, что удержание выключено
            public int Удержание = -1;
        }
        /// <summary>
        /// Filled by определитьСостояниеКамер and emptied on Dispose or when Orion shuts down;
        /// lookups of a missing number give null.
        /// </summary>
        private Hashtable состояния = new Hashtable(); // int num => СостояниеКамеры
        /// <summary>
        /// Single lock for the state table and for iteration over the mappings.
        /// </summary>
        private NamedObject состояния_SyncRoot = new NamedObject("ИнтеграцияСОрион.состояния_SyncRoot");

        /// <summary>
        /// Receives diagnostic text from log_Debug and OnDebugMessage; nothing is raised while no
        /// handler is attached.
        /// </summary>
        public event Action<string> Debug;

        /// <summary>
        /// Only stores dependencies; no connection is made until init.
        /// </summary>
        public ИнтеграцияСОрион(vi.XMLProject проект, vi.ILogSystem logSystem, IPAddress ip, ДиспетчерСерверов диспетчерСерверов, IViewManager менеджерВидов, IТаймер секундныйТаймер, ISynchronizeInvoke synchronizeInvoke, IУправляемаяФорма форма)
        {
            this.проект = проект;
            this.logSystem = logSystem;
            this.диспетчерСерверов = диспетчерСерверов;
            this.менеджерВидов = менеджерВидов;
            this.секундныйТаймер = секундныйТаймер;
            this.synchronizeInvoke = synchronizeInvoke;
            this.форма = форма;

            // конвертируем IP в UInt32
            byte[] addr = ip.GetAddressBytes();
            Array.Reverse(addr);
            this.ip = BitConverter.ToUInt32(addr, 0);
        }
        /// <summary>
        /// Tears down a live link in a fixed order: drop alarm subscriptions, tell Orion every
        /// mapped camera is detached, stop the timer, send tpCLIsOver, and only then dispose and
        /// null the connection. The detach notices are queued while the connection is still set.
        /// </summary>
        public void Dispose()
        {
            // если что-то было создано...
            if (orionConnection != null)
            {
                log_Debug("Dispose()");
                string text = "Отключение от системы \"Орион\"";
                logSystem.log_добавитьСобытие(new Событие(text, ТипСобытияEnum.tpInformation));

                // foreachCam skips mappings whose camera cannot currently be found.
                foreachCam((cam, отображение) =>
                    {
                        cam.ОтпискаНаТревогиДляOrion();
                    });
                оповеститьЧтоВсеКамерыОтключены();

                секундныйТаймер.Tick -= секундныйТаймер_Tick;
                orionConnection.SendEvent((int)OrionEvents.tpCLIsOver, 0);
                orionConnection.Dispose();
                orionConnection = null;
                // Drops the reference to the reply delegate once the connection that used it is
                // gone.
                OnReplyHandlerHolder = null;

                using (TimedLock.Lock(состояния_SyncRoot))
                {
                    состояния.Clear();
                }

                // Forgets the saved view so the next "monitor on" stores a fresh one.
                предыдущийВид = ВидType.Пустой;
            }
            else
                // Orion's own shutdown has already dropped the connection; its cameras are still released.
                foreachCam((cam, отображение) =>
                    {
                        // On this path only cameras still marked as subscribed are unsubscribed.
                        if (cam.ПодписанаДляOrion)
                            cam.ОтпискаНаТревогиДляOrion();
                    });
        }
        /// <summary>
        /// Starts as an empty configuration, so the lookups and loops below see no mappings before
        /// init.
        /// </summary>
        private НастройкиИнтеграции настройкиИнтеграции = НастройкиИнтеграции.Empty;
        /// <summary>
        /// A profile that cannot be read leaves an empty configuration, which disables connecting,
        /// and logs a fatal event.
        /// </summary>
        private void прочитатьНастройки()
        {
            try
            {
                настройкиИнтеграции = ИнтеграцияSerializer.Deserialize(проект);
            }
            catch (Exception ex)
            {
                настройкиИнтеграции = НастройкиИнтеграции.Empty;

                string text = "Не могу прочитать информацию о настройках интеграции из профиля пользователя. " + ex.Message;
                logSystem.log_добавитьСобытие(new Событие(text, ТипСобытияEnum.tpFatalError));
            }
        }
        /// <summary>
        /// Can be called again: Dispose first drops any previous link, then the settings are
        /// reloaded. When connecting is switched off it returns after the Dispose, leaving no
        /// connection and no timer handler.
        /// </summary>
        public void init(System.Windows.Forms.IWin32Window window, Func<bool, string, UInt32, Delegate, Delegate, IOrionConnectionWrapper> initOrionConnectionFunc)
        {
            Dispose();
            прочитатьНастройки();

            // Reads the freshly loaded settings through the property of the same name.
            if (!НастройкиИнтеграции.Подключаться)
                return;

            var окно = ВидеоКлиент.utils.Dialogs.ИнформационноеОкно.ПоказатьОтдельно("Подключение к системе \"Орион\"." + Environment.NewLine + "Пожалуйста подождите.", window);
            // A failed or skipped connection leaves orionConnection null, so no camera states are
            // sent.
            createConnection(initOrionConnectionFunc);
            if (orionConnection != null)
                определитьСостояниеКамер();

            // Alarm subscriptions are set up even when the connection could not be made.
            foreachCam((cam, отображение) =>
                {
                    cam.ПодпискаНаТревогиДляOrion(отображение.УровеньТревоги, отображение.Звук);
                });
            // The wait window stays open for the whole connect and subscribe phase.
            окно.Close();

            // The timer drives the alarm hold countdown in секундныйТаймер_Tick.
            секундныйТаймер.Tick += секундныйТаймер_Tick;
        }
        /// <summary>
        /// Builds a fresh state for every mapping and immediately reports cameras that are already
        /// available. A camera found later is reported by действиеДляКаждойПодключённойКамеры
        /// instead, since its flag stays false here.
        /// </summary>
        private void определитьСостояниеКамер()
        {
            using (TimedLock.Lock(состояния_SyncRoot))
            {
                foreach (var отображение in настройкиИнтеграции.Отображения)
                {
                    СостояниеКамеры состояние = new СостояниеКамеры();

                    var cam = Helpers.найтиОбъектПоМаркеру(диспетчерСерверов, null, отображение.Камера, false) as Видеовход;
                    if (cam != null)
                    {
                        // The flag is set before sending so the connect callback won't send the
                        // same attach again.
                        состояние.ПосылалиСигналОПодключении = true;
                        отослатьСостояниеКамеры(cam, отображение.Номер, состояние);
                    }

                    // On a duplicate number the first mapping's state is kept and an error is
                    // logged.
                    if (состояния.Contains(отображение.Номер))
                    {
                        string text = "Интеграция с системой \"Орион\": две или более камер имеют одинаковый номер. Будет использована только первая.";
                        logSystem.log_добавитьСобытие(new Событие(text, ТипСобытияEnum.tpError));
                    }
                    else
                    {
                        состояния.Add(отображение.Номер, состояние);
                    }
                }
            }
        }
        /// <summary>
        /// Runs the action under the state lock for each mapping whose camera the server manager
        /// can resolve.
        /// </summary>
        private void foreachCam(Action<Видеовход, ОтображениеКамерыВОрион> action)
        {
            using (TimedLock.Lock(состояния_SyncRoot))
            {
                foreach (var отображение in настройкиИнтеграции.Отображения)
                {
                    var cam = Helpers.найтиОбъектПоМаркеру(диспетчерСерверов, null, отображение.Камера, false) as Видеовход;
                    if (cam != null)
                    {
                        action(cam, отображение);
                    }
                }
            }
        }
        /// <summary>
        /// Sends a detach for every configured number, whether or not its camera was ever found.
        /// </summary>
        private void оповеститьЧтоВсеКамерыОтключены()
        {
            using (TimedLock.Lock(состояния_SyncRoot))
            {
                foreach (var отображение in настройкиИнтеграции.Отображения)
                {
                    SendEvent(OrionAction.EVCAMDETCH, отображение.Номер);
                }
            }
        }
        /// <summary>
        /// Any exception from the factory is logged as fatal and leaves orionConnection unset. A
        /// null factory also leaves it unset, yet the "connecting" message is still logged.
        /// </summary>
        private void createConnection(Func<bool, string, UInt32, Delegate, Delegate, IOrionConnectionWrapper> initOrionConnectionFunc)
        {
            log_Debug("createConnection()");
            try
            {
                // These delegates are what the connection calls back; keeping them in fields keeps
                // them referenced by this object while the link exists.
                OnReplyHandlerHolder = new OnReplyHandler(OnReply);
                OnDebugMessageHandlerHolder = new OnDebugMessageHandler(OnDebugMessage);

                if (initOrionConnectionFunc != null)
                {
                    orionConnection = initOrionConnectionFunc(
                        this.НастройкиИнтеграции.Удалённо,
                        this.НастройкиИнтеграции.Host,
                        ip,
                        OnReplyHandlerHolder,
                        OnDebugMessageHandlerHolder
                    );
                }

                string text = "Подключение к системе \"Орион\"";
                // The host is added to the log text only for a remote connection.
                if (this.НастройкиИнтеграции.Удалённо)
                {
                    text += " [" + this.НастройкиИнтеграции.Host + "]";
                }
                logSystem.log_добавитьСобытие(new Событие(text, ТипСобытияEnum.tpInformation));
            }
            catch (Exception ex)
            {
                OnReplyHandlerHolder = null;
                string text = "Ошибка подключения к системе \"Орион\": " + ex.Message;
                if (ex is System.Runtime.InteropServices.COMException)
                {
                    // COM errors also log their HRESULT as hex; a negative code prints in two's
                    // complement, so -1 appears as FFFFFFFF.
                    text += " hr = 0x" + ((System.Runtime.InteropServices.COMException)ex).ErrorCode.ToString("X");
                }
                logSystem.log_добавитьСобытие(new Событие(text, ТипСобытияEnum.tpFatalError));
            }
        }
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Prefixes messages from this side with "Orion: " before raising Debug.
        /// </summary>
        private void log_Debug(string msg)
        {
            if (Debug != null)
            {
                Debug("Orion: " + msg);
            }
        }
        /// <summary>
        /// Forwards the connection's own debug callback, labelled as traffic from Orion.
        /// </summary>
        private void OnDebugMessage(int clientType, int eventCode)
        {
            if (Debug != null)
            {
                Debug("Orion -> Domination: clientType = " + clientType + ", eventCode = " + eventCode);
            }
        }

        /// <summary>
        /// Dispatches an Orion command and returns the reply code. Monitor commands open or close a
        /// view. Camera commands need both a mapping and a live camera for camID and then change
        /// the alarm subscription or recording. tpOrionIsDestroy tears the link down locally. Any
        /// other event type is answered with cmCommsErr.
        /// </summary>
        private int OnReply(int eventCode, int actionCode, int camID)
        {
            OrionEvents events = (OrionEvents)eventCode;
            OrionAction action = (OrionAction)actionCode;
            log_Debug("OnReply(Event = " + events + ", action = " + action + ", camID = " + camID + ")");
            // The result of ОткрытьВидПоКамере is not passed back; this branch replies
            // tpRecevedISOK.
            if (events == OrionEvents.cmCommMon)
            {
                if (action == OrionAction.EVMONON) //включить монитор
                    ОткрытьВидПоКамере(camID, true);
                else if (action == OrionAction.EVMONOFF) // выключить монитор
                    ОткрытьВидПоКамере(camID, false);
            }
            else if (events == OrionEvents.cmCommCams)
            {
                ОтображениеКамерыВОрион отображение = найтиОтображение(camID);
                Видеовход камера = найтиКамеру(camID);
                // An unknown number, or a camera the server manager can't resolve, is rejected.
                if (отображение == null || камера == null)
                {
                    return (int)OrionEvents.cmCommsErr;
                }
                else if (action == OrionAction.EVCAMARM || action == OrionAction.EVCAMDIS) // выставить/снять тревогу
                {
                    // Arming subscribes with the configured alarm level; disarming resubscribes
                    // with the level of -1 that means alarms are off.
                    var уровеньТревоги = action == OrionAction.EVCAMARM ? отображение.УровеньТревоги : уровеньТревогиВыключен;
                    камера.ПодпискаНаТревогиДляOrion(уровеньТревоги, отображение.Звук);
                }
                else if (action == OrionAction.EVCAMRECST || action == OrionAction.EVCAMRECSP) // включение/выключение записи
                    записьПоКамере(камера, action == OrionAction.EVCAMRECST, отображение);
            }
            else if (events == OrionEvents.tpOrionIsDestroy) // выключился ОРИОН
            {
                string text = "Система \"Орион\" была закрыта.";
                logSystem.log_добавитьСобытие(new Событие(text, ТипСобытияEnum.tpWarning));

                // On an Orion shutdown, orionConnection is cleared after Dispose, so later
                // null checks stop further sends.
                секундныйТаймер.Tick -= секундныйТаймер_Tick;
                // Unlike Dispose, this sends nothing more to Orion before the link is dropped.
                if (orionConnection != null)
                    orionConnection.Dispose();
                orionConnection = null;
                OnReplyHandlerHolder = null;

                using (TimedLock.Lock(состояния_SyncRoot))
                {
                    состояния.Clear();
                }
            }
            else
            {
                // Event types not handled above are refused.
                return (int)OrionEvents.cmCommsErr;
            }
            return (int)OrionEvents.tpRecevedISOK;
        }
        /// <summary>
        /// Returns tpRecevedISOK or cmCommsErr, which OnReply discards.
        /// </summary>
        private int ОткрытьВидПоКамере(int camID, bool открыть)
        {
            ОтображениеКамерыВОрион отображение = найтиОтображение(camID);
            if (отображение == null)
            {
                return (int)OrionEvents.cmCommsErr;
            }
            else
            {
                // Closing either removes a virtual view or, when the current view is the mapping's
                // named view, goes back to the view saved on open.
                if (!открыть)
                {
                    // если это был виртуальный вид - нужно закрыть его,
                    // иначе сменить вид на вид, сообщаемый до этого от Ориона
                    if (менеджерВидов.Вид.Виртуальный)
                    {
                        // A virtual view is closed whatever the mapping's view is.
                        менеджерВидов.закрытьВиртуальныйВид();
                    }
                    else if (!предыдущийВид.Виртуальный && (string)менеджерВидов.Вид.имя == отображение.Вид)
                    {
                        // The saved view is used once and then cleared.
                        менеджерВидов.сменаВидаНезакрываяДиалоги((string)предыдущийВид.имя);
                        предыдущийВид = ВидType.Пустой;
                    }
                    return (int)OrionEvents.tpRecevedISOK;
                }
                else
                {
                    // Only the first open in a sequence saves the view, so a chain of opens
                    // returns to the view in use before the first one.
                    if ((string)предыдущийВид.имя == string.Empty)
                    {
                        предыдущийВид = менеджерВидов.Вид;
                    }
                    // The main form is restored from the taskbar so the requested view can be
                    // seen.
                    if (форма.WindowState == System.Windows.Forms.FormWindowState.Minimized)
                    {
                        форма.Restore();
                    }
                    // A named view on the mapping takes precedence over a single-camera virtual
                    // view.
                    if (отображение.Вид != string.Empty) // есть стандартный вид
                    {
                        менеджерВидов.сменаВидаНезакрываяДиалоги(отображение.Вид);
                        return (int)OrionEvents.tpRecevedISOK;
                    }
                    else if (отображение.Камера != null) // камера должна быть
                    {
                        // создаём виртуальный вид с указанной камерой
                        МаркерИсточника маркер = отображение.Камера;
                        // Success means any result other than the default ErrorCodes value;
                        // otherwise control falls through to cmCommsErr.
                        if (менеджерВидов.добавитьКамеруВВиртуальныйВид(маркер.Host, маркер.Номер, null) != default(ErrorCodes))
                        {
                            return (int)OrionEvents.tpRecevedISOK;
                        }
                    }
                }
            }
            // Reached when the mapping has neither a view name nor a camera, or when adding the
            // camera failed.
            return (int)OrionEvents.cmCommsErr;
        }
        private void выставитьУровеньТревоги(Видеовход камера, ТипСобытияEnum выставляемыйУровеньТревоги, ОтображениеКамерыВОрион отображение)
        {
            if (камера.УровеньТревоги == выставляемыйУровеньТревоги)
                return;
            камера.УровеньТревоги = выставляемыйУровеньТревоги;
        }

        /// <summary>
        /// Switches recording on by setting each working mode's "Всегда" rate to the mapping's
        /// СкоростьЗаписи after saving the old value. Switching off writes the saved values back.
        /// For example, a mode at 0 with СкоростьЗаписи 25 becomes 25, then returns to 0.
        /// </summary>
        private void записьПоКамере(Видеовход камера, bool включить, ОтображениеКамерыВОрион отображение)
        {
            using (TimedLock.Lock(состояния_SyncRoot))
            {
                // Looks up the state by mapping number; OnReply calls this only after the mapping
                // and camera were found.
                var состояние = (СостояниеКамеры)состояния[отображение.Номер];
                // Returns early on a repeat, so a second "on" can't overwrite the saved rates with
                // Orion's own rate.
                if (состояние.ЗаписьВключена == включить)
                    return; // у Ориона по какой-то причине включение\выключение записи случается два раза

                состояние.ЗаписьВключена = включить;
                // i is the mode's position and indexes the saved-rate slots.
                int i = 0;
                foreach (РежимРаботыВоВременнойЗоне режим in камера.РежимыРаботы)
                {
                    if (включить)
                    {
                        состояние.СкоростьЗаписиПредыдущая[i] = режим.Режим_записи.Всегда;
                        режим.Режим_записи.Всегда = отображение.СкоростьЗаписи;
                        // The recording-started notice is sent once, on the first mode only.
                        if (i == 0)
                            SendEvent(OrionAction.EVCAMRECST, отображение.Номер);
                    }
                    else
                    {
                        // Restores the value saved at the same position when recording was
                        // switched on.
                        режим.Режим_записи.Всегда = состояние.СкоростьЗаписиПредыдущая[i];
                        if (i == 0)
                            SendEvent(OrionAction.EVCAMRECSP, отображение.Номер);
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Maps an Orion camera number to a live camera through its configured marker; null when
        /// either is missing.
        /// </summary>
        private Видеовход найтиКамеру(int индексОтображения)
        {
            var маркер = найтиМаркер(индексОтображения);

            if (маркер == null)
                return null;

            return Helpers.найтиОбъектПоМаркеру(диспетчерСерверов, null, маркер, false) as Видеовход;
        }

        private МаркерИсточника найтиМаркер(int индексОтображения)
        {
            var отображение = найтиОтображение(индексОтображения);
            if (отображение == null)
                return null;
            else
                return отображение.Камера;
        }
        /// <summary>
        /// Reverse lookup by host and camera number; the first matching mapping wins.
        /// </summary>
        private int найтиIDкамеры(МаркерИсточника маркер)
        {
            foreach (var отображение in this.настройкиИнтеграции.Отображения)
            {
                if (отображение.Камера.Host == маркер.Host && (int)отображение.Камера.Номер == (int)маркер.Номер)
                {
                    return отображение.Номер;
                }
            }
            // -1 means the camera is not mapped; callers test for a value of 0 or more.
            return -1;
        }
        /// <summary>
        /// Linear search on the Orion number; the first mapping with that number is returned,
        /// matching the first-wins rule used for the state table.
        /// </summary>
        private ОтображениеКамерыВОрион найтиОтображение(int индексОтображения)
        {
            foreach (var отображение in this.настройкиИнтеграции.Отображения)
            {
                if (отображение.Номер == индексОтображения)
                {
                    return отображение;
                }
            }
            return null;
        }
        /// <summary>
        /// Same host-and-number match as найтиIDкамеры, but returns the whole mapping.
        /// </summary>
        private ОтображениеКамерыВОрион найтиОтображение(МаркерИсточника маркер)
        {
            foreach (var отображение in this.настройкиИнтеграции.Отображения)
            {
                if (отображение.Камера.Host == маркер.Host && (int)отображение.Камера.Номер == (int)маркер.Номер)
                {
                    return отображение;
                }
            }
            return null;
        }

        /// <summary>
        /// The view in use before Orion's first "monitor on"; Пустой means nothing is saved.
        /// </summary>
        private ВидType предыдущийВид = ВидType.Пустой;
        /// <summary>
        /// Setting the settings saves them to the profile at once. If saving fails, the new value
        /// still stays in memory and a fatal event is logged.
        /// </summary>
        public НастройкиИнтеграции НастройкиИнтеграции
        {
            set
            {
                настройкиИнтеграции = value;
                try
                {
                    ИнтеграцияSerializer.Serialize(проект, настройкиИнтеграции);
                }
                catch (Exception ex)
                {
                    string text = "Не могу сохранить информацию о настройках интеграции в профиль пользователя. " + ex.Message;
                    logSystem.log_добавитьСобытие(new Событие(text, ТипСобытияEnum.tpFatalError));
                }
            }
            get { return настройкиИнтеграции; }
        }
        /// <summary>
        /// Called when a camera connects. Its alarm subscription is always refreshed, while the
        /// attach state goes to Orion only once per connection.
        /// </summary>
        public void действиеДляКаждойПодключённойКамеры(Видеовход камера)
        {
            // Does nothing while there is no link.
            if (orionConnection == null)
                return;

            var отображение = найтиОтображение(камера.Маркер);
            if (отображение == null)
                return;
            int i = отображение.Номер;

            using (TimedLock.Lock(состояния_SyncRoot))
            {
                // Subscription happens even when the camera has no state entry or was already
                // reported.
                камера.ПодпискаНаТревогиДляOrion(отображение.УровеньТревоги, отображение.Звук);

                СостояниеКамеры состояние = (СостояниеКамеры)состояния[i];

                // A null state means the number was not registered, for example a duplicate or a
                // state table already cleared.
                if (состояние == null ||
                    состояние.ПосылалиСигналОПодключении)
                    return;

                состояние.ПосылалиСигналОПодключении = true;
                отослатьСостояниеКамеры(камера, i, состояние);
            }
        }

        /// <summary>
        /// Sends attach, then the armed and signal-lost states the camera is in now. Unlike
        /// SendEvent, the armed and lost messages go straight to the connection without switching
        /// threads.
        /// </summary>
        private void отослатьСостояниеКамеры(Видеовход камера, int camID, СостояниеКамеры состояние)
        {
            // Any alarm level above -1 counts as armed.
            SendEvent(OrionAction.EVCAMATT, camID);
            // Вообще EVCAMARM надо бы отсылать только при получении сигнала тревоги
            if (камера.УровеньТревоги > уровеньТревогиВыключен)
            {
                log_Debug("SendEvent(action = OrionAction.EVCAMARM, camID = " + camID + ")");
                orionConnection.SendEvent((int)OrionAction.EVCAMARM, camID);
            }
            if (камера.СигналПотерян)
            {
                log_Debug("SendEvent(action = OrionAction.EVCAMERALOST, camID = " + camID + ")");
                orionConnection.SendEvent((int)OrionAction.EVCAMERALOST, camID);
                // Marks the loss as reported so a later loss event from тревога is not sent again.
                состояние.БылаПотеряСигнала = true;
            }
        }
        /// <summary>
        /// Called when a camera disconnects: reports the detach and clears the flag so a reconnect
        /// is reported again.
        /// </summary>
        public void действиеДляКаждойОтключённойКамеры(Видеовход камера)
        {
            if (orionConnection == null)
                return;

            int индексКамеры = найтиIDкамеры(камера.Маркер);
            if (индексКамеры >= 0)
            {
                using (TimedLock.Lock(состояния_SyncRoot))
                {
                    var состояние = (СостояниеКамеры)состояния[индексКамеры];
                    if (состояние != null)
                        состояние.ПосылалиСигналОПодключении = false;
                    // The detach is sent even when the number has no state entry.
                    SendEvent(OrionAction.EVCAMDETCH, индексКамеры);
                }
            }
        }
        /// <summary>
        /// Signature used to marshal SendEvent onto the synchronizing thread.
        /// </summary>
        private delegate void SendEventInvoke(ИнтеграцияСОрион.OrionAction action, int camID);
        /// <summary>
        /// Callers on other threads are redirected to the synchronizing object's thread through
        /// BeginInvoke. That call is asynchronous and returns at once.
        /// </summary>
        private void SendEvent(OrionAction action, int camID)
        {
            if (synchronizeInvoke.InvokeRequired)
            {
                synchronizeInvoke.BeginInvoke(new SendEventInvoke(SendEvent), new object[] { action, camID });
            }
            else
            {
                // Checked on the target thread because the link can be dropped before a queued
                // call runs.
                if (orionConnection != null)
                {
                    log_Debug("SendEvent(action = " + action + ", camID = " + camID + ")");
                    orionConnection.SendEvent((int)action, camID);
                }
            }
        }
        /// <summary>
        /// Turns camera events into Orion notifications. Signal lost and restored alternate through
        /// the two flags. An alarm starts an alert only when none is held and then resets the hold
        /// to the mapping's Тревога time in whole seconds.
        /// </summary>
        public void тревога(IВидеовход камера, UInt32 маскаЗон, СобытиеКамеры событиеКамеры)
        {
            // Ignored while disconnected, for a null camera or for an unmapped camera.
            if (orionConnection == null || камера == null)
                return;

            var отображение = найтиОтображение(камера.Маркер);
            if (отображение == null)
                return;

            using (TimedLock.Lock(состояния_SyncRoot))
            {
                var состояние = (СостояниеКамеры)состояния[отображение.Номер];
                if (состояние == null)
                    return;

                // Event kinds other than these three send nothing.
                if (событиеКамеры == СобытиеКамеры.СигналПотерян)
                {
                    if (!состояние.БылаПотеряСигнала)
                    {
                        SendEvent(OrionAction.EVCAMERALOST, отображение.Номер);
                        состояние.БылаПотеряСигнала = true;
                        состояние.БылоВосстановлениеСигнала = false;
                    }
                }
                else if (событиеКамеры == СобытиеКамеры.СигналВосстановлен)
                {
                    if (!состояние.БылоВосстановлениеСигнала)
                    {
                        SendEvent(OrionAction.EVCAMATT, отображение.Номер);
                        состояние.БылоВосстановлениеСигнала = true;
                        состояние.БылаПотеряСигнала = false;
                    }
                }
                else if (событиеКамеры == СобытиеКамеры.Тревога)
                {
                    // Удержание of -1 means no alert is running; a repeat alarm during a hold only
                    // extends it.
                    if (состояние.Удержание == -1)
                    {
                        SendEvent(OrionAction.EVCAMSTALERT, отображение.Номер);
                    }
                    // For example, a 5-second Тревога sets the hold to 5, and the timer sends the
                    // stop alert on the fifth tick after the last alarm.
                    состояние.Удержание = (int)отображение.Тревога.TotalSeconds;
                }
            }
        }
        /// <summary>
        /// Counts down each running hold once per second; reaching 0 ends the hold (-1) and sends
        /// EVCAMSPALERT for that number.
        /// </summary>
        private void секундныйТаймер_Tick(object sender, EventArgs e)
        {
            if (orionConnection == null)
                return;

            using (TimedLock.Lock(состояния_SyncRoot))
            {
                foreach (DictionaryEntry номер_и_состояние in состояния)
                {
                    var состояние = (СостояниеКамеры)номер_и_состояние.Value;
                    // Holds at -1 are idle and skipped.
                    if (состояние.Удержание >= 0)
                    {
                        состояние.Удержание--;
                        if (состояние.Удержание == 0)
                        {
                            // Resetting to -1 lets the next alarm send a new start alert.
                            состояние.Удержание = -1;
                            int индексОтображения = (int)номер_и_состояние.Key;
                            SendEvent(OrionAction.EVCAMSPALERT, индексОтображения);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Used by SendEvent to decide whether to marshal the call.
        /// </summary>
        private ISynchronizeInvoke synchronizeInvoke;
        /// <summary>
        /// Set in createConnection and cleared on disconnect.
        /// </summary>
        private OnReplyHandler OnReplyHandlerHolder;
        private OnDebugMessageHandler OnDebugMessageHandlerHolder;
    }
}
