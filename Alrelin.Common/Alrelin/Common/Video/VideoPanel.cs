/*
 * Lets a 2x2 video panel show a user control in place of one of its quadrants. VideoPanelBase
 * keeps an IndexedControlHelper that maps quadrant index to control and adds or removes those
 * controls on the panel. After each change it caches the occupied indexes, and the layout hooks of
 * the base class read that cache. They blank the occupied cells' bounds, collapse their info
 * panels and stop excluding video areas from background painting. Pausing the panel removes every
 * hosted control and drops the helper, so the next SetControl starts from an empty map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alrelin.Extentions.Loging;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Alrelin.Common.Core.Exeptions;
using Alrelin.Common.Video.DirectX;

using Alrelin.DominationWrapper;

namespace Alrelin.Common.Video
{
    public abstract class VideoPanelBase : VideoPanelBaseBase
    {
        /// <summary>
        /// Created lazily by the first SetControl and set back to null by OnPause.
        /// </summary>
        private IndexedControlHelper _controlHelper;
        /// <summary>
        /// Quadrant indexes that currently hold a control; null when none do, which is what every
        /// layout hook tests.
        /// </summary>
        private int[] _excludedIndexes;

        public VideoPanelBase(VideoPanelType panelType, int addPanelSize)
            : base(panelType, addPanelSize)
        {
            _controlHelper = null;
            _excludedIndexes = null;
        }

        public VideoPanelBase(VideoPanelType panelType)
            : base(panelType)
        {
            _controlHelper = null;
            _excludedIndexes = null;
        }

        // Executed within the context of the main UI thread.
        public void SetControl(int quadIndex, UserControl control)
        {
            // Only the four-cell layout can host controls; any other layout ignores the call.
            if (VideoPanelType != VideoPanelType.twoxtwo)
                return;

            if (_controlHelper == null)
            {
                _controlHelper = new IndexedControlHelper(this, ResultPanels);
                _controlHelper.ControlRemoved += _controlHelper_ControlRemoved;
            }

            _controlHelper.Add(quadIndex, control);
            // Refresh the cache after every add so the layout hooks see the new quadrant on the
            // next resize.
            _excludedIndexes = _controlHelper.GetExcludedIndexes();
        }

        /// <summary>
        /// Runs from the base's GetCellsBounds, after the 2-pixel inset, and overwrites the screen
        /// bounds of each occupied quadrant.
        /// </summary>
        protected override void OnGetCellBoundsCorrect(Rectangle[] rect)
        {
            if (_excludedIndexes == null)
                return;

            int paramCount = _excludedIndexes.Length;
            for (int i = 0; i < paramCount; i++)
            {
                int index = _excludedIndexes[i];

                // The occupied cell gets an empty location with width and height of
                // INT_EMPTY_INDEX (-1), so a cell given these bounds has no drawable area.
                rect[index] = Rectangle.Empty;
                rect[index].Width = INT_EMPTY_INDEX;
                rect[index].Height = INT_EMPTY_INDEX;
            }
        }

        protected override void CalcExcludeDrawRegion(Region cellBoundsExclude)
        {
            // With no hosted controls the base clip is used; once any quadrant is occupied nothing
            // is excluded, so the background is painted over the whole region RefreshCellBounds
            // built from Bounds.
            if (_excludedIndexes == null)
            {
                base.CalcExcludeDrawRegion(cellBoundsExclude);
                return;
            }
        }

        /// <summary>
        /// Called for each info panel after the base has placed it; a panel whose quadrant holds a
        /// control is moved to the origin with zero size.
        /// </summary>
        protected override void CorrectResizePanel(Panel panel, int index)
        {
            if (_excludedIndexes == null)
                return;

            int paramCount = _excludedIndexes.Length;
            for (int i = 0; i < paramCount; i++)
            {
                if (_excludedIndexes[i] == index)
                {
                    panel.Location = new Point(0, 0);
                    panel.Size = new Size(0, 0);
                    break;
                }
            }
        }

        /// <summary>
        /// Runs from the base Pause; removing every control raises ControlRemoved for each before
        /// the helper is dropped.
        /// </summary>
        protected override void OnPause()
        {
            if (_controlHelper == null)
                return;
            _excludedIndexes = null;
            _controlHelper.RemoveAll();
            _controlHelper = null;
        }

        void _controlHelper_ControlRemoved(object sender, EventArgs e)
        {
            // The helper passes the removed control as sender, so subclasses get the control
            // itself.
            OnControlRemovedFromCollection((UserControl)sender);
        }

        protected virtual void OnControlRemovedFromCollection(UserControl control)
        {

        }
    }

    /// <summary>
    /// Keeps at most one UserControl per integer index and adds or removes each one in the owner's
    /// Controls collection in step with the table.
    /// </summary>
    internal class IndexedControlHelper
    {
        Control.ControlCollection _collection;
        Hashtable _hastable;
        Panel[] _upPanels;

        public event EventHandler ControlRemoved;

        public IndexedControlHelper(UserControl owner, Panel[] upPanels)
        {
            _hastable = new Hashtable();
            _collection = owner.Controls;
            _upPanels = upPanels;
        }

        /// <summary>
        /// Removes the control from the owner first, raises ControlRemoved with the control as
        /// sender and null arguments, and only then deletes the table entry.
        /// </summary>
        void RemoveControl(int index)
        {
            UserControl userControl = (UserControl)_hastable[index];

            _collection.Remove(userControl);
            if (ControlRemoved != null)
                ControlRemoved(userControl, null);

            _hastable.Remove(index);
        }

        public void Add(int index, UserControl control)
        {
            // Adding to an occupied index first removes the old control, so Hashtable.Add never
            // meets a duplicate key.
            if (_hastable.ContainsKey(index))
            {
                RemoveControl(index);
            }

            _hastable.Add(index, control);

            _collection.Add(control);
        }

        public void RemoveAll()
        {
            // Keys are copied first because RemoveControl changes the Hashtable, which would break
            // an enumeration over its live key collection.
            var keys = new ArrayList(_hastable.Keys);
            int paramCount = keys.Count;
            for (int i = 0; i < paramCount; i++)
            {
                int index = (int)keys[i];
                RemoveControl(index);
            }
        }

        public int[] GetExcludedIndexes()
        {
            int[] excludedIndexes;

            var collection = new ArrayList();
            IDictionaryEnumerator enumerator = _hastable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                collection.Add((int)enumerator.Key);
            }
            excludedIndexes = (int[])collection.ToArray(typeof(int));

            // Returns null rather than an empty array, so callers treat "no hosted controls" as
            // the null case.
            if (excludedIndexes.Length == 0)
                return null;

            return excludedIndexes;
        }
    }
}
