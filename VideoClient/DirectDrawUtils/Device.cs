/*
 * Owns one IDirectDraw7 object from which Clipper and Surface create their objects, and lists the
 * system's DirectDraw devices. The constructor initializes that object for a device GUID, sets
 * normal cooperation with a parent window and reports whether the driver lists the YV12 FourCC
 * code. The static Devices property collects descriptions through an enumeration callback and
 * numbers entries whose descriptions repeat so they can be told apart. Dispose releases the COM
 * object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace DirectDrawUtils
{
    /// <summary>
    /// Result of a surface lock: Data points at the first byte, Pitch is the byte distance between
    /// row starts, and Width and Height are in pixels.
    /// </summary>
    public struct LockedData
    {
        public IntPtr Data;
        public int Pitch;
        public int Width;
        public int Height;

        public LockedData(IntPtr data, int pitch, int width, int height)
        {
            Data = data;
            Pitch = pitch;
            Width = width;
            Height = height;
        }
    }

    public class Device : IDisposable
    {
        private DirectDrawInterfaces.IDirectDraw7 directDraw;

        [Flags]
        public enum DirectDrawEnumerateFlags : uint
        {
            ATTACHEDSECONDARYDEVICES = 0x00000001,
            DETACHEDSECONDARYDEVICES = 0x00000002,
            NONDISPLAYDEVICES        = 0x00000004
        }

        public delegate bool DDENUMCALLBACKEX(ref Guid guid, string driverDescription, string driverName, IntPtr context, IntPtr hMonitor);

        [DllImport("ddraw.dll", EntryPoint = "DirectDrawEnumerateEx")]
        public static extern uint DirectDrawEnumerateEx(DDENUMCALLBACKEX lpCallback, IntPtr lpContext, DirectDrawEnumerateFlags dwFlags);

        /// <summary>
        /// Gathers one DeviceDescription per enumerated device; its enumCallback is the delegate
        /// handed to DirectDrawEnumerateEx.
        /// </summary>
        private class DevicesCollector
        {
            private List<Cells.DeviceDescription> devices = new List<Cells.DeviceDescription>();

            public List<Cells.DeviceDescription> Devices
            {
                get
                {
                    return devices;
                }
            }

            public bool enumCallback(ref Guid guid, string driverDescription, string driverName, IntPtr context, IntPtr hMonitor)
            {
                string guidString = string.Empty;
                // If the GUID can't be turned into text, the entry is still added with an empty
                // GUID string.
                try
                {
                    guidString = guid.ToString();
                }
                catch
                {
                }

                devices.Add(new Cells.DeviceDescription(guidString, driverName, driverDescription));
                // Returning true lets the enumeration continue with the next device.
                return true;
            }
        }

        internal DirectDrawInterfaces.IDirectDraw7 internalDevice
        {
            get
            {
                return directDraw;
            }
        }

        /// <summary>
        /// FourCC codes packed as ints, compared against the driver's code list and used for
        /// surface pixel formats.
        /// </summary>
        public static readonly int YV12 = MakeFourCC('Y', 'V', '1', '2');
        public static readonly int Y800 = MakeFourCC('Y', '8', '0', '0');

        public unsafe Device(string guid, IntPtr parentWindowHandle, out bool supportYV12,
            out DirectDrawInterfaces.DDDEVICEIDENTIFIER2 deviceIdentifier)
        {
            directDraw = (DirectDrawInterfaces.IDirectDraw7)new DirectDrawInterfaces.DirectDraw7();
            // A null or empty string selects Guid.Empty; any other string must parse as a GUID or
            // the constructor throws.
            Guid directDrawGuid = string.IsNullOrEmpty(guid) ? Guid.Empty : new Guid(guid);

            Marshal.ThrowExceptionForHR((int)directDraw.Initialize(ref directDrawGuid));

            Marshal.ThrowExceptionForHR((int)directDraw.SetCooperativeLevel(parentWindowHandle, DirectDrawInterfaces.CooperativeLevel.NORMAL));

            deviceIdentifier = new DirectDrawInterfaces.DDDEVICEIDENTIFIER2();
            directDraw.GetDeviceIdentifier(ref deviceIdentifier, 0);

            // проверяем поддержку YV12
            supportYV12 = false;
            // Any failure here, including an empty code list, leaves supportYV12 false instead of
            // failing construction.
            try
            {
                uint numCodes;
                // The first call, with a null buffer, only returns the number of codes so the
                // array can be sized for the second call.
                Marshal.ThrowExceptionForHR((int)directDraw.GetFourCCCodes(out numCodes, IntPtr.Zero));
                if (numCodes == 0)
                {
                    throw new Exception("GetFourCCCodes error");
                }

                int[] codes = new int[numCodes];
                // Pins the array so the driver can write into it through a raw pointer.
                fixed (int* pCodes = codes)
                {
                    directDraw.GetFourCCCodes(out numCodes, new IntPtr(pCodes));
                }

                foreach (int code in codes)
                {
                    if (code == YV12)
                    {
                        supportYV12 = true;
                        break;
                    }
                }
            }
            catch
            {
                // ignore
            }
        }

        public static ICollection<Cells.DeviceDescription> Devices
        {
            get
            {
                DevicesCollector devicesCollector = new DevicesCollector();
                // Asks for attached and detached secondary devices; the callback adds every
                // reported device in order.
                DirectDrawEnumerateEx(devicesCollector.enumCallback, IntPtr.Zero,
                    DirectDrawEnumerateFlags.ATTACHEDSECONDARYDEVICES | DirectDrawEnumerateFlags.DETACHEDSECONDARYDEVICES);

                List<Cells.DeviceDescription> deviceDescriptions = devicesCollector.Devices;

                // With zero or one entry there can be no duplicates.
                if (deviceDescriptions.Count < 2)
                {
                    return deviceDescriptions;
                }

                // формируем список дубликатов
                List<Cells.DeviceDescription> rootDeviceDescriptions = new List<Cells.DeviceDescription>();
                // Collects, in enumeration order, every entry whose Description equals another
                // entry's; the inner break stops once the current entry is already recorded.
                foreach (Cells.DeviceDescription currentDeviceDescription in deviceDescriptions)
                {
                    foreach (Cells.DeviceDescription deviceDescription in deviceDescriptions)
                    {
                        if (!object.ReferenceEquals(currentDeviceDescription, deviceDescription) &&
                            currentDeviceDescription.Description == deviceDescription.Description)
                        {
                            if (rootDeviceDescriptions.Contains(currentDeviceDescription))
                            {
                                // дубликат уже в списке
                                break;
                            }

                            // добавляем
                            rootDeviceDescriptions.Add(currentDeviceDescription);
                        }
                    }
                }

                // корректируем дубликаты
                for (int i = 0; i < rootDeviceDescriptions.Count; i++)
                {
                    // Numbering is shared across all groups: descriptions A, B, A, B become "A 1",
                    // "B 2", "A 3", "B 4"; unique descriptions are left unchanged.
                    Cells.DeviceDescription deviceDescription = rootDeviceDescriptions[i];
                    deviceDescription.Description = deviceDescription.Description + " " + (i + 1);
                }

                return deviceDescriptions;
            }
        }

        /// <summary>
        /// Releases the DirectDraw object once; repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (directDraw != null)
            {
                if (Marshal.IsComObject(directDraw))
                    Marshal.ReleaseComObject(directDraw);
                directDraw = null;
            }
        }

        /// <summary>
        /// Packs four ASCII characters with ch0 in the low byte and ch3 in the high byte.
        /// </summary>
        internal static int MakeFourCC(char ch0, char ch1, char ch2, char ch3)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(new char[] { ch0, ch1, ch2, ch3 });
            return (int)((int)bytes[0] | (int)bytes[1] << 8) | (int)bytes[2] << 16 | (int)bytes[3] << 24;
        }

        /// <summary>
        /// Reverses MakeFourCC by splitting the int back into its four bytes, low byte first on a
        /// little-endian machine.
        /// </summary>
        internal static string getFourCC(int fourCCCode)
        {
            return Encoding.ASCII.GetString(BitConverter.GetBytes(fourCCCode));
        }
    }
}
