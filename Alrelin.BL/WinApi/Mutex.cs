/*
 * Checks whether a named kernel mutex already exists by creating it. Creation succeeds either way,
 * but Windows sets ERROR_ALREADY_EXISTS (183), which SetLastError = true lets
 * Marshal.GetLastWin32Error read.
 */
using System;
using System.Runtime.InteropServices;

namespace Alrelin.BL.WinApi
{
  public class Mutex
  {
    private enum WinError : int
    {
      ERROR_ALREADY_EXISTS = 183
  };

  [DllImport("Kernel32.dll", SetLastError = true)]
  public static extern int CreateMutex(IntPtr lpMutexAttributes, bool bInitialOwner, string lpName);

  [DllImport("Kernel32.dll")]
  public static extern int GetLastError();

  public static bool IsExists()
  {
    return IsExists(_name);
  }

  public static bool IsExists(string mutexName)
  {
    CreateMutex(IntPtr.Zero, false, mutexName);
    if (Marshal.GetLastWin32Error() == (int)WinError.ERROR_ALREADY_EXISTS)
    {
      return true;
    }
    else
    {
      return false;
    }
  }

  private static string _name = "CRONE";
}
}
