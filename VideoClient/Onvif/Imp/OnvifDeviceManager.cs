/*
 * Wraps an ONVIF camera's device and device-IO services behind one object that reads and writes
 * capabilities, GPIO relays and digital inputs, identity, network interfaces and protocol ports.
 * The constructor builds two SOAP proxies that share the address, account, camera-clock source and
 * request-posting delegate. The Fill* methods query the camera and cache the results in
 * properties, and the Set* methods send those cached or caller-supplied values back. Run
 * FillCapabilitiesAsync first, because it also records the advertised services that
 * SetRelaysConfigsAsync later uses to choose a service. Most property getters assume that the
 * matching Fill* call has already succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using InpVideo = ВидеоКлиент.Imp.Onvif;
using System.Text.RegularExpressions;
using NLog;

namespace Onvif.Imp
{
    public class OnvifDeviceManager : InpVideo.IOnvifDeviceManager
    {
        /// <summary>
        /// Its only use is a debug line written just before FillCapabilitiesAsync throws on an
        /// incomplete response.
        /// </summary>
        private readonly Logger _logger = LogManager.GetLogger("Onvif");

        /// <summary>
        /// Provides the camera account, the request-posting delegate and GetCameraDateTime, which
        /// both proxies use as their time source and FillSystemDateAndTimeAsync calls directly.
        /// </summary>
        private readonly InpVideo.OnvifServerCameraInteractionManager _onvifServerCameraInteraction;

        /// <summary>
        /// Handles device-service calls: capabilities, services, identity, network settings,
        /// reboot, and the relay-settings fallback.
        /// </summary>
        private Services.Device deviceProxy;
        /// <summary>
        /// Handles relay and digital-input calls on the device-IO service.
        /// </summary>
        private Services.DeviceIOPort deviceIOProxy;

        /// <summary>
        /// Maps each service namespace reported by GetServices to its version, and a repeated
        /// namespace keeps the last version seen. The dictionary stays empty when that request
        /// fails.
        /// </summary>
        private Dictionary<string, Services.OnvifVersion> SupportedServices = new Dictionary<string, Services.OnvifVersion>();

        public Services.Capabilities Capabilities { get; set; }

        /// <summary>
        /// Throws if Capabilities has been set to null through the public setter.
        /// </summary>
        public bool IsMediaSupported => Capabilities.Media != null;

        public bool Events_PullPointSupport => Capabilities.Events?.WSPullPointSupport ?? false;

        /// <summary>
        /// Returns the events service address as a relative path with its query kept. For example,
        /// an XAddr whose path and query are /onvif/events?a=1 yields onvif/events?a=1. Returns an
        /// empty string when the camera reports no events capability. Throws if XAddr is not an
        /// absolute URI.
        /// </summary>
        public string Events_XAddr
        {
            get
            {
                if (Capabilities.Events == null)
                    return string.Empty;
                var uri = new Uri(Capabilities.Events.XAddr);
                return uri.PathAndQuery.TrimStart('/');
            }
        }

        public bool IsCompliant => Capabilities != null;

        /// <summary>
        /// Both proxies get the same connection parameters. Only the device proxy also gets a
        /// delegate that calls GetSystemDateAndTimeAsync. Capabilities starts as an empty object so
        /// that the capability getters can be read before FillCapabilitiesAsync runs.
        /// </summary>
        public OnvifDeviceManager(InpVideo.OnvifServerCameraInteractionManager camInteraction, string xAddr, Uri uri)
        {
            _onvifServerCameraInteraction = camInteraction;

            deviceProxy = Proxy<Services.Device>.Create(
                uri,
                camInteraction.Account,
                xAddr,
                _onvifServerCameraInteraction.GetCameraDateTime,
                camInteraction.PostRequest,
                device => device.GetSystemDateAndTimeAsync(null));
            deviceIOProxy = Proxy<Services.DeviceIOPort>.Create(
                uri,
                camInteraction.Account,
                xAddr,
                _onvifServerCameraInteraction.GetCameraDateTime,
                camInteraction.PostRequest);

            Capabilities = new Services.Capabilities();
        }

        #region Capabilities

        /// <summary>
        /// Fills SupportedServices first, then requests every capability category. Capabilities is
        /// replaced only when the response, its Capabilities and its Device section are all
        /// present. Otherwise the previous value stays and an OnvifCameraException is thrown.
        /// </summary>
        public async Task FillCapabilitiesAsync()
        {
            await FillServices();
            var request = new Services.GetCapabilitiesRequest();
            request.Category = new Services.CapabilityCategory[]
            {
                Services.CapabilityCategory.All
            };
            var capabilitiesResponse = await deviceProxy.GetCapabilitiesAsync(request).ConfigureAwait(false);

            if (capabilitiesResponse == null)
            {
                _logger.Debug("capabilitiesResponse == null");
                throw new InpVideo.OnvifCameraException("Запрос на получение возмжоностей камеры успешно выполнился, однако спиоск возможностей пуст!");
            }
            if (capabilitiesResponse.Capabilities == null)
            {
                _logger.Debug("capabilitiesResponse.Capabilities == null");
                throw new InpVideo.OnvifCameraException("Запрос на получение возмжоностей камеры успешно выполнился, однако спиоск возможностей пуст!");
            }
            if (capabilitiesResponse.Capabilities.Device == null)
            {
                _logger.Debug("capabilitiesResponse.Capabilities.device == null");
                throw new InpVideo.OnvifCameraException("Запрос на получение возмжоностей камеры успешно выполнился, однако отсутствует определение основного элемента взаимодействия с камерой - модуля Device!");
            }
            Capabilities = capabilitiesResponse.Capabilities;
        }

        /// <summary>
        /// Any failure, including a camera that does not implement GetServices, is swallowed.
        /// SupportedServices then stays as it was, so relay settings are sent through the device
        /// service.
        /// </summary>
        async Task FillServices()
        {
            try
            {
                var services = await deviceProxy.GetServicesAsync(new Services.GetServicesRequest()).ConfigureAwait(false);
                foreach (var s in services.Service)
                {
                    SupportedServices[s.Namespace] = s.Version;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion // Capabilities

        #region GPIO

        public InpVideo.RelayConfig[] Relays { get; private set; }

        public InpVideo.DigitalInputConfig[] DigitalInputs { get; private set; }

        /// <summary>
        /// Runs sequentially and overwrites both arrays. Either array can come back null when its
        /// first request fails.
        /// </summary>
        public async Task FillGPIO()
        {
            Relays = await FillRelaysAsync();
            DigitalInputs = await FillDigitalInputsStatesAsync();
        }

        /// <summary>
        /// Works in two phases. The first phase maps each relay description to a RelayConfig; if it
        /// fails with an OnvifCameraException, the result is null. The second phase attaches
        /// supported modes and delay times by matching option entries to relays by token. Any
        /// exception in the second phase is swallowed, so relays keep a null SupportedOptions.
        /// </summary>
        public async Task<InpVideo.RelayConfig[]> FillRelaysAsync()
        {
            InpVideo.RelayConfig[] relays = null;

            try
            {
                var res = await deviceIOProxy.GetRelayOutputsAsync(new Services.GetRelayOutputsRequest1()).ConfigureAwait(false);
                var descriptions = res.RelayOutputs;

                relays = descriptions.Select(desc =>
                {
                    var token = desc.token;
                    // Only closed maps to Замкнут; any other idle state becomes Разомкнут.
                    var idleState = desc.Properties.IdleState == Services.RelayIdleState.closed
                        ? InpVideo.IdleState.Замкнут
                        : InpVideo.IdleState.Разомкнут;
                    var isMonostable = ConvertMode(desc.Properties.Mode);
                    // An unreadable delay falls back to 1 second. For example, PT1.5S gives no
                    // value from ReadDelayTime, so the delay becomes 1.
                    var delaySeconds = ReadDelayTime(desc.Properties.DelayTime) ?? 1;
                    var cfg = new InpVideo.RelayConfig(token, idleState, isMonostable, delaySeconds);
                    return cfg;
                }).ToArray();
            }
            catch (InpVideo.OnvifCameraException)
            {
                // ignoring as we're still interested in getting other relays capabilities
            }

            try
            {
                var res = await deviceIOProxy.GetRelayOutputOptionsAsync(new Services.GetRelayOutputOptionsRequest()).ConfigureAwait(false);
                foreach (var cfg in relays)
                {
                    // A relay with no matching token in the options keeps its SupportedOptions
                    // unchanged.
                    var desc = res.RelayOutputOptions?.FirstOrDefault(item => item.token == cfg.Token);
                    if (desc != null)
                    {
                        cfg.SupportedOptions = new InpVideo.RelayConfigOptions(
                            desc.Mode.Select(ConvertMode).ToArray(),
                            ReadDelayTimes(desc.DelayTimes));
                    }
                }
            }
            catch (InpVideo.OnvifCameraException)
            {
                // ignoring as we're still interested in getting other relays capabilities
            }
            catch (Exception)
            {
                // ignoring as it stopped being our priority
            }

            return relays;
        }

        /// <summary>
        /// Captures the leading digits after PT and everything that follows them as the unit. Lazy
        /// builds it once on first use and shares it across all instances.
        /// </summary>
        private static readonly Lazy<Regex> DelayTimeRegex = new Lazy<Regex>(() => new Regex(@"PT(\d+)(.+)"));

        /// <summary>
        /// Accepts only whole seconds or minutes. PT5S gives 5 and PT2M gives 120. PT1H, PT1.5S
        /// (unit part .5S), and text without PT and digits all give null. Values too large for int
        /// also give null.
        /// </summary>
        private static int? ReadDelayTime(string s)
        {
            var match = DelayTimeRegex.Value.Match(s);
            if (!match.Success)
                return null;

            int value;
            if (!int.TryParse(match.Groups[1].Value, out value))
                return null;

            switch (match.Groups[2].Value)
            {
                case "S":
                    return value;
                case "M":
                    return 60 * value;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Splits a space-separated list and drops entries that cannot be read. For example, "PT1S
        /// PT10S PT1M PT1H" becomes [1, 10, 60].
        /// </summary>
        private static int[] ReadDelayTimes(string @string)
        {
            return @string
                .Split(' ')
                .Select(ReadDelayTime)
                .Where(item => item != null)
                .Select(item => item.Value)
                .ToArray();
        }

        /// <summary>
        /// Only Monostable maps to Да; every other mode becomes Нет.
        /// </summary>
        private static InpVideo.IsRelayMonostable ConvertMode(Services.RelayMode mode)
        {
            switch (mode)
            {
                case Services.RelayMode.Monostable:
                    return InpVideo.IsRelayMonostable.Да;
                default:
                    return InpVideo.IsRelayMonostable.Нет;
            }
        }

        /// <summary>
        /// Only closed maps to Замкнут; any other state becomes Разомкнут.
        /// </summary>
        private static InpVideo.IdleState ConvertIdleState(Services.DigitalIdleState state)
        {
            switch (state)
            {
                case Services.DigitalIdleState.closed:
                    return InpVideo.IdleState.Замкнут;
                default:
                    return InpVideo.IdleState.Разомкнут;
            }
        }

        /// <summary>
        /// Follows the same two-phase pattern as FillRelaysAsync. When the options response has no
        /// idle-state list, the method returns right away and the inputs keep a null
        /// SupportedOptions.
        /// </summary>
        public async Task<InpVideo.DigitalInputConfig[]> FillDigitalInputsStatesAsync()
        {
            InpVideo.DigitalInputConfig[] result = null;

            try
            {
                var descriptionsResponse = await deviceIOProxy.GetDigitalInputsAsync(new Services.GetDigitalInputsRequest()).ConfigureAwait(false);
                var descriptions = descriptionsResponse.DigitalInputs;

                result = descriptions
                    .Select(desc => new InpVideo.DigitalInputConfig(desc.token, ConvertIdleState(desc.IdleState)))
                    .ToArray();
            }
            catch (InpVideo.OnvifCameraException)
            {
                // ignoring as we're still interested in getting other inputs capabilities
            }

            try
            {
                var res = await deviceIOProxy.GetDigitalInputConfigurationOptionsAsync(new Services.GetDigitalInputConfigurationOptionsRequest()).ConfigureAwait(false);
                var idleStates = res.DigitalInputOptions?.IdleState;
                if (idleStates == null)
                    return result;
                // One DigitalInputConfigOptions instance is built once and assigned to every
                // input, so all inputs share the same object.
                var supportedOptions = new InpVideo.DigitalInputConfigOptions(idleStates.Select(ConvertIdleState).ToArray());
                foreach (var inputConfig in result)
                {
                    inputConfig.SupportedOptions = supportedOptions;
                }
            }
            catch (InpVideo.OnvifCameraException)
            {
                // ignoring as we're still interested in getting other inputs capabilities
            }
            catch (Exception)
            {
                // ignoring as it stopped being our priority
            }

            return result;
        }

        /// <summary>
        /// open=true sends the inactive logical state and open=false sends active. The returned
        /// task completes when the camera replies.
        /// </summary>
        public Task SwitchRelay(string relayToken, bool open)
        {
            var request = new Services.SetRelayOutputStateRequest1(relayToken,
                open ? Services.RelayLogicalState.inactive : Services.RelayLogicalState.active);
            return deviceIOProxy.SetRelayOutputStateAsync(request);
        }

        /// <summary>
        /// IdleStateSpecified must be true for the serializer to include IdleState in the request.
        /// An empty input array sends nothing.
        /// </summary>
        public async Task SetDigitalInputsConfigsAsync(InpVideo.DigitalInputConfig[] inputsCfg)
        {
            var inputs = inputsCfg.Select(item => new Services.DigitalInput
            {
                token = item.Token,
                IdleState = item.IdleState == InpVideo.IdleState.Замкнут
                    ? Services.DigitalIdleState.closed
                    : Services.DigitalIdleState.open,
                IdleStateSpecified = true
            }).ToArray();
            if (inputs.Length == 0)
                return;
            await deviceIOProxy.SetDigitalInputConfigurationsAsync(new Services.SetDigitalInputConfigurationsRequest(inputs)).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends one request per relay, in array order, and stops at the first one that throws. The
        /// delay is always written in seconds, so 90 becomes PT90S, which ReadDelayTime reads back
        /// as 90.
        /// </summary>
        public async Task SetRelaysConfigsAsync(InpVideo.RelayConfig[] relaysCfg)
        {
            foreach (var relayCfg in relaysCfg)
            {
                var data = new Services.RelayOutput
                {
                    token = relayCfg.Token,
                    Properties = new Services.RelayOutputSettings
                    {
                        IdleState = relayCfg.IdleState == InpVideo.IdleState.Замкнут
                            ? Services.RelayIdleState.closed
                            : Services.RelayIdleState.open,
                        Mode = relayCfg.Mode == InpVideo.IsRelayMonostable.Да
                            ? Services.RelayMode.Monostable
                            : Services.RelayMode.Bistable,
                        DelayTime = string.Format("PT{0}S", relayCfg.DelaySeconds)
                    }
                };

                // Uses the device-IO service only when GetServices listed its namespace. Otherwise
                // it falls back to the device service's older SetRelayOutputSettings, which takes
                // the token and settings separately.
                if (SupportedServices.ContainsKey("http://www.onvif.org/ver10/deviceIO/wsdl"))
                {
                    await deviceIOProxy.SetRelayOutputSettingsAsync(new Services.SetRelayOutputSettingsRequest1(data)).ConfigureAwait(false);
                }
                else
                {
                    await deviceProxy.SetRelayOutputSettingsAsync(new Services.SetRelayOutputSettingsRequest(relayCfg.Token, data.Properties)).ConfigureAwait(false);
                }
            }
        }

        #endregion // GPIO

        #region Onvif

        /// <summary>
        /// Null until FillSystemDateAndTimeAsync runs, then true or false depending on whether
        /// reading the camera clock succeeded.
        /// </summary>
        public bool? IsOnvif => _isOnvif;

        bool? _isOnvif;

        /// <summary>
        /// Records the outcome in _isOnvif before rethrowing any failure, so IsOnvif is false even
        /// though the caller gets the exception.
        /// </summary>
        public async Task FillSystemDateAndTimeAsync()
        {
            try
            {
                await _onvifServerCameraInteraction.GetCameraDateTime();
                _isOnvif = true;
            }
            catch (Exception e)
            {
                _isOnvif = false;
                throw e;
            }
        }

        /// <summary>
        /// Probes a camera before any manager exists. It uses the fixed /onvif/device_service path
        /// and the local clock as the time source. The first attempt passes the extra
        /// GetSystemDateAndTime delegate. If that fails authorization, the request is retried once
        /// through a proxy built without it. Other camera errors are rethrown with the address
        /// added to the message.
        /// </summary>
        public static async Task<DateTime> GetSystemDateAndTimeAsync(Uri uri, System.Net.NetworkCredential account, Func<string, Task<string>> postRequest)
        {
            DateTime result;
            const string xAddr = "/onvif/device_service";
            var deviceProxy = Proxy<Services.Device>.Create(
                uri,
                account,
                xAddr,
                () => Task.FromResult(DateTime.Now),
                postRequest,
                device => device.GetSystemDateAndTimeAsync(null));
            var request = new Services.GetSystemDateAndTimeRequest();

            Services.GetSystemDateAndTimeResponse response = null;
            var authorizationFailed = false;
            try
            {
                response = await deviceProxy.GetSystemDateAndTimeAsync(request).ConfigureAwait(false);
            }
            catch (InpVideo.OnvifAuthorizeException)
            {
                authorizationFailed = true;
            }
            catch (InpVideo.OnvifCameraException e)
            {
                throw new InpVideo.OnvifCameraException($"Устройство по адресу {uri} не найдено, либо не реализует стандарт onvif{Environment.NewLine}{e.Message}");
            }

            if (authorizationFailed)
            {
                try
                {
                    deviceProxy = Proxy<Services.Device>.Create(
                        uri,
                        account,
                        xAddr,
                        () => Task.FromResult(DateTime.Now),
                        postRequest);
                    response = await deviceProxy.GetSystemDateAndTimeAsync(request).ConfigureAwait(false);
                }
                catch (InpVideo.OnvifCameraException e)
                {
                    throw new InpVideo.OnvifCameraException($"Устройство по адресу {uri} не найдено, либо не реализует стандарт onvif{Environment.NewLine}{e.Message}");
                }
            }

            // The response can still be null here if the first attempt failed authorization and
            // the retry returned nothing.
            if (response == null)
                throw new InpVideo.OnvifCameraException($"Камера не реализует стандарт onvif{Environment.NewLine}Камера не вернула параметр SystemDateAndTime");
            // Builds the result from the UTC date and time fields, and the DateTime Kind stays
            // Unspecified. Any missing field or invalid value is reported as one parsing
            // OnvifCameraException.
            try
            {
                var date = response.SystemDateAndTime.UTCDateTime.Date;
                var time = response.SystemDateAndTime.UTCDateTime.Time;
                result = new DateTime(date.Year, date.Month, date.Day, time.Hour,
                    time.Minute, time.Second);
            }
            catch (Exception)
            {
                throw new InpVideo.OnvifCameraException("Ошибка парсинга параметра SystemDateAndTime камеры");
            }
            return result;
        }

        #endregion // Onvif

        /// <summary>
        /// Null before Capabilities exists. Otherwise true exactly when a PTZ section was reported.
        /// </summary>
        public bool? IsPTZSupport
        {
            get
            {
                if (Capabilities == null)
                    return null;
                return Capabilities.PTZ != null;
            }
        }

        public bool? IsImagingSupport
        {
            get
            {
                if (Capabilities == null)
                    return null;
                return Capabilities.Imaging != null;
            }
        }

        public string Manufacturer { get; private set; }

        public string SerialNumber { get; private set; }

        public string Model { get; private set; }

        /// <summary>
        /// A null response leaves the previous identity values in place.
        /// </summary>
        public async Task FillDeviceInformationAsync()
        {
            var r = await deviceProxy.GetDeviceInformationAsync(new Services.GetDeviceInformationRequest()).ConfigureAwait(false);
            if (r == null)
                return;
            Manufacturer = r.Manufacturer;
            SerialNumber = r.SerialNumber;
            Model = r.Model;
        }

        public Services.NetworkInterface[] NetworkInterfaces { get; private set; }

        /// <summary>
        /// Requires at least one interface with an IPv4 configuration. When the first interface has
        /// no manual entry, one is built from the DHCP lease so that DeviceAddress and
        /// SetNetworkInterfacesAsync can read Manual[0]. The lease address defaults to an empty
        /// string and the prefix to 24 when absent.
        /// </summary>
        public async Task FillNetworkInterfacesAsync()
        {
            var resp = await deviceProxy.GetNetworkInterfacesAsync(new Services.GetNetworkInterfacesRequest()).ConfigureAwait(false);
            if (resp != null)
            {
                NetworkInterfaces = resp.NetworkInterfaces;
                if (NetworkInterfaces[0].IPv4.Config.Manual == null)
                {
                    var address = NetworkInterfaces[0].IPv4.Config.FromDHCP?.Address ?? string.Empty;
                    var prefix = NetworkInterfaces[0].IPv4.Config.FromDHCP?.PrefixLength ?? 24;
                    NetworkInterfaces[0].IPv4.Config.Manual = new[]
                    {
                        new Services.PrefixedIPv4Address
                        {
                            Address = address,
                            PrefixLength = prefix
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Decides from each interface's DHCP flag whether to send a DHCP or a static
        /// configuration, and returns from inside the loop on its first pass. A prefix of -1 marks
        /// that there is no manual entry. Returns false with no request when NetworkInterfaces is
        /// null or empty. The bool result is the camera's reboot-needed flag.
        /// </summary>
        public Task<bool> SetNetworkInterfacesAsync()
        {
            if (NetworkInterfaces != null)
            {
                foreach (var ni in NetworkInterfaces)
                {
                    string manualAddress = null;
                    int manualPrefix = -1;
                    var dhcp = ni.IPv4.Config.DHCP;
                    var manual = ni.IPv4.Config.Manual.FirstOrDefault();
                    if (manual != null)
                    {
                        manualAddress = manual.Address;
                        manualPrefix = manual.PrefixLength;
                    }

                    if (dhcp)
                    {
                        return SetNetworkInterfacesAsync(ni.token, manualAddress, manualPrefix);
                    }
                    return SetManualNetworkInterfacesAsync(ni.token, manualAddress, manualPrefix);
                }
            }
            return Task.FromResult(false);
        }

        public Services.NetworkProtocol[] NetworkProtocols { get; private set; }

        /// <summary>
        /// A null response leaves the previous protocol list in place.
        /// </summary>
        public async Task FillNetworkProtocolsAsync()
        {
            var resp = await deviceProxy.GetNetworkProtocolsAsync(new Services.GetNetworkProtocolsRequest()).ConfigureAwait(false);
            if (resp != null)
                NetworkProtocols = resp.NetworkProtocols;
        }

        public int? RTSPPort
        {
            get { return GetPort(Services.NetworkProtocolType.RTSP); }
            set { SetPort(Services.NetworkProtocolType.RTSP, value); }
        }

        public int? HTTPPort
        {
            get { return GetPort(Services.NetworkProtocolType.HTTP); }
            set { SetPort(Services.NetworkProtocolType.HTTP, value); }
        }

        /// <summary>
        /// Changes only the first port of the matching protocol, in the cached list. Nothing
        /// reaches the camera until SetNetworkProtocolsAsync runs. A null port, a missing list, an
        /// absent protocol or an empty port array are all ignored.
        /// </summary>
        private void SetPort(Services.NetworkProtocolType networkProtocolType, int? newPort)
        {
            if (newPort == null)
                return;
            if (NetworkProtocols == null)
                return;
            var np = NetworkProtocols.FirstOrDefault(p => p.Name == networkProtocolType);
            if (np == null)
                return;
            if (np.Port.Any())
            {
                np.Port[0] = newPort.Value;
            }
        }

        /// <summary>
        /// Returns the first listed port of the protocol, or null when protocols were not loaded,
        /// the protocol is absent, or it has no ports.
        /// </summary>
        public int? GetPort(Services.NetworkProtocolType protocolType)
        {
            int? _port = null;

            if (NetworkProtocols == null) return null;
            if (!NetworkProtocols.Any()) return null;

            var np = NetworkProtocols.FirstOrDefault(p => p.Name == protocolType);

            if (np == null)
                return null;

            if (np.Port.Any())
            {
                _port = np.Port.FirstOrDefault();
            }
            return _port;
        }

        /// <summary>
        /// Sends every cached protocol back, including ports changed through RTSPPort or HTTPPort.
        /// Nothing is sent when the list was never loaded.
        /// </summary>
        public async Task SetNetworkProtocolsAsync()
        {
            if (NetworkProtocols != null)
            {
                var request = new Services.SetNetworkProtocolsRequest();
                var npps = new List<Services.NetworkProtocol>();
                NetworkProtocols.ToList().ForEach(np => npps.Add(np));
                request.NetworkProtocols = npps.ToArray();
                await deviceProxy.SetNetworkProtocolsAsync(request).ConfigureAwait(false);
            }
        }

        public async Task RebootAsync()
        {
            await deviceProxy.SystemRebootAsync(new Services.SystemRebootRequest()).ConfigureAwait(false);
        }

        /// <summary>
        /// Always throws; factory reset is not offered through this class.
        /// </summary>
        public Task ResetAsync()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True once FillNetworkInterfacesAsync has stored a response.
        /// </summary>
        public bool IsNetworkSupported => NetworkInterfaces != null;

        /// <summary>
        /// Возвращает IP адрес устройства.
        /// </summary>
        public string DeviceAddress
        {
            get
            {
                // Reads the first interface: the DHCP lease address (or an empty string) when DHCP
                // is on, otherwise the first manual address. Throws if interfaces were never
                // loaded.
                return NetworkInterfaces[0].IPv4.Config.DHCP
                    ? (NetworkInterfaces[0].IPv4.Config.FromDHCP?.Address ?? string.Empty) 
                    : NetworkInterfaces[0].IPv4.Config.Manual[0].Address;
            }
        }

        /// <summary>
        /// Turns DHCP on and also sends the static address when one is known. An empty address or a
        /// prefix below zero, such as the -1 marker, leaves Manual unset. Returns whether the
        /// camera asks for a reboot.
        /// </summary>
        async Task<bool> SetNetworkInterfacesAsync(string token, string manualAddress, int manualPrefix)
        {
            var iPv4Configuration = new Services.IPv4NetworkInterfaceSetConfiguration
            {
                DHCP = true,
                DHCPSpecified = true,
            };
            if (!string.IsNullOrEmpty(manualAddress) && manualPrefix >= 0)
            {
                iPv4Configuration.Manual = new []
                {
                    new Services.PrefixedIPv4Address
                    {
                        Address = manualAddress,
                        PrefixLength = manualPrefix
                    }
                };
            }
            var iPv4NetworkInterfaceSetConfiguration = new Services.NetworkInterfaceSetConfiguration
            {
                IPv4 = iPv4Configuration
            };
            var resp =
                await deviceProxy.SetNetworkInterfacesAsync(new Services.SetNetworkInterfacesRequest(token,
                    iPv4NetworkInterfaceSetConfiguration)).ConfigureAwait(false);
            return resp.RebootNeeded;
        }

        /// <summary>
        /// Turns DHCP off with exactly one static address. Returns false without contacting the
        /// camera when the address is empty or the prefix is negative, because such a request could
        /// not describe the interface.
        /// </summary>
        async Task<bool> SetManualNetworkInterfacesAsync(string token, string manualAddress, int manualPrefix)
        {
            if (string.IsNullOrEmpty(manualAddress) || manualPrefix < 0)
                return false;

            var iPv4Configuration = new Services.IPv4NetworkInterfaceSetConfiguration
            {
                DHCP = false,
                DHCPSpecified = true,
                Manual = new[]
                {
                    new Services.PrefixedIPv4Address
                    {
                        Address = manualAddress,
                        PrefixLength = manualPrefix
                    }
                }
            };
            
            var iPv4NetworkInterfaceSetConfiguration = new Services.NetworkInterfaceSetConfiguration
            {
                IPv4 = iPv4Configuration
            };
            var resp =
                await deviceProxy.SetNetworkInterfacesAsync(new Services.SetNetworkInterfacesRequest(token,
                    iPv4NetworkInterfaceSetConfiguration)).ConfigureAwait(false);
            return resp.RebootNeeded;
        }
    }

}
