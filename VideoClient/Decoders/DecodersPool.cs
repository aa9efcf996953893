/*
 * Pools idle decoders. Get hands one out, building a new one when the pool is empty, and Add
 * resets a decoder and queues it back. Both calls reset a countdown of 120 ticks of a
 * once-per-second timer. When that countdown runs out, or memory is low, every pooled decoder is
 * destroyed. Every 20 ticks the pool is trimmed so that idle plus used decoders do not exceed the
 * peak use seen since the last trim, with a floor of 16.
 */
namespace Decoders
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using NLog;

  using vi;

  public delegate IDecoder CreateDecoderHandler();

  public delegate void DestroyDecoderHandler(IDecoder decoder);

  public class DecodersPool
  {
    #region private

    private NamedObject syncRoot = new NamedObject("DecodersPool.syncRoot");

    private Queue<IDecoder> pool = new Queue<IDecoder>();

    private int ttl;

    private CreateDecoderHandler createDecoder;

    private DestroyDecoderHandler destroyDecoder;

    private ILogSystem logSystem;

    private MemoryWatcher memoryWatcher;

    private int ticks;

    #region counters

    private const int ИнтервалВызова = 20;

    private const int MinNumDecoders = 16;

    private int usedDecoders;

    private int maxUsedDecoders;

    #endregion counters

    #endregion private

    #region public

    #region constructor

    public DecodersPool(CreateDecoderHandler createDecoder, DestroyDecoderHandler destroyDecoder,
        ILogSystem logSystem, MemoryWatcher memoryWatcher, IТаймер секундныйТаймер)
    {
      this.createDecoder = createDecoder;
      this.destroyDecoder = destroyDecoder;
      this.logSystem = logSystem;
      this.memoryWatcher = memoryWatcher;

      секундныйТаймер.Tick += секундныйТаймер_Tick;
    }

    #endregion constructor

    public int Count
    {
      get { return pool.Count; }
    }

    public IDecoder Get()
    {
      ttl = 120;
      try
      {
        using (TimedLock tl = TimedLock.Lock(syncRoot))
        {
          if (pool.Count > 0)
          {
            ++usedDecoders;
            return pool.Dequeue();
          }
          // Building a new decoder restarts the trim interval, so a pool that just ran dry is not
          // trimmed on the next tick.
          ticks = 0;
        }
        try
        {
          var newDecoder = createDecoder();
          ++usedDecoders;
          return newDecoder;
        }
        catch (Exception e)
        {
          logSystem.log_добавитьСобытие(new Событие(e.Message, ТипСобытияEnum.ОшибкаВСистеме));
          // A failed build returns the shared NullDecoder instance and is not counted as used.
          return NullDecoder.Instance;
        }
      }
      finally
      {
        maxUsedDecoders = Math.Max(maxUsedDecoders, usedDecoders);
      }
    }

    public bool Add(IDecoder decoder)
    {
      ttl = 120;
      // The decoder is reset before queueing, so the next Get receives a reset decoder.
      decoder.Clear();
      using (TimedLock tl = TimedLock.Lock(syncRoot))
      {
        if (usedDecoders > 0)
        {
          --usedDecoders;
        }
        pool.Enqueue(decoder);
      }
      return true;
    }

    public void Clear()
    {
      using (TimedLock tl = TimedLock.Lock(syncRoot))
      {
        foreach (IDecoder decoder in pool)
        {
          destroyDecoder(decoder);
        }
        pool.Clear();
        ticks = 0;
        maxUsedDecoders = 0;
      }
    }

    #region private

    private void секундныйТаймер_Tick(object sender, EventArgs e)
    {
      if (pool.Count == 0)
      {
        return;
      }

      // ttl counts down only on ticks where the pool holds decoders.
      if (ttl-- <= 0 || memoryWatcher.LowMemory)
      {
        Clear();
        return;
      }

      if (ticks++ < ИнтервалВызова)
      {
        return;
      }

      using (TimedLock tm = TimedLock.Lock(syncRoot))
      {
        if (maxUsedDecoders > 0 || pool.Count > 0)
        {
          // Example: with 5 decoders in use, 20 pooled and a peak of 10, the limit is max(10, 16)
          // = 16. Decoders are destroyed until 11 remain pooled (11 + 5 = 16). maxUsedDecoders
          // then restarts at 5 for the next interval.
          maxUsedDecoders = Math.Max(maxUsedDecoders, MinNumDecoders);
          while (pool.Count > 0 && pool.Count + usedDecoders > maxUsedDecoders)
          {
            var декодер = pool.Dequeue();
            destroyDecoder(декодер);
          }
        }
        maxUsedDecoders = usedDecoders;
        ticks = 0;
      }
    }

    #endregion private

    #endregion public
  }
}
