/*
 * Declares the kernel32 calls that write and read INI file values. GetPrivateProfileString copies
 * at most Size characters into ReturnedString and falls back to Default.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Alrelin.BL.WinApi
{
  public class IniWorker
  {
    [DllImport("kernel32.dll")]
    public static extern Int32 WritePrivateProfileString(string AppName, string KeyName, string WriteString, string FileName);

    [DllImport("kernel32.dll")]
    public static extern int GetPrivateProfileString(string AppName, string KeyName, string Default , StringBuilder ReturnedString, System.UInt32 Size, string FileName);
  }
}
