/*
 * Exposes the control's current view to COM clients as IView3. Each query builds new CellWraper
 * objects around the panel's cells rather than reusing earlier ones, and Description is read from
 * the view's first panel only. Camera additions are moved to the form's thread and passed to the
 * form's own view manager; the cell is then found again by source and host so a wrapper can be
 * returned. The emptiness checks walk the active project's cell attributes, while clearing, zoom
 * and sound lookups are handed back to the form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Security.Permissions;
using ВидеоКлиент;
using Cells;
using Domination.Net;
using Domination.VideoOutput;
using packetParser;
using vi;

namespace Domination.View
{
    [SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
    internal class CurrentViewManager : IView3
    {
        public ViewType Description
        {
            get
            {
                // Only Panels[0] is read, so a view with several panels is described by its first
                // one.
                ViewType viewDescription = default(ViewType);
                viewDescription.Name = главнаяФорма.Вид.имя;
                viewDescription.VideoPanelConfiguration.Class = (PanelClass)главнаяФорма.Вид.Panels[0].Type;
                viewDescription.VideoPanelConfiguration.Rows = главнаяФорма.Вид.Panels[0].Rows;
                viewDescription.VideoPanelConfiguration.Columns = главнаяФорма.Вид.Panels[0].Columns;
                viewDescription.RealTime = главнаяФорма.Вид.вРеальномВремени;
                viewDescription.MaxLoad = главнаяФорма.Вид.MaxНагрузка;
                return viewDescription;
            }
        }

        private DominationControlInternal главнаяФорма;
        internal VideoPanelsManager VideoPanel
        {
            get { return главнаяФорма.videoPanel; }
        }

        /// <summary>
        /// List of ICell.
        /// </summary>
        public System.Collections.IEnumerator Cells
        {
            get
            {
                // The cells are copied into a list, so the returned enumerator does not depend on
                // the panel's collection afterwards.
                ArrayList list = new ArrayList();
                foreach (TVideoCell videoCell in VideoPanel.Cells)
                {
                    list.Add(new CellWraper(videoCell, this, videoCell.ParentPanel));
                }
                return list.GetEnumerator();
            }
        }

        public ICell SelectedCell
        {
            get
            {
                if (VideoPanel.SelectedCell == null)
                {
                    return null;
                }

                // Searches the panel's cells by reference for the selected one, so a selected cell
                // that is not in Cells yields null.
                foreach (IVideoCell videoCell in VideoPanel.Cells)
                {
                    if (videoCell == VideoPanel.SelectedCell)
                    {
                        return new CellWraper(videoCell as TVideoCell, this, ((TVideoCell)videoCell).ParentPanel);
                    }
                }

                return null;
            }
        }

        internal CurrentViewManager(DominationControlInternal главнаяФорма)
          : base()
        {
            this.главнаяФорма = главнаяФорма;            
        }

        /// <summary>
        /// cell может быть нулл.
        /// </summary>        
        public void addCam(HOST host, int source, ref ICell cell)
        {
            addCamInternal(host, source, ref cell);
        }

        delegate void addCamInternalInvoke(HOST host, int source, ref ICell cell);
        private void addCamInternal(HOST host, int source, ref ICell cell)
        {
            if (главнаяФорма.InvokeRequired)
            {
                // The ref argument travels in the args array; Invoke writes the callee's updated
                // value back into that array, which is why cell is reassigned from args[2]
                // afterwards.
                object[] args = new object[] { host, source, cell };
                главнаяФорма.Invoke(new addCamInternalInvoke(addCamInternal), args);
                cell = (ICell)args[2];
                return;
            }

            CellWraper cellWrapper = cell as CellWraper;
            Host targetHost = DominationControlInternal.ToHost(host);
            // A host that cannot be converted returns at once and leaves cell unchanged.
            if (targetHost == null)
            {
                return;
            }            
            ((ВидеоКлиент.IViewManager)главнаяФорма).добавитьКамеруВВид(targetHost, source, cellWrapper == null ? null : cellWrapper.cell, false, null);
            // When no target cell was given, the new cell is looked up by source and host after
            // the camera is added; if that lookup fails, cell stays null.
            if (cell == null)
            {
                TVideoCell targetCell = VideoPanel.GetCellBySource(source, targetHost) as TVideoCell;
                if (targetCell != null)
                {
                    cell = new CellWraper(targetCell, this, targetCell.ParentPanel);
                }
            }
        }

        public ICell findCam(HOST host, int source)
        {
            Host targetHost = DominationControlInternal.ToHost(host);            
            if (targetHost == null)
            {
                return null;
            }

            TVideoCell targetCell = VideoPanel.GetCellBySource(source, targetHost) as TVideoCell;
            if (targetCell != null)
            {
                return new CellWraper(targetCell, this, targetCell.ParentPanel);
            }

            return null;
        }

        internal void выключитьЯчейкуИОтвязатьОтКамеры(TVideoCell cell)
        {
            // Switches the cell off and unbinds it from the camera first, then removes it from the
            // project and the view dispatcher.
            главнаяФорма.выключитьЯчейкуИОтвязатьОтКамеры(cell);
            главнаяФорма.стеретьИзПроектаИДиспетчераТрВида(cell);
        }

        internal int getCellSoundNo(int cellNo)
        {            
                CellType cell;
                // Reads the working project, whereas HasCameras and HasSounds read the active
                // project; returns -1 when the cell has no stored attributes.
                if (главнаяФорма.рабочийПроект.GetCellAttributes(главнаяФорма.Вид.имя, cellNo, out cell))
                {
                    return cell.soundNo;
                }
                else
                {
                    return -1;
                }            
        }

        public bool IsEmpty
        {
            get
            {
                // The view counts as empty only when it has neither a camera nor any sound set.
                return !HasCameras && !HasSounds;
            }
        }

        public bool HasCameras
        {
            get
            {                
                    int num = главнаяФорма.Вид.числоЯчеек;                    
                    string viewName = главнаяФорма.Вид.имя;

                    // Cells without stored attributes are skipped; the first cell with a
                    // non-negative source and a non-empty host ends the search with true.
                    for (int cellNo = 0; cellNo < num; cellNo++)
                    {
                        CellType cell;
                        if (главнаяФорма.активныйПроект.GetCellAttributes(viewName, cellNo, out cell))
                        {
                            if (cell.source >= 0 && !cell.host.IsEmpty)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    return false;
            }
        }

        public bool HasSounds
        {
            get
            {                
                    string viewName = главнаяФорма.Вид.имя;
                    Host host;
                    int soundNo;
                    // The view-level sound is checked first; if it is unset, each cell's own sound
                    // host and number are checked the same way.
                    if (главнаяФорма.активныйПроект.GetSoundAttributes(viewName, out host, out soundNo))
                    {
                        if (!host.IsEmpty && soundNo >= 0)
                        {
                            return true;
                        }
                    }

                    int num = главнаяФорма.Вид.числоЯчеек;

                    for (int cellNo = 0; cellNo < num; cellNo++)
                    {
                        CellType cell;
                        if (главнаяФорма.активныйПроект.GetCellAttributes(viewName, cellNo, out cell))
                        {
                            if (cell.soundNo >= 0  && !cell.soundHost.IsEmpty)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    return false;                
            }
        }

        public ICell2 ConvertToOldVersion(IVideoCell cell)
        {
            // The direct cast requires a TVideoCell; any other IVideoCell implementation throws
            // InvalidCastException.
            TVideoCell tVideoCell = (TVideoCell)cell;
            return new CellWraper(tVideoCell, this, tVideoCell.ParentPanel);
        }

        internal void убратьZoom()
        {
            // Both zoom calls pass straight through to the form.
            главнаяФорма.убратьZoom();
        }

        internal void поставитьZoom(TVideoCell cell)
        {
            главнаяФорма.поставитьZoom(cell);
        }
    }
}
