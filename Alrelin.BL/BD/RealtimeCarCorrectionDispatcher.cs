using System.Threading;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Core.Lock;
using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;

namespace Alrelin.BL.BD
{
    /// <summary>
    /// класс синхронизации диалоговых функций корректировки ошибок распознавания реального времени
    /// в Менеджере ошибок и мониторинге коррекции
    /// </summary>
    public class RealtimeCarCorrectionDispatcher
    {
        /// <summary>
        /// Per-channel state, indexed by channelIndex, sized by MaxChannelCount: the operator's
        /// accepted plate and whether the close of the correction form was accepted.
        /// </summary>
        private string[] _acceptedCarNoes;
        private bool[] _closeIsAccepted;
        private NamedObject _syncObj;

        private AutoResetEvent[] _resetEvent;

        private IServerConfig _config;

        public delegate void ShowCorrectNeededHandler(string currentCarNo, int channelIndex);

        /// <summary>
        /// событие для вызова функции показа формы коррекции номера в интервале значений интерфейса с номером канала CurrentCarNo
        /// </summary>
        public event ShowCorrectNeededHandler ShowCorrectNeeded;

        /// <summary>
        /// ответ
        /// </summary>
        /// <param name="car"></param>
        public delegate void CorrectionCloseNeededHandler(ref CarDescription car);
        /// <summary>
        /// событие для вызова функции закрытия формы коррекции (текущий проезд машины закончился, но форму мы еще не закрыли)
        /// </summary>
        public event CorrectionCloseNeededHandler CorrectionCloseNeeded;
        /// <summary>
        /// событие для вызова функции откроытия формы коррекции для определенного проездка - на нем номер нужно исправить по любому!
        /// </summary>
        public event CorrectionCloseNeededHandler CorrectionNeeded;

        private static object _syncInstance = new object();
        private static volatile RealtimeCarCorrectionDispatcher _instance;

        private bool _waiting = false;

        public static RealtimeCarCorrectionDispatcher Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncInstance)
                    {
                        if (_instance == null)
                        {
                            _instance = new RealtimeCarCorrectionDispatcher();
                        }
                    }
                }
                return _instance;
            }
        }

        private RealtimeCarCorrectionDispatcher()
        {
            _syncObj = new NamedObject("Синхронизация диспечера коррекции номеров реального времени");

            _config = ConfigManager.Instance.Current;

            int length = _config.MaxChannelCount;
            _acceptedCarNoes = new string[length];
            _closeIsAccepted = new bool[length];

            for (int i = 0; i < length; i++)
            {
                _closeIsAccepted[i] = true;
            }

            // Only the client blocks the detection thread until the operator answers; the server
            // just raises ShowCorrectNeeded and continues.
            if (App.ApplicationType == AppFramework.ApplicationType.Client)
            {
                _resetEvent = new AutoResetEvent[length];

                for (int i = 0; i < length; i++)
                {
                    _resetEvent[i] = new AutoResetEvent(false);
                }
            }
            else
            {
                _resetEvent = null;
            }
        }

        # region Обработчики событий для классов костылестроения
        public void OnCarDetected(ref CarDescription car)
        {
            bool toWait = false;
            using (TimedLock lck = TimedLock.Lock(_syncObj))
            {
                // A form is requested only when no plate is pending on the channel and the
                // previous form closed.
                if (_acceptedCarNoes[car.channelIndex] == null && _closeIsAccepted[car.channelIndex])
                {
                    if (_resetEvent == null)
                    {
                        if (ShowCorrectNeeded != null) ShowCorrectNeeded(car.carNo, car.channelIndex);
                    }
                    else
                    {
                        toWait = true;
                        if (CorrectionNeeded != null) CorrectionNeeded(ref car);
                    }
                }
            }

            // The wait happens outside the lock, because OnUserCorrection and OnCorrectionBreak
            // take the same lock before releasing it.
            if (toWait && _resetEvent != null)
            {
                _waiting = true;
                _resetEvent[car.channelIndex].WaitOne();
            }
        }

        public void OnInternalCarLost(ref CarDescription car)
        {
            // Unidentified cars are left untouched so the pending correction of this channel is
            // not consumed.
            if (car.IsUnidentified)
            {
                // возможно, это состояние расценивается как (switched = 1), но мы должны этого избежать!
                return;
            }

            using (TimedLock lck = TimedLock.Lock(_syncObj))
            {
                // если уже давно окно исчезло, а эта форма еще жива, то диалоговая функция окна сама закроется при проверке
                if (!_closeIsAccepted[car.channelIndex]) return;

                string currentCarNo = _acceptedCarNoes[car.channelIndex];

                _acceptedCarNoes[car.channelIndex] = null;

                // A plate from the operator replaces the recognised one and is consumed, so it
                // applies to one passage only.
                if (currentCarNo != null)
                {
                    car.carNo = currentCarNo;
                    // Non-zero speed is required for the passage to be treated as a real one.
                    car.speed = 1; // скорость машины должна быть не 0
                }
                else
                {
                    // No answer yet: new forms on this channel stay blocked until the operator
                    // corrects or breaks.
                    _closeIsAccepted[car.channelIndex] = false;

                    if (CorrectionCloseNeeded != null) CorrectionCloseNeeded(ref car);
                }
            }
        }

        public void OnUserCorrection(string carNo, int channelIndex)
        {
            using (TimedLock lck = TimedLock.Lock(_syncObj))
            {
                // State is updated before the waiting thread is released, so it sees the accepted
                // plate.
                _acceptedCarNoes[channelIndex] = carNo;
                _closeIsAccepted[channelIndex] = true;
            }

            if (_resetEvent != null)
            {
                _resetEvent[channelIndex].Set();
                _waiting = false;
            }
        }
        public void OnCorrectionBreak(int channelIndex)
        {
            using (TimedLock lck = TimedLock.Lock(_syncObj))
            {
                // Cancelling clears the pending plate and reopens the channel for new forms, then
                // frees a blocked detection thread.
                _acceptedCarNoes[channelIndex] = null;
                _closeIsAccepted[channelIndex] = true;
            }

            if (_resetEvent != null)
                _resetEvent[channelIndex].Set();
        }
        #endregion
    }
}
