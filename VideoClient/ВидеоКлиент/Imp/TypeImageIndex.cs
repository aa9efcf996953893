namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Context menu commands of an output, placed by the picture of the state they set (the
    /// contact pictures of the object tree: open, closed).
    /// </summary>
    public enum TypeImageIndex
    {
        Разомкнуть = PictureIndex.Greens,
        Замкнуть = PictureIndex.Reds,
    }
}
