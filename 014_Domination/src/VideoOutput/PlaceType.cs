namespace Domination.VideoOutput
{
    /// <summary>
    /// Values follow member order, so the first member is the zero default.
    /// </summary>
    public enum ПоложениеТитровType
    {
        Выкл,
        Вверху_слева,
        Вверху_справа,
        Внизу_слева,
        Внизу_справа,
    }
}
