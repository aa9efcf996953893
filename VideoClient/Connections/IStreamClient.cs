using System;
using Clients;
using Buffers;
using Codecs;

namespace Connections
{
    public interface IStreamClient : IClient
    {
        bool NeedDecode { get; }
        DateTime RecieveTime { get; }
        long LastFrameTime { get; }
        /// <summary>
        /// True when channels share decode buffers, so decoding of one channel can affect others.
        /// </summary>
        bool IsDecodeBuffersSharedBetweenChanels { get; }

        TDecodedBuffer OutDecodedBuffer { get; }
        TDecodedBuffer InDecodedBuffer { get; }
        /// <summary>
        /// Swaps the in and out decoded buffers and returns one of them.
        /// </summary>
        TDecodedBuffer SwapDecodedBuffers();
        Decoders.DecodeContext DecodeContext { get; }

        Decoders.DecodeStatistic GetDecodeStatistic(int camIndex);

        Buffers.TBuffer OutBuffer { get; }
        ICodecSetting CodecSetting { get; }
        /// <summary>
        /// Guards the decoded buffers; hold it while swapping or reading them.
        /// </summary>
        vi.NamedReaderWriterLock DecodedBuffers_SyncRoot { get; }

        /// <summary>
        /// Событие изменения сетевого потока.
        /// </summary>
        event NeedDecodeChangedEventHandler NeedDecodeChanged;
    }

    /// <summary>
    /// Делегат события изменения сетевого потока.
    /// </summary>
    /// <param name="client">Сетевой поток.</param>
    /// <param name="needDecode">Параметр NeedDecode у потока со старым значением.</param>
    public delegate void NeedDecodeChangedEventHandler(IStreamClient client, bool needDecode);
}
