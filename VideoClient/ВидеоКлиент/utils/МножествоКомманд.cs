/*
 * Defines a serializable, byte-backed command set with explicit numeric codes, and a separate enum
 * НевидимыйТип whose only member is Пусто at zero.
 */
using System;

namespace ВидеоКлиент.utils
{
  /// <summary>
  /// Множество команд.
  /// </summary>
  [Serializable]
  public enum МножествоКомманд : byte
  {
    /// <summary>
    /// Because the underlying type is byte, every code must fit in 0 to 255.
    /// </summary>
    GET = 0,
    SET = 1,
    TEMPSET = 2,
    UNSET = 3,
	MULTISET = 4,
    DELETE = 5,
    CREATE = 6,
    LOGIN = 7,
    EXIT = 8,
    HALT = 9,
    GETIMAGE = 10,
    SUBSCRIBE = 11,
    UNSUBSCRIBE = 12,
    PTZ = 13,
    HELLO = 14,
    NETIPCFG = 15,
    SAVECONFIGURATION = 16,
    READCONFIGURATION = 17,
	REMEMBER_VAR = 18,
	RESTORE_VAR = 19,
    SLEEP = 20,
    RAISE_EVENT = 21,
    VERS_SWITCH = 22,
    ADAM_SWITCH = 23,
    TIMECFG = 24,
    PTZ2 = 25,
    /// <summary>
    /// Values are explicit, so declaration order does not set them: CAMALARM is 27 though listed
    /// before 26, and no member uses 28.
    /// </summary>
    CAMALARM = 27,
    FLUSH_STORAGE = 26,
    RECORDS_COPY = 29,
    RECORDS_REMOVE = 30,
    RECORDS_MOUNT = 31,
    GARNELIO_CAMERA = 32,
  }

  /// <summary>
  /// Невидимый элемент камеры.
  /// </summary>
	public enum НевидимыйТип
	{
		Пусто = 0,
	}
}
