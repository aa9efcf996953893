/*
 * Declares how a motion detector is read and configured: count, alarm delays, sensitivity, a
 * read-only cell layout from the service types, and a mask as a string or as booleans.
 */
using System.Collections.Generic;
using Onvif.OnvifInterfaces;

namespace Onvif.OnvifInterfaces
{
    public interface IMotionDetectorManager
    {
        bool HasDetector { get; }
        int MinCount { get; set; }
        int AlartOnDelay { get; set; }
        int AlartOffDelay { get; set; }
        int Sensibility { get; set; }

        Services.CellLayout CellLayout { get; }

        string Mask { get; set; }

        void SetFullMask();
        void SetEmptyMask();
        IList<bool> BitArrayMask { get; }
    }
}
