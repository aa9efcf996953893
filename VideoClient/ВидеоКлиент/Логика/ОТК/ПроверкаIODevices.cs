/*
 * Runs an output-control test of a server's input/output devices. Start configures the server for
 * the test (PTZ baud rate, a mask of four contacts, a controller at ADAM_ADDR) and reboots it. The
 * test resumes in the СерверПодключён handler once the server reconnects. There the optional
 * output-pin test runs first, asynchronously through CheckOutPins, and then hands over to the
 * contact test and Clear, which undoes the test configuration and reboots again. A disconnect
 * during the test sets quit, which ends the contact loop, and all results are logged as ОТК events
 * tagged with the server marker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;
using vi;

namespace ВидеоКлиент.Логика.ОТК
{
    public class ПроверкаIODevices
    {
        /// <summary>
        /// Address of the test controller, used to create it, look it up and remove it.
        /// </summary>
        public const int ADAM_ADDR = 1;
        /// <summary>
        /// Set for the test without a restart request, and set back to 0 in Clear.
        /// </summary>
        public const int BAUDRATE = 9600;

        /* контакт для подключения */
        private const bool контакт_Состояние = false; // false - разомкнутый, true - замкнутый
                
        private Сервер сервер;
        private readonly bool checkAdam;
        private ILogSystem logSystem;
        private ISynchronizeInvoke synchronizeInvoke;
        /// <summary>
        /// Set when the server disconnects mid-test. Only the contact loop reads it.
        /// </summary>
        private bool quit;

        public ПроверкаIODevices(Сервер сервер, bool checkAdam, ISynchronizeInvoke synchronizeInvoke, ILogSystem logSystem)
        {
            this.сервер = сервер;
            this.checkAdam = checkAdam;
            this.synchronizeInvoke = synchronizeInvoke;
            this.logSystem = logSystem;
        }

        /// <summary>
        /// Stops early if the server cannot take I/O settings. The handler is subscribed before
        /// Reboot so that the reconnect after the reboot is caught.
        /// </summary>
        internal void Start()
        {
            if (!CheckIODevices())
                return;
            
            log("Начат тест устройсв ввода/вывода на сервере " + сервер.ToLongNameString(), false);

            сервер.PTZBaudrateWithoutRestartRequest = BAUDRATE;            
            
            uint ContactMask = 0;
            // Sets bits 0 to 3, giving 1|2|4|8 = 15 for four contacts. протестироватьКонтакты
            // expects exactly this value.
            for (int i = 0; i < 4; i++) ContactMask = ContactMask | (uint)(1 << i);
            сервер.IODevices.МаскаКонтактов = ContactMask;
            
            сервер.IODevices.Контроллёры.создатьКонтроллёр(ADAM_ADDR, ТипИсточникаEnum.Adam);
            
            сервер.СерверПодключён += сервер_СерверПодключён;
            сервер.Reboot();
        }

        /// <summary>
        /// Checks version support and configuration rights, first creating the server's test I/O
        /// devices if none exist. It runs before the reboot and again after the reconnect.
        /// </summary>
        bool CheckIODevices()
        {
            if (!сервер.Версия.ПоддерживаемВВодВывод)
            {
                log("Сервер не поддерживает устройсва ввода/вывода.", true);                
                return false;
            }

            if (сервер.IODevices == null)
                сервер.CreateIODevicesForTest();
            

            if (!сервер.IODevices.МожемНастраивать)
            {
                log("Недостаточно прав для работы с устройсвами ввода/вывода.", true);                
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Calls from another thread are re-posted through BeginInvoke, so the test body runs on
        /// the synchronizing object's thread.
        /// </summary>
        void сервер_СерверПодключён(IСерверПлеера sender)
        {
            if (synchronizeInvoke.InvokeRequired)
            {
                synchronizeInvoke.BeginInvoke(new IСерверПлеераHandler(сервер_СерверПодключён), new object[]{ sender});
                return;
            }
            
            Thread.Sleep(1000);
            
            // Unsubscribing here stops the reconnect after Clear's own reboot from starting the
            // test again.
            сервер.СерверПодключён -= сервер_СерверПодключён;
            
            if (!CheckIODevices())
                return;
            
            // From here until Clear, a disconnect is reported as an aborted test.
            сервер.СерверОтключён += сервер_СерверОтключён;
            
            // When checkAdam is set and the pin test starts, the contact test and Clear run later
            // as its continuation. When checkAdam is off or the pin test cannot start, they run
            // right away.
            if (!checkAdam || !протестироватьADAM(()=> { протестироватьКонтакты(); Clear();}))
            {
                протестироватьКонтакты();
                Clear();
            }
        }

        /// <summary>
        /// Undoes Start's setup by zeroing the baud rate and contact mask and removing the
        /// controller at ADAM_ADDR, then reboots. The disconnect handler is removed before Reboot,
        /// so the expected disconnect is not logged as an aborted test.
        /// </summary>
        void Clear()
        {
            сервер.PTZBaudrateWithoutRestartRequest = 0;

            сервер.IODevices.МаскаКонтактов = 0;
            
            Контроллёр контроллёр = сервер.IODevices.Контроллёры[ADAM_ADDR];
            if (контроллёр != null)
                контроллёр.удалить();
            else
                log("Не могу удалить ADAM", true);
            
            сервер.СерверОтключён -= сервер_СерверОтключён;
            сервер.Reboot();
        }

        /// <summary>
        /// Unsubscribes itself, logs the abort and sets quit. A pin test already under way keeps
        /// going.
        /// </summary>
        void сервер_СерверОтключён(IСерверПлеера sender)
        {
            сервер.СерверОтключён -= сервер_СерверОтключён;
            
            //если сервер отключился возможно произошла перезагрузка сервера
            log("Сервер отключён. Тест сорван.", true);
            quit = true;
        }
        
        /// <summary>
        /// Returns false without calling continueAction when the controller is missing, stays lost,
        /// has a non-default output pin count or has inversion. Otherwise it starts CheckOutPins
        /// and returns true at once, and the pins are then tested in event callbacks.
        /// </summary>
        bool протестироватьADAM(Action continueAction)
        {
            Адам Adam = сервер.IODevices.Контроллёры[ADAM_ADDR] as Адам;
            if (Adam == null)
            {
                log("Контроллёр ADAM не настроен на сервере.", true);
                return false;
            }

            // Waits up to 60 rounds of sleep, one second plus message pumping each, for the
            // controller to stop being lost.
            for (int iTry = 0; Adam.IsLost && iTry < 60; iTry++)
                sleep();
            
            if (Adam.IsLost)
            {
                log("Контроллёр ADAM не найден.", true);
                return false;
            }

            OutPins outPins = Adam.OutPins as OutPins;  
            if (outPins == null)
            {
                log("Группа выходных контактов контроллёра ADAM не найдена.", true);
                return false;
            }
            
            if (outPins.ЧислоПинов != outPins.defaultNumPins)
            {
                log("Группа выходных контактов контроллёра ADAM имеет " + outPins.ЧислоПинов + " контактов, " +
                    "а должно быть " + outPins.defaultNumPins, true);                
                return false;
            }

            if (outPins.Инверсия)
            {
                log("Группа выходных контактов контроллёра ADAM имеет инверсию", true);
                return false;                
            }

            new CheckOutPins(Adam, continueAction, new CheckOutPins.LogHandler(log),
                synchronizeInvoke).Start();
            return true;
        }        
        
        /// <summary>
        /// Drives the output pins through two passes using the controller's StateChange events. In
        /// the forward pass each pin must start open, is commanded closed, and must read closed at
        /// the next event. In the reverse pass each pin must start closed, is commanded open, and
        /// must read open. With pins P0 and P1 the sequence is P0 close, P1 close, P0 open, P1
        /// open, then end.
        /// </summary>
        private class CheckOutPins
        {
            public delegate void  LogHandler(string msg, bool error);            
            
            private Адам adam;
            private OutPin curr_pin;
            private System.Collections.IEnumerator enumerator;
            private bool stop;
            private bool pinsTestSuccsess = true;
            private bool обратныйПроход;
            private Action continueAction;
            LogHandler log;
            ISynchronizeInvoke synchronizeInvoke;

            public CheckOutPins(Адам adam, Action continueAction,
                LogHandler log, ISynchronizeInvoke synchronizeInvoke)
            {
                this.adam = adam;
                this.continueAction = continueAction;
                this.log = log;
                this.synchronizeInvoke = synchronizeInvoke;
                // The handler is removed in Dispose, which end calls. The enumerator taken here
                // serves the forward pass.
                adam.StateChange += adam_StateChange;
                enumerator = adam.OutPins.GetEnumerator();
            }

            public void Dispose()
            {       
                adam.StateChange -= adam_StateChange;
            }

            /// <summary>
            /// Each StateChange, whichever pin it concerns, is treated as the reply for curr_pin:
            /// that pin is checked and the next one is commanded.
            /// </summary>
            void adam_StateChange(Адам sender)
            {
                if (synchronizeInvoke.InvokeRequired)
                {
                    synchronizeInvoke.BeginInvoke(new Адам.AdamStateChangeHandler(adam_StateChange), new object[]{ sender});
                    return;
                }
                checkCurrPin();
                checkNextPin();
            }
            
            void checkCurrPin()
            {
                if (curr_pin == null) 
                    return;

                if (обратныйПроход)
                {
                    if (curr_pin.Состояние == true)
                    {
                        log(curr_pin.ToString() + " замкнут, а должен быть разомкнут.", true);
                        pinsTestSuccsess = false;
                    }
                }
                else
                {
                    if (curr_pin.Состояние == false)
                    {
                        log(curr_pin.ToString() + " разомкнут, а должен быть замкнут.", true);
                        pinsTestSuccsess = false;
                    }
                }

            }

            /// <summary>
            /// Moves to the next pin, checks its starting state and sets it to !обратныйПроход, and
            /// the resulting StateChange drives the next step. At the end of the forward pass the
            /// enumerator restarts for the reverse pass. At the end of the reverse pass, or after
            /// Stop, end runs.
            /// </summary>
            void checkNextPin()
            {
                if (stop)
                {
                    end();
                    return;
                }
                if (!enumerator.MoveNext())
                {
                    if (обратныйПроход)
                    {
                        end();
                        return;
                    }
                    else
                    {
                        обратныйПроход = true;
                        enumerator = adam.OutPins.GetEnumerator();
                        checkNextPin();
                        return;
                    }
                }
                curr_pin = (OutPin)enumerator.Current;
                if (curr_pin.управлениеОтображением != null)
                    curr_pin.управлениеОтображением.фабрикаОтображений.EnsureVisible(curr_pin);
                // An undetermined state is logged as a failure, but the pin is still checked and
                // commanded.
                if (curr_pin.СостояниеНеОпределено)
                {
                    log(curr_pin.ToString() + " состояние не определено.", true);
                    pinsTestSuccsess = false;
                }
                if (обратныйПроход)
                {
                    if (curr_pin.Состояние == false)
                    {
                        log(curr_pin.ToString() + " разомкнут, а должен быть замкнут.", true);
                        pinsTestSuccsess = false;
                    }
                }
                else
                {
                    if (curr_pin.Состояние == true)
                    {
                        log(curr_pin.ToString() + " замкнут, а должен быть разомкнут.", true);
                        pinsTestSuccsess = false;
                    }
                }
                curr_pin.Состояние = !обратныйПроход;
            }
            
            public void Stop()
            {
                stop = true;
            }

            public void Start()
            {
                checkNextPin();
            }

            /// <summary>
            /// Logs success only when no check failed, waits about a second, and then runs the
            /// continuation whether or not any check failed.
            /// </summary>
            private void end()
            {
                Dispose();
                if (pinsTestSuccsess)
                    log("Тест ADAM пройден успешно.", false);
                sleep();
                if (continueAction != null)
                    continueAction();
            }
        }

        /// <summary>
        /// Blocks the calling thread for a second, then lets queued window messages run through
        /// Application.DoEvents.
        /// </summary>
        private static void sleep()
        {
            Thread.Sleep(1000);
            Application.DoEvents();
        }

        /// <summary>
        /// Тестирует контакты, полагаясь на то что клиентом ни один из них не детектируется.
        /// </summary>
        bool протестироватьКонтакты()
        {
            uint StandartContactMask = 0;
            for (int i = 0; i < 4; i++) StandartContactMask = StandartContactMask | (uint)(1 << i);
            
            // Requires the four-contact mask set in Start, which is 15.
            if (сервер.IODevices.МаскаКонтактов != StandartContactMask)
            {
                log("Неправильная маска контактов.", true);
                return false;
            }
            
            var Success = true;

            // Every contact must read closed (Состояние true). A failure does not stop the loop,
            // so later contacts are still checked and logged, while quit from a disconnect ends it
            // early.
            for (int i = 0; !quit && i < 4; i++)
            {
                IКонтакт contact = сервер.IODevices.Контакты[i];
                if (contact == null)
                {
                    log("Контакт по индексу " + i + " не найден.", true);
                    Success = false;
                    continue;
                }

                if (contact.Состояние == false)
                {
                    log(contact.ToString() + " разомкнут, а должен быть замкнут.", true);
                    Success = false;
                    continue;
                }
            }

            if (Success)
                log("Тест контактов пройден успешно.", false);
            return Success;
        }
        
        /// <summary>
        /// Errors are logged as ОТК_ОШИБКА and everything else as ОТК_ИНФОРМАЦИЯ, both with the
        /// server marker.
        /// </summary>
        private void log(string msg, bool error)
        {
            logSystem.log_добавитьСобытие(new Событие(msg, error ? ТипСобытияEnum.ОТК_ОШИБКА : ТипСобытияEnum.ОТК_ИНФОРМАЦИЯ, сервер.Маркер));
        }        
    }    
}
