using System;

using Buffers;
using Clients;
using Connections;
using packetParser;
using vi;

namespace Decoders
{
	/// <summary>
	/// Raised by a decoder when a client's packet is decoded; the handler sets args.Processed once
	/// it has taken the decoded buffer.
	/// </summary>
	public delegate void OnDecodeCallback(IDecoder decoder, IStreamClient client, DecodeArgs args);

	/// <summary>
	/// A decoder of one kind of packets: the client's OutBuffer is handed in by AddClient and the
	/// result comes back through OnPacketDecodeCallback.
	/// </summary>
	public interface IDecoder : IDisposable, IDiagnosticObject
	{
		bool IsSynchronized { get; }
		bool EnableEndlessWaiting { get; set; }
		bool AddClient(IStreamClient client);
		void Resume(IStreamClient client);
		void Clear();
		void GrabMotionGraph(IStreamClient client);
		bool PacketTypeIsValid(EPacketType packetType);
		event OnDecodeCallback OnPacketDecodeCallback;
	}

	/// <summary>
	/// A decoder that holds a port of a native player library; the factory frees the port when the
	/// decoder is destroyed.
	/// </summary>
	public interface IDecoderWithPort : IDecoder
	{
		uint Port { get; }
		DecoderType DecoderType { get; }
	}

	/// <summary>
	/// A decoder that also decodes the motion graph of the stream.
	/// </summary>
	public interface IDecoderOfMotionGraph : IDecoder
	{
	}

	/// <summary>
	/// Watches decoders whose native player stopped handing out frames.
	/// </summary>
	public interface IStopedDecodersController : IDisposable
	{
		void Add(MPEG4AsyncDecoderBase decoder);
		void Remove(MPEG4AsyncDecoderBase decoder);
		void Add(DahuaAsyncDecoderBase decoder);
		void Remove(DahuaAsyncDecoderBase decoder);
	}

	/// <summary>
	/// Picks the decoder for the packets of the stream clients and relays what they decode.
	/// </summary>
	public interface IDecodersManager : IDisposable
	{
		event Action<IDecoder, IStreamClient, TDecodedBuffer> ImageDecoded;
		event Action<IDecoder, IStreamClient, TDecodedBuffer> SoundDecoded;
		event Action<IDecoder, IStreamClient, TDecodedBuffer> LogEventDecoded;
		bool UseTestDecoder { get; set; }
		bool SleepMode { get; set; }
		bool TestIgnoreClients { get; set; }
		bool IgnoreClientsAX { get; set; }
		bool IgnoreClients { get; set; }
		bool UseOneMPEGDecoder { get; set; }
		bool UseMultuplieMPEGDecoder { set; }
		int СкоростьПросмотраВПлеере { set; }
		bool CheckStreamSpeed { get; set; }
		void Process(IStreamClient client);
		IDecoder ChoiseDecoder(IVideoClient videoClient, IPlayer player, EPacketType packetType, int индексИсточника);
		void ClearMotionGraph(TVideoClient client);
		void OnDisconnectedPlayer(IPlayer player);
		void OnDisconnectedClient(TStreamClient client);
		void OnDisconnected(IServer server);
	}
}
