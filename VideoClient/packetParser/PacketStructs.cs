using System;
using System.Runtime.InteropServices;

namespace packetParser
{
    /// <summary>
    /// Constants of the packet framing. They are not written here: the program hands its constant
    /// block to Deserialize before it connects (magic sequence, then the sizes as 32-bit
    /// little-endian integers).
    /// </summary>
    public static class packetConsts
    {
        public static byte[] magic = new byte[8];
        public static int PHEADERSIZE;
        public static int PIMAGEHEADERSIZE;
        public static int MAXPACKETSIZE;
        /// <summary>
        /// Set once the licence key was found; without it the relay of packets to clients stays off.
        /// </summary>
        public static bool HaspChecked;

        /// <summary>
        /// Reads the block in the order the fields are declared: 8 bytes of magic, the packet
        /// header size, the image header size and the largest packet size.
        /// </summary>
        public static void Deserialize(byte[] data)
        {
            int curpos = 0;
            byte[] m = new byte[8];
            Array.Copy(data, curpos, m, 0, 8);
            curpos += 8;
            int headerSize = BitConverter.ToInt32(data, curpos);
            curpos += 4;
            int imageHeaderSize = BitConverter.ToInt32(data, curpos);
            curpos += 4;
            int maxPacketSize = BitConverter.ToInt32(data, curpos);
            curpos += 4;
            magic = m;
            PHEADERSIZE = headerSize;
            PIMAGEHEADERSIZE = imageHeaderSize;
            MAXPACKETSIZE = maxPacketSize;
        }
    }

    /// <summary>
    /// The predicates over the packet types that the clients, decoders and writers choose by.
    /// </summary>
    public static class PacketTypeHelper
    {
        public static bool IsVideoPRO(this EPacketType t)
        {
            return t == EPacketType.ptPROIFrame || t == EPacketType.ptPRODeltaFrame;
        }

        public static bool IsPRO(this EPacketType t)
        {
            return IsVideoPRO(t) || t == EPacketType.ptPROAudioFrame;
        }

        /// <summary>
        /// H.264 of IP cameras: main and sub stream, and the packets of many deltas.
        /// </summary>
        public static bool IsVideoGarnelio(this EPacketType t)
        {
            switch (t)
            {
                case EPacketType.ptGarnelioIFrame:
                case EPacketType.ptGarnelioDeltaFrame:
                case EPacketType.ptSubIFrame:
                case EPacketType.ptSubDeltaFrame:
                case EPacketType.ptAVOneDeltaPacket:
                case EPacketType.ptAVOneSubDeltaPacket:
                    return true;
            }
            return false;
        }

        public static bool IsH265(this EPacketType t)
        {
            return t >= EPacketType.ptH265IFrame && t <= EPacketType.ptH265OneSubDeltaPacket;
        }

        public static bool IsDahuaI(this EPacketType t)
        {
            return t == EPacketType.ptDahuaIFrame || t == EPacketType.ptDahuaInvertedIFrame || t == EPacketType.ptDahuaIFrameNew;
        }

        public static bool IsDahuaDelta(this EPacketType t)
        {
            return t == EPacketType.ptDahuaDeltaFrame || t == EPacketType.ptDahuaDeltaFrameNew;
        }

        public static bool IsDahuaNew(this EPacketType t)
        {
            return t == EPacketType.ptDahuaIFrameNew || t == EPacketType.ptDahuaDeltaFrameNew;
        }

        public static bool IsVideoDahua(this EPacketType t)
        {
            return IsDahuaI(t) || IsDahuaDelta(t);
        }

        public static bool IsDahua(this EPacketType t)
        {
            return IsVideoDahua(t) || t == EPacketType.ptDahuaAudioFrame;
        }

        public static bool IsVideo(this EPacketType t)
        {
            return t == EPacketType.ptJpeg || t == EPacketType.ptMSJpeg
                || IsVideoPRO(t) || IsVideoGarnelio(t) || IsH265(t) || IsVideoDahua(t);
        }

        public static bool IsIPCamSound(this EPacketType t)
        {
            return t == EPacketType.ptAxisAudio;
        }

        public static bool IsSound(this EPacketType t)
        {
            return t == EPacketType.ptGSM || t == EPacketType.ptPROAudioFrame
                || t == EPacketType.ptDahuaAudioFrame || IsIPCamSound(t);
        }

        public static bool IsIFrame(this EPacketType t)
        {
            switch (t)
            {
                case EPacketType.ptPROIFrame:
                case EPacketType.ptGarnelioIFrame:
                case EPacketType.ptSubIFrame:
                case EPacketType.ptH265IFrame:
                case EPacketType.ptH265SubIFrame:
                    return true;
            }
            return IsDahuaI(t);
        }

        public static bool IsOneDelta(this EPacketType t)
        {
            return t == EPacketType.ptAVOneDeltaPacket || t == EPacketType.ptAVOneSubDeltaPacket
                || t == EPacketType.ptH265OneDeltaPacket || t == EPacketType.ptH265OneSubDeltaPacket;
        }

        public static bool IsDelta(this EPacketType t)
        {
            switch (t)
            {
                case EPacketType.ptPRODeltaFrame:
                case EPacketType.ptGarnelioDeltaFrame:
                case EPacketType.ptSubDeltaFrame:
                case EPacketType.ptH265DeltaFrame:
                case EPacketType.ptH265SubDeltaFrame:
                    return true;
            }
            return IsOneDelta(t) || IsDahuaDelta(t);
        }

        public static bool IsSubstream(this EPacketType t)
        {
            switch (t)
            {
                case EPacketType.ptSubIFrame:
                case EPacketType.ptSubDeltaFrame:
                case EPacketType.ptAVOneSubDeltaPacket:
                case EPacketType.ptH265SubIFrame:
                case EPacketType.ptH265SubDeltaFrame:
                case EPacketType.ptH265OneSubDeltaPacket:
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The image header that follows the packet header of a media packet (PIMAGEHEADERSIZE bytes:
    /// detector mask, source, detector, speed, camera info, time).
    /// </summary>
    public struct SImageHeader
    {
        public uint detectorMask;
        public byte source;
        public byte detector;
        public byte speed;
        public byte camerainfo3;
        public uint time;

        public SImageHeader Clone()
        {
            return this;
        }

        public void CopyFrom(SImageHeader header)
        {
            this = header;
        }
    }

    /// <summary>
    /// One entry of the server's event list: 6 integers on the wire.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SEvent
    {
        public EEventType et;
        public int addr;
        public int event_arg;
        public int macros_id;
        public EEventBehaviour eb;
        public int access;

        /// <summary>
        /// Writes the event as an "событие" element under parentNode (configuration export, beside
        /// the macros of TMacros.serialize); deserialize reads it back.
        /// </summary>
        public void serialize(System.Xml.XmlNode parentNode, System.Xml.XmlDocument document)
        {
            var node = document.CreateElement("событие");
            parentNode.AppendChild(node);
            var helper = new commonUtils.XmlSerializeHelper(node, document);
            helper.serialize("тип", ((int)et).ToString());
            helper.serialize("адрес", addr.ToString());
            helper.serialize("аргумент", event_arg.ToString());
            helper.serialize("макрос", macros_id.ToString());
            helper.serialize("поведение", ((int)eb).ToString());
            helper.serialize("доступ", access.ToString());
        }

        public static SEvent deserialize(System.Xml.XmlNode node)
        {
            if (node.Name != "событие")
                throw new Exception("Неверный элемент в списке событий.");
            var helper = new commonUtils.XmlDeserializeHelper(node);
            return new SEvent
            {
                et = (EEventType)helper.deserializeInt("тип"),
                addr = helper.deserializeInt("адрес"),
                event_arg = helper.deserializeInt("аргумент"),
                macros_id = helper.deserializeInt("макрос"),
                eb = (EEventBehaviour)helper.deserializeInt("поведение"),
                access = helper.deserializeInt("доступ"),
            };
        }
    }

    /// <summary>
    /// One entry of the server's macros list.
    /// </summary>
    public struct SMacrosHeader
    {
        public int macros_id;
        public string caption;
    }

    /// <summary>
    /// One command of a macro: its code and its text arguments.
    /// </summary>
    public struct SMacrosCommand
    {
        public byte command;
        public string args;

        public SMacrosCommand(byte command, string args)
        {
            this.command = command;
            this.args = args;
        }
    }

    /// <summary>
    /// Codes of the commands sent with ptCommand (see commandConsts).
    /// </summary>
    public static class CommandAndNotifyCode
    {
        public const byte Timegap = commandConsts.COMMAND_SET;
        public const byte GetImage = commandConsts.COMMAND_GETIMAGE;
        public const byte ПускВидео = commandConsts.COMMAND_SUBSCRIBE;
        public const byte СтопВидео = commandConsts.COMMAND_UNSUBSCRIBE;
        public const byte IFrameAck = commandConsts.COMMAND_IFRAME_ACK;
    }

    /// <summary>
    /// Codes of the player commands sent with ptPlayerCommand.
    /// </summary>
    public static class SocketExchangeCommand
    {
        public const byte EnableDisableStreamsFilter = commandConsts.COMMAND_RT_FILTER;
    }

    /// <summary>
    /// Commands of the UDP control messages (the same codes as over TCP).
    /// </summary>
    public enum TiControlMessageType : byte
    {
        cMsgExecute = commandConsts.COMMAND_GET,
        cMsgNetIPCfg = commandConsts.COMMAND_NETIPCFG,
        cMsgTimeCfg = commandConsts.COMMAND_TIMECFG,
    }
}
