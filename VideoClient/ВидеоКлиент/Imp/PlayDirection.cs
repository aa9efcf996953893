namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Playback directions as the players take them (IPlayer.Play, IPlayerListener.Direction):
    /// the sign is the direction, 3 continuous play, 2 a second step, 1 a frame step, 0 stopped.
    /// </summary>
    public static class PlayDirection
    {
        public const sbyte Forward = 3;
        public const sbyte Stop = 0;
        public const sbyte Backward = -3;
    }
}
