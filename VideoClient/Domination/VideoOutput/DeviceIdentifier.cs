/*
 * Plain record of a video device's driver, description, driver version, vendor and device numbers,
 * and GUID.
 */
using System;

namespace Domination.VideoOutput
{
    public struct DeviceIdentifier
    {
        public string Driver;
        public string Description;
        public UInt64 DriverVersion;
        public UInt32 VendorId;
        public UInt32 DeviceId;
        public Guid Guid;
    }
}
