/*
 * Contract for ONVIF device-level operations. The Fill methods load capabilities, system time,
 * device information, network settings and GPIO state from the camera into the read-only
 * properties. Set, Reboot, Reset and SwitchRelay send changes back to the device. IsOnvif and the
 * two port properties are nullable, so besides a definite value they can also hold null.
 */
using System.Threading.Tasks;

namespace ВидеоКлиент.Imp.Onvif
{
    public interface IOnvifDeviceManager
    {
        Task FillCapabilitiesAsync();
        Task FillSystemDateAndTimeAsync();
        bool? IsOnvif { get; }
        int? RTSPPort { get; }
        int? HTTPPort { get; }
        string Manufacturer { get; }
        string SerialNumber { get; }
        string Model { get; }
        bool IsNetworkSupported { get; }
        string DeviceAddress { get; }
        bool IsCompliant { get; }
        bool IsMediaSupported { get; }
        bool Events_PullPointSupport { get; }
        string Events_XAddr { get; }

        Task FillDeviceInformationAsync();
        Task FillNetworkInterfacesAsync();
        Task<bool> SetNetworkInterfacesAsync();
        Task FillNetworkProtocolsAsync();
        Task SetNetworkProtocolsAsync();
        Task RebootAsync();
        Task ResetAsync();

        Task FillGPIO();
        /// <summary>
        /// These two return their arrays directly, alongside the Relays and DigitalInputs
        /// properties declared below.
        /// </summary>
        Task<DigitalInputConfig[]> FillDigitalInputsStatesAsync();
        Task<RelayConfig[]> FillRelaysAsync();
        RelayConfig[] Relays { get; }
        DigitalInputConfig[] DigitalInputs { get; }
        Task SwitchRelay(string relayToken, bool open);
        Task SetDigitalInputsConfigsAsync(DigitalInputConfig[] inputsCfg);
        Task SetRelaysConfigsAsync(RelayConfig[] relaysCfg);
    }
}
