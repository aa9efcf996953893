/*
 * Declares P/Invoke bindings to the kernel32 functions that read and write a single key of an INI
 * file section; SqlDirManager uses them for the MySQL my.ini settings.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Alrelin.SQLSetup.Services
{
    class IniWorker
    {
        // Операции с INI файлом
       // собственно, get/set INI  file 
        [DllImport("kernel32.dll")]
        public static extern int GetPrivateProfileString(string AppName, string KeyName, string Default, StringBuilder ReturnedString, uint Size, string FileName);

        [DllImport("kernel32.dll")]
        public static extern int WritePrivateProfileString(string AppName, string KeyName, string WriteString, string FileName);
    }
}
