/*
 * Builds and parses framed packets. Each buffer starts with the magic sequence from packetConsts,
 * then the packet type at offset 8 and the payload size at offset 12 as 32-bit integers, and the
 * payload from PHEADERSIZE on. The building constructors assemble that layout and then XOR the
 * whole buffer, header included, with one magic byte picked by the key. ParsePacketHeader reads
 * the type and size back. packetConsts.Deserialize must have run first, because both magic and
 * PHEADERSIZE come from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Buffers;
using commonUtils;
using System.Net;

namespace packetParser{
    /// <summary>
    /// Базовый класс пакета. Содержит методы для упаковки и распаковки пакетов. Класс содержит так же ссылку на буфер пакета.
    /// </summary>
    public class TPacket{
        #region Описание гонок
        /// <summary>
        /// При показе качественного буфера после декодирования происходит переключение буферов и для их использования алгоритму требуется
        /// какое-то время. Для предотвращения порчи видимого кадра, на его использование ставится счетчик.
        /// </summary>
        public readonly vi.NamedObject SyncRoot=new vi.NamedObject("TPacket.SyncRoot");
        /// <summary>
        /// Net count of Capture calls over Release calls; Busy reports true while it is not zero,
        /// so every Capture needs a matching Release.
        /// </summary>
        private int UseCounter;
        public void Capture(){
            using(vi.TimedLock sl=vi.TimedLock.Lock(SyncRoot)){
                System.Threading.Interlocked.Increment(ref UseCounter);
            }
        }
        public void Release(){
            using(vi.TimedLock sl=vi.TimedLock.Lock(SyncRoot)){
                System.Threading.Interlocked.Decrement(ref UseCounter);
            }
        }
        public bool Busy(){
            using(vi.TimedLock sl=vi.TimedLock.Lock(SyncRoot)){
                // object.Equals boxes both ints and compares their values, so this is the same as
                // UseCounter != 0.
                return !object.Equals(UseCounter,0);
            }
        }
        #endregion
        public byte[] buffer;
        public int dataSize;
        public int bufCapacity;
        /// <summary>
        /// Copies BufferSize bytes from raw memory into a new array of that size and writes no
        /// header, so the source must already be a framed packet.
        /// </summary>
        public unsafe TPacket(byte* Buffer,int BufferSize){
            bufCapacity=dataSize=BufferSize;
            buffer=new byte[bufCapacity];
            fixed(byte* BufPtr=buffer){
                Codecs.TJpeg.j_copy(BufPtr,Buffer,dataSize,1,0,0,1);
            }
        }
        /// <summary>
        /// Wraps the caller's array without copying; bufferSize sets both dataSize and bufCapacity
        /// and may be smaller than buffer.Length.
        /// </summary>
        public TPacket(byte[] buffer,int bufferSize){
            bufCapacity=dataSize=bufferSize;
            this.buffer=buffer;
        }
        public TPacket(byte[] Data,uint Key,EPacketType pt,byte? command=null){
            // The optional command byte sits right after the header and counts in the size field:
            // with a 16-byte header, 10 data bytes and a command give a size field of 11 and a
            // 27-byte buffer.
            int commandSize=command==null?0:1;
            bufCapacity=dataSize=Data.Length+packetConsts.PHEADERSIZE+commandSize;
            buffer=new byte[bufCapacity];
            packetConsts.magic.CopyTo(buffer,0);
            BitConverter.GetBytes((int)pt).CopyTo(buffer,8);
            BitConverter.GetBytes(Data.Length+commandSize).CopyTo(buffer,12);
            if(command!=null){
                buffer[packetConsts.PHEADERSIZE]=(byte)command;
            }
            Data.CopyTo(buffer,packetConsts.PHEADERSIZE+commandSize);
            xorData(buffer,Key);
        }
        /// <summary>
        /// Concatenates the parts after the header; data_Size is the declared payload size, and
        /// bytes the parts leave unfilled stay zero.
        /// </summary>
        public TPacket(IEnumerable<byte[]> data,int data_Size,uint Key,EPacketType pt){
            bufCapacity=dataSize=data_Size+packetConsts.PHEADERSIZE;
            buffer=new byte[bufCapacity];
            packetConsts.magic.CopyTo(buffer,0);
            BitConverter.GetBytes((int)pt).CopyTo(buffer,8);
            BitConverter.GetBytes(data_Size).CopyTo(buffer,12);
            int destOffset=packetConsts.PHEADERSIZE;
            foreach(byte[] b in data){
                // Checked before copying, so parts that add up to more than data_Size throw before
                // anything is written past the buffer.
                if(destOffset+b.Length>bufCapacity){
                    throw new System.ArgumentException("Передано больше данных, чем было заявлено","data_Size");
                }
                b.CopyTo(buffer,destOffset);
                destOffset+=b.Length;
            }
            xorData(buffer,Key);
        }
        /// <summary>
        /// A packet of the given type without a command byte: header, then the data (zeros when
        /// Data is null), XORed with the exchange key.
        /// </summary>
        public unsafe TPacket(byte* Data, int DataSize, uint Key, EPacketType pt) {
            bufCapacity = dataSize = DataSize + packetConsts.PHEADERSIZE;
            buffer = new byte[bufCapacity];
            packetConsts.magic.CopyTo(buffer, 0);
            BitConverter.GetBytes((int)pt).CopyTo(buffer, 8);
            BitConverter.GetBytes(DataSize).CopyTo(buffer, 12);
            if (Data != null)
                for (int i = 0; i < DataSize; i++)
                    buffer[packetConsts.PHEADERSIZE + i] = Data[i];
            xorData(buffer, Key);
        }
        public unsafe TPacket(byte Command, byte* Data, int DataSize, uint Key, EPacketType pt) {
            // The size field is DataSize + 1 because the command byte is counted as payload.
            bufCapacity = dataSize = DataSize + packetConsts.PHEADERSIZE + 1;
            buffer = new byte[bufCapacity];
            packetConsts.magic.CopyTo(buffer, 0);
            fixed (byte* bufPtr = buffer) {
                ((int*)(bufPtr + 8))[0] = (int)pt;
                ((int*)(bufPtr + 12))[0] = DataSize + 1;//добавляем 1 из-за команды
                (bufPtr + packetConsts.PHEADERSIZE)[0] = Command;
                for (int i = 0; i < DataSize; i++) {
                    (bufPtr + packetConsts.PHEADERSIZE + 1)[i] = Data[i];//+1, поскольку в начале Command для зеркала
                }
                // The same XOR as xorData, done inline over the whole buffer; key 0 leaves the
                // packet plain.
                if(Key!=0){
                    int i;
                    // Key % 8 picks one magic byte as the XOR value, e.g. key 13 uses magic[5].
                    byte kk=packetConsts.magic[Key%8u];
                    for(i=0;i<dataSize;i++){
                        bufPtr[i]=(byte)(bufPtr[i]^kk);
                    }
                }
            }
        }

        public static readonly char[] delimiters = new char[] { '=', ' ', '\"', ',', '\0' };
        private static bool CheckMagicSeq(byte[] header) {
            int k;
            bool res = true;

            for (k = 0; k < 7; k++) {
                if (packetConsts.magic[k] != header[k]) {
                    res = false;
                    break;
                }
            }

            return res;

        }
        /// <summary>
        /// The header must be XOR-decoded already, since the magic is compared in plain form; on a
        /// mismatch it returns false with ptNone and size 0. At least 16 bytes are read.
        /// </summary>
        public static unsafe bool ParsePacketHeader(byte[] header, out SPacketHeader PacketHeader) {

            if (!CheckMagicSeq(header)) {
                PacketHeader.PacketType = EPacketType.ptNone;
                PacketHeader.size = 0;
                return false;
            }
            fixed (byte* src = header) {
                PacketHeader.PacketType = (EPacketType)(((int*)(src + 8))[0]);
                PacketHeader.size = ((int*)(src + 12))[0];
            }
            return true;
        }
        /// <summary>
        /// Reads type and size at the given offset with no magic check and always returns true.
        /// </summary>
        public static unsafe bool ParsePacketHeader(byte[] header,int offset, ref SPacketHeader PacketHeader){
            fixed(byte* src=header){
                PacketHeader.PacketType=(EPacketType)(((int*)(src+8+offset))[0]);
                PacketHeader.size=((int*)(src+12+offset))[0];
            }
            return true;
        }


        /// <summary>
        /// Layout: 4 bytes of IPv4 address, a command byte, a login length byte, the login, then
        /// the value up to the end.
        /// </summary>
        public static void parseLogPacket(TBuffer buf,out string src_ip,out byte command,out string login,out string val){
            // Bounds the length by the array so a DataSize larger than the buffer is never read
            // past.
            int dataSize=Math.Min(buf.DataSize,buf.buffer.Length);
            if(dataSize<6){
                src_ip="";
                command=0;
                login="";
                val="";
                return;
            }
            unsafe{
                fixed(byte* pData=buf.buffer){
                    // The uint is read in machine order; on little-endian machines IPAddress(long)
                    // then yields the four bytes in the order they appear.
                    var ip=new System.Net.IPAddress(((uint*)(pData))[0]);
                    src_ip=ip.ToString();
                    command = pData[4];
                    // The login length is clamped to the bytes left, e.g. dataSize 20 with a
                    // length byte of 30 gives loginLen 14 and valLen 0.
                    int loginLen=Math.Min((int)pData[5],dataSize-6);
                    int valLen = dataSize - loginLen - 6;
                    
                    login = commonUtils.DominationEncoding.GetString(buf.buffer, 6, dataSize - valLen);
                    val="";
                    if(valLen>0){
                        val=commonUtils.DominationEncoding.GetString(buf.buffer,6+loginLen,dataSize);
                    }
                }
            }
        }
        /// <summary>
        /// Декодирование буфера (XOR) в соответствии с ключом обмена
        /// </summary>
        /// <param name="data">буфер</param>
        /// <param name="Key">ключ обмена, зависит от типа соединения</param>
        /// <param name="datasize">размер буфера</param>
        public static unsafe void xorData(byte* data, uint Key, int datasize) {
            // XOR with one byte is its own inverse, so the same call encodes and decodes.
            if(Key!=0){
                int k;
                byte kk = packetConsts.magic[Key % 8u];
                for (k = 0; k < datasize; k++) {
                    data[k] = (byte)(data[k] ^ kk);
                }
            }
        }
        /// <summary>
        /// Covers the whole array, not only dataSize.
        /// </summary>
        public static void xorData(byte[] data,uint Key){
            if(Key!=0){
                int k;
                byte kk=packetConsts.magic[Key % 8u];
                for (k = 0; k < data.Length; k++) {
                    data[k] = (byte)(data[k]^kk);
                }
            }
        }
    }
}
