/*
 * Builds panels for a given screen. It first matches the screen's device name to a device guid. It
 * then fills the hardware settings from constructor options, the OS version and a lazily read
 * maximum texture size. Each panel it builds gets the dispatcher's invoke service and the NVR
 * flag. The texture size is cached after the first successful Direct3D query. A failed query is
 * logged and not cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DirectDrawInterfaces;
using vi;
using Domination.Drawing;
using Domination.VideoOutput;

namespace Cells
{
    public class VideoPanelsFactory
    {
        private readonly bool isNVR;
        private readonly ILogSystem logSystem;
        private readonly ICollection<VideoDeviceInfoPattern> forcedStrechDevices;
        private readonly bool useSafeYUVConvertion;
        private readonly ISynchronizeInvoke synchronizeInvoke;
        /// <summary>
        /// Size.Empty marks "not read yet". A zero size returned by Direct3D would therefore be
        /// queried again on every access.
        /// </summary>
        private Size maxTextureSize = Size.Empty;

        public VideoPanelsFactory(bool isNVR,
                                  ILogSystem logSystem,
                                  ICollection<VideoDeviceInfoPattern> forcedStrechDevices,
                                  bool useSafeYUVConvertion,
                                  ISynchronizeInvoke synchronizeInvoke)
        {
            this.isNVR = isNVR;
            this.logSystem = logSystem;
            this.forcedStrechDevices = forcedStrechDevices;
            this.useSafeYUVConvertion = useSafeYUVConvertion;
            this.synchronizeInvoke = synchronizeInvoke;
        }

        public Size MaxTextureSize
        {
            get
            {
                // On an exception the getter returns int.MaxValue in both dimensions and leaves
                // the cache empty, so the next access retries the query.
                if (maxTextureSize.IsEmpty)
                {
                    try
                    {
                        maxTextureSize = Direct3D.GetMaxTextureSize();
                    }
                    catch (Exception err)
                    {
                        logSystem.log_добавитьСобытие(new Событие("Ошибка получения свойств видеоадаптера: " +
                                                                  err.Message, ТипСобытияEnum.ОшибкаВСистеме, null,
                                                                  null));
                        return new Size(int.MaxValue, int.MaxValue);
                    }
                }
                return maxTextureSize;
            }
        }

        private TVideoPanel NewVideoPanel(string screenGuid, Screen нашЭкран, SurfacesAllocation surfacesAllocation)
        {
            var os = Environment.OSVersion;
            // This is true for OS version 5.1 and any later version, and false for 5.0 and below.
            // For example, 5.0 gives false and 6.0 gives true.
            bool useSafeDrawRectangle = os.Version.Major > 5 || (os.Version.Major == 5 && os.Version.Minor >= 1);
            // For NVR, surfaces go in system memory.
            bool useSystemMemory = isNVR;
            var videoPanelParameters = new vi.VideoPanel.VideoPanelHardwareSettings
                                           {
                                               SurfacesAllocation = surfacesAllocation,
                                               MaxTextureSize = MaxTextureSize,
                                               UseSystemMemory = useSystemMemory,
                                               UseSafeDrawRectangle = useSafeDrawRectangle,
                                               ForcedStrechDevices = useSafeDrawRectangle ? forcedStrechDevices : new List<VideoDeviceInfoPattern>(),
                                               UseSafeYUVConvertion = useSafeYUVConvertion
                                           };

            return new TVideoPanel(screenGuid, нашЭкран.Bounds, videoPanelParameters, logSystem, synchronizeInvoke)
                       {
                           IsNVR = isNVR
                       };
        }

        public TVideoPanel Create(Screen screen, SurfacesAllocation surfacesAllocation)
        {
            string deviceName = DetectMonitorGuid(screen);
            return NewVideoPanel(deviceName, screen, surfacesAllocation);
        }

        /// <summary>
        /// The primary screen always gets an empty guid. For other screens, the name is cut at its
        /// first NUL character, when that character is not at position 0. For example,
        /// "\\.\DISPLAY2\0xyz" becomes "\\.\DISPLAY2". That name is then compared with each known
        /// device's Name. The device list is searched only when it holds more than two entries, and
        /// no match gives an empty guid.
        /// </summary>
        private static string DetectMonitorGuid(Screen screen)
        {
            if (screen.Primary)
                return string.Empty;
            string deviceName = screen.DeviceName;
            int i = screen.DeviceName.IndexOf('\0');
            if (i > 0)
                deviceName = deviceName.Substring(0, i);
            if (string.IsNullOrEmpty(deviceName))
                return string.Empty;
            ICollection<DeviceDescription> devices = TVideoPanel.Devices;
            if (devices.Count > 2)
                foreach (DeviceDescription device in devices)
                {
                    if (device.Name == deviceName)
                    {
                        return device.Guid;
                    }
                }
            return string.Empty;
        }
    }
}
