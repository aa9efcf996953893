/*
 * Plain property bag for per-project view state: splitter positions, view-tree behavior, the last
 * active view, and the analytics window's mode, placement, size, slider value and selected events,
 * plus a string list named PeopleCounterDomCameras.
 */
using System.Collections.Generic;

namespace vi.Settings
{
    public class ProjectSettings
    {
        public int UserViewSplitterRelativePosition
        {
            get; set;
        }

        public int TreeOfViewsSplitterRelativePosition
        {
            get; set;
        }

        public int TreeOfViewsBehavior
        {
            get; set;
        }

        public int ChangeViewOnTimerButtonIndex
        {
            get; set;
        }

        public string LastActiveView
        {
            get; set;
        }

        public bool IsAnalitycsInWindowMode
        {
            get; set;
        }

        public byte AnalitycsWindowState
        {
            get; set;
        }

        public double AnalitycsWindowTop
        {
            get; set;
        }

        public double AnalitycsWindowLeft
        {
            get; set;
        }

        public double AnalitycsWindowWidth
        {
            get; set;
        }

        public double AnalitycsWindowHeight
        {
            get; set;
        }

        public double AnalitycsWindowSliderValue
        {
            get; set;
        }

        /// <summary>
        /// Both list properties start as null unless assigned, so readers must handle a missing
        /// list.
        /// </summary>
        public List<int> AnalitycsWindowSelectedEvents
        {
            get; set;
        }

        public List<string> PeopleCounterDomCameras { get; set; }
    }
}
