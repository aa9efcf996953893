namespace AxisCommon
{
    /// <summary>
    /// A preset position as the camera numbers and names it; HoldTimeSec is how long the sequence
    /// stays on it (0: the sequence skips it).
    /// </summary>
    public class AxisCameraPreset
    {
        public AxisCameraPreset(int index, string name)
        {
            Index = index;
            Name = name;
        }

        public int Index { get; private set; }
        public string Name { get; private set; }
        public int HoldTimeSec { get; set; }

        public override string ToString()
        {
            return Index + " \"" + Name + "\" (" + HoldTimeSec + " с)";
        }
    }
}
