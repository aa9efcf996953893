namespace ListViewEx
{
    /// <summary>
    /// Where an in-cell editor (ListViewExControl.ToSide) asks the list to go when it is done:
    /// Stop ends editing, Up/Down/Left/Right open the neighbouring cell, DownRight/LeftUp go on
    /// to the next/previous row past the row's end; Exact and Decline stay (the editor restored its value).
    /// </summary>
    public enum Direction
    {
        Stop,
        Up,
        Down,
        Left,
        Right,
        DownRight,
        LeftUp,
        Exact,
        Decline
    }
}
