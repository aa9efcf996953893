/*
 * Drives the blinking no-signal state of one video cell. On the first call reporting signal loss,
 * Start copies the cell surface into a clone and starts a 1 s timer. Each tick flips ShowMessage
 * and invalidates the cell. Later calls, when a redraw is pending, restore the clone if its
 * surface was lost and draw it back onto the cell, returning true only then. A grabbed frame or
 * the return of the signal calls Stop, which disposes the timer and clone and clears the flags.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using DirectDrawUtils;

namespace vi.VideoPanel
{
    /// <summary>
    /// Логика мигающего сообщения "Нет сигнала" для ячейки.
    /// </summary>
    public class MessageBlinkLogic
    {
        readonly Cells.TVideoCell cell;

        /// <summary>
        /// True from a successful Start until Stop. If the clone cannot be made, it stays false, so
        /// the next call tries Start again.
        /// </summary>
        bool isStarted;
        Timer timer;
        Surface clone;
        /// <summary>
        /// Set on each timer tick and cleared once the clone has been drawn back onto the cell.
        /// </summary>
        bool needRedraw;
         
        public bool ShowMessage { get; private set; }

        public MessageBlinkLogic(Cells.TVideoCell videoCell)
        {
            cell = videoCell;
        }

        void Start()
        {
            var systemMemory = cell.IsVideoMemory;
            try
            {
                clone = new Surface(cell.directDrawDevice, cell.DDS.Width, cell.DDS.Height, ref systemMemory, cell.SurfaceIsYUV);
                // The clone keeps the last frame shown before the signal was lost.
                clone.DrawFast(0, 0, cell.DDS);
            }
            catch (Exception)
            {
                clone = null;
                return;
            }

            ShowMessage = true;
            isStarted = true;
            timer = new Timer(1000);
            timer.Elapsed += TimerOnElapsed;
            timer.Start();
        }

        void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            ShowMessage = !ShowMessage;
            needRedraw = true;
            // Вызовет background processing - пересоздание яч. изображения
            cell.NoSignalShown = false;
            cell.Invalidate();
        }

        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        void Stop()
        {
            // The field is cleared before disposal, so Process sees a null clone and skips
            // drawing.
            var clone = this.clone;
            this.clone = null;

            timer.Elapsed -= TimerOnElapsed;
            timer.Dispose();
            needRedraw = false;
            ShowMessage = false;
            isStarted = false;

            try
            {
                clone.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true only when the clone was drawn onto the cell surface on this call.
        /// </summary>
        public bool Process(bool isSignalLost, bool grabbed)
        {
            if (isSignalLost)
            {
                if (!isStarted)
                {
                    Start();
                    return false;
                }

                if (grabbed)
                {
                    // Stop clears isStarted, so a later call with the signal still lost starts the
                    // blinking again.
                    Stop();
                    return false;
                }

                if (!needRedraw || clone == null)
                    return false;

                try
                {
                    // Once restored, a lost surface has no content, so it is copied again from the
                    // cell's current surface.
                    if (clone.IsLost)
                    {
                        clone.Restore();
                        clone.DrawFast(0, 0, cell.DDS);
                    }
                }
                catch (Exception)
                {
                    // Restarting builds a new clone from the cell's current surface.
                    Stop();
                    Start();
                    return false;
                }  

                cell.DDS.DrawFast(0, 0, clone);
                needRedraw = false;

                return true;
            }

            if (isStarted)
            {
                Stop();
            }

            return false;
        }
    }
}
