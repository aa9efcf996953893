/*
 * Declares a TimeSpan Value that a time control can read and set.
 */
using System;
using System.Windows.Forms;

namespace CommonControls.DateAndTime
{
    public interface ITimeControl
    {
        TimeSpan Value { get; set; }
    }
}
