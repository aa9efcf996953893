/*
 * Defines the byte layouts used to exchange commands, filters and recording records with a server
 * over TCP. ProtectedConsts holds mutable static sizes and offsets that can be packed into a byte
 * block and replaced from one. Other types read those values when they build or parse packets, so
 * replacing them changes every later packing done in the process. The structures and classes turn
 * themselves into byte arrays and back with BitConverter at fixed offsets, in the machine byte
 * order BitConverter uses. StorageItemRecord converts between record objects and 16- or 32-camera
 * layouts, where the record size decides which fields are present, and StorageItemRecordCollection
 * holds such records next to a named reader-writer lock.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using vi;

namespace packetParser
{
    /// <summary>
    /// набор констант, которые могут быть переопределены через Deserialize
    /// </summary>
    public class ProtectedConsts
    {
        /// <summary>
        /// Writes twelve of the constants, one byte each, at positions 0 to 11 of a 16-byte array,
        /// leaving bytes 12 to 15 zero; Cams32DaysListRecordSize and Cams32DaySegmentRecordSize are
        /// not written. COMMAND_PLAY is signed, so a value of -1 goes out as 255.
        /// </summary>
        public static byte[] Serialize()
        {
            byte[] data = new byte[16];
            int curpos = 0;
            data[curpos] = SStorageFilter2Size;
            curpos += 1;
            data[curpos] = COMMAND_PLAYER_FILTER2;
            curpos += 1;
            data[curpos] = StorageFilter2CamOffset;
            curpos += 1;
            data[curpos] = (byte)COMMAND_PLAY;
            curpos += 1;
            data[curpos] = CameraMask;
            curpos += 1;
            data[curpos] = OffsetOfSecsInImageHeader;
            curpos += 1;
            data[curpos] = OffsetOfMSInImageHeader;
            curpos += 1;
            data[curpos] = DayListRecordSizeV1;
            curpos += 1;
            data[curpos] = DayListRecordSizeV2;
            curpos += 1;
            data[curpos] = DayListRecordSizeV3;
            curpos += 1;
            data[curpos] = ptDaysList;
            curpos += 1;
            data[curpos] = ptDayList;
            curpos += 1;
            return data;
        }
        /// <summary>
        /// Reads the same twelve positions in the same order Serialize writes them, so both methods
        /// must change together. The array needs at least 12 bytes; a shorter one throws
        /// IndexOutOfRangeException after the earlier fields have already been overwritten. Byte
        /// 255 read back into COMMAND_PLAY becomes -1 in the default unchecked context.
        /// </summary>
        public static void Deserialize(byte[] data)
        {
            int curpos = 0;
            SStorageFilter2Size = data[curpos];
            curpos += 1;
            COMMAND_PLAYER_FILTER2 = data[curpos];
            curpos += 1;
            StorageFilter2CamOffset = data[curpos];
            curpos += 1;
            COMMAND_PLAY = (sbyte)data[curpos];
            curpos += 1;
            CameraMask = data[curpos];
            curpos += 1;
            OffsetOfSecsInImageHeader = data[curpos];
            curpos += 1;
            OffsetOfMSInImageHeader = data[curpos];
            curpos += 1;
            DayListRecordSizeV1 = data[curpos];
            curpos += 1;
            DayListRecordSizeV2 = data[curpos];
            curpos += 1;
            DayListRecordSizeV3 = data[curpos];
            curpos += 1;
            ptDaysList = data[curpos];
            curpos += 1;
            ptDayList = data[curpos];
            curpos += 1;
        }
        /// <summary>
        /// These are the starting values used until Deserialize replaces them. Because the fields
        /// are static and writable, a change here affects every filter and record packed afterwards
        /// anywhere in the process.
        /// </summary>
        public static byte SStorageFilter2Size = 222;
        public static byte COMMAND_PLAYER_FILTER2 = 173;
        public static byte StorageFilter2CamOffset = 1;
        public static sbyte COMMAND_PLAY = 0;
        public static byte CameraMask = 0;
        public static byte OffsetOfSecsInImageHeader = 1;
        public static byte OffsetOfMSInImageHeader = 2;
        /// <summary>
        /// FromBytes16Cams compares a record size against these three sizes to decide whether the
        /// record, misc and audio fields are present.
        /// </summary>
        public static byte DayListRecordSizeV1 = 5; //16 cameras
        public static byte DayListRecordSizeV2 = 6; //16 cameras
        public static byte DayListRecordSizeV3 = 7; //16 cameras
        /// <summary>
        /// A 32-camera record whose size is at least Cams32DaySegmentRecordSize carries an end
        /// index after the start index. With the values shown, that gives a 21-byte segment record
        /// and a 17-byte days-list record.
        /// </summary>
        public static byte Cams32DaysListRecordSize = 17;//32 cameras
        public static byte Cams32DaySegmentRecordSize = 21;//32 cameras
        public static byte ptDaysList = 1;
        public static byte ptDayList = 2;
    }

    /// <summary>
    /// набор констант для работы с дидмоном по tcp
    /// - команды имеют приставку COMMAND_
    /// </summary>
    public class commandConsts
    {
        /// <summary>
        /// Top-level command codes, numbered one after another from 0 to 36.
        /// </summary>
        public const byte COMMAND_GET = 0;
        public const byte COMMAND_SET = 1;
        public const byte COMMAND_TEMPSET = 2;
        public const byte COMMAND_UNSET = 3;
        public const byte COMMAND_MULTISET = 4;
        public const byte COMMAND_DELETE = 5;
        public const byte COMMAND_CREATE = 6;
        public const byte COMMAND_LOGIN = 7;
        public const byte COMMAND_EXIT = 8;
        public const byte COMMAND_HALT = 9;
        public const byte COMMAND_GETIMAGE = 10;
        public const byte COMMAND_SUBSCRIBE = 11;
        public const byte COMMAND_UNSUBSCRIBE = 12;
        public const byte COMMAND_PTZ = 13;
        public const byte COMMAND_HELLO = 14;
        public const byte COMMAND_NETIPCFG = 15;
        public const byte COMMAND_SAVECONFIGURATION = 16;
        public const byte COMMAND_READCONFIGURATION = 17;
        public const byte COMMAND_REMEMBER_VAR = 18;
        public const byte COMMAND_RESTORE_VAR = 19;
        public const byte COMMAND_SLEEP = 20;
        public const byte COMMAND_RAISE_EVENT = 21;
        public const byte COMMAND_VERS_SWITCH = 22;
        public const byte COMMAND_ADAM_SWITCH = 23;
        public const byte COMMAND_TIMECFG = 24;
        public const byte COMMAND_PTZ2 = 25;
        public const byte COMMAND_FLUSH_STORAGE = 26;
        public const byte COMMAND_RAISE_CAMALARM = 27;
        public const byte COMMAND_IFRAME_ACK = 28;
        public const byte COMMAND_RECORDS_COPY = 29;
        public const byte COMMAND_RECORDS_REMOVE = 30;
        public const byte COMMAND_RECORDS_MOUNT = 31;
        public const byte COMMAND_AV = 32;
        public const byte COMMAND_IPPTZ = 33;
        public const byte COMMAND_REQUEST_CONNECTION = 34;
        public const byte COMMAND_REGISTER_UPLINK = 35;
        public const byte COMMAND_LOGIN2 = 36;
        public const byte NUMBER_OF_COMMANDS = 36;

        //подкоманды  COMMAND_GET
        public const byte COMMAND_PLAYER_DAYSLIST = 0;
        /// <summary>
        /// Subcommand codes reuse small numbers that already stand for top-level commands, so the
        /// same byte means different things depending on which command it follows.
        /// </summary>
        public const byte COMMAND_PLAYER_DAYLIST = 1;
        public const byte COMMAND_PLAYER_FILTER = 2;
        public const byte COMMAND_PLAYER_REWIND = 3;
        public const byte COMMAND_PLAYER_PLAY = 4;
        public const byte COMMAND_MACROS_GET = 5;
        public const byte COMMAND_MACROS_SET = 6;
        public const byte COMMAND_GET_MACROSLIST = 7;
        public const byte COMMAND_GET_EVENTLIST = 8;
        public const byte COMMAND_SET_EVENTLIST = 9;
        //подкоманды  COMMAND_SET
        public const byte COMMAND_SET_DETECTOR = 11;
        /// <summary>
        /// This numbering continues the list above; 10 is not assigned.
        /// </summary>
        public const byte COMMAND_GET_DETECTOR = 12;
        public const byte COMMAND_PLAYER_ACK = 13;
        public const byte COMMAND_PLAYER_ZOOMCAM = 14;
        public const byte COMMAND_GET_DISKINFO = 15;
        public const byte COMMAND_PLAYER_SWITCH_RECORD_SRC = 16;
        public const byte COMMAND_PTZ3 = 17;
        public const byte COMMAND_ONVIF = 18;
        public const byte COMMAND_HDDHOTEXCHANGE = 19;
        public const byte COMMAND_GET_CLIENTLIST = 20;
        public const byte COMMAND_STORE_MSG = 21;
        public const byte COMMAND_UPDATE_FIRMWARE = 22;
        public const byte COMMAND_RT_FILTER = 23;
        public const byte COMMAND_HASP_UPDATE = 24;

        public const byte NUMBER_OF_PLAYER_COMMANDS = 23;


        /*--------------------SDK--------------------------*/
        public const byte COMMAND_SDK_WINDOW = 0;
        /// <summary>
        /// SDK codes form a separate numbering that starts again at 0; 7 is not assigned.
        /// </summary>
        public const byte COMMAND_SDK_CAMERA_SHOW = 1;
        public const byte COMMAND_SDK_VERSION = 2;
        public const byte COMMAND_SDK_SET_RECORD_SPEED = 3;
        public const byte COMMAND_SDK_ADD_CAM = 4;
        public const byte COMMAND_SDK_REMOVE_CAM = 5;
        public const byte COMMAND_SDK_OPEN_VIEW = 6;
        public const byte COMMAND_SDK_SET_PLAY_TIME = 8;
        public const byte COMMAND_SDK_PLAY = 9;
        public const byte COMMAND_SDK_GET_MACROS_LIST = 10;
        public const byte COMMAND_SDK_GET_USER_EVENTS = 11;
        public const byte COMMAND_SDK_RAISE_USER_EVENT = 12;
        public const byte COMMAND_SDK_GET_TIME = 13;
        public const byte COMMAND_SDK_SET_TIME = 14;
        public const byte COMMAND_SDK_RAISE_USER_EVENT_BY_MACROSNAME = 15;
        public const byte COMMAND_SDK_PTZ_POSITION = 16;
    }

    /*старт синхронизированные структуры*/
    public struct OnvifCommandsPacket
    {
        /// <summary>
        /// Fixed header, in the order Serialize writes it: version, seqno and camno at offsets 0, 4
        /// and 8, the 16-byte ip at 12, port at 28, timeout at 30, and the payload length at 32.
        /// From version 2 on, tcp_hold_sock follows at 36.
        /// </summary>
        public int version;
        public int seqno;
        public int camno;
        /// <summary>
        /// Serialize copies ip whole at offset 12 and then advances 16, so ip must be non-null and
        /// exactly 16 bytes long to keep the fields after it at their offsets.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ip;
        public ushort port;
        public short timeout;
        /// <summary>
        /// Serialize ignores this field and writes data.Length instead; Deserialize fills it from
        /// the buffer and uses it to size data.
        /// </summary>
        public int datasize;
        public int tcp_hold_sock;

        /// <summary>
        /// Payload that follows the header; null is written as an empty payload with length 0.
        /// </summary>
        public byte[] data;

        /// <summary>
        /// The buffer is always 40 bytes plus the payload, which is room for the version-2 header.
        /// The ver argument, not the version field, decides whether tcp_hold_sock is written, while
        /// Deserialize decides by the version field it reads, so the two should agree for a round
        /// trip. For example, ver 2 with a 10-byte payload gives 50 bytes, with the payload at 40.
        /// With ver 1 the payload starts at 36 and the last four bytes of the buffer stay zero.
        /// </summary>
        public byte[] Serialize(int ver)
        {
            int payloadLength = data != null ? data.Length : 0;
            int curpos = 0;
            byte[] buffer = new byte[40 + payloadLength];
            BitConverter.GetBytes(version).CopyTo(buffer, curpos);
            curpos += sizeof(int);
            BitConverter.GetBytes(seqno).CopyTo(buffer, curpos);
            curpos += sizeof(int);
            BitConverter.GetBytes(camno).CopyTo(buffer, curpos);
            curpos += sizeof(int);
            ip.CopyTo(buffer, curpos);
            curpos += 16;
            BitConverter.GetBytes(port).CopyTo(buffer, curpos);
            curpos += 2;
            BitConverter.GetBytes(timeout).CopyTo(buffer, curpos);
            curpos += 2;
            BitConverter.GetBytes(payloadLength).CopyTo(buffer, curpos);
            curpos += sizeof(int);
            if (ver > 1)     //только для версии 2 записывает дополнительное поле которое добавилось во 2ую версию
            {
                BitConverter.GetBytes(tcp_hold_sock).CopyTo(buffer, curpos);
                curpos += sizeof(int);
            }
            if (data != null)
            {
                data.CopyTo(buffer, curpos);
            }
            return buffer;
        }

        /// <summary>
        /// Reads the header in Serialize's order and reads tcp_hold_sock only when the stored
        /// version is above 1. A buffer too short for the header makes BitConverter throw. For
        /// example, a version-1 buffer of 46 bytes with datasize 10 leaves curpos at 36 and exactly
        /// 10 bytes for data.
        /// </summary>
        public static OnvifCommandsPacket Deserialize(byte[] buffer)
        {
            OnvifCommandsPacket structure = new OnvifCommandsPacket();
            int curpos = 0;
            structure.version = BitConverter.ToInt32(buffer, curpos);
            curpos += sizeof(int);
            structure.seqno = BitConverter.ToInt32(buffer, curpos);
            curpos += sizeof(int);
            structure.camno = BitConverter.ToInt32(buffer, curpos);
            curpos += sizeof(int);
            structure.ip = new byte[16];
            Array.Copy(buffer, curpos, structure.ip, 0, 16);
            curpos += 16;
            structure.port = BitConverter.ToUInt16(buffer, curpos);
            curpos += 2;
            structure.timeout = BitConverter.ToInt16(buffer, curpos);
            curpos += 2;
            structure.datasize = BitConverter.ToInt32(buffer, curpos);
            curpos += sizeof(int);
            if (structure.version > 1)     //только для версии 2 парсит дополнительное поле которое добавилось во 2ую версию
            {
                structure.tcp_hold_sock = BitConverter.ToInt32(buffer, curpos);
                curpos += sizeof(int);
            }
            // Rejects a negative size, or one larger than the bytes left after the header. Any
            // bytes beyond datasize are ignored.
            if (structure.datasize < 0 || structure.datasize > buffer.Length - curpos)
                throw new ArgumentException("Invalid data size in OnvifCommandsPacket", "buffer");
            structure.data = new byte[structure.datasize];
            Array.Copy(buffer, curpos, structure.data, 0, structure.datasize);

            return structure;
        }
    }

    /// <summary>
    /// Plain holder of controller status values with no logic of its own; this class does not set
    /// the length of hddTemp.
    /// </summary>
    public class ArecaInfo
    {
        public uint raidFailMask;
        public uint volFailMask;
        public uint volStatus;
        public uint volProgress;
        public ushort fanSpeed;
        public ushort cpuTemp;
        public ushort controllerTemp;
        public ushort[] hddTemp;
    }

    /// <summary>
    /// Plain holder of one disk's report. Size is also read by GetDiskImageIndex to tell newer
    /// records, which carry ControllerIndex and SlotIndex, from older ones.
    /// </summary>
    public class DiskInfo
    {
        public int Index;
        public int Size;
        public byte HostNo;
        public byte ID;
        public byte Lun;
        public byte Channel;
        public byte Enabled;
        public FileSystemType Type;
        public byte Stopped;
        public byte IsRemovable;
        public sbyte WasFormatted;
        public sbyte WasChecked;
        public sbyte SMARTStatus;
        public uint TotalSpace;
        public uint FreeSpace;
        public string Model;
        /// <summary>
        /// Nullable, so these two values can be absent from a report while the others are set.
        /// </summary>
        public uint? DroppedFrames;
        public uint? LimitBufSize;
        public uint CurBufSize;
        public uint MaxBufSize;
        public byte ControllerIndex;
        public byte SlotIndex;
        public byte CurrentTemperature;
        public byte MaxTemperature;

        /// <summary>
        /// Number (1..hddCount) of the hot-swap bay the disk sits in, as the case pictures number
        /// them; 0 when it cannot be told (unknown case, or a disk outside the bays). Servers that
        /// report controller and slot (records of 90 bytes and more) place the disk by them, the
        /// bays being shared evenly among the mptnum controllers; older records give the SCSI id.
        /// </summary>
        public int GetDiskImageIndex(int caseId, int hddCount, int mptnum)
        {
            if (caseId < 0 || hddCount <= 0)
                return 0;
            int bay;
            // Example: Size 90, hddCount 16, mptnum 2, ControllerIndex 1 and SlotIndex 3 give 1 *
            // (16 / 2) + 3 + 1 = 12. The division is integer division, so 10 bays over 3
            // controllers gives 3 bays each.
            if (Size >= 90)
                bay = (mptnum > 1 ? ControllerIndex * (hddCount / mptnum) : 0) + SlotIndex + 1;
            else
                bay = ID + 1;
            // Any computed bay outside 1..hddCount maps to 0; for example, an older record with ID
            // 20 in a 16-bay case gives bay 21, so the result is 0.
            return bay >= 1 && bay <= hddCount ? bay : 0;
        }
    }

    /// <summary>
    /// Информация о одном подключенном клиенте.
    /// </summary>
    public class ConnectedClientInfo
    {
        public int UserId;
        public int Port;
        public int HostIP;
    }

    /// <summary>
    /// Информация о одном подключенном клиенте.
    /// </summary>
    public class ConnectedClientInfo2 : ConnectedClientInfo
    {
        /// <summary>
        /// Extends the base client entry with interface and role flags; the base fields are
        /// inherited unchanged.
        /// </summary>
        public int ConnectedInterface;
        public bool IsPlayer;
        public bool IsNotificationSubscribed;
    }

    /// <summary>
    /// фильтр просмотра записей для работы с плеером + для работы просмотра записи - пересчитан для 16/32 камер
    /// </summary>
    public struct SStorageFilter
    {
        /// <summary>
        /// Masks are held as 32-bit values here; To16CamsVersion keeps only the low 16 bits of
        /// each.
        /// </summary>
        public uint cammask;//PlayerFilter has 16 bits mask
        public uint alarmmask;
        public uint motionmask;
        public byte audiomask;
        public byte direction;
        public int timepos;
        public uint analitycsMask;//PlayerFilter has 32 bits mark
        public int skipsec;
        public uint ext_audio_mask; // 32 bits mask for cameras with at least one audio track

        /// <summary>
        /// Every value is printed in hex, including timepos and skipsec. ext_audio_mask is printed
        /// under the label AudioMask, after audiomask.
        /// </summary>
        public override string ToString()
        {
            return "{" +
                   string.Format(
                       "cammask = {0:X} AlarmMask = {1:X} MotionMask = {2:X} audiomask = {3:X} AudioMask = {4:X} direction = {5:X} timepos = {6:X} analitycsMask = {7:X} skipsec = {8:X}",
                       cammask, alarmmask, motionmask, audiomask, ext_audio_mask, direction, timepos, analitycsMask, skipsec) + "}";
        }

        /// <summary>
        /// The unboxing cast throws for null or for any object that is not an SStorageFilter.
        /// Otherwise the result is true only when all nine fields match.
        /// </summary>
        public override bool Equals(object obj)
        {
            SStorageFilter filter2 = (SStorageFilter)obj;
            return filter2.cammask == this.cammask
                && filter2.alarmmask == this.alarmmask
                && filter2.motionmask == this.motionmask
                && filter2.audiomask == this.audiomask
                && filter2.direction == this.direction
                 && filter2.timepos == this.timepos
                && filter2.analitycsMask == this.analitycsMask
                 && filter2.skipsec == this.skipsec
                 && filter2.ext_audio_mask == this.ext_audio_mask;
        }

        public static bool operator ==(SStorageFilter filter1, SStorageFilter filter2)
        {
            return filter1.Equals(filter2);
        }

        public static bool operator !=(SStorageFilter filter1, SStorageFilter filter2)
        {
            return !(filter1 == filter2);
        }

        /// <summary>
        /// A constant hash agrees with Equals, because equal filters always get the same hash, but
        /// every filter falls into the same bucket of a hash-based collection.
        /// </summary>
        public override int GetHashCode()
        {
            return 1;
        }

        /// <summary>
        /// Each cast to ushort keeps the low 16 bits, so a cammask of 0x00010003 becomes 0x0003.
        /// analitycsMask is not carried over.
        /// </summary>
        internal PlayerFilter_16 To16CamsVersion()
        {
            return new PlayerFilter_16 {
                cammask = (ushort) cammask, alarmmask = (ushort) alarmmask, motionmask = (ushort) motionmask, 
                audiomask = audiomask, direction = direction, timepos = timepos, 
                skipsec = skipsec, ext_audio_mask = (ushort) ext_audio_mask
            };
        }

        /// <summary>
        /// motionmask is not carried over. skipframes receives analitycsMask only when
        /// supportVideoAnalitics is true, and 0 otherwise.
        /// </summary>
        internal PlayerFilter_32 To32CamsVersion(bool supportVideoAnalitics)
        {
            return new PlayerFilter_32 {
                cammask = cammask, alarmmask = alarmmask, 
                audiomask = audiomask, direction = direction, timepos = timepos, 
                skipframes = (uint) (supportVideoAnalitics ? analitycsMask : 0), 
                skipsec = skipsec, ext_audio_mask = ext_audio_mask
            };
        }

        /// <summary>
        /// Carries every field except analitycsMask.
        /// </summary>
        internal StorageFilter_32 ToStorage32CamsVersion()
        {
            return new StorageFilter_32 {
                cammask = cammask, alarmmask = alarmmask, motionmask = motionmask, 
                audiomask = audiomask, direction = direction, timepos = timepos, 
                skipsec = skipsec, ext_audio_mask = ext_audio_mask
            };
        }
    }

    /// <summary>
    /// фильтр просмотра записей для работы с плеером
    /// </summary>
    public class SStorageFilter2
    {
        /// <summary>
        /// Three per-camera tables with 32 entries each, filled by SetCameraSkip from its skip,
        /// preddetskip and detskip arguments.
        /// </summary>
        uint[] record = new uint[32];
        uint[] motion = new uint[32];
        uint[] alarm = new uint[32];

        /// <summary>
        /// For 32 cameras the result is 256 bytes: record entries at bytes 0 to 127 and alarm
        /// entries at 128 to 255, with motion not written. Any other maxCams gives 192 bytes
        /// covering the first 16 cameras. Record entries start at 0, motion at
        /// StorageFilter2CamOffset entries in, and alarm at twice that. With an offset of 16 the
        /// three blocks fill bytes 0 to 63, 64 to 127 and 128 to 191. With an offset above 16 the
        /// writes pass the end of the array and CopyTo throws.
        /// </summary>
        public byte[] GetData(int maxCams)
        {
            byte[] data;
            if (maxCams == 32)
            {
                data = new byte[256];
                for (int i = 0; i < 32; i++)
                {
                    BitConverter.GetBytes(record[i]).CopyTo(data, i * 4);
                    BitConverter.GetBytes(alarm[i]).CopyTo(data, (i + 32) * 4);
                }
            }
            else
            {
                data = new byte[192];
                for (int i = 0; i < 16; i++)
                {
                    BitConverter.GetBytes(record[i]).CopyTo(data, i * 4);
                    BitConverter.GetBytes(motion[i]).CopyTo(data, (i + ProtectedConsts.StorageFilter2CamOffset) * 4);
                    BitConverter.GetBytes(alarm[i]).CopyTo(data, (i + ProtectedConsts.StorageFilter2CamOffset * 2) * 4);
                }
            }
            return data;
        }

        /// <summary>
        /// Zeroes all 96 entries, giving the same state as a new instance.
        /// </summary>
        public void Reset()
        {
            Array.Clear(record, 0, record.Length);
            Array.Clear(motion, 0, motion.Length);
            Array.Clear(alarm, 0, alarm.Length);
        }

        /// <summary>
        /// A camera number outside 0..31 is silently ignored. A negative skip value wraps when
        /// cast, so -1 is stored as 0xFFFFFFFF.
        /// </summary>
        public void SetCameraSkip(int camno, int skip, int preddetskip, int detskip)
        {
            if (camno < 0 || camno >= record.Length)
                return;

            record[camno] = (uint)skip;
            motion[camno] = (uint)preddetskip;
            alarm[camno] = (uint)detskip;
        }

        /// <summary>
        /// Copies values into this instance's own arrays, so the two filters do not share storage
        /// afterwards; a null argument throws.
        /// </summary>
        public void CopyFrom(SStorageFilter2 filter2)
        {
            filter2.record.CopyTo(record, 0);
            filter2.motion.CopyTo(motion, 0);
            filter2.alarm.CopyTo(alarm, 0);
        }

        /// <summary>
        /// The cast throws for an object of another type, while null returns false. All three
        /// tables are compared through commonUtils.Utils.equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            SStorageFilter2 filter2 = (SStorageFilter2)obj;
            if ((object)filter2 == null)
                return false;

            return commonUtils.Utils.equals(record, filter2.record)
                && commonUtils.Utils.equals(motion, filter2.motion)
                && commonUtils.Utils.equals(alarm, filter2.alarm);
        }

        /// <summary>
        /// Two nulls are equal. A null on the left only equals a null on the right, and a null on
        /// the right makes Equals return false.
        /// </summary>
        public static bool operator ==(SStorageFilter2 filter1, SStorageFilter2 filter2)
        {
            if ((object)filter1 == null)
                return (object)filter2 == null;

            return filter1.Equals(filter2);
        }

        public static bool operator !=(SStorageFilter2 filter1, SStorageFilter2 filter2)
        {
            return !(filter1 == filter2);
        }

        /// <summary>
        /// Constant hash, so it agrees with Equals for any pair of filters.
        /// </summary>
        public override int GetHashCode()
        {
            return 1;
        }

        /// <summary>
        /// Lists the first StorageFilter2CamOffset cameras as "i = {record, motion, alarm}". With
        /// an offset of 2 and cleared tables this gives "0 = {0, 0, 0}, 1 = {0, 0, 0}", with the
        /// trailing separator trimmed.
        /// </summary>
        public override string ToString()
        {
            string s = string.Empty;
            // ReSharper disable once ForCanBeConvertedToForeach
            for (int i = 0; i < ProtectedConsts.StorageFilter2CamOffset; ++i)
            {
                s += i + " = {" + record[i] + ", " + motion[i] + ", " + alarm[i] + "}, ";
            }
            return s.TrimEnd(new[] { ',', ' ' });
        }
    }

    /// <summary>
    /// Данные, передаваемые информацию о записи. Передаются при запросе на получение информации о записи на определенные сутки.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ToDebugString()}")]
    public sealed class StorageItemRecord
    {
        /// <summary>
        /// Start of the record as an index that ToDebugString turns into a time through
        /// Utils.TimeConverter.timeIndex2time; ToDaysString instead reads the same field as a day
        /// index.
        /// </summary>
        public int Index { get; private set; }

        public int Duration { get; private set; }

        public uint AlarmMask { get; private set; }

        public uint MotionMask { get; private set; }

        public uint RecordMask { get; private set; }

        public byte MiscMask { get; private set; } // 1 byte may be not enough for mask of storages/mirrors

        public uint AudioMask { get; private set; }

        /// <summary>
        /// Derived from Index and Duration. The setter stores the difference, so Index must be set
        /// first; for example, Index 1000 with LastIndex 1300 gives Duration 300.
        /// </summary>
        public int LastIndex { get { return Index + Duration; } private set { Duration = value - Index; } }

        /// <summary>
        /// Used only by the FromBytes factories, which fill the properties one at a time.
        /// </summary>
        private StorageItemRecord()
        {
        }

        public StorageItemRecord(int index, int duration, uint alarmmask, uint motionmask, uint recordmask, byte miscmask, uint audiomask)
        {
            Index = index;
            Duration = duration;
            AlarmMask = alarmmask;
            MotionMask = motionmask;
            RecordMask = recordmask;
            MiscMask = miscmask;
            AudioMask = audiomask;
        }

        /// <summary>
        /// Used by the DebuggerDisplay attribute on the class.
        /// </summary>
        public string ToDebugString()
        {
            return "Start = " + Utils.TimeConverter.timeIndex2time(Index) + ", Duration = " + Duration;
        }

        /// <summary>
        /// Layout: Index at bytes 0 to 3, then the low 16 bits of AlarmMask at 4, MotionMask at 6
        /// and RecordMask at 8, MiscMask at 10, and AudioMask at 11 and 12. The writes reach byte
        /// 12, so DayListRecordSizeV3 must be at least 13 or CopyTo throws. The field order matches
        /// what FromBytes16Cams reads.
        /// </summary>
        public byte[] ToBytes16Cams()
        {
            byte[] data = new byte[ProtectedConsts.DayListRecordSizeV3];
            BitConverter.GetBytes(Index).CopyTo(data, 0);
            BitConverter.GetBytes((UInt16)(AlarmMask)).CopyTo(data, 4);
            BitConverter.GetBytes((UInt16)(MotionMask)).CopyTo(data, 6);
            BitConverter.GetBytes((UInt16)(RecordMask)).CopyTo(data, 8);
            data[10] = MiscMask;
            BitConverter.GetBytes((UInt16)(AudioMask)).CopyTo(data, 11);
            return data;
        }

        /// <summary>
        /// A recordSize of at least Cams32DaySegmentRecordSize inserts LastIndex at byte 4 and
        /// shifts the later fields by 4. With the sizes shown, a 21-byte record holds RecordMask at
        /// 8, AlarmMask at 12, AudioMask at 16 and MiscMask at 20. A 17-byte record holds them at
        /// 4, 8, 12 and 16. MotionMask is not written in either form.
        /// </summary>
        public byte[] ToBytes32Cams(int recordSize)
        {
            byte[] data = new byte[recordSize];
            int curpos = 0;
            BitConverter.GetBytes(Index).CopyTo(data, 0);
            if (recordSize >= ProtectedConsts.Cams32DaySegmentRecordSize)
            {
                BitConverter.GetBytes(LastIndex).CopyTo(data, 4);
                curpos += sizeof(int);
            }
            BitConverter.GetBytes(RecordMask).CopyTo(data, curpos + 4);
            BitConverter.GetBytes(AlarmMask).CopyTo(data, curpos + 8);
            BitConverter.GetBytes(AudioMask).CopyTo(data, curpos + 12);
            data[curpos + 16] = MiscMask;
            return data;
        }

        /// <summary>
        /// Mirrors ToBytes32Cams, moving the later offsets by 4 when the end index is present.
        /// MotionMask stays 0. Duration stays 0 unless the segment form sets it through LastIndex.
        /// </summary>
        public static StorageItemRecord FromBytes32Cams(byte[] data, int startIndex, int recordSize)
        {
            StorageItemRecord record = new StorageItemRecord();

            record.Index = BitConverter.ToInt32(data, startIndex);
            if (recordSize >= ProtectedConsts.Cams32DaySegmentRecordSize)
            {
                record.LastIndex = BitConverter.ToInt32(data, startIndex + 4);
                startIndex += sizeof(int);
            }
            record.RecordMask = BitConverter.ToUInt32(data, startIndex + 4);
            record.AlarmMask = BitConverter.ToUInt32(data, startIndex + 8);
            record.AudioMask = BitConverter.ToUInt32(data, startIndex + 12);
            record.MiscMask = data[startIndex + 16];
            return record;
        }

        /// <summary>
        /// A record shorter than DayListRecordSizeV2 has no record or misc field, so RecordMask is
        /// set to all 16 cameras and MiscMask to 0x03. Every record read this way gets a fixed
        /// Duration of 300.
        /// </summary>
        public static StorageItemRecord FromBytes16Cams(byte[] data, int startIndex, int recordSize)
        {
            StorageItemRecord record = new StorageItemRecord();

            int curpos = startIndex;
            record.Index = BitConverter.ToInt32(data, curpos);
            curpos += sizeof(int);
            record.AlarmMask = BitConverter.ToUInt16(data, curpos);
            curpos += sizeof(UInt16);
            record.MotionMask = BitConverter.ToUInt16(data, curpos);
            curpos += sizeof(UInt16);
            if (recordSize >= ProtectedConsts.DayListRecordSizeV2)
            {
                record.RecordMask = BitConverter.ToUInt16(data, curpos);
                curpos += sizeof(UInt16);
                record.MiscMask = data[curpos];
                ++curpos;
            }
            else
            {
                record.RecordMask = UInt16.MaxValue;//16 cameras
                record.MiscMask = 0x03;//for backward capability
            }
            // AudioMask is read only from records of at least the version-3 size.
            if (recordSize >= ProtectedConsts.DayListRecordSizeV3)
            {
                record.AudioMask = BitConverter.ToUInt16(data, curpos);
            }
            else
            {
                record.AudioMask = 0;
            }
            record.Duration = 5 * 60;
            return record;
        }

        private bool Equals(StorageItemRecord other)
        {
            // Compares all seven stored properties; LastIndex follows from Index and Duration, so
            // it needs no separate check.
            return !ReferenceEquals(null, other) && Index == other.Index && Duration == other.Duration && AlarmMask == other.AlarmMask && MotionMask == other.MotionMask && RecordMask == other.RecordMask && MiscMask == other.MiscMask && AudioMask == other.AudioMask;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj is StorageItemRecord && Equals((StorageItemRecord)obj);
        }

        public override int GetHashCode()
        {
            // Mixes the same seven properties that Equals compares with the multiplier 397, so
            // equal records hash alike; overflow wraps in the default unchecked context.
            return ((((((((Index * 397) ^ Duration) * 397) ^ (int)AlarmMask) * 397) ^ (int)MotionMask) * 397 ^ (int)RecordMask) * 397 ^ MiscMask.GetHashCode()) * 397 ^ (int)AudioMask;
        }

        /// <summary>
        /// A null on the left equals only a null on the right; otherwise the typed Equals decides,
        /// and it returns false for a null on the right.
        /// </summary>
        public static bool operator ==(StorageItemRecord record1, StorageItemRecord record2)
        {
            if ((object)record1 != null)
                return record1.Equals(record2);

            return ((object)record2 == null);
        }

        public static bool operator !=(StorageItemRecord record1, StorageItemRecord record2)
        {
            return !(record1 == record2);
        }
    }

    /// <summary>
    /// Wraps a list of records. None of the members shown take RWlock; it is exposed through Lock
    /// so callers can coordinate access themselves.
    /// </summary>
    public class StorageItemRecordCollection : IEnumerable<StorageItemRecord>
    {
        List<StorageItemRecord> list;

        /// <summary>
        /// Only stored and returned through ОжидаемПриходДанных; nothing in this class reads it.
        /// </summary>
        bool ожидаемПриходДанных;

        NamedReaderWriterLock RWlock = new NamedReaderWriterLock("StorageItemRecordCollection.RWlock", false);
        /// <summary>
        /// One shared instance. Add and Clear are not blocked on it, so a change made through it is
        /// seen everywhere Empty is used.
        /// </summary>
        public static readonly StorageItemRecordCollection Empty = new StorageItemRecordCollection();

        public StorageItemRecordCollection()
        {
            list = new List<StorageItemRecord>();
        }

        public int Count { get { return list.Count; } }

        public void Clear()
        {
            list.Clear();
        }

        public bool ОжидаемПриходДанных
        {
            get { return ожидаемПриходДанных; }
            set{ ожидаемПриходДанных = value;}
        }

        public NamedReaderWriterLock Lock { get {return this.RWlock; } }

        public void Add(StorageItemRecord record)
        {
            list.Add(record);
        }

        public void Remove(StorageItemRecord record)
        {
            list.Remove(record);
        }

        /// <summary>
        /// Reads each Index as a day index and joins the short dates, which depend on the current
        /// culture; an empty collection gives "{}".
        /// </summary>
        public string ToDaysString()
        {
            string s = "{";
            foreach (StorageItemRecord rec in this)
                s += Utils.TimeConverter.dayIndex2Date(rec.Index).ToShortDateString() + ", ";
            return s.TrimEnd(new[] { ',', ' ' }) + "}";
        }

        /// <summary>
        /// Reads each Index as a time index and joins long time strings; an empty collection gives
        /// "{}".
        /// </summary>
        public string ToDayString()
        {
            string s = "{";
            foreach (StorageItemRecord rec in this)
                s += Utils.TimeConverter.timeIndex2time(rec.Index).ToLongTimeString() + ", ";
            return s.TrimEnd(new[] { ',', ' ' }) + "}";
        }

        /// <summary>
        /// Returns the list's own enumerator, so adding or removing records while enumerating
        /// throws InvalidOperationException.
        /// </summary>
        public IEnumerator<StorageItemRecord> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}
