/*
 * Runs a background checker on a lowest-priority thread once Start is called. The thread sleeps
 * three minutes, then calls GetHaspError, and on every tenth pass also calls CheckDisk. The first
 * failure raises HaspError or DiskError and ends the thread. A GetHaspError result with no
 * HaspError subscriber is thrown instead. Stop sets the exit flag and aborts the thread unless
 * Stop is called from that thread.
 */
using System;

using System.Threading;

namespace Alrelin.Common.Core
{
  public abstract class ErrorCheckerBase
  {
    public delegate void ErrorHandler(string message);
    public event ErrorHandler HaspError = null;
    public event ErrorHandler DiskError = null;

    Thread _thread = null;
    bool _needExit = false;

    /// <summary>
    /// 180000 ms is three minutes, so with maxCount 10 CheckDisk runs about every 30 minutes.
    /// </summary>
    const int _sleepTime = 180000;

    public void Start()
    {
      _needExit = false;
      _thread = new Thread(CheckHasp);
      _thread.Name = "HaspChecker";
      _thread.Priority = ThreadPriority.Lowest;
      _thread.Start();
    }

    public virtual bool CheckDisk()
    {
      return true;
    }

    
    public virtual string GetHaspError()
    {
      return null;
    }
    
    private void CheckHasp()
    {
      int count = 0;
      int maxCount = 10;

      try
      {
        while (!_needExit)
        {
          Thread.Sleep(_sleepTime);

          string res = GetHaspError();
          if (res != null)
          {
            if (HaspError == null)
            {
              // Only ThreadAbortException is caught below, so this exception leaves the thread
              // method.
              throw new Exception(res);
            }
            else
            {
              HaspError(res);
              _needExit = true;
              return;
            }
          }

          count++;
          if (count >= maxCount)
          {
            count = 0;
            if (!CheckDisk())
            {
              if (DiskError != null)
                DiskError(null);
              _needExit = true;
              return;
            }
          }
        }
      }
      catch (ThreadAbortException)
      {
        // ResetAbort cancels the automatic rethrow of the abort raised by Stop, so the thread ends
        // quietly.
        Thread.ResetAbort();
      }
    }

    public void Stop()
    {
      _needExit = true;
      // A handler that calls Stop on the checker thread skips Abort; the loop still ends because
      // the code returns right after the handler.
      if (_thread!=null && _thread.IsAlive && Thread.CurrentThread != _thread)
        _thread.Abort();
    }
  }
}
