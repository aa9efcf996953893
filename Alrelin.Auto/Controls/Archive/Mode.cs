namespace Alrelin.Auto.Controls.Archive
{
    /// <summary>
    /// Steps of the archive recognition window: choose channels, recognize, stop
    /// (ArchiveControlPanel.GetNextMode walks them in this order).
    /// </summary>
    public enum Mode
    {
        ChannelChoose,
        Start,
        Stop
    }
}
