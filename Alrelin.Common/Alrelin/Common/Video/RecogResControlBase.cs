/*
 * Abstract WinForms user control for recognition results: derived controls receive results through
 * AddCarInfo and supply the focus, channel name, focus visibility and Stop members of
 * IRecogResControl.
 */
using System.Windows.Forms;
using Alrelin.Common.Core;

namespace Alrelin.Common.Video
{
    public abstract class RecogResControlBase : UserControl, IRecogResControl
    {
        public abstract void AddCarInfo(RecogResultBase result);

        #region IRecogResControl Members

        public abstract bool inFocus { get; set; }

        #endregion

        #region IClosingControl Members

        public abstract void Stop();

        #endregion

        #region IRecogResControl Members

        public abstract string ChannelName { get; set; }

        public abstract bool FocusVisible { get; set; }

        #endregion
    }
}
