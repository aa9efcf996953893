namespace ListViewEx
{
    /// <summary>
    /// A value in a list-view cell that gives its own tooltip instead of the property's
    /// description (the correction rights of a user).
    /// </summary>
    public interface IToolTipGetter
    {
        string GetToolTip();
    }
}
