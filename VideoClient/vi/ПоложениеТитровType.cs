/*
 * Declares two option enumerations, each with its first member as the zero default.
 */
using System.Xml.Serialization;

namespace vi
{
    public enum ПоложениеТитровType { Выкл, Вверху_слева, Вверху_справа, Внизу_слева, Внизу_справа }

    public enum УскорениеГрафики { Нет, Нормальное, Полное }
}
