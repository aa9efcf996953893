/*
 * Enumerates debug monitor modes: off, live and archive, with off as zero.
 */
namespace ВидеоКлиент.Imp
{
    public enum РежимОтладочногоМонитораEnum
    {
        Выкл = 0,
        Реальный = 1,
        Архивный = 2
    }
}
