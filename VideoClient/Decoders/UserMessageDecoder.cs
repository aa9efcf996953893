/*
 * Decodes user-message packets. The format is a version byte that must be 1, then a message-type
 * byte, an index byte and text. Valid messages are written into the in buffer's UserMessage,
 * stamped with the client's last frame time.
 */
using System;
using Buffers;
using Codecs;
using Connections;
using packetParser;
using vi;

namespace Decoders
{
    /// <summary>
    /// Декодер пользовательских сообщений
    /// </summary>
    public class UserMessageDecoder : TDecodeList
    {
        public UserMessageDecoder(ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(logSystem, memoryWatcher, 0)
        {
        }

        public override string Name
        {
            get
            {
                return "UserMessageDecoder";
            }
        }

        public override void GrabMotionGraph(IStreamClient client) {}

        public override bool PacketTypeIsValid(EPacketType packetType)
        {
            return packetType == EPacketType.ptUserMsg;
        }

        protected override bool Decode(DecodeData decodeData, ICodecSetting codecSetting, IStreamClient client, int processorNo, DecodeContext decodeContext, DecodeStatistic decodeStatistic)
        {
            // The && chain short-circuits, so the header bytes are read only once the buffer is
            // known to be non-null and at least 3 bytes long. Only a failed decode releases the
            // client's out buffer here.
            bool success = (decodeData.Buffer != null) && (decodeData.Buffer.Length >= 3) && (decodeData.DataSize >= 0) &&
                           (decodeData.Buffer[0] == 1) && ProccesUserMessageVersion1(decodeData, client);
            if (!success)
                client.OutBuffer_Release(this + ".Decode failed");
            return success;
        }

        private bool ProccesUserMessageVersion1(DecodeData decodeData, IStreamClient client)
        {
            byte messageType = decodeData.Buffer[1];
            byte index = decodeData.Buffer[2];
            // The text length is clamped to the bytes after the header. For example, a 10-byte
            // buffer with DataSize 20 decodes min(20, 7) = 7 bytes starting at offset 3.
            int messageLength = Math.Min(decodeData.DataSize, decodeData.Buffer.Length - 3);
            string msg = commonUtils.DominationEncoding.GetString(decodeData.Buffer, 3, messageLength);

            client.InDecodedBuffer.TimeStampMs = client.LastFrameTime;
            StoredUserMessage userMessage = client.InDecodedBuffer.UserMessage;
            userMessage.MessageType = messageType;
            userMessage.Index = index;
            userMessage.Message = msg;
            return true;
        }
    }
}
