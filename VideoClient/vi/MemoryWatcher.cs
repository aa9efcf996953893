using System;
using System.Threading;

namespace vi
{
    /// <summary>
    /// Отслеживает выбросы в использовании памяти. Нужно для коректной отработки ошибки OutOfMemoryException.
    /// </summary>
    public class MemoryWatcher {
        
        private System.Threading.Timer timer;

        /// <summary>
        /// Интервал, в тиках таймера.
        /// </summary>
        private const int DefaultIntervalSec = 16;

        /// <summary>
        /// Текучее состояние таймера, в тиках.
        /// </summary>
        private int counter;

        /// <summary>
        /// Состояние объекта, признак нехватки памяти.
        /// </summary>
        public bool LowMemory {
            get {
                return counter > 0;
            }
        }

        public MemoryWatcher() {
            // Ticks once a second, starting after one second.
            this.timer = new Timer( this.timer_Tick, this, 1000, 1000);
        }

        void timer_Tick(Object state) {
            // The count stops at zero, so LowMemory clears about 16 seconds after the last
            // exception.
            if ( this.counter > 0 ) {
                this.counter -= 1;
            }
        }

        /// <summary>
        /// Обработка исключения.
        /// </summary>
        public void OnOutOfMemoryException() {
            // Each new exception restarts the full 16-second window rather than adding to it.
            this.counter = DefaultIntervalSec;
        }

        /// <summary>
        /// Освобождение ресурсов.
        /// </summary>
        public void Dispose() {
            this.timer.Dispose();
        }

    }

}
