/*
 * Enumerates server actions numbered 0 to 8, from creation through player connection.
 */
namespace ВидеоКлиент.Imp
{
    public enum ДействиеССервером
    {
        Создание = 0,
        Удаление = 1,
        СменаСетевыхНастроек = 2,
        Найден = 3,
        СоединениеНачато = 4,
        СоединениеУстановлено = 5,
        СоединениеПотеряно = 6,
        Отключение = 7,
        ПлеерПодключён = 8
    }
}
