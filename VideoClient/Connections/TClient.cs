using System;
using System.Linq;
using System.Threading;

using Utils;
using Buffers;
using packetParser;
using Codecs;
using Codecs;
using Decoders;
using vi;
using Domination.Net;

namespace Connections {
    public abstract class TClient : IStreamClient, IClient {
        #region IStreamClient

        private readonly NamedReaderWriterLock decodedBuffers_SyncRoot = new NamedReaderWriterLock("DecodedBuffers_SyncRoot");
        public NamedReaderWriterLock DecodedBuffers_SyncRoot { get { return decodedBuffers_SyncRoot; } }

        protected TClient(Host host) {
            Host = host;

        }
        #region Сокеты

        public IBufferDispatcher BufferDispatcher {
            get;
            set;
        }

        /// <summary>
        /// Специальный буфер для отправки пакетов.
        /// ВНИМАНИЕ! Перед отправкой необходимо захватить этот буфер (Capture) и записать сначала является ли пакет зеркалом или
        /// нет (в свойство PacketType)
        /// </summary>
        public TBuffer OutBuffer {
            get;
            protected set;
        }
        public TBuffer ReceiveBuffer { get; protected set; }
        #endregion
        public IBuffersManager BuffersManager { get; set; }

        public abstract Decoders.DecodeStatistic GetDecodeStatistic(int camIndex);

        #region NeedDecode
        /// <summary>Возвращает или задает признак, что клиенту требуется декодировать артефакты</summary>
        public bool NeedDecode { 
            get { return needDecode; }
            set {
                if (needDecode != value) {
                    needDecode = value;
                    if (DecodeContext != null)
                        DecodeContext.IFrameRequired = true;
                    if (NeedDecodeChanged != null)
                        NeedDecodeChanged(this, value);
                }
            }
        }
        
        private bool needDecode;

        public event NeedDecodeChangedEventHandler NeedDecodeChanged;
        #endregion

        public DateTime RecieveTime { get { return OutBuffer.RecieveTime; } }
        public virtual Domination.Net.Host Host { get; set; }

        #region TimeOffset
        /// <summary>Возвращает или задает смещение клиента по времени относительно сервера в секундах</summary>
        public virtual int TimeOffset { 
            get { return _TimeOffset; }
            set { _TimeOffset = value; }
        }
        private int _TimeOffset = 0;
        #endregion

        public ICodecSetting CodecSetting { get { return codecSetting; } set { codecSetting = value; } }

        public DecodeContext DecodeContext { get { return decodeContext; } }

        public abstract bool IsDecodeBuffersSharedBetweenChanels { get; }

        TDecodedBuffer IStreamClient.InDecodedBuffer { get { return InDecodedBuffer; } }

        TDecodedBuffer IStreamClient.OutDecodedBuffer { get { return OutDecodedBuffer; } }

#endregion
#region IClient

        EPacketType IClient.OutBuffer_PacketType { get { return OutBuffer.PacketType; } }

        void IClient.OutBuffer_Capture(string from) {
            OutBuffer.Capture(from);
        }

        void IClient.OutBuffer_Release(string from) {
            OutBuffer.Release(from);
        }

        SImageHeader IClient.OutBuffer_ImageHeaderCopy { get { return OutBuffer.ImageHeader.Clone(); } }

#endregion
#region Старое

        /// <summary>
        /// Данные в буфере актуальны? По умолчанию - да. В случае переполнения буфера сбрасывается, а буфер становится более не актуальным из-за того, что пришли данные не всего пакета.
        /// но информация об этом пакете осталась в буфере. В случае обнаружения первых 4-х байт начала пакета, актуальность снова запрашивается
        /// </summary>
        public bool ReadyForRead;

        /// <summary>
        /// Восстановленные (декодированные) буфера. Существуют 2 буфера, один предназначен для декодирования и помечается свойством Busy.
        /// Как только этот буфер декодирован, и готов к использованию, этот же свойство получает в другом буфере и происходит перемещение указателей.
        /// Данные в случае анализатора потоков добываются с помощью метода NextFrame
        /// Если с помощью метода nextFrame получить не все данные, то повторное обращение вернет null. Если будет новый кадр распарсен, до получения всех данных его старого, то старый будет потерян
        /// </summary>
        public TDecodedBuffer InDecodedBuffer;
        public TDecodedBuffer OutDecodedBuffer;
        private TDecodedBuffer SwapDecodedBuffer;

        protected DecodeContext decodeContext;
        protected long lastFrameTime;
        
        private ICodecSetting codecSetting = new CodecSetting();
        /// <summary>Переключает декодированные буферы для отдачи самого нового кадра</summary>
        public TDecodedBuffer SwapDecodedBuffers() {
            using (ImmediatelyWriteLock l = ImmediatelyWriteLock.Lock(decodedBuffers_SyncRoot)) {
                SwapDecodedBuffer = InDecodedBuffer;
                InDecodedBuffer = OutDecodedBuffer;
                OutDecodedBuffer = SwapDecodedBuffer;
                InDecodedBuffer.ReleaseLock();
                return OutDecodedBuffer;
            }
        }
        public long LastFrameTime {
            get { return Interlocked.Read(ref lastFrameTime); }
            set { Interlocked.Exchange(ref lastFrameTime, value); }
        }
        /// <summary>
        /// Передача нативных пакетов должна производиться только через этот метод
        /// </summary>
        public void SetBuffers(TBuffer receiveBuffer, TBuffer outBuffer) {
            OutBuffer = outBuffer;
            ReceiveBuffer = receiveBuffer;
        }
#endregion
    }
}
