/*
 * Enumerates camera events; СигналУтрачен is an alias of СигналПотерян, so both equal 3.
 */
namespace ВидеоКлиент.Imp
{
    public enum СобытиеКамеры
    {
        Нет = 0,
        Движение = 1,
        Тревога = 2,
        СигналПотерян = 3,
        СигналВосстановлен = 4,
        СигналУтрачен = СигналПотерян
    }
}
