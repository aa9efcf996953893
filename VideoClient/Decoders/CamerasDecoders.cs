/*
 * Keeps one decoder per camera slot, for up to 128 slots, built on the first packet for a slot and
 * rebuilt when a later packet's type is one the slot's decoder no longer accepts. A reader-writer
 * lock guards the slot array. Lookups hold it upgradeable and upgrade only to store a new decoder,
 * the Clear methods read-lock it because they only reset decoders in place, and the destroy paths
 * write-lock it and hand decoders back to the factory. A PlayerDecoders built on first access sits
 * on top of these same slots for playback and has its own lock.
 */
namespace Decoders
{
  using Domination;

  using NLog;

  using packetParser;

  using vi;

  public class CamerasDecoders
  {
    /// <summary>
    /// Held upgradeable by the indexer, as a reader by both Clear methods and as a writer by
    /// destroyDecoders and OnDisconnected(int).
    /// </summary>
    private readonly NamedReaderWriterLock decoders_SyncRoot = new NamedReaderWriterLock("decoders_SyncRoot", false);

    #region fields

    private DecodersFactory decodersFactory;

    /// <summary>
    /// Every member that takes a slot index ignores values outside 0..127: the indexer returns null
    /// and the others return at once.
    /// </summary>
    private const int CamerasLimit = 128;

    private IDecoder[] decoders = new IDecoder[CamerasLimit];

    #endregion

    #region public

    public CamerasDecoders(DecodersFactory decodersFactory)
    {
      this.decodersFactory = decodersFactory;
    }

    /// <summary>
    ///  инициализация декодера, если нужно
    /// </summary>
    public IDecoder this[int index, EPacketType packetType]
    {
      get
      {
        if (index < 0 || index >= CamerasLimit)
        {
          return null;
        }

		    using (UpgradeableReadLock ul = UpgradeableReadLock.Lock(decoders_SyncRoot))
		    {
		      var prevDecoder = decoders[index];
		      // A slot is rebuilt when it is empty or when its decoder rejects the new packet
		      // type. A motion graph packet never forces a rebuild, so it reuses whatever decoder
		      // the slot already holds.
		      if (prevDecoder == null || (!prevDecoder.PacketTypeIsValid(packetType) && packetType != EPacketType.ptMotionGraph))
          {
            IDecoder newDecoder;
            if (PacketTypeHelper.IsVideoPRO(packetType))
            {
              newDecoder = decodersFactory.createMP4VideoDecoder();
            }
            else if (PacketTypeHelper.IsVideoGarnelio(packetType))
            {
                // The factory supplies the log, memory watcher, codec library and decode callback.
                // The lambda wires the callback to the new decoder's decode event before returning
                // the decoder.
                newDecoder = decodersFactory.createFFMPEG_H26XDecoder(
                    (ILogSystem log, MemoryWatcher watcher, CodecDll dll, OnDecodeCallback callback) =>
                    {
                        FFMPEG_H264Decoder decoder = new FFMPEG_H264Decoder(log, watcher, dll);
                        decoder.OnPacketDecodeCallback += callback;
                        return decoder;
                    });
            }
            else if (PacketTypeHelper.IsH265(packetType))
            {
                newDecoder = decodersFactory.createFFMPEG_H26XDecoder(
                    (ILogSystem log, MemoryWatcher watcher, CodecDll dll, OnDecodeCallback callback) =>
                    {
                        FFMPEG_H265Decoder decoder = new FFMPEG_H265Decoder(log, watcher, dll);
                        decoder.OnPacketDecodeCallback += callback;
                        return decoder;
                    });
            }
            else if (PacketTypeHelper.IsVideoDahua(packetType))
            {
              newDecoder = decodersFactory.createDahuaAdaptiveVideoDecoder(packetType);
            }
            else
            {
                // A type outside the four video families leaves the slot unchanged and returns
                // null.
                return null;
            }

		        // Only the store into the array needs the write lock; the replacement is built
		        // while the lock is still upgradeable.
		        using (ul.UpgradeToWrite())
		        {
		          this.decoders[index] = newDecoder;
		        }
            // The old decoder is disposed only after the slot already points at its replacement.
            if (prevDecoder != null)
            {
              prevDecoder.Dispose();
            }
          }
		      return this.decoders[index];
        }
      }
    }

    /// <summary>
    /// Resets every existing decoder but frees none; the array itself is not changed, so a read
    /// lock is enough.
    /// </summary>
    public void Clear()
    {
      using (ReadLock rl = ReadLock.Lock(decoders_SyncRoot))
      {
        foreach (IDecoder decoder in decoders)
        {
          if (decoder != null)
          {
            decoder.Clear();
          }
        }
      }
    }

    public void Clear(int index)
    {
      if (index < 0 || index >= CamerasLimit)
      {
        return;
      }

      using (ReadLock rl = ReadLock.Lock(decoders_SyncRoot))
      {
        IDecoder decoder = this.decoders[index];
        if (decoder != null)
        {
          decoder.Clear();
        }
      }
    }

    private PlayerDecoders _PlayerDecoders;

    private NamedObject playerDecoders_SyncRoot = new NamedObject("playerDecoders_SyncRoot");
    /// <summary>
    /// Built on first access and shared until OnDisconnectedPlayer drops it. The next access after
    /// that builds a fresh one over this same slot array.
    /// </summary>
    public PlayerDecoders PlayerDecoders
    {
      get
      {
        using (TimedLock tm = TimedLock.Lock(playerDecoders_SyncRoot))
        {
          if (_PlayerDecoders == null)
          {
            _PlayerDecoders = new PlayerDecoders(decodersFactory, this);
          }

          return _PlayerDecoders;
        }
      }
    }

    public void PlayerDecoders_Clear()
    {
      using (TimedLock tm = TimedLock.Lock(playerDecoders_SyncRoot))
      {
        if (_PlayerDecoders != null)
        {
          _PlayerDecoders.Clear();
        }
      }
    }

    public void OnDisconnectedPlayer()
    {
        using (TimedLock tm = TimedLock.Lock(playerDecoders_SyncRoot))
        {
            if (_PlayerDecoders != null)
            {
                _PlayerDecoders.OnDisconnected();
                // Dropping the reference makes the next PlayerDecoders access start over rather
                // than hand out decoders that were just torn down.
                _PlayerDecoders = null;
            }
        }
    }

    /// <summary>
    /// The camera slots are destroyed first, then the player decoders.
    /// PlayerDecoders.OnDisconnected destroys these shared slots again and finds them already
    /// empty.
    /// </summary>
    public void OnDisconnected()
    {
      destroyDecoders();
      OnDisconnectedPlayer();
    }

    /// <summary>
    /// Internal so that PlayerDecoders can empty the shared slots. Decoders leave through the
    /// factory's destroyDecoder here, not through Dispose as in the indexer's replacement path.
    /// </summary>
    internal void destroyDecoders()
    {
      using (WriteLock wl = WriteLock.Lock(decoders_SyncRoot))
      {
        for (int i = 0; i < decoders.Length; i++)
        {
          if (decoders[i] != null)
          {
            decodersFactory.destroyDecoder(decoders[i]);
            decoders[i] = null;
          }
        }
      }
    }

    /// <summary>
    /// Destroys the decoder of a single slot, so the next indexer call for that slot builds a new
    /// one.
    /// </summary>
    public void OnDisconnected(int index)
    {
      if (index < 0 || index >= CamerasLimit)
      {
        return;
      }

      using (WriteLock wl = WriteLock.Lock(decoders_SyncRoot))
      {
        if (decoders[index] == null)
        {
          return;
        }

        decodersFactory.destroyDecoder(decoders[index]);
        decoders[index] = null;
      }
    }

    #endregion public
  }
}
