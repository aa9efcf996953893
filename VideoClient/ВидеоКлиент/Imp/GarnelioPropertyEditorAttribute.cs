using System;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// How the Garnelio settings panel edits a parameter: the control it puts up, the range, the
    /// values a slider steps through, and an editor that works on the video cells meanwhile.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GarnelioPropertyEditorAttribute : Attribute
    {
        public GarnelioPropertyEditorAttribute(GARNELIO_CAM_PARAMETER параметр, Type controlType)
        {
            Параметр = параметр;
            ControlType = controlType;
        }

        public GARNELIO_CAM_PARAMETER Параметр { get; private set; }
        public Type ControlType { get; private set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public int[] ValidValues { get; set; }
        public Type CustomEditor { get; set; }
    }
}
