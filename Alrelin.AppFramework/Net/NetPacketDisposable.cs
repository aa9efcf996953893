using System;
using System.IO;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.Extentions.Loging;

namespace Alrelin.AppFramework.Net
{
  ///<summary>
  /// Содержит учет жизни и ссылок на обьект
  ///</summary>
  public class NetPacketDisposable : NetPacketBase, IDisposable
  {
    /// <summary>
    /// Счетчик ссылок на обьект
    /// </summary>
    private int _counter;
    /// <summary>
    /// Синхронизация 
    /// </summary>
    private NamedObject _sync;

    /// <summary>
    /// Увеличить ссылочный счетчик
    /// </summary>
    public void AddRef()
    {
      using (TimedLock.Lock(_sync))
      {
        // A counter below zero, or a disposed flag, means the packet has already been destroyed,
        // so it can't be revived.
        if (disposed || (_counter < 0))
          throw new Exception("Недопустимый AddRef"); //Обьект уже разрушен, не надо в него пихать новые ссылки
        _counter++;
      }

    }
    /// <summary>
    /// Уменьшить ссылочный счетчик
    /// </summary>
    public void Release()
    {
      using (TimedLock.Lock(_sync))
      {
        _counter--;
        // When the last reference goes, the packet is disposed and the sentinel's finalizer is
        // suppressed, so no leak is logged for it.
        if (_counter < 1)
        {
          Dispose();
          GC.SuppressFinalize(leakDetector);
        }
      }
    }

    #region обнаружение утечек

    private class Sentinel
    {
      private NetPacketDisposable _owner;
      public Sentinel(NetPacketDisposable owner)
      {
        this._owner = owner;
      }

      /// <summary>
      /// This finalizer runs only if Release never brought the counter down to zero, which means
      /// some reference was never released.
      /// </summary>
      ~Sentinel()
      {
        // если наш деструктор вызывается, то объекта не разрушен явным образом- вот она-утечка!
        Log.AddString("Undisposed CarDescription");
      }
    }

    private Sentinel leakDetector; // экземпляр класса-сторожа
    #endregion


    /// <summary>
    /// Контруктор, создает блокировку
    /// </summary>
    public NetPacketDisposable(uint type)
      : base(type)
    {
      InicInternal();

      // The creator holds the first reference and must call Release once for it.
      AddRef();//Увеличиваем счетчик ссылок, так как создание - ссылка
    }
    public NetPacketDisposable(BinaryReader br) : base(br)
    {
      // This runs after the base constructor has read the stream, so a parse failure throws before
      // any sentinel or lock is created.
      InicInternal();

      AddRef();//Увеличиваем счетчик ссылок, так как создание - ссылка
    }

    private void InicInternal()
    {
      _counter = 0;
      _sync = new NamedObject("Синхронизация NetPacketDisposable");
      leakDetector = new Sentinel(this);//создаем сторожа
    }

    /// <summary>
    /// Пометить обьект как разрушенный
    /// </summary>
    public virtual void Dispose()
    {
      // Only the flag is set here; calling Dispose directly skips reference counting and leaves
      // the leak sentinel armed.
      disposed = true;
    }

    /// <summary>
    /// Состоит ли обьект на уничтожение
    /// </summary>
    public bool Disposed
    {
      get
      {
        return disposed;
      }
    }

    /// <summary>
    /// Флаг разрушения
    /// </summary>
    private bool disposed;
  }
}
