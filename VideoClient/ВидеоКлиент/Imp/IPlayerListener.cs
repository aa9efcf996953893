using System;
using System.Collections;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The archive players of all servers driven together, as the playback logic sees them.
    /// </summary>
    public interface IPlayerListener
    {
        ICollection Players { get; }
        sbyte Direction { get; }
        bool БылиВоспроизведения { get; }
        bool IsEmpty { get; }
        void FreeClientList();
        void GetDayList(int dayIndex);
        void Rewind(int timepos);
        event Action<uint> TimeChanged;
        event ChangePlayDirectionHandler ChangePlayDirection;
        bool ReadyToPlay { get; }
    }
}
