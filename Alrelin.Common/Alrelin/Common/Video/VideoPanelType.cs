using Alrelin.Common.Core;

namespace Alrelin.Common.Video
{
    /// <summary>
    /// Layout of a video panel: one cell (a single channel) or four cells; Common is one cell that
    /// shows the results of every channel. Vp11/Vp22 and SingleChannel are the recognizer's names
    /// of the same layouts.
    /// </summary>
    public enum VideoPanelType
    {
        onexone,
        twoxtwo,
        Common,
        Vp11 = onexone,
        SingleChannel = onexone,
        Vp22 = twoxtwo
    }

    /// <summary>A control under a cell that shows that channel's recognition results.</summary>
    public interface IRecogResControl
    {
        void AddCarInfo(RecogResultBase result);
        bool inFocus { get; set; }
        string ChannelName { get; set; }
        bool FocusVisible { get; set; }
        void Stop();
    }

    /// <summary>The operator clicked the cell of a channel that has an alert.</summary>
    public delegate void EditChannelAlertHandler(int channelIndex);
}
