using System.Drawing;
using Alrelin.BL.BD.Groups;

namespace Alrelin.Auto.Core
{
    /// <summary>
    /// A plate found on a frame: its text, its rectangle on the frame and the group it belongs to
    /// (Recognizer fills it, RecogResControl shows it).
    /// </summary>
    public struct CarnoZones
    {
        public string carNo;
        public Rectangle carNoZone;
        public GroupDescription info;
    }
}
