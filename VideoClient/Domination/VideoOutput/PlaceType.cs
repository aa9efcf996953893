namespace Domination.VideoOutput
{
    /// <summary>
    /// Values follow member order, so the first member is the zero default. The later members
    /// are the other names the callers give the same places.
    /// </summary>
    public enum ПоложениеТитровType
    {
        Выкл,
        Вверху_слева,
        Вверху_справа,
        Внизу_слева,
        Внизу_справа,
        Center,
        Без_титров = Выкл,
        Отсутствует = Выкл,
        Сверху = Вверху_слева,
        слева_вверху = Вверху_слева,
        TopLeft = Вверху_слева,
        СправаВверху = Вверху_справа,
        TopRight = Вверху_справа,
        Снизу = Внизу_слева,
        BottomLeft = Внизу_слева,
        СправаВниз = Внизу_справа,
        BottomRight = Внизу_справа,
    }
}
