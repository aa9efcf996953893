/*
 * Attaches one shared set of drag, mouse, keyboard and resize handlers to video panels, and later
 * detaches them. The handlers and a settings factory are supplied once through the constructor.
 * AddPanel wires them onto any panel that is a WinForms Control, docks it to fill its parent and
 * then pushes freshly obtained settings into it. RemovePanel unsubscribes the same stored delegate
 * instances, so a panel added once and removed once keeps no handler from this class; adding one
 * panel twice subscribes each handler twice.
 */
using System;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NLog;
using Domination.VideoOutput;
namespace ВидеоКлиент.Логика
{
    public class VideoPanelsLogic
    {
        readonly DragEventHandler dragEnter;
        readonly DragEventHandler dragDrop;
        readonly MouseEventHandler mouseUp;
        readonly MouseEventHandler mouseMove;
        readonly MouseEventHandler mouseWheel;
        readonly MouseEventHandler mouseDown;
        readonly EventHandler mouseLeave;
        readonly EventHandler doubleClick;
        readonly KeyEventHandler keyDown;
        readonly KeyEventHandler keyUp;
        readonly EventHandler resize;
        /// <summary>
        /// Invoked on every AddPanel, so each panel gets the settings current at the moment it is
        /// added rather than those at construction time.
        /// </summary>
        readonly Func<IVideoPanelSettings> getSettings;

        public VideoPanelsLogic(DragEventHandler dragEnter, DragEventHandler dragDrop, MouseEventHandler mouseUp,
            MouseEventHandler mouseMove, MouseEventHandler mouseWheel, MouseEventHandler mouseDown,
            EventHandler mouseLeave, EventHandler doubleClick, EventHandler resize,
            Func<IVideoPanelSettings> getSettings, KeyEventHandler keyDown, KeyEventHandler keyUp)
        {
            this.dragEnter = dragEnter;
            this.dragDrop = dragDrop;
            this.mouseUp = mouseUp;
            this.mouseMove = mouseMove;
            this.mouseWheel = mouseWheel;
            this.mouseDown = mouseDown;
            this.mouseLeave = mouseLeave;
            this.doubleClick = doubleClick;
            this.keyDown = keyDown;
            this.keyUp = keyUp;
            this.resize = resize;
            this.getSettings = getSettings;
        }

        public void AddPanel(IVideoPanel panel)
        {
            var control = panel as Control;
            if (control != null)
            {
                // WinForms cannot register a control for drag-and-drop on an MTA thread, so
                // dropping is enabled only when the current thread is not MTA.
                control.AllowDrop = Thread.CurrentThread.GetApartmentState() != ApartmentState.MTA;
                control.Dock = DockStyle.Fill;
                control.Location = new Point(0, 0);
                control.TabIndex = 0;
                control.DragEnter += dragEnter;
                control.MouseUp += mouseUp;
                control.DragDrop += dragDrop;
                control.MouseMove += mouseMove;
                control.MouseWheel += mouseWheel;
                control.MouseDown += mouseDown;
                control.MouseLeave += mouseLeave;
                control.DoubleClick += doubleClick;
                control.KeyDown += keyDown;
                control.KeyUp += keyUp;
                control.Resize += resize;
            }
            // Settings are applied even when the panel is not a Control, so such panels are still
            // configured, just without any event wiring.
            var settings = getSettings();
            panel.SetSettings(settings);
        }


        public void RemovePanel(IVideoPanel panel)
        {
            var control = panel as Control;
            // A panel that is not a Control was never subscribed in AddPanel, so there is nothing
            // to detach.
            if (control == null) return;
            
            control.DragEnter -= dragEnter;
            control.MouseUp -= mouseUp;
            control.DragDrop -= dragDrop;
            control.MouseMove -= mouseMove;
            control.MouseWheel -= mouseWheel;
            control.MouseDown -= mouseDown;
            control.MouseLeave -= mouseLeave;
            control.DoubleClick -= doubleClick;
            control.KeyDown -= keyDown;
            control.KeyUp -= keyUp;
            control.Resize -= resize;
        }
    }
}
