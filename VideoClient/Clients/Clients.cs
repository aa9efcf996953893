/*
 * Keeps a list that pairs stream clients with the decoders bound to them, and implements a TCP
 * client that reads SDK command packets and turns them into events for the host application. Each
 * command packet carries a command byte followed by text arguments; OnPacketRead checks the login
 * gate, and processCommand sends the command to a handler that parses the arguments. A handler
 * either replies with an error status or raises one of the Command_* events, so the host must
 * subscribe to those events for commands to take effect. Login sets the inherited UserLevel, and
 * every later command depends on it; the expected credentials come from UserName and UserPassword,
 * which the host sets.
 */
using System;
using System.Text;
using System.Collections;
using System.Net.Sockets;
using System.Globalization;
using System.Drawing;

using commonUtils;
using Connections;
using Decoders;
using packetParser;
using Buffers;

namespace Clients
{
    /// <summary>
    /// Коллекция клиентов с декодерами к ним привязанными
    /// </summary>
    public class ClientWithDecoderCollection : IEnumerable
    {
        /// <summary>
        /// Первый элемент в коллекции. 
        /// </summary>
        /// <remarks>
        /// За один сеанс подключения к каждой камере создаётся 1 экземпляр декодера и
        /// определённое количество экземпляров клиентов. Для работы функций битрейта и 
        /// имени декодера необходимо знать обратную привязку "декодер-клиент". 
        /// Для этого служит свойство First.
        /// </remarks>
        public ClientWithDecoder First
        {
            // Element 0 stands for the whole camera session, so callers can reach its decoder
            // through any collection; an empty collection yields null, and the cast is needed
            // because ArrayList stores plain objects.
            get
            {
                if (list.Count > 0)
                    return (ClientWithDecoder)list[0];

                return null;
            }
        }

        /// <summary>
        /// Возвращает клон коллекции
        /// </summary>
        /// <returns></returns>
        public ICollection Clone()
        {
            // ArrayList.Clone makes a shallow copy: a new list holding the same ClientWithDecoder
            // objects, which can be enumerated while the original is being changed.
            return list.Clone() as ICollection;
        }

        /// <summary>
        /// Проверяет наличие в коллекции элемента с таким клиентом
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public bool Contains(IStreamClient client)
        {
            // Linear scan; clients are matched with Equals, so a client type that overrides Equals
            // can match a different instance.
            foreach (ClientWithDecoder c in list)
            {
                if (c.client.Equals(client))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Добавляет элемент в коллекцию
        /// </summary>
        /// <param name="client"></param>
        /// <param name="decoder"></param>
        public void Add(IStreamClient client, IDecoder decoder)
        {
            // No duplicate check is made, so the same client can be added twice; Remove then drops
            // only the first pair.
            list.Add(new ClientWithDecoder(client, decoder));
        }
				
        /// <summary>
        /// Удаляет елемент из коллекции по клиенту
        /// </summary>
        /// <param name="client"></param>
        public void Remove(IStreamClient client)
        {
            foreach (ClientWithDecoder c in list)
            {
                // Unlike Contains, this compares references with ==, so only the very same client
                // instance is removed; if no pair matches, nothing changes.
                if (c.client == client)
                {
                    list.Remove(c);
                    // The loop must stop right after the removal, because changing an ArrayList
                    // while it is being enumerated makes the next MoveNext throw
                    // InvalidOperationException.
                    break;
                }
            }
        }

        /// <summary>
        /// Возвращает число элементов в коллекции
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Класс описывает экземпляр клиента с привязанным к нему декодером
        /// </summary>
        public class ClientWithDecoder
        {
            /// <summary>
            /// Экземпляр соединения
            /// </summary>
            public IStreamClient client;
            /// <summary>
            /// Экземпляр декодера
            /// </summary>
            public IDecoder decoder;

            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="client">Клиент</param>
            /// <param name="decoder">Декодер привязанный к клиенту</param>
            public ClientWithDecoder(IStreamClient client, IDecoder decoder)
            {
                this.client = client;
                this.decoder = decoder;
            }
        }

        /// <summary>
        /// Backing store for every member; it holds only ClientWithDecoder items, since Add is the
        /// only way in.
        /// </summary>
        private ArrayList list = new ArrayList();

        #region IEnumerable Members

        /// <summary>
        /// Возвращает перечислитель
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            // Enumerates the live list, so adding or removing during a foreach over the collection
            // throws; enumerate Clone() instead when that can happen.
            return list.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Server-side SDK session on one accepted socket: it authenticates with a single user name and
    /// password, parses text commands, and forwards them through events while it reports no video
    /// decoding of its own.
    /// </summary>
    public class TSDKClient : TTCPClient
    {
        /// <summary>
        /// Each event is raised by exactly one command handler, and nowhere else in this class;
        /// when a handler finds its event without subscribers it replies InternalError instead,
        /// except for the show-window step, which is simply skipped.
        /// </summary>
        public delegate void ShowFormHandler(int showCmd);
        public event ShowFormHandler Command_ShowForm;
        public delegate void ResizeFormHandler(Rectangle bounds);
        public event ResizeFormHandler Command_ResizeForm;
        public delegate void AddRemoveCameraHandler(string host, int source, bool add_remove);
        public event AddRemoveCameraHandler Command_AddRemoveCamera;
        public delegate void SetRecordSpeedHandler(string host, int source, int speed);
        public event SetRecordSpeedHandler Command_SetRecordSpeed;
        public delegate void AddCamHandler(string host, int source, int cellNo);
        public event AddCamHandler Command_AddCam;
        public delegate void RemoveCamHandler(string host, int source);
        public event RemoveCamHandler Command_RemoveCam;
        public delegate void OpenViewHandler(vi.ВидType вид);
        public event OpenViewHandler Command_OpenView;
        public delegate void SetPlayTimeHandler(DateTime dateTime);
        public event SetPlayTimeHandler Command_SetPlayTime;
        public delegate void PlayHandler(int direction);
        public event PlayHandler Command_Play;
        /// <summary>
        /// One delegate type serves both the macros-list and the user-events requests, since each
        /// takes only a host string.
        /// </summary>
        public delegate void GetMacrosOrEventListHandler(string host);
        public event GetMacrosOrEventListHandler Command_GetMacrosList;
        public event GetMacrosOrEventListHandler Command_GetUserEvents;
        public delegate void RaiseUserEventHandler(string host, int eventID);
        public event RaiseUserEventHandler Command_RaiseUserEvent;
        public delegate void RaiseUserEventByMacrosNameHandler(string host, string macrosName);
        public event RaiseUserEventByMacrosNameHandler Command_RaiseUserEventByMacrosName;
        public delegate void GetTimeHandler(string host);
        public event GetTimeHandler Command_GetTime;
        public delegate void SetTimeHandler(string host, DateTime time);
        public event SetTimeHandler Command_SetTime;
        public delegate void SetPTZPositionHandler(string host, int camNo, int positionNo);
        public event SetPTZPositionHandler Command_SetPTZPosition;

        /// <summary>
        /// Sent by the version command as "value version=3.3", because Version.ToString with two
        /// components prints just major and minor.
        /// </summary>
        private static readonly Version VERSION = new Version(3, 3);
        private static readonly NLog.Logger nlog = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Compared for exact equality with the name parsed from a login command; the host is
        /// expected to set it through UserName.
        /// </summary>
        private string userName = string.Empty;
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// Matched against the password from the login command; like the name, the comparison is
        /// case-sensitive and ordinal.
        /// </summary>
        private string userPassword = string.Empty;
        public string UserPassword
        {
            get { return userPassword; }
            set { userPassword = value; }

        }

        /// <summary>
        /// Sets two base-class fields before any packet is handled and logs the remote end point of
        /// the accepted socket.
        /// </summary>
        public TSDKClient(Socket socket, int port) : base(socket, port)
        {
            FKey = 0;
            IsInner = true;
            nlog_Debug("TSDKClient(" + socket.RemoteEndPoint + ")");
        }

        /// <summary>
        /// Both overrides report that this connection does no decoding: buffers are not shared and
        /// every camera index gets DecodeStatistic.Empty.
        /// </summary>
        public override bool IsDecodeBuffersSharedBetweenChanels
        {
            get { return false; }
        }
        public override DecodeStatistic GetDecodeStatistic(int camIndex)
        {
            return DecodeStatistic.Empty;
        }

        /// <summary>
        /// Optional extra sink for debug text; when it is set, nlog_Debug sends each message both
        /// to NLog and to this delegate.
        /// </summary>
        public System.Action<string> CliLog { get; set; }

        void nlog_Debug(string s)
        {
            nlog.Debug(s);
            if (CliLog != null)
                CliLog(s);
        }

        /// <summary>
        /// Capture and Release bracket all of the work, so the output buffer stays held while the
        /// command runs, including the time the event handlers take.
        /// </summary>
        public override void OnPacketRead()
        {
            TBuffer buf = OutBuffer;
            buf.Capture("SDKClient.OnPacketRead()");
            if (buf.PacketType == EPacketType.ptSDKCommand)
            {
                // Byte 0 is the command code; the text arguments start at byte 1.
                byte command = buf.buffer[0];
                // Before a successful login UserLevel is 0, and only command byte 7 gets through;
                // every other command is refused without being parsed.
                if (UserLevel != 0 || command == 7)
                {
                    // Decodes DataSize bytes starting after the command byte with the
                    // application's own encoding.
                    string args = DominationEncoding.GetString(buf.buffer, 1, buf.DataSize);
                    nlog_Debug(ToString() + ".OnPacketRead() UserLevel = "
                        + UserLevel + ", command = " + command + " s = " + (command == 7 ? "***" : args));
                    processCommand(command, args);
                }
                else
                {
                    nlog_Debug(ToString() + ".OnPacketRead() UserLevel = "
                        + UserLevel + ", command = " + command);
                    // The refusal goes out as an event packet reporting login=0, not as a reply
                    // with a status code.
                    SendStringPacket(EPacketType.ptEvent, "signal login=0", 0);
                }
            }
            else
                nlog_Debug(ToString() + ".OnPacketRead(" + buf.PacketType + ")");
            buf.Release("SDKClient.OnPacketRead()");
        }
        public override void OnAcceptFailed() { }

        /// <summary>
        /// Argument splitting differs by command: some handlers take the raw string and tokenize it
        /// with getToken, some split on TPacket.delimiters, and SetTime, RaiseUserEventByMacrosName
        /// and PTZPosition split on single spaces only.
        /// </summary>
        private void processCommand(byte command, string args)
        {
            nlog_Debug(string.Format("processCommand({0}, {1}", command, command == (byte)Command.Login ? "***" : args));
            switch (command)
            {
                case (byte)Command.Login:
                    {
                        // Login text has the form name=password with optional quotes, e.g.
                        // "admin"="123" gives admin and 123; without '=' the password is empty,
                        // and any text after a second '=' is dropped.
                        string[] s = args.Split('=');
                        string name = s[0].Trim(new char[] { '"' });
                        string pass = (s.Length > 1 ? s[1].Trim(new char[] { '"' }) : string.Empty);
                        command_sdk_login(name, pass);
                    }
                    break;
                case (byte)Command.Version:
                    command_sdk_version();
                    break;
                case (byte)Command.Window:
                    // The count of 10 caps the split, so at most ten parts come back and any
                    // remainder stays in the last one.
                    command_sdk_window(args.Split(TPacket.delimiters, 10));
                    break;
                case (byte)Command.SwitchCam:
                    command_sdk_camera_show(args);
                    break;
                case (byte)Command.SetPlayBackSpeed:
                    command_sdk_set_record_speed(args.Split(TPacket.delimiters));
                    break;
                case (byte)Command.AddCam:
                    command_sdk_add_cam(args);
                    break;
                case (byte)Command.RemoveCam:
                    command_sdk_remove_cam(args);
                    break;
                case (byte)Command.OpenView:
                    command_sdk_open_view(args.Split(TPacket.delimiters));
                    break;
                case (byte)Command.SetPlayTime:
                    command_sdk_set_play_time(args);
                    break;
                case (byte)Command.Play:
                    command_sdk_play(args.Split(TPacket.delimiters));
                    break;
                case (byte)Command.GetMacrosList:
                    command_sdk_get_macros_list(args);
                    break;
                case (byte)Command.GetUserEvents:
                    command_sdk_get_user_events(args);
                    break;
                case (byte)Command.RaiseUserEvent:
                    command_sdk_raise_user_event(args.Split(TPacket.delimiters));
                    break;
                case (byte)Command.GetTime:
                    command_sdk_get_time(args);
                    break;
                case (byte)Command.SetTime:
                    command_sdk_set_time(args.Split(' '));
                    break;
                case (byte)Command.RaiseUserEventByMacrosName:
                    command_sdk_raise_user_event_by_macros_name(args.Split(' '));
                    break;
                case (byte)Command.PTZPosition:
                    command_sdk_ptz_position(args.Split(' '));
                    break;
                default:
                    // Any command byte not listed here is answered with UnknownCommand, which the
                    // client can use to detect commands this version lacks.
                    SendReply(command, ErrorCodes.UnknownCommand);
                    break;
            }
        }

        /// <summary>
        /// Reply text example: command 5 with status InvalidFormat goes out as "sdk command=5
        /// status=" followed by the numeric value of that enum member.
        /// </summary>
        public void SendReply(byte command, ErrorCodes status)
        {
            nlog_Debug("SendReply(command = " + command
                + ", status = " + status + ")");
            SendStringPacket(EPacketType.ptReply,
                "sdk command=" + command + " status=" + (int)status, 0);
        }
        public void SendReply(byte command, string args, ErrorCodes status)
        {
            nlog_Debug("SendReply(command = " + command
                + ", args = " + args + ", status = " + status + ")");
            // Arguments that contain a space are wrapped in double quotes, so a host such as cam 1
            // is sent as args="cam 1"; quotes already inside args are left as they are.
            if (args.IndexOf(' ') >= 0)
                args = "\"" + args + "\"";
            SendStringPacket(EPacketType.ptReply,
                "sdk command=" + command + " status=" + (int)status + " args=" + args, 0);
        }

        private void command_sdk_login(string name, string password)
        {
            // The level is reset first, so a failed login also logs out a session that was logged
            // in before; only an exact match on both fields gives level 1.
            UserLevel = 0;
            if (userName == name && userPassword == password)
                UserLevel = 1;
            nlog_Debug("SendStringPacket(signal login=" + UserLevel + ")");
            SendStringPacket(EPacketType.ptEvent, "signal login=" + UserLevel, 0);
            if (UserLevel == 0)
                nlog_Debug("userName == " + userName);
        }

        private void command_sdk_version()
        {
            nlog_Debug("SendStringPacket(value version=" + VERSION + ")");
            SendStringPacket(EPacketType.ptEvent, "value version=" + VERSION, 0);
        }

        /// <summary>
        /// Arguments are showCmd, then optionally x, y, width and height; "1 10 20 640 480" raises
        /// ShowForm(1) and then ResizeForm with a 640 by 480 rectangle at (10, 20), while "1" alone
        /// stops after ShowForm.
        /// </summary>
        private void command_sdk_window(string[] args)
        {
            // Split always returns at least one element, so an empty argument string reaches
            // int.Parse("") and is answered with InvalidFormat.
            if (args.Length != 0 && Command_ShowForm != null)
            {
                int showCmd;
                try { showCmd = int.Parse(args[0]); }
                catch
                {
                    SendReply((byte)Command.Window, ErrorCodes.InvalidFormat);
                    return;
                }

                Command_ShowForm(showCmd);
                // When no ShowForm subscriber exists, even a single argument falls through to the
                // resize step and fails there with InternalError or InvalidFormat.
                if (args.Length == 1)
                    return;
            }

            // параметры окна: isShowCmd, x, y, width, height

            if (args.Length > 5)
            {
                SendReply((byte)Command.Window, ErrorCodes.InvalidFormat);
                return;
            }

            if (Command_ResizeForm == null)
            {
                SendReply((byte)Command.Window, ErrorCodes.InternalError);
                return;
            }

            int x, y, width, height;
            // Fewer than five parts make args[1..4] throw IndexOutOfRangeException, which this
            // catch turns into InvalidFormat along with parse errors.
            try
            {
                x = int.Parse(args[1]);
                y = int.Parse(args[2]);
                width = int.Parse(args[3]);
                height = int.Parse(args[4]);
            }
            catch
            {
                SendReply((byte)Command.Window, ErrorCodes.InvalidFormat);
                return;
            }

            Command_ResizeForm(new Rectangle(x, y, width, height));
        }

        /// <summary>
        /// Tokens are a flag, then source and host only when the flag is nonzero; "1 2 \"my host\""
        /// gives source 2 and host my host, while "0" raises the event with an empty host and
        /// source 0.
        /// </summary>
        private void command_sdk_camera_show(string args)
        {
            if (Command_AddRemoveCamera == null)
            {
                SendReply((byte)Command.SwitchCam, ErrorCodes.InternalError);
                return;
            }

            string host = string.Empty;
            int source = 0;
            bool add_remove;
            try
            {
                add_remove = int.Parse(getToken(ref args)) != 0;
                if (add_remove)
                {
                    source = int.Parse(getToken(ref args));
                    host = getToken(ref args);
                }
            }
            catch
            {
                SendReply((byte)Command.SwitchCam, ErrorCodes.InvalidFormat);
                return;
            }

            Command_AddRemoveCamera(host, source, add_remove);
        }

        private void command_sdk_set_record_speed(string[] args)
        {
            // Exactly three parts are required, host, source and speed, e.g. "srv 1 4".
            if (args.Length != 3)
            {
                SendReply((byte)Command.SetPlayBackSpeed, ErrorCodes.InvalidFormat);
                return;
            }

            if (Command_SetRecordSpeed == null)
            {
                SendReply((byte)Command.SetPlayBackSpeed, ErrorCodes.InternalError);
                return;
            }

            string host;
            int source, speed;
            try
            {
                host = args[0];
                source = int.Parse(args[1]);
                speed = int.Parse(args[2]);
            }
            catch
            {
                SendReply((byte)Command.SetPlayBackSpeed, ErrorCodes.InvalidFormat);
                return;
            }

            Command_SetRecordSpeed(host, source, speed);
        }

        /// <summary>
        /// Removes one token from the front of s and returns it: a quoted token without its quotes,
        /// or else text up to the next space; for s = "  \"a b\" 3" it returns a b and leaves "3",
        /// and an empty s yields an empty token.
        /// </summary>
        private string getToken(ref string s)
        {
            string token = string.Empty;
            s = s.TrimStart(' ');
            if (s.StartsWith("\""))
            {
                int n = s.IndexOf('"', 1);
                // An unmatched opening quote throws FormatException, which every caller catches
                // and answers with InvalidFormat.
                if (n < 0)
                    throw new FormatException("Нет парной кавычки.");
                token = s.Substring(1, n - 1);
                s = s.Substring(n + 1).TrimStart(' ');
                return token;
            }

            int n2 = s.IndexOf(' ');
            if (n2 < 0)
            {
                token = s;
                s = string.Empty;
                return token;
            }

            token = s.Substring(0, n2);
            s = s.Substring(n2 + 1).TrimStart(' ');
            return token;
        }

        /// <summary>
        /// Tokens are host, source and an optional cell number, e.g. "srv 2 5"; without the third
        /// token cellNo stays -1.
        /// </summary>
        private void command_sdk_add_cam(string args)
        {
            if (Command_AddCam == null)
            {
                SendReply((byte)Command.AddCam, ErrorCodes.InternalError);
                return;
            }

            string host;
            int source;
            int cellNo = -1;
            try
            {
                host = getToken(ref args);
                source = int.Parse(getToken(ref args));
                // getToken trims spaces from what it leaves behind, so trailing spaces leave args
                // empty and do not count as a cell number.
                if (args.Length > 0)
                    cellNo = int.Parse(getToken(ref args));
            }
            catch (Exception)
            {
                SendReply((byte)Command.AddCam, ErrorCodes.InvalidFormat);
                return;
            }

            Command_AddCam(host, source, cellNo);
        }

        private void command_sdk_remove_cam(string args)
        {
            if (Command_RemoveCam == null)
            {
                SendReply((byte)Command.RemoveCam, ErrorCodes.InternalError);
                return;
            }

            string host;
            int source;
            try
            {
                host = getToken(ref args);
                source = int.Parse(getToken(ref args));
            }
            catch
            {
                SendReply((byte)Command.RemoveCam, ErrorCodes.InvalidFormat);
                return;
            }

            Command_RemoveCam(host, source);
        }

        /// <summary>
        /// A rectangular grid expects type, rows, columns, a flag and an optional view name; other
        /// grid types expect type, flag and name; only panel 0 is filled.
        /// </summary>
        private void command_sdk_open_view(string[] args)
        {
            if (Command_OpenView == null)
            {
                SendReply((byte)Command.OpenView, ErrorCodes.InternalError);
                return;
            }

            int i = 0;
            vi.ВидType вид = new vi.ВидType(string.Empty);
            try
            {
                // Casting an int to the enum does not check that the value is defined, so any
                // integer is accepted as a grid type here.
                вид.Panels[0].Type = (Domination.VideoOutput.GridType)int.Parse(args[i++]);
                if (вид.Panels[0].Type == Domination.VideoOutput.GridType.Rectangular)
                {
                    вид.Panels[0].Rows = int.Parse(args[i++]);
                    вид.Panels[0].Columns = int.Parse(args[i++]);
                }
                // A flag of 0 means real time, and any other number means not real time.
                вид.вРеальномВремени = int.Parse(args[i++]) == 0;
                // Only the part right after the flag becomes the name; anything after it is
                // ignored, and a missing part earlier in the list throws and is answered with
                // InvalidFormat.
                if (args.Length > i)
                    вид.имя = new vi.ViewName(args[i]);
            }
            catch
            {
                SendReply((byte)Command.OpenView, ErrorCodes.InvalidFormat);
                return;
            }

            Command_OpenView(вид);
        }

        private void command_sdk_set_play_time(string args)
        {
            if (Command_SetPlayTime == null)
            {
                SendReply((byte)Command.SetPlayTime, ErrorCodes.InternalError);
                return;
            }

            DateTime play_time;
            try
            {
                // The whole argument string is parsed with the invariant culture, so the accepted
                // format does not depend on the machine's locale.
                play_time = DateTime.Parse(args, CultureInfo.InvariantCulture);
            }
            catch
            {
                SendReply((byte)Command.SetPlayTime, ErrorCodes.InvalidFormat);
                return;
            }

            Command_SetPlayTime(play_time);
        }

        private void command_sdk_play(string[] args)
        {
            // Exactly one part, the direction number, is accepted; its value is passed on without
            // a range check.
            if (args.Length != 1)
            {
                SendReply((byte)Command.Play, ErrorCodes.InvalidFormat);
                return;
            }

            if (Command_Play == null)
            {
                SendReply((byte)Command.Play, ErrorCodes.InternalError);
                return;
            }

            int direction;
            try
            {
                direction = int.Parse(args[0]);
            }
            catch
            {
                SendReply((byte)Command.Play, ErrorCodes.InvalidFormat);
                return;
            }

            Command_Play(direction);
        }

        /// <summary>
        /// The whole argument string is passed on as the host without any parsing, and on success
        /// no reply is sent from this method.
        /// </summary>
        private void command_sdk_get_macros_list(string host)
        {
            if (Command_GetMacrosList != null)
                Command_GetMacrosList(host);
            else
                SendReply((byte)Command.GetMacrosList, ErrorCodes.InternalError);
        }

        private void command_sdk_get_user_events(string host)
        {
            if (Command_GetUserEvents != null)
                Command_GetUserEvents(host);
            else
                SendReply((byte)Command.GetUserEvents, ErrorCodes.InternalError);
        }

        private void command_sdk_raise_user_event(string[] args)
        {
            // Host and event id are required; parts after the second are ignored.
            if (args.Length < 2)
            {
                SendReply((byte)Command.RaiseUserEvent, ErrorCodes.InvalidFormat);
                return;
            }

            if (Command_RaiseUserEvent == null)
            {
                SendReply((byte)Command.RaiseUserEvent, ErrorCodes.InternalError);
                return;
            }

            string host = args[0];
            int eventID = 0;
            try
            {
                eventID = int.Parse(args[1]);
            }
            catch
            {
                SendReply((byte)Command.RaiseUserEvent, ErrorCodes.InvalidFormat);
                return;
            }

            Command_RaiseUserEvent(host, eventID);
        }
        /// <summary>
        /// The host and any failure replies echo the host through the three-argument SendReply,
        /// unlike the other commands.
        /// </summary>
        private void command_sdk_raise_user_event_by_macros_name(string[] args)
        {
            if (args.Length < 2)
            {
                SendReply((byte)Command.RaiseUserEventByMacrosName, ErrorCodes.InvalidFormat);
                return;
            }

            string host = args[0];
            if (Command_RaiseUserEventByMacrosName == null)
            {
                SendReply((byte)Command.RaiseUserEventByMacrosName, host, ErrorCodes.InternalError);
                return;
            }

            string macrosName = args[1];
            // A quoted name split by spaces is joined again: args srv "Door open" split into srv,
            // "Door and open", which rebuild "Door open" with quotes, and the trim leaves Door
            // open; an unquoted name keeps only its first word.
            if (macrosName.StartsWith("\""))
            {
                for (int i = 2; i < args.Length && !macrosName.EndsWith("\""); ++i)
                    macrosName = macrosName + " " + args[i];
                macrosName = macrosName.Trim(new char[] { '"' });
            }
            // A pair of empty quotes trims to an empty name and is refused.
            if (macrosName.Length == 0)
            {
                SendReply((byte)Command.RaiseUserEventByMacrosName, host, ErrorCodes.InvalidFormat);
                return;
            }

            Command_RaiseUserEventByMacrosName(host, macrosName);
        }

        private void command_sdk_get_time(string host)
        {
            if (Command_GetTime != null)
                Command_GetTime(host);
            else
                SendReply((byte)Command.GetTime, ErrorCodes.InternalError);
        }

        /// <summary>
        /// The host comes first, then a date and an optional time part that are joined by one space
        /// and stripped of surrounding quotes before parsing; parts after the third are ignored.
        /// </summary>
        private void command_sdk_set_time(string[] args)
        {
            if (args.Length < 2)
            {
                SendReply((byte)Command.SetTime, ErrorCodes.InvalidFormat);
                return;
            }

            if (Command_SetTime == null)
            {
                SendReply((byte)Command.SetTime, ErrorCodes.InternalError);
                return;
            }

            string host = args[0];
            DateTime dateTime = DateTime.MinValue;
            string dt = args[1];
            if (args.Length > 2)
                dt = dt + ' ' + args[2];
            dt = dt.Trim(new char[] { '"' });
            try
            {
                dateTime = DateTime.Parse(dt, CultureInfo.InvariantCulture);
            }
            catch
            {
                SendReply((byte)Command.SetTime, ErrorCodes.InvalidFormat);
                return;
            }

            Command_SetTime(host, dateTime);
        }

        private void command_sdk_ptz_position(string[] args)
        {
            // Host, camera index and position index are required, in that order, and extra parts
            // are ignored.
            if (args.Length < 3)
            {
                SendReply((byte)Command.PTZPosition, ErrorCodes.InvalidFormat);
                return;
            }

            if (Command_SetPTZPosition == null)
            {
                SendReply((byte)Command.PTZPosition, ErrorCodes.InternalError);
                return;
            }

            string host = args[0];
            int sourceIndex = 0;
            int ptzPositionIndex = 0;
            try
            {
                sourceIndex = int.Parse(args[1]);
                ptzPositionIndex = int.Parse(args[2]);
            }
            catch
            {
                SendReply((byte)Command.PTZPosition, ErrorCodes.InvalidFormat);
                return;
            }

            Command_SetPTZPosition(host, sourceIndex, ptzPositionIndex);
        }
    }
}
