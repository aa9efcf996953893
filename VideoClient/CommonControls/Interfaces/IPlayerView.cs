using System;

namespace CommonControls.Interfaces
{
    /// <summary>
    /// An archive view: its playback can be stopped, moved to a time and started; it tells when
    /// the user picks another day.
    /// </summary>
    public interface IPlayerView : IView
    {
        void StopPlayer();

        void Rewind(DateTime position);

        void Play();

        DateTime Now { get; }

        event ВыборДняHandler DateChanged;
    }
}
