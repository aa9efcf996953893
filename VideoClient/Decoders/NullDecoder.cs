/*
 * Does nothing as a decoder and is shared through Instance. It reports itself synchronized,
 * refuses every client, rejects every packet type, ignores resume, clear and motion-graph calls,
 * and returns empty diagnostics.
 */
using packetParser;
using Connections;
using System.Collections.Generic;
using vi;

namespace Decoders
{
    public class NullDecoder : IDecoder
    {
        public static readonly NullDecoder Instance = new NullDecoder();

        #region IDecoder interface

        public bool IsSynchronized
        {
            get
            {
                return true;
            }
        }

        public bool EnableEndlessWaiting
        {
            get;
            set;
        }

        public bool AddClient(IStreamClient client)
        {
            // Returning false reports that the client was not taken.
            return false;
        }

        public void Resume(IStreamClient client)
        {
        }

        public void Clear()
        {
        }

        void IDecoder.GrabMotionGraph(IStreamClient client) { }

        public bool PacketTypeIsValid(EPacketType packetType)
        {
            return false;
        }

        /// <summary>
        /// The event is never raised by this class.
        /// </summary>
        public event OnDecodeCallback OnPacketDecodeCallback;

        #endregion IDecoder interface


        public void Dispose() { }
        public string ToDiagnosticString()
        {
            return string.Empty;
        }

        public IEnumerable<DiagnosticAction> GetDiagnosticActions()
        {
            return new List<DiagnosticAction>();
        }
    }
}
