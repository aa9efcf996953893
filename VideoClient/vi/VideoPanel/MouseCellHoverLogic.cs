using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Cells;
using Domination.Drawing;
using Domination.VideoOutput;

namespace vi.VideoPanel
{
    /// <summary>
    /// Reports hover changes on the video panel. enterAction runs when the mouse comes onto a cell,
    /// and exitAction runs when it leaves it. Each exitAction call clears hoveredCell, and a new
    /// cell is entered only after the previous one was exited.
    /// </summary>
    internal class MouseCellHoverLogic
    {
        readonly TVideoPanel videoPanel;
        readonly Action<IVideoPanel, IVideoCell> enterAction;
        readonly Action<IVideoPanel, IVideoCell> exitAction;

        IVideoCell hoveredCell;
        /// <summary>
        /// Pending delayed exit, if any. It is replaced or cleared with Interlocked.Exchange, so
        /// the old timer is always disposed of.
        /// </summary>
        System.Threading.Timer timer;

        public MouseCellHoverLogic(TVideoPanel videoPanel, Action<IVideoPanel, IVideoCell> enterAction, Action<IVideoPanel, IVideoCell> exitAction)
        {
            this.videoPanel = videoPanel;
            this.enterAction = enterAction;
            this.exitAction = exitAction;

            this.videoPanel.MouseMove += VideoPanelOnMouseMove;
            this.videoPanel.MouseLeave += VideoPanelOnMouseLeave;
        }

        /*
         * Событие MouseLeave возникает слишком часто :
         *  1. если мышь выходит за границу панели с ячейками (хочется как раз этого эффекта);
         *  2. при перемещении мыши от одной дочерней панели к другой - независимо от того
         *     находятся ли они обе на панели с ячейками или нет.
         * Поэтому тут мы подписываемся на MouseLeave у дочерней панели, которая включает в себя
         * указатель мыши. Далее ищем дочернюю панель в позиции мыши, и рекурсивно
         * подписываемся у этих панелей.
         * 
         * Если мышь ушла с дочерней панели, но осталась внутри панели с ячейками, запускается
         * таймер : через 0.2 секунды генерируется событие выхода мыши, если до этого
         * не пришло движение мыши по панели.
         */
        void VideoPanelOnMouseLeave(object sender, EventArgs eventArgs)
        {
            if (hoveredCell == null)
                return;

            var currentMousePosInScreen = Control.MousePosition;
            var currentMousePosInClient = videoPanel.PointToClient(currentMousePosInScreen);

            // A child under the mouse means the pointer only went onto a child control of the
            // panel, not out of it. The cell stays hovered, and the innermost child's MouseLeave
            // is watched instead.
            var videoPanelChild = videoPanel.GetChildAtPoint(currentMousePosInClient);
            if (videoPanelChild != null)
            {
                videoPanelChild = GetChildAtPointRecursive(videoPanelChild, currentMousePosInScreen);
                videoPanelChild.MouseLeave += ChildOnMouseLeave;
            }
            else
            {
                exitAction(videoPanel, hoveredCell);
                hoveredCell = null;
            }
        }

        /// <summary>
        /// Descends through GetChildAtPoint until no deeper child is found and returns that
        /// control, or the control itself when it has no child at the point. The screen point is
        /// converted into each level's own client coordinates.
        /// </summary>
        Control GetChildAtPointRecursive(Control control, Point mousePosInScreen)
        {
            var mousePosInControlClient = control.PointToClient(mousePosInScreen);
            var videoPanelChild = control.GetChildAtPoint(mousePosInControlClient);
            if (videoPanelChild != null)
            {
                return GetChildAtPointRecursive(videoPanelChild, mousePosInScreen);
            }
            else
            {
                return control;
            }
        }

        void ChildOnMouseLeave(object sender, EventArgs eventArgs)
        {
            // Окончательное событие "MouseLeave" может случиться только если мышь
            // оторвалась от последней дочерней панели. Для этого отписываемся от
            // события.

            var childControl = (Control)sender;
            // В любом случае отписываемся от события : окончательное "выходное" событие (или даже
            // сразу "входное" на новую ячейку) будет сгенерировано по таймеру.
            childControl.MouseLeave -= ChildOnMouseLeave;

            var currentMousePosInScreen = Control.MousePosition;
            // Bounds is expressed in the parent's client coordinates, so the mouse position is
            // converted into the parent's space for the Contains test below.
            var currentMousePosInVideoPanelParentClient = videoPanel.Parent.PointToClient(currentMousePosInScreen);

            // Разные случаи :
            // 1. Мышь покинула вообще взаимодействующую панель (с ячейками), которая принадлежит
            // внешней панели (например, карусель)
            if (!videoPanel.Bounds.Contains(currentMousePosInVideoPanelParentClient))
            {
                exitAction(videoPanel, hoveredCell);
                hoveredCell = null;
                return;
            }

            // 2. Покинула только текущую дочернюю панель для внешней - но осталась в пределах
            // нашей взаимодействующей панели (с ячейками) - возможно поселившись внутрь следующей дочерней панели
            var currentMousePosInVideoPanelClient = videoPanel.PointToClient(currentMousePosInScreen);
            var childPanel = videoPanel.GetChildAtPoint(currentMousePosInVideoPanelClient);
            if (childPanel != null)
            {
                childControl = GetChildAtPointRecursive(childPanel, currentMousePosInScreen);
                childControl.MouseLeave += ChildOnMouseLeave;
                return;
            }

            // 3. "Мигает" : мышь оторвалась от одной дочерней панели, исчезла, вновь переустановилась 
            // в ту же панель. Либо переходит из одной панели в другую. Для этого запускаем таймер и ждем 0.2 сек.
            {
                // Fires once after 200 ms. A MouseMove within that time disposes of it, so the
                // exit is reported only if the mouse does not come back over the panel.
                var newTimer = new System.Threading.Timer(_ => ExitActionInvoke(), null, TimeSpan.FromMilliseconds(200), TimeSpan.FromTicks(-1));
                // Any earlier pending timer is disposed of, so only the latest delayed exit can
                // fire.
                Interlocked.Exchange(ref timer, newTimer)?.Dispose();
            }
        }

        /// <summary>
        /// When called from the timer this runs on a thread-pool thread. It re-posts itself to the
        /// UI thread with BeginInvoke before touching hoveredCell or calling exitAction.
        /// </summary>
        private void ExitActionInvoke()
        {
            if (videoPanel.InvokeRequired)
            {
                videoPanel.BeginInvoke(new Action(ExitActionInvoke));
                return;
            }

            exitAction(videoPanel, hoveredCell);
            hoveredCell = null;
        }

        void VideoPanelOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            // Пройдет какое-то время и первым событием (OnMouseEnter или OnMouseLeave) вместо
            // сообщения, что мышь перепрыгнула на новую дочернюю панель, panel создаст событие
            // "выхода" мыши из текущей ячейки. В таком случае отменяем таймер и обрабатываем
            // событие входа в новую ячейку (или не входа, если ее не найдется).
            Interlocked.Exchange(ref timer, null)?.Dispose();

            var absCoords = AbsoluteCoords.CreateFromArgs(((Control)sender).PointToScreen, mouseEventArgs);
            var videoCell = videoPanel.GetCellByCoords(absCoords);

            // Если ячейка прежняя - это простое движение по той же ячейке - ни с чем не прыгаем
            if (ReferenceEquals(videoCell, hoveredCell))
                return;

            // The old cell is exited before the new one is entered, so handlers never see two
            // cells hovered at once.
            if (hoveredCell != null)
            {
                exitAction(videoPanel, hoveredCell);
                hoveredCell = null;
            }

            if (videoCell != null)
            {
                enterAction(videoPanel, videoCell);
                hoveredCell = videoCell;
            }
        }
    }
}
