/*
 * Byte-backed enums. IOдействие and Детектор are aliases equal to hwAdam and hwVers.
 */
using System;

namespace HWControllers
{
  public enum EVersState : byte
  {
    vsNormal = 0,
    vsAlarm = 1,
    vsDamage = 2,
    vsAttention = 3
  }

  public enum EHWType : byte
  {
    hwNone = 0,
    hwVers = 1,
    hwAdam = 2,
    IOдействие = hwAdam,
    Детектор = hwVers,
  }
}
