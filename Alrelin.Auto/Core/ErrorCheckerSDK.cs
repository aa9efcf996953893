/*
 * Disk check works as in the standard checker; the license check tries the key only until its
 * first failure in each instance.
 */
using System;
using Alrelin.Auto.Properties;
using Alrelin.BL.BD.Requests;
using Alrelin.Common.Core;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.AppFramework;
using Alrelin.Extentions.HaspWrapper;

namespace Alrelin.Auto.Core
{
  public class ErrorCheckerSDK : ErrorCheckerBase
  {
    private readonly object lockObj = new object();
    private bool _errorOnCheck;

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
      // After the first failed decryption the flag stays set. From then on, this call and every
      // later call skip the key, copy RootPasswordOld into RootPassword and Password, and save the
      // configuration; the method returns null on every path.
      if (!_errorOnCheck)
      {
        try
        {
          HaspHelper.Instance.UncryptPswd();
          return null;
        }
        catch (Exception)
        {
          _errorOnCheck = true;
        }
      }

      var cfgMngr = ConfigManager.Instance;
      var cfg = ConfigManager.Instance.Current;
      cfg.RootPassword = cfg.RootPasswordOld;
      cfg.Password = cfg.RootPasswordOld;
      cfgMngr.Save();

      return null;
    }
  }
}
