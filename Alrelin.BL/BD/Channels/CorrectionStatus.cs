
/*
 * Lists the manual correction levels for recognised numbers, going by the attribute texts: 0
 * forbids editing, 1 to 5 widen which numbers may be edited, 6 and 7 have an operator edit all in
 * real time, and 8 silently adds every captured car to the list. Each member's EnumDescription
 * holds a full description, a level title and a short form.
 */
namespace Alrelin.BL.BD.Channels
{
    /// <summary>
    /// Backed by uint, and every member has an explicit value from 0 to 8, so reordering members
    /// leaves the numbers unchanged.
    /// </summary>
    public enum CorrectionStatus : uint
    {
        [EnumDescription("Редактирование базы данных в ручном режиме запрещено", "Нет коррекции", "коррекция запрещена")]
        Disallow = 0, // В ручном режиме все запрещого
        [EnumDescription("Редактирование некорректно опознанных номеров", "Минимальный уровень", "минимальный")]
        Uncorrect = 1, // Только некоррекные
        [EnumDescription("Редактирование некорректно опознанных и нераспознанных номеров", "Умеренный уровень", "умеренный")]
        UncorrectAndUnknown = 2, // Некоррекные и не распозные
        [EnumDescription("Редактирование нераспознанных, не полностью распознанных и номеров, близких к зарегистрированным", "Средний уровень", "средний")]
        RegistedSimilar = 3,
        [EnumDescription("Редактирование всех номеров, исключая зарегистрированные", "Высокий уровень", "высокий")]
        RegistedExclude = 4, // Все кроме зарегестрированны
        [EnumDescription("Редактирование всех номеров", "Максимальный уровень", "максимальный")]
        All = 5, // Все, можно корректировать
        [EnumDescription("Принудительное редактирование всех номеров оператором в реальном времени", "Реальное время", "в реальном времени")]
        Realtime = 6, // Все редактируются в реальном времени.
        /// <summary>
        /// Its short form is the same as Realtime's, so only the other two strings tell these
        /// levels apart.
        /// </summary>
        [EnumDescription("Реальное время, добавление пропущенных автомобилей в список тревог", "Реальное время +", "в реальном времени")]
        RealtimeWithMissingsAlert = 7,
        [EnumDescription("Молчаливое добавление всех зафиксированных автомоиблей в список", "", "")]
        MissingsAlertOnly = 8,
    }
}
