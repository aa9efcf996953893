// Stand-in for DirectInput 8 (the game controller under ВидеоКлиент's JoystickDevice): a controller found
// by its instance Guid, whose stick (X, Y) and zoom lever (Z) read 0..65535, at rest in the middle.
// No game port is read here: a controller is there only once a caller of this process attaches it
// and moves its axes.
using System;
using System.Collections.Generic;

namespace DirectInput
{
    public class Joystick
    {
        public const int Centre = 32768;
        static readonly Dictionary<Guid, Joystick> attached = new Dictionary<Guid, Joystick>();

        public static Joystick Attach(Guid id)
        {
            lock (attached)
                return attached[id] = new Joystick();
        }

        /// <summary>The attached controller of this instance Guid; none found throws as a missing device does.</summary>
        public static Joystick Open(Guid id)
        {
            lock (attached)
                if (attached.TryGetValue(id, out var joystick))
                    return joystick;
            throw new InvalidOperationException("DIERR_DEVICENOTREG");
        }

        public volatile int X = Centre, Y = Centre, Z = Centre;
    }
}
