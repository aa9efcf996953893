using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace vi {
  /// <summary>
  /// Вспомогательная структура обеспечивает заблокированный доступ к объекту.
  /// </summary>
  public struct TimedLock : IDisposable {
    private object target;

    public const int DefaultTimeout = 10;

    private static Hashtable lockTable = new Hashtable();

    private TimedLock(object o) {
      target = o;
    }

    public void Dispose() {
      // Must run on the thread that called Lock. Calling it on a default instance passes a null
      // target.
      Monitor.Exit(target);
    }

    /// <summary>
    /// Waits up to DefaultTimeout seconds, 10 in all.
    /// </summary>
    public static TimedLock Lock(NamedObject o) {
      return Lock(o, TimeSpan.FromSeconds(DefaultTimeout));
    }

    public static TimedLock Lock(NamedObject o, TimeSpan timeout) {
      // Throws instead of blocking forever. On timeout no lock is held and nothing needs
      // disposing.
      if(!Monitor.TryEnter(o, timeout))
        throw new LockTimeoutException(o);

      return new TimedLock(o);
    }

    /// <summary>
    /// Записывает в таблицу информацию о месте,
    /// где был получен доступ к объекту типа TimedLock.
    /// </summary>
    /// <param name="stackTrace">Образ стека, в котором был получен
    /// доступ к объекту типа TimedLock.</param>
    [Conditional("LOGLOCKS")]
    private void markLock(StackTrace stackTrace) {
      // The Conditional attribute removes these calls unless LOGLOCKS is defined. The shown code
      // never calls these methods.
      if(!Monitor.TryEnter(lockTable, TimeSpan.FromSeconds(DefaultTimeout * 2)))
        throw new Exception("Не могу получить доступ к таблице с записями залоченых объектов.");
      // The key is this struct boxed, so equality is by value and therefore by target.
      lockTable[this] = new StackTrace(true);
      Monitor.Exit(lockTable);
    }
    /// <summary>
    /// Удаляет из таблицы информации о месте
    /// доступа к объекту типа TimedLock.
    /// </summary>
    [Conditional("LOGLOCKS")]
    private void unmarkLock() {
      if(!Monitor.TryEnter(lockTable, TimeSpan.FromSeconds(DefaultTimeout * 2)))
        throw new Exception("Не могу получить доступ к таблице с записями залоченых объектов.");
      lockTable.Remove(this);
      Monitor.Exit(lockTable);
    }

    /// <summary>
    /// Записывает в файл lockTable.txt информацию о состоянии таблицы lockTable.
    /// </summary>
    [Conditional("LOGLOCKS")]
    private static void logLockTable() {
      FileStream fs = new FileStream("lockTable.txt", FileMode.Append);
      StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
      sw.WriteLine(Environment.NewLine + "locks table at " + DateTime.Now + Environment.NewLine);
      if(!Monitor.TryEnter(lockTable, TimeSpan.FromSeconds(DefaultTimeout * 2)))
        throw new Exception("Не могу получить доступ к таблице с записями залоченых объектов.");
      foreach(DictionaryEntry item in lockTable) {
        StackTrace st = (StackTrace)item.Value;
        TimedLock l = (TimedLock)item.Key;
        object obj = l.target;
        sw.WriteLine("**************\t" + obj.ToString() + Environment.NewLine + st.ToString() +
          Environment.NewLine);
      }
      Monitor.Exit(lockTable);
    }
  }
}
