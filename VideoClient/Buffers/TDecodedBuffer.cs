/*
 * Holds one decoded frame or audio chunk for a stream client: a lazily created image buffer, one
 * of several codec-specific sound buffers, a user message and timing values. A decoder marks the
 * buffer unread through setUnreaded and passes itself along. When the consumer calls setReaded,
 * that decoder is resumed for the client and forgotten, the client's input decoded buffer is
 * resumed too when buffers are shared between channels, and Released fires. TryLock and
 * ReleaseLock give an exclusive claim without a lock object, and releasing the claim also resumes
 * the stored decoder without forgetting it.
 */
using System;
using System.Linq;

using vi;
using Connections;
using NLog;

namespace Buffers
{
    public class TDecodedBuffer : IDiagnosticObject
    {
        private IStreamClient client;
        private string name;
        private long timeStampMs;
        private int calculatedTimegap;
        private int decoderTimeStamp;
        private bool analogVideo;
        public event Action<IStreamClient, TDecodedBuffer> Released;

        public TDecodedBuffer(IStreamClient client, int bufNo)
        {
            this.client = client;
            // Built from the client's ToString and the buffer number, and returned by ToString.
            this.name = "" + client + " DecodedBuffer " + bufNo;
        }

        public override string ToString()
        {
            return name;
        }

        public bool NeedSync { get; set; }
        public String DebugInfo { get; set; }        
 
        public long TimeStampMs
        {
            get { return timeStampMs; }
            set { timeStampMs = value; }
        }
        public int CalculatedTimegap
        {
            get { return calculatedTimegap; }
            set { calculatedTimegap = value; }
        }
        public int DecoderTimeStamp
        {
            get { return decoderTimeStamp; }
            set { decoderTimeStamp = value; }
        }
        public bool AnalogVideo
        {
            get { return analogVideo; }
            set { analogVideo = value; }
        }

        #region video

        private TBitmapBuffer _BmpBuf;

        public TBitmapBuffer BmpBuf
        {
            get
            {
                // Created on first access and kept afterwards.
                if (_BmpBuf == null)
                {
                    _BmpBuf = new TBitmapBuffer();
                }
                return _BmpBuf;
            }
        }
        #endregion

        #region sound

        private TWaveBuffer _WavBuf;

        /// <summary>
        /// Returns whichever sound buffer getter ran last. Before any of them has run, each call
        /// returns a new empty NullWaveBuffer, which is not stored.
        /// </summary>
        public TWaveBuffer WavBuf
        {
            get
            {
                if (_WavBuf == null)
                {
                    return new NullWaveBuffer();
                }
                else return _WavBuf;
            }
        }

        private MPEG4SoundBuffer _MPEG4SoundBuf;

        public MPEG4SoundBuffer MPEG4SoundBuf
        {
            get
            {
                if (_MPEG4SoundBuf == null)
                {
                    _MPEG4SoundBuf = new MPEG4SoundBuffer();
                }
                // Reading this property also makes it the buffer that WavBuf returns; the other
                // sound getters do the same.
                _WavBuf = _MPEG4SoundBuf;
                return _MPEG4SoundBuf;
            }
        }

        private DahuaSoundBuf _DahuaSoundBuf;

        public DahuaSoundBuf DahuaSoundBuf
        {
            get
            {
                if (_DahuaSoundBuf == null)
                {
                    _DahuaSoundBuf = new DahuaSoundBuf();
                }
                _WavBuf = _DahuaSoundBuf;
                return _DahuaSoundBuf;
            }
        }

        private GSMBuffer _GSMBuf;

        public GSMBuffer GSMBuf
        {
            get
            {
                if (_GSMBuf == null)
                {
                    _GSMBuf = new GSMBuffer();
                }
                _WavBuf = _GSMBuf;
                return _GSMBuf;
            }
        }

        private G726SoundBuffer _G726Buffer;

        public G726SoundBuffer G726Buffer
        {
            get
            {
                // Unlike the other getters, a repeated read empties the stream, so reading it
                // again within one chunk discards the data written so far.
                if (_G726Buffer == null)
                {
                    _G726Buffer = new G726SoundBuffer();
                }
                else
                    _G726Buffer.MemoryStream.SetLength(0);
                _WavBuf = _G726Buffer;
                return _G726Buffer;
            }
        }
        #endregion

        private StoredUserMessage userMessage;

        public StoredUserMessage UserMessage
        {
            get { return userMessage ?? (userMessage = new StoredUserMessage()); }
        }
        private int locked;
        public bool TryLock()
        {
            // Exchange sets the flag and returns its old value, so only a caller that found 0 gets
            // true; nothing records which caller holds the lock.
            return System.Threading.Interlocked.Exchange(ref locked, 1) == 0;
        }
        public void ReleaseLock()
        {
            // Passes false, so the decoder is resumed but kept for the later read.
            System.Threading.Interlocked.Exchange(ref locked, 0);
            decoder_Resume(false);
        }

        private volatile bool readed = true;

        public bool Readed
        {
            get { return readed; }
        }

        private Decoders.IDecoder decoder;
        /// <summary>
        /// Remembers the decoder that filled this buffer so that it can be resumed once the data is
        /// consumed.
        /// </summary>
        public void setUnreaded(string from, Decoders.IDecoder decoder)
        {
            this.decoder = decoder;
            readed = false;
        }

        public void setReaded(string from)
        {
            readed = true;
            decoder_Resume(true);
        }

        /// <summary>
        /// The field is copied to a local so that clearing it does not affect the call. With
        /// _readed true the decoder is forgotten after resuming. When channels share buffers, the
        /// client's InDecodedBuffer is resumed with false so that its own decoder stays set.
        /// Released fires on every call, whether it comes from a read or from a lock release.
        /// </summary>
        private void decoder_Resume(bool _readed)
        {
            var dcd = decoder;
            if (dcd != null)
            {
                if (_readed)
                    decoder = null;
                dcd.Resume(client);
            }
            if (_readed && client != null && client.IsDecodeBuffersSharedBetweenChanels)
                client.InDecodedBuffer.decoder_Resume(false);
            var evHandler = Released;
            if (evHandler != null)
                evHandler(client, this);
        }

        #region IDiagnosticObject members

        private WaitDiagnosticHelper waitDiagnosticHelper;

        public string ToDiagnosticString()
        {
            string str = "" + "readed = " + readed + ", locked = " + locked;
            // TimeStampMs is shown divided by 1000.
            str += ", TimeStampMs = " + TimeStampMs/1000 + ", DecoderTimeStamp = " + DecoderTimeStamp;
            return str;
        }

        public System.Collections.Generic.IEnumerable<DiagnosticAction> GetDiagnosticActions()
        {
            return new System.Collections.Generic.List<DiagnosticAction>
            {
                new DiagnosticAction("Set readed", (sender, args) =>
                        {
                            // Sets the flag directly, without resuming the decoder or raising
                            // Released.
                            readed = true;
                            return sender + " readed = true";
                        }),
                new DiagnosticAction("Release lock", (sender, args) =>
                        {
                            ReleaseLock();
                            return sender + " Release lock + decoder.Resume()";
                        }),
                new DiagnosticAction("get wait info", (sender, args) =>
                        {
                            // The helper is created on the first request.
                            if (waitDiagnosticHelper == null)
                                waitDiagnosticHelper = new WaitDiagnosticHelper();
                            var waitState = waitDiagnosticHelper.GetWaitState();
                            return sender + " wait info : " + (waitState == null ? "no wait" : "" + waitState.StackTrace);
                        })
            };
        }

        #endregion

        protected static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}
