/*
 * Implements the disk and license checks of ErrorCheckerBase. The disk check calls the helper with
 * the folder check off, so it returns true. GetHaspError returns the exception message when
 * decryption throws, or null when it succeeds.
 */
using Alrelin.Common.Core;
using Alrelin.BL.BD.Requests;
using Alrelin.AppFramework;
using Alrelin.Extentions.HaspWrapper;
using System;

namespace Alrelin.Auto.Core
{
  public class ErrorChecker : ErrorCheckerBase
  {
    private readonly object lockObj = new object();

    public override bool CheckDisk()
    {
      lock (lockObj)
      {
        // not exactly license error, but DB error, mixed for brewity
        return DiskFreeSpaceHelper.IsDiskPlaceEnough(false);
      }
    }

    public override string GetHaspError()
    {
      try
      {
        HaspHelper.Instance.UncryptPswd();
      }
      catch (HaspException e)
      {
        return e.Message;
      }
      catch (Exception e)
      {
        return e.Message;
      }
      return null;
    }
  }
}
