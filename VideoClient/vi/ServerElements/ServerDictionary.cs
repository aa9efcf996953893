/*
 * Central catalogue of the dotted property keys exchanged with the server, grouped by branch in
 * nested static classes, plus helpers that build and classify them. Keys containing "[{0}]",
 * "[{1}]" or "[{2}]" are composite-format templates meant to be filled through GetString, and keys
 * with "*" segments are wildcard patterns. GetCommand joins a key and a value into "key=value"
 * text, while the Is… predicates sort a key into a settings group by exact match or by prefix.
 * Several predicates call one another, so editing one key list can shift results elsewhere;
 * IsCameraSettings, for instance, depends on IsServicesSettings.
 */
namespace vi.ServerElements {
    using System.Collections.Generic;

    using Annotations;

    using NLog;

    /// <summary>
    /// Most keys are const and concatenated at compile time, so changing a Mask moves only the keys
    /// built from it, never the keys written out as full literals.
    /// </summary>
    public static class ServerDictionary {
        /// <summary>
        /// Top-level keys with no branch prefix; Time is matched by IsTimeServerSettings, and RKey
        /// and RVal by IsRegInformation.
        /// </summary>
        public const string Time = "time";
        public const string RKey = "rkey";
        public const string RVal = "rval";

        /// <summary>
        /// Возвращает форматированную строку, берущую данные из ServerProperty dictionary
        /// </summary>
        /// <param name="value">строка для форматирования</param>
        /// <param name="args">параметры для включения в строку</param>
        /// <returns>Скомпилированную строку</returns>
        [StringFormatMethod("value")]
        public static string GetString([NotNull] string value, [ItemNotNull] params object[] args) {
            // Formats with the current culture; for example GetString(Video.Input.Enabled, 3)
            // yields "video.input.[3].enabled". A template that refers to more placeholders than
            // args supplies throws FormatException.
            return string.Format(value, args);
        }

        /// <summary>
        /// The value is appended by string concatenation, so its ToString text is used and a null
        /// value becomes empty text: GetCommand("server.ip", 5) gives "server.ip=5".
        /// </summary>
        public static string GetCommand([NotNull] string command, [NotNull] object value) {
            return command + "=" + value;
        }

        /// <summary>
        /// Same "key=value" shape built from a pair; nothing is escaped, so an '=' inside the key
        /// or value stays as is.
        /// </summary>
        public static string GetCommand(KeyValuePair<string, string> pair) {
            return pair.Key + "=" + pair.Value;
        }

        /// <summary>
        /// Prefix test with no trailing dot, so any key whose text begins with "security" matches,
        /// such as "security.user.[1].login"; a null value throws on StartsWith.
        /// </summary>
        public static bool IsSecuritySettings([NotNull] string value) {
            return value.StartsWith(Security.Mask);
        }

        /// <summary>
        /// Exact, case-sensitive comparison against the two top-level keys; the static
        /// string.Equals returns false for null rather than throwing.
        /// </summary>
        public static bool IsRegInformation(string value) {
            return string.Equals(value, RKey) || string.Equals(value, RVal);            
        }

        /// <summary>
        /// Same prefix rule as IsSecuritySettings, applied to "recorder", so
        /// "recorder.storage.boot" matches.
        /// </summary>
        public static bool IsRecorderSettings([NotNull] string value) {
            return value.StartsWith(Recorder.Mask);
        }

        /// <summary>
        /// Exact match against three Server keys; null returns false.
        /// </summary>
        public static bool IsIdentitySettings(string value) {
            return string.Equals(value, Server.Id) ||
                   string.Equals(value, Server.Inn) ||
                   string.Equals(value, Server.CheckVer);
        }

        /// <summary>
        /// True for the top-level "time" key and eight server clock and offset keys; anything else,
        /// including longer keys that merely start with one of them, is false.
        /// </summary>
        public static bool IsTimeServerSettings([NotNull] string value) {
            return string.Equals(value, Time) ||
                   string.Equals(value, Server.Currenttz) ||
                   string.Equals(value, Server.TimeOffset) ||
                   string.Equals(value, Server.TimeOffset2) ||
                   string.Equals(value, Server.SaveTime) ||
                   string.Equals(value, Server.RtcDays) ||
                   string.Equals(value, Server.RtcPrevDay) ||
                   string.Equals(value, Server.RtcPrevStamp) ||
                   string.Equals(value, Server.SysPrevStamp);
        }

        /// <summary>
        /// Mixes server, audio and video keys. Video.Inputs ("video.inputs") and Audio.Inputs
        /// ("audio.inputs") begin with the camera prefixes, so listing them here is what makes
        /// IsCameraSettings reject them.
        /// </summary>
        public static bool IsServicesSettings(string value) {
            return string.Equals(value, Server.HddHotSwap) ||
                   string.Equals(value, Server.Version) ||
                   string.Equals(value, Server.Sticker) ||
                   string.Equals(value, Server.DHinvC) ||
                   string.Equals(value, Server.D7) ||
                   string.Equals(value, Server.IsDh) ||
                   string.Equals(value, Server.ComVisible) ||
                   string.Equals(value, Server.Service.Boot) ||
                   string.Equals(value, Server.Speed) ||
                   string.Equals(value, Audio.Devices) ||
                   string.Equals(value, Video.Devices) ||
                   string.Equals(value, Video.Device.IsCx) ||
                   string.Equals(value, Video.Device.IsHsi) ||
                   string.Equals(value, Video.Inputs) ||
                   string.Equals(value, Audio.Inputs);
        }

        /// <summary>
        /// Exact matches against Eth, Eth1 and the per-interface and uplink speed keys; Eth2 and
        /// Eth3 are not in this list.
        /// </summary>
        public static bool IsNetworkInfo(string value) {
            return string.Equals(value, Server.Eth) ||
                   string.Equals(value, Server.Eth1) ||
                   string.Equals(value, Server.Eth0speed) ||
                   string.Equals(value, Server.Eth0spid) ||
                   string.Equals(value, Server.Eth1speed) ||
                   string.Equals(value, Server.Eth1spid) ||
                   string.Equals(value, Server.Eth0inspeed) ||
                   string.Equals(value, Server.Eth1inspeed) ||
                   string.Equals(value, Server.Eth0outspeed) ||
                   string.Equals(value, Server.Eth1outspeed) ||
                   string.Equals(value, Server.UplinkSpeed);
        }

        /// <summary>
        /// Exact matches for the gateway, mask, address, port, broadcast and proxy keys; the
        /// constant spelled Geteway holds "server.gateway".
        /// </summary>
        public static bool IsNetworkSettings(string value) {
            return string.Equals(value, Server.Geteway) ||
                   string.Equals(value, Server.NetworkMask) ||
                   string.Equals(value, Server.NetworkMask2) ||
                   string.Equals(value, Server.Ip) ||
                   string.Equals(value, Server.Ip2) ||
                   string.Equals(value, Server.Port) ||
                   string.Equals(value, Server.Port2) ||
                   string.Equals(value, Server.Bcast) ||
                   string.Equals(value, Server.ProxyIp) ||
                   string.Equals(value, Server.ProxyUsername);
        }

        /// <summary>
        /// Audio.Inputs also appears in IsServicesSettings, so "audio.inputs" is true for both
        /// predicates.
        /// </summary>
        public static bool IsInputSettings(string value) {
            return string.Equals(value, Video.AnalogCamsCount) ||
                   string.Equals(value, Video.IpCamsCount) ||
                   string.Equals(value, Video.ArchOut) ||
                   string.Equals(value, Video.Out) ||
                   string.Equals(value, Audio.Inputs);
        }

        /// <summary>
        /// Example: "video.input.[2].brightness" is true, while "video.inputs" starts with
        /// "video.input" but is rejected through IsServicesSettings; a null value throws on
        /// StartsWith.
        /// </summary>
        public static bool IsCameraSettings([NotNull] string value) {
            return (value.StartsWith(Video.Input.InputMask) || value.StartsWith(Audio.Input.InputMask)) &&
                   !IsServicesSettings(value);
        }

        /// <summary>
        /// orderKey is formatted into both enabled templates; with 2 the only matches are
        /// "video.input.[2].enabled" and "audio.input.[2].enabled".
        /// </summary>
        public static bool IsCameraStateSettings([NotNull] string value, int orderKey) {
            var videoEnabled = GetString(Video.Input.Enabled, orderKey);
            var audioEnabled = GetString(Audio.Input.Enabled, orderKey);
            return string.Equals(value, videoEnabled) || string.Equals(value, audioEnabled);
        }

        /// <summary>
        /// Starts from IsCameraSettings and removes keys of input orderKey. AudioCodec and BFrames
        /// are tested with StartsWith, so indexed children such as "video.input.[2].BFrames.[1]"
        /// are removed too; the other checks are exact. With orderKey 2,
        /// "video.input.[2].brightness" is true and "video.input.[2].source" is false, while
        /// "video.input.[3].source" stays true because the exclusions are formatted for input 2
        /// only.
        /// </summary>
        public static bool CanSaveCameraSettings([NotNull] string value, int orderKey) {
            return IsCameraSettings(value) &&
                   !string.Equals(value, GetString(Audio.Input.Device, orderKey)) &&
                   !string.Equals(value, GetString(Video.Device.Enabled, orderKey)) &&
                   !value.StartsWith(GetString(Video.Input.AudioCodec, orderKey)) &&
                   !value.StartsWith(GetString(Video.Input.BFrames, orderKey)) &&
                   !string.Equals(value, GetString(Video.Input.Source, orderKey)) &&
                   !string.Equals(value, GetString(Video.Input.InputDevice, orderKey)) &&
                   !IsCameraStateSettings(value, orderKey);
        }

        /// <summary>
        /// Keys under the "server" branch; only the nested classes build their keys from Mask,
        /// while the flat keys are written out as "server..." literals.
        /// </summary>
        public static class Server {
            // branch
            public const string Mask = "server";
            /// <summary>
            /// Pattern with a single "*" segment after "server".
            /// </summary>
            public const string AllServerProperty = "server.*";

            public const string HddHotSwap = "server.HddHotSwap";
            public const string Caption = "server.caption";
            public const string CaptionText = "server.caption.text";
            public const string Version = "server.video.version";
            public const string Kis64 = "server.Kis64";
            public const string Sticker = "server.sticker";
            public const string Mdir = "server.mdr";
            public const string DHinvC = "server.DHinvC";
            public const string D7 = "server.d7";
            public const string Hybrid = "server.hybrid";
            public const string IsDh = "server.isDH";
            public const string ComVisible = "server.comVisible";
            public const string Scserv = "server.scserv";
            public const string AlarmSound = "server.alarmsound";

            /// <summary>
            /// BranchName and the field constants are bare names without the "server.snmp." prefix,
            /// unlike the full AllSnmpProperty pattern. The non-const members are static fields, so
            /// they can be reassigned at runtime and cannot be used in const expressions or switch
            /// cases.
            /// </summary>
            public static class Snmp {
                public const string BranchName = "snmp";

                // fiels
                public const string Enabled = "enabled";

                /// <summary>
                /// Full pattern "server.snmp.*", in contrast to the bare field names around it.
                /// </summary>
                public static string AllSnmpProperty = "server.snmp.*";
                public static string TrapIp = "trapip";
                public static string TrapPort = "trapport";
                public static string Exist = "exists";
            }

            /// <summary>
            /// Same layout as Snmp: a bare branch name, a full "server.ntp.*" pattern and bare,
            /// non-const field names.
            /// </summary>
            public static class Ntp {
                public const string BranchName = "ntp";

                public static string AllNtpProperty = "server.ntp.*";
                public static string NtpServerIp = "ntpserverip";
                public static string NtpTzOffset = "ntptzoffset";
            }

            public const string LongTermHDNum = "server.longTermHDNum";
            public const string LongTermHDNumNaked = "longTermHDNum";
            public const string LongTermCamMask = "server.longTermCamMask.[0]";
            public const string LongTermCamMaskNaked = "longTermCamMask.[0]";
            /// <summary>
            /// The Naked forms drop the "server." prefix; formatting LongTermCamMaskPattern with 0
            /// gives "longTermCamMask.[0]", the same text as LongTermCamMaskNaked.
            /// </summary>
            public const string LongTermCamMaskPattern = "longTermCamMask.[{0}]";

            /// <summary>
            /// Branch-wide access keys such as "server.access.read", with no camera index.
            /// </summary>
            public static class Access {
                public const string AccessMask = Mask + ".access";
                public const string AllAccessProperty = AccessMask + ".*";

                public const string Read = AccessMask + ".read";
                public const string Write = AccessMask + ".write";
                public const string Play = AccessMask + ".play";
                public const string Ptz = AccessMask + ".ptz";
            }

            /// <summary>
            /// BaudRate is "server.ptz.baudrate"; the nested Control class extends the same prefix.
            /// </summary>
            public static class ServerPtz {
                public const string ServerPtzMask = Mask + ".ptz";
                public const string AllPtzProperty = ServerPtzMask + ".*";
                public const string BaudRate = ServerPtzMask + ".baudrate";

                /// <summary>
                /// Example: CamHost is "server.ptz.control.camhost"; no placeholders, so these keys
                /// are used as is.
                /// </summary>
                public static class Control {
                    public const string ControlMask = ServerPtzMask + ".control";

                    public const string CamHost = ControlMask + ".camhost";
                    public const string Points = ControlMask + ".points";
                }
            }

            /// <summary>
            /// Boot ("server.service.boot") is one of the keys IsServicesSettings accepts.
            /// </summary>
            public static class Service {
                public const string ServiceMask = Mask + ".service";
                public const string AllServiceProerty = ServiceMask + ".*";

                public const string Boot = ServiceMask + ".boot";
            }

            public const string Speed = "server.speed";

            /// <summary>
            /// {0} is the time zone index: GetString(Start, 1) gives "server.timezone.[1].start".
            /// AllTimeZoneProperty, "server.timezone.*.*", puts a wildcard at both the index and
            /// the field.
            /// </summary>
            public static class TimeZone {
                public const string TimeZoneMask = Mask + ".timezone";
                public const string TimeZoneMaskFull = TimeZoneMask + ".[{0}]";
                public const string AllTimeZoneProperty = TimeZoneMask + ".*.*";

                public const string Start = TimeZoneMaskFull + ".start";
                public const string State = TimeZoneMaskFull + ".state";
            }

            /// <summary>
            /// Clock bookkeeping keys; each one is accepted by IsTimeServerSettings.
            /// </summary>
            public const string SaveTime = "server.savetime";
            public const string RtcPrevDay = "server.rtcprevday";
            public const string RtcDays = "server.rtcdays";
            public const string RtcPrevStamp = "server.rtcprevstamp";
            public const string SysPrevStamp = "server.sysprevstamp";

            /// <summary>
            /// Network configuration keys accepted by IsNetworkSettings; changing a value here
            /// changes which incoming keys that predicate accepts.
            /// </summary>
            public const string Geteway = "server.gateway";
            public const string NetworkMask = "server.mask";
            public const string NetworkMask2 = "server.mask2";

            /// <summary>
            /// Eth and Eth1 count as network info; Eth2 and Eth3 are matched by none of the
            /// predicates in this class.
            /// </summary>
            public const string Eth = "server.eth";
            public const string Eth1 = "server.eth1";
            public const string Eth2 = "server.eth2";
            public const string Eth3 = "server.eth3";

            public const string Ip = "server.ip";
            public const string Ip2 = "server.ip2";

            public const string Port = "server.port";
            public const string Port2 = "server.port2";

            public const string Bcast = "server.bcast";

            /// <summary>
            /// Per-interface speed keys, all accepted by IsNetworkInfo.
            /// </summary>
            public const string Eth0speed = "server.eth0speed";
            public const string Eth0spid = "server.eth0spid";
            public const string Eth1speed = "server.eth1speed";
            public const string Eth1spid = "server.eth1spid";
            public const string Eth0inspeed = "server.eth0inspeed";
            public const string Eth1inspeed = "server.eth1inspeed";
            public const string Eth0outspeed = "server.eth0outspeed";
            public const string Eth1outspeed = "server.eth1outspeed";

            /// <summary>
            /// Both proxy keys are accepted by IsNetworkSettings.
            /// </summary>
            public const string ProxyIp = "server.proxy_ip";
            public const string ProxyUsername = "server.proxy_username";

            /// <summary>
            /// Keys such as "server.uplink.ip"; none of them is matched by a predicate here,
            /// whereas UplinkSpeed, declared outside this class, counts as network info.
            /// </summary>
            public static class Uplink {
                public const string UplinkMask = Mask + ".uplink";
                public const string AllUplinkProperties = UplinkMask + ".*";

                public const string Synct = UplinkMask + ".synct";
                public const string UplinkIp = UplinkMask + ".ip";
                public const string UplinkPort = UplinkMask + ".port";
                public const string UplinkPassword = UplinkMask + ".password";
            }

            /// <summary>
            /// Flat key "server.uplinkspeed", separate from the "server.uplink." prefix used by the
            /// Uplink class.
            /// </summary>
            public const string UplinkSpeed = "server.uplinkspeed";

            /// <summary>
            /// Time zone and offset keys accepted by IsTimeServerSettings.
            /// </summary>
            public const string Currenttz = "server.currenttz";
            public const string TimeOffset = "server.timeoffset";
            public const string TimeOffset2 = "server.timeoffset2";

            /// <summary>
            /// Identity keys accepted by IsIdentitySettings.
            /// </summary>
            public const string Id = "server.id";
            public const string Inn = "server.inn";
            public const string CheckVer = "server.checkver";
        }

        /// <summary>
        /// Keys under "video"; almost every member is built from Mask or InputMask, so renaming
        /// Mask moves them all, except MotionQuality, which is written out as a literal.
        /// </summary>
        public static class Video {
            public const string Mask = "video";
            public const string AllVideoProperty = "video.*";

            public const string Mode = Mask + ".mode";
            public const string AllModeProperty = Mode + ".*";

            /// <summary>
            /// "video.totalChannels" and "video.ipcams", both accepted by IsInputSettings.
            /// </summary>
            public const string AnalogCamsCount = Mask + ".totalChannels";
            public const string IpCamsCount = Mask + ".ipcams";

            public const string Devices = Mask + ".devices";
            public const string ArchOut = Mask + ".archout";
            public const string Out = Mask + ".out";
            public const string Inputs = Mask + ".inputs";

            /// <summary>
            /// {0} is the input index, e.g. GetString(Brightness, 0) gives
            /// "video.input.[0].brightness". AllInputProperty through AllInputProperty3 put "*"
            /// where the index would be and reach two to five segments deep; AllInputProperty4 and
            /// 5 keep a {0} index and must be formatted first.
            /// </summary>
            public static class Input {
                public const string InputMask = Mask + ".input";
                public const string InputMaskFull = InputMask + ".[{0}]";

                public const string AllInputProperty = InputMask + ".*.*";
                public const string AllInputProperty1 = InputMask + ".*.*.*";
                public const string AllInputProperty2 = InputMask + ".*.*.*.*";
                public const string AllInputProperty3 = InputMask + ".*.*.*.*.*";
                public const string AllInputProperty4 = InputMask + ".[{0}].*";
                public const string AllInputProperty5 = InputMask + ".[{0}].*.*";

                /// <summary>
                /// Per-input access keys; GetString(Read, 1) gives "video.input.[1].access.read".
                /// </summary>
                public static class Access {
                    public const string AccessMask = Input.InputMaskFull + ".access";

                    public const string Read = Input.InputMaskFull + ".access.read";
                    public const string Write = Input.InputMaskFull + ".access.write";
                    public const string Play = Input.InputMaskFull + ".access.play";
                    public const string Ptz = Input.InputMaskFull + ".access.ptz";
                }

                /// <summary>
                /// Two placeholders: {0} is the input and {1} the detector, while ZdiffFull and
                /// RowFull add {2}. Example: GetString(ZdiffFull, 1, 0, 5) gives
                /// "video.input.[1].detector.[0].zdiff.[5]".
                /// </summary>
                public static class Detector {
                    public const string DetectorMask = Input.InputMaskFull + ".detector";
                    public const string DetectorMaskFull = DetectorMask + ".[{1}]";

                    public const string Grade = DetectorMaskFull + ".grade";
                    public const string Zdiff = DetectorMaskFull + ".zdiff";
                    public const string ZdiffFull = Zdiff + ".[{2}]";
                    public const string FastFps = DetectorMaskFull + ".fastfps";
                    public const string SlowFps = DetectorMaskFull + ".slowfps";
                    public const string Row = DetectorMaskFull + ".row";
                    public const string RowFull = Row + ".[{2}]";
                    public const string Diff = DetectorMaskFull + ".diff";
                }

                /// <summary>
                /// Title uses GpioMaskFull and needs {1}, while the pin counts hang off GpioMask
                /// and need only {0}.
                /// </summary>
                public static class Gpio {
                    public const string GpioMask = Input.InputMaskFull + ".gpio";
                    public const string GpioMaskFull = GpioMask + ".[{1}]";

                    public const string Title = GpioMaskFull + ".title";
                    public const string NumPins = GpioMask + ".numpins";
                    public const string NumInPins = GpioMask + ".numinpins";
                    public const string NumOutPins = GpioMask + ".numoutpins";

                    /// <summary>
                    /// {1} is the pin index: GetString(InPinsCaption, 0, 3) gives
                    /// "video.input.[0].gpio.inpins.[3].caption"; OutPins follows the same shape.
                    /// </summary>
                    public static class InPins {
                        public const string InPinsMask = Gpio.GpioMask + ".inpins";
                        public const string InPinsMaskFull = InPinsMask + ".[{1}]";
                        public const string InPinsCaption = InPinsMaskFull + ".caption";
                    }

                    public static class OutPins {
                        public const string OutPinsMask = Gpio.GpioMask + ".outpins";
                        public const string OutPinsMaskFull = OutPinsMask + ".[{1}]";
                        public const string OutPinsCaption = OutPinsMaskFull + ".caption";
                    }
                }

                /// <summary>
                /// Same shape as Detector's zdiff keys, under "preddetector".
                /// </summary>
                public static class PredDetector {
                    public const string PredDetectorMask = Input.InputMaskFull + ".preddetector";
                    public const string PredDetectorMaskFull = PredDetectorMask + ".[{1}]";

                    public const string Zdiff = PredDetectorMaskFull + ".zdiff";
                    public const string ZdiffFull = Zdiff + ".[{2}]";
                }

                /// <summary>
                /// Comparisons in this class are case-sensitive, so "AudioCodec" must keep its
                /// capitals; CanSaveCameraSettings excludes this key and its ".[{1}]" children by
                /// prefix.
                /// </summary>
                public const string AudioCodec = InputMask + ".[{0}].AudioCodec";
                public const string AudioCodecFull = AudioCodec + ".[{1}]";
                
                /// <summary>
                /// A mutable static field rather than const, unlike most of its neighbours; its
                /// text is "video.input.[{0}].connect".
                /// </summary>
                public static string Connect = Input.InputMask + ".[{0}].connect";

                public const string CellNo = Input.InputMask + ".[{0}].cellno";
                public const string ArchCellNo = Input.InputMask + ".[{0}].archcellno";
                public const string UserName = Input.InputMask + ".[{0}].username"; 
                public const string CamPassword = InputMask + ".[{0}].cam_password"; 
                public const string AxisPtzUsername = Input.InputMask + ".[{0}].axis_ptz_username";
                public const string AxisPtzCamPsw = InputMask + ".[{0}].axis_ptz_cam_psw";

                /// <summary>
                /// Excluded by prefix in CanSaveCameraSettings, together with its BFramesFull
                /// children.
                /// </summary>
                public const string BFrames = Input.InputMask + ".[{0}].BFrames";
                public const string BFramesFull = BFrames + ".[{1}]";
                public const string Brightness = Input.InputMask + ".[{0}].brightness";
                public const string Contract = Input.InputMask + ".[{0}].contrast";
                public const string Caption = Input.InputMask + ".[{0}].caption";
                public const string CaptionText = Input.InputMask + ".[{0}].caption.text";
                public const string CamModel = Input.InputMask + ".[{0}].cammodel";
                public const string MediaType = Input.InputMask + ".[{0}].mediatype";
                public const string Deinterlace = Input.InputMask + ".[{0}].deinterlace";
                /// <summary>
                /// Enabled is matched by IsCameraStateSettings, and Source is excluded exactly by
                /// CanSaveCameraSettings.
                /// </summary>
                public const string Enabled = Input.InputMask + ".[{0}].enabled";
                public const string Source = Input.InputMask + ".[{0}].source";
                public const string Saturation = Input.InputMask + ".[{0}].saturation";
                public const string Port = Input.InputMask + ".[{0}].port";
                public const string Port2 = Input.InputMask + ".[{0}].port2";
                public const string PrivMaskH = InputMask + ".[{0}].privmaskH";
                public const string PrivmaskY = InputMask + ".[{0}].privmaskY";
                public const string PrivmaskX = InputMask + ".[{0}].privmaskX";
                public const string PrivmaskW = InputMask + ".[{0}].privmaskW";
                public const string MotionSkip = Input.InputMask + ".[{0}].motionskip";
                public const string MotionSkipFull = MotionSkip + ".[{1}]";
                public const string QualityMask = InputMask + ".[{0}].quality";
                public const string QualityMaskFull = QualityMask + ".[{1}]";
                public const string InputMode = Input.InputMask + ".[{0}].mode";
                /// <summary>
                /// Each Full variant appends ".[{1}]" to its base, adding a second index:
                /// GetString(ModeFull, 2, 1) gives "video.input.[2].mode.[1]".
                /// </summary>
                public const string ModeFull = InputMode + ".[{1}]";
                public const string PredDetSkip = InputMask + ".[{0}].preddetskip";
                public const string PredDetSkipFull = PredDetSkip + ".[{1}]";
                public const string MotionMode = InputMask + ".[{0}].motionmode";
                public const string MotionModeFull = MotionMode + ".[{1}]";
                /// <summary>
                /// Written out in full instead of being built from InputMask, so it keeps
                /// "video.input" even if InputMask changes.
                /// </summary>
                public const string MotionQuality = "video.input.[{0}].motionquality";
                public const string MotionQualityFull = MotionQuality + ".[{1}]";
                public const string DetSkip = Input.InputMask + ".[{0}].detskip";
                public const string DetSkipFull = DetSkip + ".[{1}]";
                public const string AlarmMode = InputMask + ".[{0}].alarmmode";
                public const string AlarmModeFull = AlarmMode + ".[{1}]";
                public const string AlarmDelay = Input.InputMask + ".[{0}].alarmdelay";
                public const string AlarmDelayFull = AlarmDelay + ".[{1}]";
                public const string AlarmQuality = InputMask + ".[{0}].alarmquality";
                public const string AlarmQualityFull = AlarmQuality + ".[{1}]";
                public const string PrevRecTime = InputMask + ".[{0}].prevrectime";
                public const string PrevRecTimeFull = PrevRecTime + ".[{1}]";
                public const string VaRec = InputMask + ".[{0}].va_rec";
                public const string VaRecFull = VaRec + ".[{1}]";
                public const string VaRecTimeshift = InputMask + ".[{0}].va_rec_timeshift";
                public const string IFrameInterval = Input.InputMask + ".[{0}].IFrameInterval";
                public const string IFrameIntervalFull = IFrameInterval + ".[{1}]";
                /// <summary>
                /// "video.input.[{0}].device", excluded exactly by CanSaveCameraSettings.
                /// </summary>
                public const string InputDevice = Input.InputMask + ".[{0}].device";
                public const string Ip = Input.InputMask + ".[{0}].ip"; 
                public const string Timeout = Input.InputMask + ".[{0}].timeout";
                public const string Url = Input.InputMask + ".[{0}].url"; 
                public const string Url2 = Input.InputMask + ".[{0}].url2"; 
                public const string UseProxy = Input.InputMask + ".[{0}].use_proxy";

                /// <summary>
                /// Built from Mask + ".input", the same text InputMask holds, and declared as a
                /// mutable static field rather than const.
                /// </summary>
                public static string NoSignal = Mask + ".input.[{0}].nosignal";

                /// <summary>
                /// ONVIF keys use mixed casing ("OnvifPTZZoomVelocity" next to
                /// "onvifContZoomVelSpace"), and every character must match exactly.
                /// </summary>
                public const string OnvifImagingMoveOptionsContSpeed = Input.InputMask + ".[{0}].onvifImagingMoveOptionsContSpeed";
                public const string OnvifContZoomVelSpace = Input.InputMask + ".[{0}].onvifContZoomVelSpace";
                public const string OnvifContPanTiltVelSpace = Input.InputMask + ".[{0}].onvifContPanTiltVelSpace";
                public const string OnvifPTZZoomVelocity = Input.InputMask + ".[{0}].OnvifPTZZoomVelocity";
                public const string PortOnvif = Input.InputMask + ".[{0}].portOnvif";
                public const string OnvifProfileToken = Input.InputMask + ".[{0}].onvifProfileToken";
                public const string OnvifPtzxAddr = Input.InputMask + ".[{0}].onvifPtzxAddr";
                public const string OnvifVideoSourceToken = Input.InputMask + ".[{0}].onvifVideoSourceToken";
                public const string OnvifImagingxAddr = Input.InputMask + ".[{0}].onvifImagingxAddr";
                public const string OnvifPTZPanVelocity = Input.InputMask + ".[{0}].OnvifPTZPanVelocity";

                /// <summary>
                /// Protocol is "video.input.[{0}].protocol", outside the ".ptz" segment its
                /// siblings sit under.
                /// </summary>
                public static class PtzInput {
                    public const string PtzInptuMask = InputMask + ".[{0}].ptz";
                    public const string Protocol = InputMask + ".[{0}].protocol";
                    public const string PtzAccess = PtzInptuMask + ".access";
                    public const string IpPtz = PtzInptuMask + ".ipptz";
                    public const string Address = PtzInptuMask + ".address";

                    /// <summary>
                    /// Example: GetString(CamNo, 4) gives "video.input.[4].ptz.control.camno".
                    /// </summary>
                    public static class Control {
                        public const string ControlMask = PtzInptuMask + ".control";

                        public const string Calibration1 = Control.ControlMask + ".calibration1";
                        public const string MaxZoom = Control.ControlMask + ".maxzoom";
                        public const string InterpolationVert = Control.ControlMask + ".interpolation_vert";
                        public const string InterpolationHoriz = Control.ControlMask + ".interpolation_horiz";
                        public const string CamHost = Control.ControlMask + ".camhost";
                        public const string CamNo = Control.ControlMask + ".camno";
                        public const string Points = Control.ControlMask + ".points";
                    }
                }
            }

            /// <summary>
            /// {0} is the device index; GetString(Enabled, 0) gives "video.device.[0].enabled".
            /// </summary>
            public static class Device {
                public const string DeviceMask = Mask + ".device";
                public const string DeviceMaskFull = DeviceMask + ".[{0}]";
                public const string AllDeviceProperty = DeviceMask + ".*.*";
                public const string AllDeviceProperty1 = DeviceMask + ".*.*.*";

                public const string Enabled = Device.DeviceMaskFull + ".enabled";
                public const string IsHsi = Device.DeviceMaskFull + ".isHSI";
                public const string IsCx = Device.DeviceMaskFull + ".isCX";
            }
        }

        /// <summary>
        /// The branch text is "anal"; the patterns reach two or three segments below it.
        /// </summary>
        public static class Analytics {
            public const string Mask = "anal";
            public const string AllAnalyticsProperty = Mask + ".*.*";
            public const string AllAnalyticsProperty2 = Mask + ".*.*.*";

            /// <summary>
            /// Inside this class Mask means Channel.Mask, which hides Analytics.Mask and already
            /// holds the {0} channel index. Example: GetString(Enabled, 2) gives
            /// "anal.[2].enabled", and Direction gives "anal.[2].counter.direction".
            /// </summary>
            public static class Channel {
                public const string Mask = "anal.[{0}]";
                public const string Enabled = Analytics.Channel.Mask + ".enabled";
                public const string Source = Analytics.Channel.Mask + ".source";
                public const string Stream = Analytics.Channel.Mask + ".stream";
                public const string Algorithm = Analytics.Channel.Mask + ".face_algo";
                public const string Direction = Analytics.Channel.Mask + ".counter.direction";
                public const string MinFaceSize = Analytics.Channel.Mask + ".face_minsize";
                public const string MaxFaceSize = Analytics.Channel.Mask + ".face_maxsize";
                public const string ResetCounterFlag = Analytics.Channel.Mask + ".counter.reset";
            }
        }

        /// <summary>
        /// Inputs ("audio.inputs") is accepted by both IsInputSettings and IsServicesSettings.
        /// </summary>
        public static class Audio {
            public const string Mask = "audio";
            public const string AllAudioProperty = Mask + ".*";
            public const string AllAudioProperty1 = Mask + ".*.*";
            public const string AllAudioProperty2 = Mask + ".*.*.*";
            public const string AllAudioProperty3 = Mask + ".*.*.*.*"; 

            public const string Devices = Mask + ".devices";
            public const string Inputs = Mask + ".inputs";

            /// <summary>
            /// Unlike Video.Input, both AllInputProperty patterns here include the {0} index and
            /// must be formatted before use, e.g. "audio.input.[1].*"; RecordedFull adds a {1}
            /// index.
            /// </summary>
            public static class Input {
                public const string InputMask = Audio.Mask + ".input";
                public const string InputMaskFull = InputMask + ".[{0}]";
                public const string AllInputProperty = InputMaskFull + ".*";
                public const string AllInputProperty1 = InputMaskFull + ".*.*";                

                /// <summary>
                /// "audio.input.[{0}].device", excluded exactly by CanSaveCameraSettings.
                /// </summary>
                public const string Device = InputMaskFull + ".device";
                public const string Caption = InputMaskFull + ".caption";
                public const string CaptionText = Caption + ".text";
                /// <summary>
                /// Matched by IsCameraStateSettings along with the video enabled key.
                /// </summary>
                public const string Enabled = InputMaskFull + ".enabled";
                public const string Recorded = InputMaskFull + ".recorded";
                public const string RecordedFull = Recorded + ".[{1}]";

                /// <summary>
                /// Read, write and play only; no ptz key is defined for audio inputs.
                /// </summary>
                public static class Access {
                    public const string AccessMask = InputMaskFull + ".access";

                    public const string Read = InputMaskFull + ".access.read";
                    public const string Write = InputMaskFull + ".access.write";
                    public const string Play = InputMaskFull + ".access.play";                    
                }
            }
        }

        /// <summary>
        /// Patterns one to four segments below "hw".
        /// </summary>
        public static class Hw {
            public const string Mask = "hw";
            public const string AllHwProperties = Mask + ".*";
            public const string AllHwProperties1 = Mask + ".*.*";
            public const string AllHwProperties2 = Mask + ".*.*.*";
            public const string AllHwProperties3 = Mask + ".*.*.*.*";

            /// <summary>
            /// {0} is the port entry index: GetString(Type, 0) gives "hw.com1.[0].type".
            /// </summary>
            public static class Com1 {
                public const string Com1Mask = Hw.Mask + ".com1";
                public const string Com1MaskFull = Com1Mask + ".[{0}]";
                public const string AllCom1Property = Com1Mask + ".*.*";
                public const string AllCom1Property1 = Com1Mask + ".*.*.*";
                public const string AllCom1Property2 = Com1Mask + ".*.*.*.*";

                public const string Enabled = Hw.Com1.Com1MaskFull + ".enabled";
                public const string Type = Hw.Com1.Com1MaskFull + ".type";
            }

            /// <summary>
            /// ContactsMask is "hw.contacts"; Enabled, NumPins and Inversion hang directly off it
            /// without an index.
            /// </summary>
            public static class Contacts {
                public const string ContactsMask = Mask + ".contacts";
                public const string AllCaptions = ContactsMask + ".*.caption";
                public const string AllMsgOff = ContactsMask + ".*.msg_off";
                public const string AllMsgOn = ContactsMask + ".*.msg_on";

                /// <summary>
                /// Contacts declares no Mask of its own, so Mask here resolves to Hw.Mask and the
                /// text is "hw.[{0}]"; Caption therefore formats to "hw.[0].caption", with no
                /// contacts segment.
                /// </summary>
                public const string ContractsMaskFull = Mask + ".[{0}]";
                /// <summary>
                /// MsgOff and MsgOn below hold the same text as AllMsgOff and AllMsgOn, a "*"
                /// pattern rather than an indexed template.
                /// </summary>
                public const string Enabled = ContactsMask + ".enabled";
                public const string NumPins = ContactsMask + ".numPins";
                public const string Inversion = ContactsMask + ".inversion";
                public const string Caption = ContractsMaskFull + ".caption";
                public const string MsgOff = ContactsMask + ".*.msg_off";
                public const string MsgOn = ContactsMask + ".*.msg_on";

                /// <summary>
                /// Keys under "hw.contacts.access"; the caption and message patterns use "*" in
                /// place of an index.
                /// </summary>
                public static class Access {
                    public const string AccessMask = Contacts.ContactsMask + ".access";
                    public const string AllAccessProperty = AccessMask + ".*";
                    public const string AccessCaption = AccessMask + ".*.caption";
                    public const string AccessMsgOff = AccessMask + ".*.msg_off";
                    public const string AccessMsgOn = AccessMask + ".*.msg_on";

                    public const string Read = AccessMask + ".read";
                }
            }

            /// <summary>
            /// "hw.access.read", "hw.access.play" and "hw.access.ptz"; no write key exists here.
            /// </summary>
            public static class HwAccess {
                public const string AccessMask = Mask + ".access";

                public const string Read = AccessMask + ".read";
                public const string Play = AccessMask + ".play";
                public const string Ptz = AccessMask + ".ptz";
            }
        }

        /// <summary>
        /// The whole branch is matched by the "recorder" prefix in IsRecorderSettings.
        /// </summary>
        public static class Recorder {
            public const string Mask = "recorder";

            /// <summary>
            /// Example: Boot is "recorder.storage.boot"; the patterns go one to three segments
            /// below the storage prefix.
            /// </summary>
            public static class Storage {
                public const string StorageMask = Recorder.Mask + ".storage";
                public const string AllStorageProperty = StorageMask + ".*";
                public const string AllStorageProperty1 = StorageMask + ".*.*";
                public const string AllStorageProperty2 = StorageMask + ".*.*.*";

                public const string Boot = StorageMask + ".boot";
                public const string Speed = StorageMask + ".speed";
                public const string Smart = StorageMask + ".smart";
                public const string Enabled = StorageMask + ".enabled";
                public const string TotalMem = StorageMask + ".total_mem";
            }
        }

        /// <summary>
        /// Every key here starts with "security", so IsSecuritySettings accepts the whole branch.
        /// </summary>
        public static class Security {
            public const string Mask = "security";
            public const string AllSecurityProperty = Mask + ".*.*.*";

            public const string Users = Mask + ".users";
            public const string MaxUserId = Mask + ".maxuserid";

            /// <summary>
            /// {0} is the user index: GetString(Login, 4) gives "security.user.[4].login".
            /// </summary>
            public static class User {
                public const string UserMask = Security.Mask + ".user";
                public const string UserFullMask = UserMask + ".[{0}]";

                public const string Id = UserFullMask + ".id";
                public const string Login = UserFullMask + ".login";
                public const string AccessLevel = UserFullMask + ".accesslevel";
                public const string Enabled = UserFullMask + ".enabled";

                /// <summary>
                /// AllDenyProperty puts "*" where the user index goes, while DenyMask still needs
                /// {0}.
                /// </summary>
                public static class Deny {
                    public const string DenyMask = User.UserFullMask + ".deny";
                    public const string AllDenyProperty = User.UserMask + ".*.deny.*.*";

                    /// <summary>
                    /// Plain keys take only the {0} user index; the Indexed ones add a {1} camera
                    /// index: GetString(ReadIndexed, 4, 2) gives
                    /// "security.user.[4].deny.camera.[2].read".
                    /// </summary>
                    public static class Camera {
                        public const string CameraMask = Deny.DenyMask + ".camera";

                        public const string Read = Camera.CameraMask + ".read";
                        public const string ReadIndexed = Camera.CameraMask + ".[{1}].read";
                        public const string Write = Camera.CameraMask + ".write";
                        public const string WriteIndexed = Camera.CameraMask + ".[{1}].write";
                        public const string Play = Camera.CameraMask + ".play";
                        public const string PlayIndexed = Camera.CameraMask + ".[{1}].play";
                        public const string Ptz = Camera.CameraMask + ".ptz";
                        public const string PtzIndexed = Camera.CameraMask + ".[{1}].ptz";
                    }

                    public static class Misc {
                        public const string MiscMask = Deny.DenyMask + ".misc";

                        public const string Read = Misc.MiscMask + ".read";
                        public const string Write = Misc.MiscMask + ".write";
                        public const string Play = Misc.MiscMask + ".play";
                        public const string Ptz = Misc.MiscMask + ".ptz";
                    }

                    /// <summary>
                    /// "security.user.[{0}].deny.net.adapters", formatted with the user index.
                    /// </summary>
                    public static class Net {
                        public const string NetAdaptersDenyProperty = Deny.DenyMask + ".net.adapters";
                    }

                    /// <summary>
                    /// Same shape as Camera under ".sound", with {1} as the sound input index in
                    /// the Indexed keys.
                    /// </summary>
                    public static class Sound {
                        public const string SoundMask = Deny.DenyMask + ".sound";
                        public const string Read = Sound.SoundMask + ".read";
                        public const string ReadIndexed = Sound.SoundMask + ".[{1}].read";
                        public const string Write = Sound.SoundMask + ".write";
                        public const string WriteIndexed = Sound.SoundMask + ".[{1}].write";
                        public const string Play = Sound.SoundMask + ".play";
                        public const string PlayIndexed = Sound.SoundMask + ".[{1}].play";
                        public const string Ptz = Sound.SoundMask + ".ptz";
                        public const string PtzIndexed = Sound.SoundMask + ".[{1}].ptz";
                    }
                }
            }
        }

        /// <summary>
        /// Patterns one to three segments below "userdata"; none of the predicates in this class
        /// recognise this branch.
        /// </summary>
        public static class UserData {
            public const string UserDataBranchName = "userdata";
            public const string All = UserDataBranchName + ".*";
            public const string All2 = UserDataBranchName + ".*.*";
            public const string All3 = UserDataBranchName + ".*.*.*";
        }
    }
}
