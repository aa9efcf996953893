/*
 * Runs every video panel on one dedicated high-priority draw thread. The thread repeatedly calls
 * Process on each panel and waits on their draw events. Between passes it also runs calls that
 * other threads queue through SynchronizeService. The panel list is replaced, never changed in
 * place, so the draw thread's loop keeps enumerating the list it started with. Start must come
 * before the loop does any work. Dispose queues the stop of the panels and then waits for the
 * thread to drain its queue and end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using commonUtils;

namespace Cells
{
    public class VideoPanelsDispatcher
    {
        ReadOnlyCollection<IVideoPanelImp> panels;
        private readonly TrackedThread drawThread;

        /// <summary>
        /// This is the draw thread's queue of calls. A call queued here runs on the draw thread
        /// between panel passes.
        /// </summary>
        public ISynchronizeInvoke SynchronizeService { get { return drawThread.InvokationList; } }

        public VideoPanelsDispatcher()
        {
            // The list starts empty. AddPanel and RemovePanel copy the list and swap the copy in.
            panels = new List<IVideoPanelImp>().AsReadOnly();
            drawThread = new TrackedThread(Execute, "VideoPanelsDispatcher", ThreadPriority.Highest);
        }

        bool drawEnabled = true;
        public bool Enabled { get; private set; }

        public bool DrawEnabled
        {
            get { return drawEnabled; }
            set
            {
                drawEnabled = value;
                foreach (var videoPanelImp in Panels) videoPanelImp.DrawEnabled = drawEnabled;
            }
        }

        bool enableWaiting = true;
        public bool EnableWaiting
        {
            get { return enableWaiting; }
            set
            {
                enableWaiting = value;
                foreach (var videoPanelImp in Panels) videoPanelImp.EnableWaiting = enableWaiting;
            }
        }

        public IEnumerable<IVideoPanelImp> Panels
        {
            get { return panels; }
        }

        public void AddPanel(IVideoPanelImp panel)
        {
            var panelList = new List<IVideoPanelImp>(panels);
            panelList.Add(panel);
            panels = panelList.AsReadOnly();

            // The panel takes the dispatcher's current flags, so it matches panels added earlier.
            panel.DrawEnabled = DrawEnabled;
            panel.EnableWaiting = EnableWaiting;

            // Before Start, the panel is not started here; Start later starts every panel in the
            // list.
            if (Enabled)
                panel.Start();
        }

        public void RemovePanel(IVideoPanelImp panel)
        {
            var panelList = new List<IVideoPanelImp>(panels);
            panelList.Remove(panel);
            panels = panelList.AsReadOnly();

            // Stop is queued to the draw thread, so it never runs while that thread is inside this
            // panel's Process.
            drawThread.InvokationList.Execute(new Action(panel.Stop), null, null);
        }

        public void Dispose()
        {
            var oldPanels = new List<IVideoPanelImp>(panels);
            // The draw loop sees an empty list from its next pass on, and the old panels are only
            // stopped by the queued call.
            panels = new List<IVideoPanelImp>().AsReadOnly();

            drawThread.InvokationList.Execute(new Action(() =>
            {
                foreach (var panel in oldPanels) panel.Stop();
            }), null, null);
            // Enabled is cleared only after the stop is queued. The loop keeps running while the
            // queue is non-empty, so the stop runs before the thread ends, and Join(-1) waits for
            // that without limit.
            Enabled = false;
            drawThread.Join(-1);
        }

        public void Start()
        {
            // Enabled is set before the thread starts, so the loop condition is true on its first
            // check.
            Enabled = true;
            drawThread.Start();

            foreach (var panel in panels) panel.Start();
        }

        private void Execute(InvokationList invokationList)
        {
            // Each pass takes the smallest wait any panel's Process asks for, capped at 1000 ms.
            // For example, returns of 40 and 15 give a 15 ms wait. Queued calls are run instead of
            // waiting. With no panels the loop sleeps 100 ms.
            while (Enabled || !invokationList.IsEmpty)
            {
                int timeout = 1000;
                foreach (var panel in panels)
                    timeout = Math.Min(timeout, panel.Process());

                if (invokationList.IsEmpty)
                    if (panels.Any())
                        WaitHandle.WaitAny(panels.Select(panel => panel.DrawEvent).ToArray(), timeout, false);
                    else
                        Thread.Sleep(100);
                else
                    invokationList.Process();
            }
        }
    }
}
