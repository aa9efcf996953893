/*
 * Draws a 24-hour timeline on a black panel. Each marker is added by its time of day and paints
 * itself, and the gaps between markers, before the first marker and after the last are filled
 * black. A left-button press fixes an anchor second, and dragging stretches the selection from
 * that anchor in either direction. Each change raises Выделение and redraws, and markers strictly
 * inside the selection are highlighted unless selection is disabled. Background-erase messages are
 * swallowed so that OnPaint alone paints the surface.
 */
using System;
using System.Linq;
using System.Drawing;
using Microsoft.Win32;
using System.Drawing.Imaging;

namespace ВидеоКлиент.utils
{
    /// <summary>
    /// Показывает временную ленту с отмеченными исходами (отрезок по умолчанию: сутки)
    /// </summary>
    public class Раскраска : System.Windows.Forms.Panel
    {
        private Boolean выделениеОтключено = false;
        /// <summary>
        /// When true, mouse input no longer changes the selection and no marker is drawn
        /// highlighted.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public Boolean ВыделениеОтключено { get { return выделениеОтключено; } set { выделениеОтключено = value; } }
        private const int начало = 0;
        private const int конец = 24 * 3600;

        /// <summary>
        /// Counts both ends inclusively, so it is 86401, and it is passed to every marker's drawing
        /// call.
        /// </summary>
        private const int секунд_в_отрезке = конец - начало + 1;
        /// <summary>
        /// Width is divided by this to give the per-slot scale in OnPaint; 86400 / 240 = 360, the
        /// same number of seconds OnPaint assumes each marker covers.
        /// </summary>
        private const int число_записей_в_отрезке = 240;
        protected const Int32 WM_ERASEBKGND = 0x0014;

        private System.Collections.ArrayList маркеры = new System.Collections.ArrayList();
        private TimeSpan началоВыделения = TimeSpan.Zero;
        private TimeSpan конецВыделения = TimeSpan.Zero;
        private TimeSpan фиксированннаяГраница = TimeSpan.Zero;

        public Раскраска()
        {
            BackColor = Color.Black;
        }

        /// <summary>
        /// добавить маркер места на отрезке по времени
        /// </summary>
        public void добавитьМаркер(System.DateTime дата, Boolean сигнал, Boolean тревога, Boolean аналитика)
        {
            // Only the time of day is kept, truncated to whole seconds (0..86399), so markers from
            // different dates share one strip.
            маркеры.Add(new vi.ProjectiveRecordsMap.МаркерПростой((int)дата.TimeOfDay.TotalSeconds, сигнал, тревога, аналитика));
        }
        /// <summary>
        /// очистить от данных
        /// </summary>
        public void Clear()
        {
            маркеры.Clear();
        }
        /// <summary>
        /// перехватить события - для избежания мерцания
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.HWnd == this.Handle && m.Msg == WM_ERASEBKGND)
            {
                // A nonzero result tells Windows the background is already erased, so no default
                // fill is painted before OnPaint.
                m.Result = new IntPtr(1);
                return;
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// обслужить событие перерисовки
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Pixels per slot for the markers, while scaleTime below is pixels per second; with
            // Width 480, a marker at 3600 s starts at x = 20.
            float scale = (float)Width / (float)число_записей_в_отрезке;
            int преддверие_начала_выделения = (int)началоВыделения.TotalSeconds;
            int преддверие_конца_выделения = (int)конецВыделения.TotalSeconds;
            int минимальноеСмещениеСлева = конец;
            int минимальноеСмещениеСлеваБезВыделения = конец;
            int максимальноеСмещениеСлева = начало;
            int правоеСмещение = 0;
            float scaleTime = (float)Width / (float)конец;
            foreach (vi.ProjectiveRecordsMap.Маркер m in маркеры)
            {
                // The bounds are exclusive, so an empty selection (start equal to end, as after a
                // click or a clear) highlights nothing.
                Boolean выделять = !ВыделениеОтключено && (m.время > преддверие_начала_выделения && m.время < преддверие_конца_выделения);
                if (m.время > правоеСмещение)
                {
                    // Blackens the gap from the end of the previous marker's 360-second span,
                    // taken in list order, up to this marker.
                    e.Graphics.FillRectangle(Brushes.Black, (int)(правоеСмещение * scaleTime), 0, (int)((m.время - правоеСмещение) * scaleTime), Height);
                }
                m.нарисовать(e.Graphics, Size, начало, конец, секунд_в_отрезке, scale, выделять);
                правоеСмещение = m.время + 360;
                if (m.время < минимальноеСмещениеСлева) минимальноеСмещениеСлева = m.время;
                if (m.время > максимальноеСмещениеСлева) максимальноеСмещениеСлева = m.время;
            }
            // зачернить: начало
            if (минимальноеСмещениеСлева > начало)
            {
                // The strip starts at 0, so its x coordinate also serves as its width. With no
                // markers the minimum stays 86400 and the whole width turns black.
                int BLACKSTRIP_END = (int)(минимальноеСмещениеСлева * scaleTime);
                e.Graphics.FillRectangle(Brushes.Black, начало, 0, BLACKSTRIP_END, Height);
            }
            // зачернить: конец 
            минимальноеСмещениеСлеваБезВыделения = конец - (максимальноеСмещениеСлева + 360);
            if (минимальноеСмещениеСлеваБезВыделения > 0)
            {
                int BLACKSTRIP_START = (int)((максимальноеСмещениеСлева + 360) * scaleTime);
                // This is passed as the rectangle's width, not as its right edge.
                int BLACKSTRIP_END = (int)(минимальноеСмещениеСлеваБезВыделения * scaleTime);
                e.Graphics.FillRectangle(Brushes.Black, BLACKSTRIP_START, 0, BLACKSTRIP_END, Height);
            }
            base.OnPaint(e);
        }
        /// <summary>
        /// время - начала выделения на ленте
        /// </summary>
        public TimeSpan НачалоВыделения
        {
            get { return началоВыделения; }
            set { началоВыделения = value; }
        }
        public TimeSpan КонецВыделения
        {
            get { return конецВыделения; }
            set { конецВыделения = value; }
        }
        public void очиститьВыделение()
        {
            // Both bounds are reset.
            началоВыделения = TimeSpan.Zero;
            конецВыделения = TimeSpan.Zero;
            // Redraws at once so that the highlight disappears.
            Refresh();
        }
        /// <summary>
        /// Raised on every left-button press and on every drag step while selection is enabled.
        /// </summary>
        public event EventHandler Выделение;
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (!ВыделениеОтключено)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    // Maps X proportionally onto the day. X at half the width gives 43200 s
                    // (12:00). X is not clamped here.
                    фиксированннаяГраница = TimeSpan.FromSeconds((int)(((float)e.X / Width) * 24 * 3600));
                    // Starts an empty selection and remembers the anchor for the drag that
                    // follows.
                    началоВыделения = конецВыделения = фиксированннаяГраница;
                    if (Выделение != null)
                    {
                        Выделение(this, EventArgs.Empty);
                    }
                    Refresh();
                }
            }
            base.OnMouseDown(e);
        }
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            if (!ВыделениеОтключено)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    // X is clamped to 0..Width and scaled by 86399, so dragging past the right
                    // edge stops at 23:59:59 rather than 24:00.
                    TimeSpan точка = TimeSpan.FromSeconds((int)(((float)Math.Max(Math.Min(Width, e.X), 0) / Width) * (24 * 3600 - 1)));
                    // Only the side beyond the fixed bound moves. The other side returns to the
                    // fixed bound.
                    if (точка > фиксированннаяГраница)
                    {
                        началоВыделения = фиксированннаяГраница;
                        конецВыделения = точка;
                    }
                    else if (точка < фиксированннаяГраница)
                    {
                        началоВыделения = точка;
                        конецВыделения = фиксированннаяГраница;
                    }
                    else
                    {
                        // The pointer is back on the anchor, so the selection collapses to empty.
                        началоВыделения = конецВыделения = точка;
                    }
                    if (Выделение != null)
                    {
                        Выделение(this, EventArgs.Empty);
                    }
                    Refresh();
                }
            }
        }
    }
}
