using System.ComponentModel;
using commonUtils;
// ReSharper disable InconsistentNaming

namespace DominationAnalytics
{
    /// <summary>
    /// Numeric values are stored and exchanged, so existing numbers must not be changed; 5 is
    /// unused and the last value jumps to 35.
    /// </summary>
    public enum KnownEventType
    {
        /// <summary>
        /// Неизвестный тип события
        /// </summary>
        [ПорядокAttribute(99), Description("Неизвестное событие")]
        Unknown = 0,

        /// <summary>
        /// Пересечение периметра (линии) 
        /// </summary>
        [ПорядокAttribute(2), Description("Пересечение линии")]
        CrossLine = 1,

        /// <summary>
        /// Вход в область 
        /// </summary>
        [ПорядокAttribute(5), Description("Вход в зону")]
        EnterArea = 2,


        /// <summary>
        /// Выход из области 
        /// </summary>
        [ПорядокAttribute(6), Description("Выход из зоны")]
        ExitArea = 3,     
        
        /// <summary>
        /// Нахождение в зоне, вторжение
        /// </summary>
        [ПорядокAttribute(4), Description("Вторжение/нахождение в зоне")]
        Intrusion = 4,

        /// <summary>
        /// Оставленный или изъятый объект 
        /// </summary>
        [Description("Объект оставлен или забран"), ПорядокAttribute(7)]
        ObjectLeftOrTake = 6,
        
        /// <summary>
        /// Оставленный или изъятый объект 
        /// </summary>
        [ПорядокAttribute(8), Description("Объект оставлен")]
        ObjectLeft = 7,

        /// <summary>
        /// Оставленный или изъятый объект 
        /// </summary>
        [ПорядокAttribute(9), Description("Объект забран")]
        ObjectTakenaway = 8,

        /// <summary>
        /// Появление лица
        /// </summary>
        [ПорядокAttribute(0), Description("Появление лица")]
        Face = 9,

        /// <summary>
        /// Движение лиц
        /// </summary>
        [ПорядокAttribute(3), Description("Вход или выход")]
        EnterOrExit = 10,

        /// <summary>
        /// Аудио
        /// </summary>
        [ПорядокAttribute(10), Description("Изменение громкости звука")]
        AudioException = 11,

        /// <summary>
        /// Смена сцены
        /// </summary>
        [ПорядокAttribute(11), Description("Изменение сцены")]
        SceneChange = 12,

        /// <summary>
        /// Расфокусировка
        /// </summary>
        [ПорядокAttribute(12), Description("Расфокусировка")]
        Defocus = 13,

        /// <summary>
        /// Праздношатание
        /// </summary>
        [ПорядокAttribute(13), Description("Праздношатание")]
        Loiter = 14,

        /// <summary>
        /// Пересечение периметра (линии) A -> B
        /// </summary>
        [ПорядокAttribute(2), Description("Пересечение линии A -> B")]
        CrossLineAB = 15,

        /// <summary>
        /// Пересечение периметра (линии) B -> A
        /// </summary>
        [ПорядокAttribute(2), Description("Пересечение линии B -> A")]
        CrossLineBA = 16,

        /// <summary>
        /// Посетители вошедшие/вышедшие в наблюдаемую зону
        /// </summary>
        [ПорядокAttribute(2), Description("Подсчёт посетителей")]
        PeopleCounter = 17,

        /// <summary>
        /// Событие аналитики огня
        /// </summary>
        [ПорядокAttribute(10), Description("Обнаружение огня")]
        FireDetected = 18,

        /// <summary>
        ///  Событие аналитики дыма
        /// </summary>
        [ПорядокAttribute(10), Description("Обнаружение дыма")]
        SmokeDetected = 19,

        /// <summary>
        /// Низкая скорость
        /// </summary>
        [ПорядокAttribute(11), Description("Низкая скорость")]
        LowSpeed = 20,

        /// <summary>
        /// Высокая скорость
        /// </summary>
        [ПорядокAttribute(11), Description("Высокая скорость")]
        HighSpeed = 21,
        
        /// <summary>
        /// Неправильное направление
        /// </summary>
        [ПорядокAttribute(11), Description("Неправильное направление")]
        WrongDirection = 22,

        /// <summary>
        /// Вход посетителя
        /// </summary>
        [ПорядокAttribute(2), Description("Вход посетителя")]
        VisitorEntered = 23,

        /// <summary>
        /// Выход посетителя
        /// </summary>
        [ПорядокAttribute(2), Description("Выход посетителя")]
        VisitorExited = 24,

        /// <summary>
        /// Измерение температуры
        /// </summary>
        [ПорядокAttribute(20), Description("Измерение температуры")]
        HikFever = 35
    }
}
