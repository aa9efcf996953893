namespace PTZ
{
    /// <summary>
    /// Directions of a PTZ command: pan/tilt as on a numeric keypad (5, the centre, is no
    /// movement), zoom and focus as 1 and 0.
    /// </summary>
    public static class Directions
    {
        public const int LEFT_DOWN = 1;
        public const int DOWN = 2;
        public const int RIGHT_DOWN = 3;
        public const int LEFT = 4;
        public const int RIGHT = 6;
        public const int LEFT_UP = 7;
        public const int UP = 8;
        public const int RIGHT_UP = 9;

        public const int TELE = 1;
        public const int WIDE = 0;

        public const int FOCUS_NEAR = 1;
        public const int FOCUS_FAR = 0;
    }
}
