/*
 * Shared enums for the client's model: source kinds, time-zone flags, event levels and the
 * byte-sized command set, plus a helper that names source kinds. Many source-kind and level names
 * are aliases, so calling ToString on a value can return any of them. ТипИсточникаHelper builds a
 * value-to-name table once, by reflection, when the type initialises, and Имя looks names up in
 * that table. Code that writes a source kind as text goes through Имя to get the same name every
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using packetParser;

namespace vi
{
	/// <summary>
	/// Типы источников сообщений
	/// </summary>
	public enum ТипИсточникаEnum {
        /// <summary>
        /// Values 0 to 18 are the primary kinds, with no name for 3; default(ТипИсточникаEnum) is
        /// Server (0), not Unkn.
        /// </summary>
        Unkn = -1,
		Server = 0,
		video = 1,
		audio = 2,
		Storage = 4,
		NVR = 5,
		ioDevices = 6,
        Contact = 7,
        Adam = 8,
        Vers = 9,
        ShlafesGroup = 10,
        Shlafe = 11,
        AdamInPins = 12,
        AdamOutPins = 13,
        InPin = 14,
        OutPin = 15,
        Log = 16,
        IPCamGPIOInPin = 17,
        IPCamGPIOOutPin = 18,

        // Names the client's model, tree and editors use for the same sources.
        нет = Unkn, Неопределён = Unkn, Он = Unkn,
        Сервер = Server,
        Камера = video, CODE_CAMERA = video, Видеовход = video, Видеокамера = video, ВидеоКамера = video, Видео = video,
        видеоРегистратор = video, Видеоускройство = video, ПРО25камера = video,
        Аудио = audio, аудио = audio, Звук = audio, ЗвуковойКанал = audio, Аудиоустройство = audio,
        Хранилище = Storage,
        IOустройства = ioDevices, IOустройство = ioDevices, Устройства = ioDevices, GPIO = ioDevices,
        Вывод = Contact, ConEvent = Contact,
        Адам = Adam, AdamLikeClient = Adam, ВключениеОборудования = Adam,
        Вэрс = Vers, VersClient = Vers, ВыключениеОборудования = Vers,
        ГруппаПинов = ShlafesGroup,
        Шлейф = Shlafe, ТочкаЗерконоИВэрс = Shlafe,
        ГруппаВходныхТочек = AdamInPins, InPins = AdamInPins,
        ГруппаВыходныхТочек = AdamOutPins, OutPins = AdamOutPins,
        ВходАдама = InPin, ВыходАдама = OutPin,
        журнал = Log, Журнал = Log,
        ВходIP = IPCamGPIOInPin, GPIOIn = IPCamGPIOInPin,
        ВыходIP = IPCamGPIOOutPin, GPIOOut = IPCamGPIOOutPin,

        // Sources of other kinds (object tree icons and order, event sources, bindings).
        Проекция = 19,
        Тюнер = 20,
        МодульСенсоров = 21,
        Реле = 22,
        ДвижениеПоВидео = 23,
        СобытиеПотери = 24,
        Эвм = 25,
        ПриёмникСигналаТревоги = 26,
        ДискретныйВход = 27,
        Лицо = 28,
        ГосНомер = 29,
        ChromaKey = 30,
        ПанотическийКлиент = 31,
        Микшер = 32,
        Компас = 33,
        РегисторВидеоStorm = 34,
        Поток = 35,
        УстройствоВхода = 36,
        КанальСервера = 37,
        Автомат = 38,
        ИПУ = 39,
        Пользователь = 40,
        Раскладка = 41,
        Тур = 42,
        УстройствоВыхода = 43,
        ЛогическоеУстройство = 44,
        Макрос = 45,
        Монитор = 46,
        virtualView = 47,
        ConAction = 48,
        ConCondition = 49,
        ConMonitoring = 50,
        ConParameter = 51,
    }

    public static class ТипИсточникаHelper
    {
        /// <summary>
        /// GetFields with Public | Static yields one field per declared name, aliases included, and
        /// skips the enum's instance value field. Grouping by value and taking the first name
        /// collapses the aliases: the group for 1 holds video, Камера, CODE_CAMERA and the rest,
        /// and maps to "video".
        /// </summary>
        static readonly Dictionary<ТипИсточникаEnum, string> имена = typeof(ТипИсточникаEnum).GetFields(BindingFlags.Public | BindingFlags.Static)
            .GroupBy(f => (ТипИсточникаEnum)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);

        /// <summary>
        /// The value's first declared name (Server, video, audio …), as the server, the profile and other
        /// programs keep and read it: ToString gives any name of a value (under Mono "Видеовход" for video).
        /// </summary>
        public static string Имя(this ТипИсточникаEnum тип)
        {
            string имя;
            // Values with no declared name are not in the table and fall back to ToString, which
            // gives the number: (ТипИсточникаEnum)3 yields "3".
            return имена.TryGetValue(тип, out имя) ? имя : тип.ToString();
        }
    }

    [Flags]
    public enum ФлагиВременныхЗон
    {
        Нет = 0x00,
        Зона0 = 0x01,
        Зона1 = 0x02,
        Зона2 = 0x04,
        Зона3 = 0x08,
        /// <summary>
        /// Все is 0x0F. НИКОГДА equals Нет (0), and HasFlag(0) is true for every value, so test for
        /// НИКОГДА with == rather than HasFlag.
        /// </summary>
        Все = Зона0 | Зона1 | Зона2 | Зона3,
        НИКОГДА = Нет,
    }

    /// <summary>
    /// Типы файла сообщений
    /// </summary>
    public enum ТипСобытияEnum {
        /// <summary>
        /// Primary levels run from -1 to 9; default(ТипСобытияEnum) is СобытиеВСистеме (0), not
        /// НетСобытия.
        /// </summary>
        НетСобытия = -1,
        СобытиеВСистеме = 0,
		ТревогаНаКамере = 1,
		Информация = 2,
		ОшибкаПользователя = 3,
		ОшибкаВСистеме = 4,
		ТревогаВСистеме = 5,
        ФатальнаяОшибка = 6,
        ОТК = 7,
        ОТК_Ошибка = 8,
        ПредупреждениеВСистеме = 9,

        // Names the client uses for the same levels.
        Unknown = НетСобытия, Отключено = НетСобытия,
        Информационное = Информация, Information = Информация, tpInformation = Информация, Инфо = Информация,
        Сообщение = Информация, СистемноеСообщение = Информация, Отладочное_Сообщение = Информация,
        Отладка = Информация, Конфигурация = Информация,
        ОшибкаВхода = ОшибкаПользователя,
        Ошибка = ОшибкаВСистеме, ОШИБКА = ОшибкаВСистеме, ошибка = ОшибкаВСистеме, Error = ОшибкаВСистеме,
        ERROR = ОшибкаВСистеме, tpError = ОшибкаВСистеме, ОшибкаСервера = ОшибкаВСистеме,
        ОшибкаСетевогоВзаимодействия = ОшибкаВСистеме, Сообщение_Об_Ошибке = ОшибкаВСистеме,
        ОшибкаПриРаботе = ОшибкаВСистеме, НекритичнаяОшибка = ОшибкаВСистеме, ВнутреннейОшибки = ОшибкаВСистеме,
        ОБНАРУЖЕНА_ОШИБКА_ПРИ_ИЗМЕНЕНИИ_НАСТРОЙКИ = ОшибкаВСистеме, ОТКАЗ = ОшибкаВСистеме,
        Преждевременное_прерывание = ОшибкаВСистеме,
        Тревога = ТревогаВСистеме, Важное = ТревогаВСистеме, СерьезноеСобытие = ТревогаВСистеме,
        Внешний = ТревогаВСистеме, Ref = ТревогаВСистеме,
        Critical = ФатальнаяОшибка, tpFatalError = ФатальнаяОшибка, СерьезнаяОшибка = ФатальнаяОшибка,
        Критическое_событие = ФатальнаяОшибка,
        ОТК_ИНФОРМАЦИЯ = ОТК, ОТК_ОШИБКА = ОТК_Ошибка,
        Предупреждение = ПредупреждениеВСистеме, ПРЕДУПРЕЖДЕНИЕ = ПредупреждениеВСистеме,
        Warning = ПредупреждениеВСистеме, WARNING = ПредупреждениеВСистеме, tpWarning = ПредупреждениеВСистеме,
        Внимание = ПредупреждениеВСистеме, УмеренныйВажнойности = ПредупреждениеВСистеме,
        /// <summary>
        /// All is -1, like НетСобытия, Unknown and Отключено, so a value of -1 equals all four
        /// names.
        /// </summary>
        All = НетСобытия,
    }

    /// <summary>
    /// Множество команд 
    /// </summary>
    public enum МножествоКомманд : byte
    {
        /// <summary>
        /// After each explicit value, the names count up implicitly: SET is 1, LOGIN is 7 and
        /// RESTORE_VAR is 19. The explicit values CREATE = 6, SLEEP = 20, FLUSH_STORAGE = 26 and
        /// IPPTZ = 33 match that count. Inserting a name above one of them would silently give two
        /// names the same byte.
        /// </summary>
        GET = 0, SET, TEMPSET, UNSET, MULTISET, DELETE,
        CREATE = 6, LOGIN, EXIT, HALT, GETIMAGE, SUBSCRIBE,
        UNSUBSCRIBE, PTZ, HELLO, NETIPCFG, SAVECONFIGURATION,
        READCONFIGURATION, REMEMBER_VAR, RESTORE_VAR, SLEEP = 20, RAISE_EVENT, VERS_SWITCH,
        ADAM_SWITCH, TIMECFG, PTZ2,
        /// <summary>
        /// RECORDS_COPY = 29 skips 28, so no command has byte 28; CAMALARM is 27 and RECORDS_MOUNT
        /// is 31.
        /// </summary>
        FLUSH_STORAGE = 26, CAMALARM, RECORDS_COPY = 29, RECORDS_REMOVE, RECORDS_MOUNT, GARNELIO_CAMERA,
        IPPTZ = 33
    }
}
