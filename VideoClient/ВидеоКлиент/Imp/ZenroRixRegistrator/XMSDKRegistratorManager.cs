using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ВидеоКлиент.Imp.ZenroRixRegistratorWrapper;
using vi;

namespace ВидеоКлиент.Imp.ZenroRixRegistrator
{
    /// <summary>
    /// One encoder (the camera slot holding the encoder model) seen through the encoder SDK: the
    /// SDK reaches the device through a local VirtualDevice whose traffic the video server relays;
    /// it reads and writes a channel's motion detection (mask, sensitivity) and the device's alarm
    /// server settings.
    /// </summary>
    public class XMSDKRegistratorManager
    {
        /// <summary>Port of the encoder's SDK service when nothing else is known.</summary>
        public const int ПортSDKПоУмолчанию = 34567;

        private const int СтолбцовПоУмолчанию = 22;
        private const int СтрокПоУмолчанию = 18;

        private readonly XMSDKLibManager _sdk;
        private readonly IPКамера _camera;
        private readonly ILogSystem _logSystem;
        private VirtualDevice _virtualDevice;
        private int _loginId;
        private int _channel;

        public XMSDKRegistratorManager(XMSDKLibManager sdk, IPКамера camera, ILogSystem logSystem)
        {
            _sdk = sdk;
            _camera = camera;
            _logSystem = logSystem;
            MaskColsCount = СтолбцовПоУмолчанию;
            MaskRowsCount = СтрокПоУмолчанию;
        }

        /// <summary>Motion detection of the channel last read (FillMotionConfig).</summary>
        public SDK_MOTIONCONFIG MotionMask { get; private set; }

        /// <summary>Alarm servers of the device last read (FillAlarmServerConfig).</summary>
        public SDK_NetAlarmServerConfigAll AlarmServerConfig { get; private set; }

        public int MaskColsCount { get; private set; }

        public int MaskRowsCount { get; private set; }

        public bool LoggedIn
        {
            get { return _loginId > 0; }
        }

        /// <summary>Logs in to the encoder's channel through the server (the encoder's SDK port).</summary>
        public void Login(int channel, int port)
        {
            Logout();
            _channel = channel;
            _virtualDevice = new VirtualDevice(new Uri("http://" + _camera.IP + ":" + port),
                _camera.Сервер.passThroughTheServerInteractionManager, _camera.ПорядковыйНомер);
            _virtualDevice.Start();
            var учётнаяЗапись = _camera.УчётнаяЗапись;
            _loginId = _sdk.Login(_virtualDevice.VirtualDeviceUrl.Host, _virtualDevice.VirtualDeviceUrl.Port,
                учётнаяЗапись.Имя, учётнаяЗапись.ПолучитьПароль());
            try
            {
                var grid = _sdk.GetConfig<SDK_MotionDetectFunction>(_loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_ABILITY_MOTION_FUNC, -1);
                if (grid.iGridColumn > 0 && grid.iGridRow > 0)
                {
                    MaskColsCount = grid.iGridColumn;
                    MaskRowsCount = grid.iGridRow;
                }
            }
            catch (RegistratorSDKException)
            {
                // An encoder that does not tell its grid uses the default one.
            }
        }

        public void Logout()
        {
            if (_loginId > 0)
                _sdk.Logout(_loginId);
            _loginId = 0;
            _virtualDevice?.Stop();
            _virtualDevice = null;
        }

        public void FillMotionConfig(int channel)
        {
            _channel = channel;
            MotionMask = _sdk.GetConfig<SDK_MOTIONCONFIG>(_loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_MOTION, channel);
        }

        /// <summary>The channel's mask, row by row: 1 where a block is watched.</summary>
        public int[] GetMotionMask()
        {
            var mask = new int[MaskColsCount * MaskRowsCount];
            var region = MotionMask.mRegion ?? new uint[0];
            for (int row = 0; row < MaskRowsCount && row < region.Length; row++)
                for (int col = 0; col < MaskColsCount; col++)
                    mask[row * MaskColsCount + col] = (int)((region[row] >> col) & 1);
            return mask;
        }

        /// <summary>Writes the detector's zones into the channel's motion mask.</summary>
        public void СохранитьЗоныДетектораРегистратораАйтек(Детектор детектор)
        {
            var область = детектор.дваДетектора.Тревога.Область;
            var config = MotionMask;
            var region = new uint[config.mRegion?.Length ?? 22];
            for (int row = 0; row < MaskRowsCount && row < region.Length; row++)
                for (int col = 0; col < MaskColsCount && col < 32; col++)
                {
                    int i = row * MaskColsCount + col;
                    if (область != null && i < область.Length && область[i] != 0)
                        region[row] |= 1u << col;
                }
            config.mRegion = region;
            SaveMotion(config);
        }

        /// <summary>Sensitivity level (1..6) and switching of the channel's motion detection.</summary>
        public void SetSensitivity(int camNo, int sensLevel, bool enabled)
        {
            var config = MotionMask;
            config.iLevel = sensLevel;
            config.bEnable = enabled;
            SaveMotion(config);
        }

        public void FillAlarmServerConfig()
        {
            AlarmServerConfig = _sdk.GetConfig<SDK_NetAlarmServerConfigAll>(_loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_ALARM_CENTER, -1);
        }

        /// <summary>
        /// The first alarm server of the device: on/off, its name, whether alarms go to it and
        /// (when given) its address.
        /// </summary>
        public void SetAlarmServerConfig(bool enabled, string serverName, bool alarm, string ip)
        {
            var all = AlarmServerConfig;
            var servers = all.vAlarmServerConfigAll ?? new SDK_NetAlarmCenterConfig[5];
            var server = servers[0];
            server.bEnable = enabled;
            server.bAlarm = alarm;
            var remote = server.Server;
            if (serverName != null)
                remote.ServerName = ВСимволы(serverName, 64);
            System.Net.IPAddress address;
            if (ip != null && System.Net.IPAddress.TryParse(ip, out address))
                remote.ip = new CONFIG_IPAddress { c = address.GetAddressBytes().Take(4).ToArray() };
            server.Server = remote;
            servers[0] = server;
            all.vAlarmServerConfigAll = servers;
            _sdk.SetConfig(_loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_ALARM_CENTER, -1, all);
            AlarmServerConfig = all;
        }

        /// <summary>
        /// Points the encoder's alarm server at the video server (its address) and switches its
        /// alarms on; the SDK has been initialized by the caller.
        /// </summary>
        public Task SetDefaultSettingsAsync(string serverIp)
        {
            return Task.Run(() =>
            {
                try
                {
                    Login(0, ПортSDKПоУмолчанию);
                    FillAlarmServerConfig();
                    SetAlarmServerConfig(true, serverIp, true, serverIp);
                }
                finally
                {
                    Logout();
                }
            });
        }

        private void SaveMotion(SDK_MOTIONCONFIG config)
        {
            _sdk.SetConfig(_loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_MOTION, _channel, config);
            MotionMask = config;
        }

        private static char[] ВСимволы(string text, int length)
        {
            var result = new char[length];
            var bytes = Encoding.ASCII.GetBytes(text);
            for (int i = 0; i < bytes.Length && i < length - 1; i++)
                result[i] = (char)bytes[i];
            return result;
        }
    }
}
