/*
 * Decodes one audio packet at a time into a TDecodedBuffer, choosing the codec from the packet
 * type and, for ptAxisAudio packets, from the BitStream property or from the payload type when
 * autodetect is on. GSM packets go to one TGSM instance, 16-bit PCM goes to the MSB or LSB
 * decoder, and every other Axis codec goes through a single cached G711_G72x_Decoder that is
 * rebuilt whenever the needed bit stream changes. The BitStream setter is the only code that sets
 * codecType, autodetect and GXX_bitStream, so DecodeSync works from the state the setter last
 * left.
 */
using System;
using System.IO;
using Codecs;
using vi;

namespace Decoders
{
	public class AudioDecoderHelper : IDisposable
	{
		private readonly ILogSystem logSystem;
		private readonly TGSM gsmCodec;
		private readonly PCM_16bit_LSB_Decoder pcm_16bit_LSB_Decoder;
		private readonly PCM_16bit_MSB_Decoder pcm_16bit_MSB_Decoder;
		private G711_G72x_Decoder G711_G72x_decoder;
		private AudioCodecType codecType;
		/// <summary>
		/// Holds the last G7xx rate chosen; selecting Autodetect, MSB_16bit or LSB_16bit leaves it
		/// unchanged.
		/// </summary>
		private G711_G72x_Decoder.BitStream GXX_bitStream = G711_G72x_Decoder.BitStream._64kbps;

		public AudioCodecType BitStream
		{
			get => codecType;
			set
			{
				// An unchanged value returns here, so autodetect and GXX_bitStream keep their
				// current values.
				if(codecType == value)
					return;
				codecType = value;
				// Cleared first so that only the Autodetect case turns it back on; every other
				// value uses the fixed settings.
				autodetect = false;
				switch(value)
				{
					case AudioCodecType.Autodetect:
						autodetect = true;
						return;
					case AudioCodecType.G711_uLaw:
						GXX_bitStream = G711_G72x_Decoder.BitStream._64kbps;
						break;
					case AudioCodecType.G726_24kbps:
						GXX_bitStream = G711_G72x_Decoder.BitStream._24kbps;
						break;
					case AudioCodecType.G726_32kbps:
						GXX_bitStream = G711_G72x_Decoder.BitStream._32kbps;
						break;
					case AudioCodecType.G726_40kbps:
						GXX_bitStream = G711_G72x_Decoder.BitStream._40kbps;
						break;
					case AudioCodecType.G711_aLaw:
						GXX_bitStream = G711_G72x_Decoder.BitStream.ALaw;
						break;
					case AudioCodecType.MSB_16bit:
					case AudioCodecType.LSB_16bit:
						break;
				}
			}
		}

		private bool autodetect;

		public AudioDecoderHelper(ILogSystem logSystem)
		{
			this.logSystem = logSystem;
			gsmCodec = new TGSM();
			pcm_16bit_MSB_Decoder = new PCM_16bit_MSB_Decoder(logSystem);
			pcm_16bit_LSB_Decoder = new PCM_16bit_LSB_Decoder(logSystem);
		}

		/// <summary>
		/// Returns false for any packet type other than ptGSM and ptAxisAudio and leaves
		/// decodedBuffer untouched; both handled types return true. Only the first dataSize bytes
		/// of decodeData.Buffer are read.
		/// </summary>
		public bool DecodeSync(TDecodeList.DecodeData decodeData, Buffers.TDecodedBuffer decodedBuffer)
		{
			var buffer = decodeData.Buffer;
			var dataSize = decodeData.DataSize;
			var packetType = decodeData.PacketType;
			switch(packetType)
			{
				case packetParser.EPacketType.ptGSM:
					{
						var wave = decodedBuffer.GSMBuf;
						gsmCodec.Decode(buffer, dataSize, wave);
						return true;
					}
				case packetParser.EPacketType.ptAxisAudio:
					{
						var bitStream = GXX_bitStream;
						var actual_CodecType = codecType;
						if(autodetect)
							TryAutodetect(decodeData.PayloadType, out actual_CodecType, out bitStream);
						switch(actual_CodecType)
						{
							case AudioCodecType.MSB_16bit:
								var g726 = decodedBuffer.G726Buffer;
								// Both PCM paths write into the same G726Buffer stream that the
								// G7xx path uses.
								pcm_16bit_MSB_Decoder.decode(new MemoryStream(buffer, 0, dataSize), g726.MemoryStream);
								break;
							case AudioCodecType.LSB_16bit:
								var g726_1 = decodedBuffer.G726Buffer;
								pcm_16bit_LSB_Decoder.decode(new MemoryStream(buffer, 0, dataSize), g726_1.MemoryStream);
								break;
							default:
								var G726Buffer = decodedBuffer.G726Buffer;
								// Every codec not matched above, including u-law, a-law and the
								// three G726 rates, goes through the cached decoder for the chosen
								// bit stream.
								get_G711_G72x_Decoder(bitStream).decode(new MemoryStream(buffer, 0, dataSize), G726Buffer.MemoryStream);
								return true;
						}
						return true;
					}
			}
			return false;
		}

		/// <summary>
		/// The out values are set before the switch, so callers get u-law at 64 kbps even when this
		/// returns false.
		/// </summary>
		private static bool TryAutodetect(byte payloadType, out AudioCodecType codecType, out G711_G72x_Decoder.BitStream bitStream)
		{
			codecType = AudioCodecType.G711_uLaw;
			bitStream = G711_G72x_Decoder.BitStream._64kbps;
			switch(payloadType)
			{
				case 1:
					codecType = AudioCodecType.G711_uLaw;
					bitStream = G711_G72x_Decoder.BitStream._64kbps;
					return true;
				case 3:
					codecType = AudioCodecType.G726_32kbps;
					bitStream = G711_G72x_Decoder.BitStream._32kbps;
					return true;
				case 9:
					codecType = AudioCodecType.G711_aLaw;
					bitStream = G711_G72x_Decoder.BitStream.ALaw;
					return true;
				case 36:
					codecType = AudioCodecType.G726_24kbps;
					bitStream = G711_G72x_Decoder.BitStream._24kbps;
					return true;
				case 37:
					codecType = AudioCodecType.G726_40kbps;
					bitStream = G711_G72x_Decoder.BitStream._40kbps;
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Only the lazily built G7xx decoder is disposed here; it is still null if no G7xx packet
		/// was decoded.
		/// </summary>
		public void Dispose()
		{
			G711_G72x_decoder?.Dispose();
		}

		/// <summary>
		/// Reuses one decoder while the bit stream matches and otherwise disposes it and builds a
		/// new one. For example, with autodetect on, alternating payload types 9 and 3 give ALaw
		/// then _32kbps, so every switch between them rebuilds the decoder.
		/// </summary>
		private G711_G72x_Decoder get_G711_G72x_Decoder(G711_G72x_Decoder.BitStream bitStream)
		{
			if(G711_G72x_decoder == null)
			{
				G711_G72x_decoder = new G711_G72x_Decoder(bitStream, logSystem);
				return G711_G72x_decoder;
			}

			if(G711_G72x_decoder.CurrentBitStream == bitStream)
				return G711_G72x_decoder;

			G711_G72x_decoder.Dispose();
			G711_G72x_decoder = new G711_G72x_Decoder(bitStream, logSystem);
			return G711_G72x_decoder;
		}
	}
}
