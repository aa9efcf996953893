namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Pictures of a contact's state in the object tree's image list (the same as a controller's
    /// contacts show): open, closed, state not known.
    /// </summary>
    public enum PictureIndex
    {
        Greens = 13,
        Reds = 14,
        Error = 18,
    }
}
