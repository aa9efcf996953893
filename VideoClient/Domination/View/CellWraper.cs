/*
 * Wraps one video cell of the current view as a COM-visible ICell2. Reads come straight from the
 * cell or, for the audio source, from the project through the view manager. Clearing is moved onto
 * the thread given for the cell's panel, and zoom changes go through the view manager.
 */
using System.ComponentModel;
using System.Security.Permissions;
using Cells;
using ВидеоКлиент.Imp;
using Domination.VideoOutput;

namespace Domination.View
{
    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    internal class CellWraper : ICell2
    {        
        private CellToolBar toolBar;
        private CurrentViewManager currentViewManager;
        internal TVideoCell cell;
        private ISynchronizeInvoke synchronizeInvoke;

        internal CellWraper(TVideoCell cell, CurrentViewManager currentViewManager, ISynchronizeInvoke synchronizeInvoke)
        {
            this.cell = cell;
            this.currentViewManager = currentViewManager;
            this.synchronizeInvoke = synchronizeInvoke;            
        }

        public Domination.HOST Host
        {
            get { return new Domination.HOST(cell.Host.ToString()); }
        }

        public int VideoSource
        {
            get { return cell.SourceNo; }
        }

        public int AudioSource
        {
            get { return currentViewManager.getCellSoundNo(cell.CellNo); }
        }

        /// <summary>
        /// A negative source number marks a cell with no camera bound.
        /// </summary>
        public bool IsEmpty
        {
            get { return cell.SourceNo < 0; }
        }

        public void clear()
        {
            clearInternal();
        }

        private void clearInternal()
        {
            // When called from another thread, the method re-invokes itself on the owning thread
            // through Invoke, which blocks until the clear has run, and then returns.
            if (synchronizeInvoke.InvokeRequired)
            {
                synchronizeInvoke.Invoke(new NoArgsHandler(clearInternal), new object[] { });
                return;
            }

            currentViewManager.выключитьЯчейкуИОтвязатьОтКамеры(cell);
        }

        public Domination.ICellToolBar ToolBar
        {
            get
            {
                // Created on first access and reused afterwards.
                if (toolBar == null)
                {
                    toolBar = new CellToolBar(cell);
                }
                return toolBar;
            }
        }

        public bool Zoomed
        {
            get
            {
                return cell.Expanded;
            }
            // Acts only on a change: false on an expanded cell removes zoom, true on a collapsed
            // cell zooms it, and setting the current value does nothing.
            set
            {
                if (!value && cell.Expanded)
                {
                    currentViewManager.убратьZoom();
                }

                if (value && !cell.Expanded)
                {
                    currentViewManager.поставитьZoom(cell);
                }
            }
        }

        public bool Selected
        {
            get
            {
                return cell.Selected;
            }
            set
            {
                cell.Selected = value;
            }
        }

        private bool alarmed;
        public bool Alarmed
        {
            get { return alarmed; }
            set
            {
                // Setting the same value again returns early, so the border callback is not
                // replaced.
                if (alarmed == value)
                {
                    return;
                }
                
                alarmed = value;
                if (alarmed)
                {
                    // While alarmed, the border is always red; setting the callback back to null
                    // removes this override.
                    cell.EvaluateBorderColor = videoCell => System.Drawing.Color.Red;                    
                }
                else
                {
                    cell.EvaluateBorderColor = null;
                }
            }
        }
    }
}
