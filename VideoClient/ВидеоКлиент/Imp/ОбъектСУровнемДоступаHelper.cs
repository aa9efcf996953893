/*
 * Static permission checks for an object with an access level. Each check grants an action only
 * when the object's security policy enables that action and the object's access level is at least
 * the threshold that its Права entry sets for it.
 */
namespace ВидеоКлиент.Imp
{
    /*
     * Чекеры для объектов с уровнем доступа
     */
    public class ОбъектСУровнемДоступаHelper
    {
        /* пользователь может подключаться */
        public static bool МожемПодключиться(IОбъектСУровнемДоступа объект)
        {
            // Both conditions must hold. For example, a level of 2 against a Права threshold of 3
            // is refused even when the policy allows connecting.
            return объект.ПолитикаБезопасности.Подключение
                && объект.Уровень_доступа >= (int)объект.Права.Подключение;
        }
        /* пользователь имеет право на изменения настроек */
        public static bool МожемНастраивать(IОбъектСУровнемДоступа объект)
        {
            return объект.ПолитикаБезопасности.Настройка
                && объект.Уровень_доступа >= (int)объект.Права.Настройка;
        }
        /* пользователь может воспроизводить архив */
        public static bool МожемВоспроизводить(IОбъектСУровнемДоступа объект)
        {
            return объект.ПолитикаБезопасности.Воспроизведение_Архива
                && объект.Уровень_доступа >= (int)объект.Права.Воспроизведение_Архива;
        }
        /* пользователь может управлять  */
        public static bool МожемУправлять(IОбъектСУровнемДоступа объект)
        {
            return объект.ПолитикаБезопасности.Управление
                && объект.Уровень_доступа >= (int)объект.Права.Управление;
        }
    }
}
