/*
 * Serves PTZ control requests from an IPTZCommandDispatcher caller. It resolves a camera host and
 * index to a ВидеоКлиент.Imp.Видеовход through the main form's server dispatcher, calls the
 * matching command_* method on it, and returns an ErrorCodes value instead of throwing. Raw
 * command packets go straight to a Сервер, after checking that its version supports PTZ3. Replies
 * flow the other way: the constructor hooks server connect and disconnect events on главнаяФорма,
 * so each connected server's ПолучилиPTZ3Ответ is forwarded as the COM-visible PTZAnswerRecieved
 * event.
 */
using System;
using NLog;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Domination.PTZ;
using Clients;
using Domination.Net;

namespace Domination {
    /// <summary>
    /// ComSourceInterfaces exposes this class's events to COM clients as the
    /// IPTZCommandDispatcherEvents connection point. Events are matched to interface methods by
    /// name, so PTZAnswerRecieved must keep that name and signature.
    /// </summary>
    [ComSourceInterfaces(typeof(IPTZCommandDispatcherEvents))]
    public class PTZCommandDispatcher : IPTZCommandDispatcher {

        protected static readonly Logger nlog = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The byte array is marshaled as a SAFEARRAY, which carries its length; the arguments are
        /// those of IPTZCommandDispatcherEvents.PTZAnswerRecieved.
        /// </summary>
        public delegate void PTZAnswerRecievedHandler(HOST camHost, Int32 camIndex, [MarshalAs(UnmanagedType.SafeArray)] byte[] data);

        /// <summary>
        /// Raised directly from сервер_ПолучилиPTZ3Ответ, without marshalling to another thread; it
        /// is null while no client has subscribed.
        /// </summary>
        public event PTZAnswerRecievedHandler PTZAnswerRecieved;

        /// <summary>
        /// Conditional removes every call to this method at compile time, argument evaluation
        /// included, unless the AX_PTZ symbol is defined.
        /// </summary>
        [Conditional("AX_PTZ")]
        private void logDebug(String msg) {
            nlog.Debug(msg);
        }

        /// <summary>
        /// Subscribing here means each server that connects afterwards gets its PTZ3 answer handler
        /// attached, and detached again when it disconnects.
        /// </summary>
        public PTZCommandDispatcher(ВидеоКлиент.главнаяФорма главнаяФорма) {
            this.главнаяФорма = главнаяФорма;
            главнаяФорма.OnСерверПодключён   +=new ВидеоКлиент.Imp.СерверHandler(главнаяФорма_OnСерверПодключён);
            главнаяФорма.OnСерверОтключён    +=new ВидеоКлиент.Imp.СерверHandler(главнаяФорма_OnСерверОтключён);

        }

        ВидеоКлиент.главнаяФорма главнаяФорма;

        /// <summary>
        /// Read through главнаяФорма on every access rather than cached, so lookups use whatever
        /// dispatcher the form currently holds.
        /// </summary>
        private ВидеоКлиент.Imp.ДиспетчерСерверов диспетчерСерверов {
            get {
                return главнаяФорма.ДиспетчерСерверов;
            }
        }

        private void главнаяФорма_OnСерверПодключён(ВидеоКлиент.Imp.Сервер сервер) {
            сервер.ПолучилиPTZ3Ответ += new RecievePTZ3AnswerHandler(сервер_ПолучилиPTZ3Ответ);
        }

        /// <summary>
        /// Removing a freshly created delegate works because delegates compare equal by target and
        /// method, so this detaches the handler added on connect.
        /// </summary>
        private void главнаяФорма_OnСерверОтключён(ВидеоКлиент.Imp.Сервер сервер) {
            сервер.ПолучилиPTZ3Ответ -= new RecievePTZ3AnswerHandler(сервер_ПолучилиPTZ3Ответ);
        }

        #region IPTZCommandDispatcher Members

        /// <summary>
        /// A camera that exists but has no PTZ, or has protocol type None, still returns Success
        /// with protocolName left empty; only a failed camera lookup returns an error.
        /// </summary>
        ErrorCodes IPTZCommandDispatcher.GetProtocolName(HOST camHost, int camIndex, out string protocolName) {
            protocolName = string.Empty;
            ВидеоКлиент.Imp.Видеовход вход;
            var error = MiscUtils.найтиКамеру(диспетчерСерверов, camHost, camIndex, out вход);
            if (error != ErrorCodes.Success) {
                return error;
            }
            var ptz = вход.PTZ;
            if (ptz == null || ptz.Type == global::PTZ.ProtocolType.None) {
                return ErrorCodes.Success;
            }
            protocolName = ptz.Type.ToString();
            return ErrorCodes.Success;
        }

        /// <summary>
        /// Each camera command here follows the same order. It looks up the input and returns that
        /// error code unchanged on failure, rejects a non-PTZ input with InvalidValue, then hands
        /// the command to the input and reports Success.
        /// </summary>
        ErrorCodes IPTZCommandDispatcher.Pantilt(HOST camHost, int camIndex, PtzDirection direction, int speed) {
            ВидеоКлиент.Imp.Видеовход вход;
            var error = MiscUtils.найтиКамеру(диспетчерСерверов, camHost, camIndex, out вход);
            if (error != ErrorCodes.Success) {
                return error;
            }
            if (!вход.IsPTZ) {
                 return ErrorCodes.InvalidValue;
            }

            //В старых версиях и для886300 надо посылать байт без знака
            вход.command_pantilt((int)direction, speed, sign: false);
            return ErrorCodes.Success;
        }

        ErrorCodes IPTZCommandDispatcher.Zoom(HOST camHost, int camIndex, bool direction, int speed) {
            ВидеоКлиент.Imp.Видеовход вход;
            var error = MiscUtils.найтиКамеру(диспетчерСерверов, camHost, camIndex, out вход);
            if (error != ErrorCodes.Success) {
                return error;
            }
            if (!вход.IsPTZ) {
                return ErrorCodes.InvalidValue;
            }

            // The bool is mapped to 1 for true and 0 for false; speed is passed through unchecked.
            вход.command_zoom(direction ? 1 : 0, speed);
            return ErrorCodes.Success;
        }

        ErrorCodes IPTZCommandDispatcher.Focus(HOST camHost, int camIndex, bool direction, int speed) {
            ВидеоКлиент.Imp.Видеовход вход;
            var error = MiscUtils.найтиКамеру(диспетчерСерверов, camHost, camIndex, out вход);
            if (error != ErrorCodes.Success) {
                return error;
            }
            if (!вход.IsPTZ) {
                return ErrorCodes.InvalidValue;
            }

            вход.command_focus(direction ? 1 : 0, speed);
            return ErrorCodes.Success;
        }

        ErrorCodes IPTZCommandDispatcher.Autopan(HOST camHost, int camIndex, bool on) {
            ВидеоКлиент.Imp.Видеовход вход;
            var error = MiscUtils.найтиКамеру(диспетчерСерверов, camHost, camIndex, out вход);
            if (error != ErrorCodes.Success) {
                return error;
            }
            if (!вход.IsPTZ) {
                return ErrorCodes.InvalidValue;
            }

            вход.command_autopan(on);
            return ErrorCodes.Success;
        }

        ErrorCodes IPTZCommandDispatcher.Home(HOST camHost, int camIndex) {
            ВидеоКлиент.Imp.Видеовход вход;
            var error = MiscUtils.найтиКамеру(диспетчерСерверов, camHost, camIndex, out вход);
            if (error != ErrorCodes.Success) {
                return error;
            }
            if (!вход.IsPTZ) {
                return ErrorCodes.InvalidValue;
            }

            вход.command_home();
            return ErrorCodes.Success;
        }

        ErrorCodes IPTZCommandDispatcher.Preset(HOST camHost, int camIndex, int preset_no) {
            ВидеоКлиент.Imp.Видеовход вход;
            var error = MiscUtils.найтиКамеру(диспетчерСерверов, camHost, camIndex, out вход);
            if (error != ErrorCodes.Success) {
                return error;
            }
            if (!вход.IsPTZ) {
                return ErrorCodes.InvalidValue;
            }

            вход.command_preset(preset_no);
            return ErrorCodes.Success;
        }

        ErrorCodes IPTZCommandDispatcher.StorePreset(HOST camHost, int camIndex, int preset_no) {
            ВидеоКлиент.Imp.Видеовход вход;
            var error = MiscUtils.найтиКамеру(диспетчерСерверов, camHost, camIndex, out вход);
            if (error != ErrorCodes.Success) {
                return error;
            }
            if (!вход.IsPTZ) {
                return ErrorCodes.InvalidValue;
            }

            // Storing uses the same call as recalling a preset and differs only in the store flag.
            вход.command_preset(preset_no, store: true);
            return ErrorCodes.Success;
        }

        ErrorCodes IPTZCommandDispatcher.Menu(HOST camHost, int camIndex, PTZProtocolMenuCommands menu_cmd) {
            ВидеоКлиент.Imp.Видеовход вход;
            var error = MiscUtils.найтиКамеру(диспетчерСерверов, camHost, camIndex, out вход);
            if (error != ErrorCodes.Success) {
                return error;
            }
            if (!вход.IsPTZ) {
                return ErrorCodes.InvalidValue;
            }

            // The cast converts by numeric value between the COM-side enum and
            // global::PTZ.PTZProtocolMenuCommands, so both enums must keep the same underlying
            // value for each command.
            вход.command_menu((global::PTZ.PTZProtocolMenuCommands)menu_cmd);
            return ErrorCodes.Success;
        }

        ErrorCodes IPTZCommandDispatcher.UnsafePTZCommand(HOST camHost, int camIndex, string command) {
            ВидеоКлиент.Imp.Видеовход вход;
            var error = MiscUtils.найтиКамеру(диспетчерСерверов, camHost, camIndex, out вход);
            if (error != ErrorCodes.Success) {
                return error;
            }

            // The raw string is wrapped in a PTZCommands.Unsafe command; no IsPTZ check is made
            // here, so it goes to any input the lookup finds.
            вход.послатьКоммандуPTZ(new PTZCommand(PTZCommands.Unsafe, command));
            return ErrorCodes.Success;
        }

        /// <summary>
        /// Works on a server rather than a camera. A host that is not a NetAddress or matches no
        /// server gives InvalidHost, and one known only as Offline gives ServerDisconnect. A server
        /// whose version lacks PTZ3 support gives InvalidServerVersion.
        /// </summary>
        ErrorCodes IPTZCommandDispatcher.SendPTZCommansPacket(HOST camHost, int camIndex, int delay, int priority, byte[] data) {
            var serverAddress = DominationControlInternal.ToHost(camHost);
            if (serverAddress == null || !(serverAddress is NetAddress))
                return ErrorCodes.InvalidHost;
            // The Online search runs first; the Offline search only decides which error to return.
            var server = диспетчерСерверов.найти((NetAddress)serverAddress, ВидеоКлиент.Imp.СостоянияСерверов.Online) as ВидеоКлиент.Imp.Сервер;
            if (server == null) {
                var serverOffline = диспетчерСерверов.найти((NetAddress)serverAddress, ВидеоКлиент.Imp.СостоянияСерверов.Offline);
                if (serverOffline == null) {
                    return ErrorCodes.InvalidHost;
                } else {
                    return ErrorCodes.ServerDisconnect;
                }
            }
            if (!server.Версия.ПоддерживаемPTZ3) {
                return ErrorCodes.InvalidServerVersion;
            }
            server.послатьПакетPTZКоманд(camIndex, delay, priority, data);
            return ErrorCodes.Success;
        }

        #endregion

        /// <summary>
        /// Converts the sender's host to a HOST by its string form and passes the packet's CamNo
        /// and data on unchanged; with no subscriber the reply is dropped.
        /// </summary>
        private void сервер_ПолучилиPTZ3Ответ(Clients.TControlClient sender, packetParser.PTZ3CommandsPacket commandsPacket) {
            if (PTZAnswerRecieved != null ) {
                HOST host = new HOST(sender.Host.ToString());
                PTZAnswerRecieved(host, commandsPacket.CamNo, commandsPacket.data);
            }
        }
    }
}
