using System;

using packetParser;

namespace vi
{
	/// <summary>
	/// Типы источников сообщений
	/// </summary>
	public enum ТипИсточникаEnum {
        /// <summary>
        /// -1 marks an unknown source. Value 3 is not used, so the numbering has a gap after audio.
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
    }

    /// <summary>
    /// Each zone takes one bit, and Все is 0x0F. Adding a zone means also updating Все.
    /// </summary>
    [Flags]
    public enum ФлагиВременныхЗон
    {
        Нет = 0x00,
        Зона0 = 0x01,
        Зона1 = 0x02,
        Зона2 = 0x04,
        Зона3 = 0x08,
        Все = Зона0 | Зона1 | Зона2 | Зона3,
    }

    /// <summary>
    /// Типы файла сообщений
    /// </summary>
    public enum ТипСобытияEnum {
        /// <summary>
        /// -1 means no event. The values are stored and compared as numbers, so the order must not
        /// change.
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
    }

    /// <summary>
    /// Множество команд 
    /// </summary>
    public enum МножествоКомманд : byte
    {
        /// <summary>
        /// Command codes are single bytes. Explicit values pin the numbering after gaps: 25 and 28
        /// are skipped and 26, 29 and 33 are set by hand. Implicit members take the previous value
        /// plus one.
        /// </summary>
        GET = 0, SET, TEMPSET, UNSET, MULTISET, DELETE,
        CREATE = 6, LOGIN, EXIT, HALT, GETIMAGE, SUBSCRIBE,
        UNSUBSCRIBE, PTZ, HELLO, NETIPCFG, SAVECONFIGURATION,
        READCONFIGURATION, REMEMBER_VAR, RESTORE_VAR, SLEEP = 20, RAISE_EVENT, VERS_SWITCH,
        ADAM_SWITCH, TIMECFG, PTZ2,
        FLUSH_STORAGE = 26, CAMALARM, RECORDS_COPY = 29, RECORDS_REMOVE, RECORDS_MOUNT, GARNELIO_CAMERA,
        IPPTZ = 33
    }
}
