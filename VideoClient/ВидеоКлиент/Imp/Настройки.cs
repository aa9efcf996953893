/*
 * Reads and writes the client's settings in the Windows registry, mostly under a per-program
 * subkey of keyBase in HKEY_CURRENT_USER, with some machine-wide values read from
 * HKEY_LOCAL_MACHINE. The constructor opens the per-user key once and keeps it for the instance's
 * lifetime; Dispose closes it. Almost every getter swallows registry errors and returns a fixed
 * default, so a missing key, a missing value or a value of the wrong type all look like "not set".
 * A few static members and setters work on fixed keys directly and let exceptions reach the
 * caller. SafeContext can wrap any getter and setter pair so that failures are logged instead of
 * thrown.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Runtime.Serialization.Json;
using vi;

namespace ВидеоКлиент.Imp
{
    public class Настройки
    {
        public bool МожемЧитать
        {
            get
            {
                try { var _ = KeyForRead; } catch { return false; }
                return true;
            }
        }
        public bool МожемПисать
        {
            get
            {
                try { var _ = KeyForWrite; }
                catch { return false; }
                return true;
            }
        }

        /// <summary>
        /// Full registry path relative to a hive: keyBase followed by the program name. It is used
        /// for both the HKCU and the HKLM lookups.
        /// </summary>
        protected string key;

        public Настройки(string programName)
        {
            // A null or whitespace name falls back to DominationTitleOriginal, so the key becomes
            // keyBase + DominationTitleOriginal.
            key = keyBase;
            if (string.IsNullOrWhiteSpace(programName))
                programName = StringConsts.DominationTitleOriginal;
            key += programName;
            try
            {
                // The same RegistryKey object serves both reads and writes when the key can be
                // created or opened writable. Dispose relies on this sharing.
                keyForRead = keyForWrite = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key);
            }
            catch
            {
                // Read-only fallback used when CreateSubKey fails. If this fails too, both fields
                // stay null, and the getters below fall into their catch blocks and return
                // defaults.
                try { keyForRead = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key); }
                catch { }
            }

            ХотелкиКлиентов = new ХотелкиКлиентовImp(this);
        }

        public void Dispose()
        {
            // The read key is closed only when it is a different object from the write key, so a
            // shared key is not closed twice.
            if (keyForWrite != null)
                keyForWrite.Close();
            if (keyForRead != null && keyForRead != keyForWrite)
                keyForRead.Close();
        }

        protected const string INSTALL_PATH = "InstallPath";
        protected const string VERSION = "Version";
        private Microsoft.Win32.RegistryKey keyForRead;
        private Microsoft.Win32.RegistryKey keyForWrite;

        protected Microsoft.Win32.RegistryKey KeyForRead
        {
            get { return keyForRead; }
        }
        protected Microsoft.Win32.RegistryKey KeyForWrite
        {
            get { return keyForWrite; }
        }

        public virtual string ПоследнийЛогин
        {
            get
            {
                // Defaults to "guest" both when the value is absent and when the key cannot be
                // read.
                try { return KeyForRead.GetValue("LastLogin", "guest").ToString(); }
                catch (Exception) { return "guest"; }
            }
            set
            {
                try { KeyForWrite.SetValue("LastLogin", value); }
                catch { }
            }
        }

        public virtual string ПоследнийПароль
        {
            get
            {
                try
                {
                    // A missing value gives null without decryption. Anything stored is passed
                    // through CryptHelper.decrypt with a fresh RijndaelManaged instance, and a
                    // decryption failure also yields null.
                    var pass = KeyForRead.GetValue("LastPassword");
                    if (pass == null) return null;
                    return Utils.CryptHelper.decrypt(pass.ToString(), new System.Security.Cryptography.RijndaelManaged());
                }
                catch { return null; }
            }
            set
            {
                try
                {
                    // Assigning null removes the stored password. The false argument makes
                    // DeleteValue silent when the value does not exist.
                    if (value == null) KeyForWrite.DeleteValue("LastPassword", false);
                    else KeyForWrite.SetValue("LastPassword", Utils.CryptHelper.encrypt(value, new System.Security.Cryptography.RijndaelManaged()));
                }
                catch { }
            }
        }

        public bool TopMost
        {
            get
            {
                try {
                    // The value is stored as a DWORD, 1 or 0 (see the setter). A missing value or
                    // a read failure counts as true. A non-int value fails the cast and also ends
                    // up as true.
                    var topMost = KeyForRead.GetValue("TopMost");
                    if(topMost==null)
                        return true;
                    return (int)topMost==1;
                }
                catch (Exception) { return true; }
            }
            set
            {
                try { KeyForWrite.SetValue("TopMost", value ? 1 : 0); }
                catch (Exception) { }
            }
        }
        public int ИнтервалОбновленияСтатистики
        {
            get { try
                {
                    // Refresh interval, defaulting to 5 when the value is absent or not an int.
                    var val = KeyForRead.GetValue("StatisticRefresh"); 
                    if(val==null) return 5;
                    return (int)val;
                }
                catch (Exception) { return 5; }
            }
        }

        public bool ПоказыватьВсеКомпрессоры
        {
            get
            {
                // Per-user flags are on only when the stored DWORD is exactly 1. For example, a
                // stored 2 reads as false here.
                return getFlagFromCU("ShowAllCodecs");
            }
        }
        public bool ПоказыватьКомандыОТК
        {
            get
            {
                return getFlagFromCU("OTK");
            }
        }

        public bool ФильтроватьСообщенияПотериСигнала
        {
            get
            {
                return getFlagFromCU("NoSignalFilter");
            }
        }
        public string[] ФильтрСообщений
        {
            get
            {
                try
                {
                    var val = KeyForRead.GetValue("MessageFilter");
                    if (val == null) return new string[0];
                    // Semicolon-separated list. Empty entries are kept, so "a;;b" gives three
                    // items, the middle one "".
                    return ((string)val).Split(';');
                }
                catch (Exception) { return new string[0]; }
            }
        }
        public bool ПоказыватьЛокМониторНаIPСерверах
        {
            get
            {
                // Machine-wide flags read through getFlagFromLM, where any non-zero DWORD counts
                // as true.
                return getFlagFromLM("ShowLocalMonitorOnIPServers");
            }
        }
        public bool ПодключатьсяПоСтаромуАдресу
        {
            get
            {
                return getFlagFromLM("UseOldIPforConnection");
            }
        }
        public bool UseSafeYUVConvertion
        {
            get
            {
                return getFlagFromLM("UseSafeYUVConvertion");
            }
        }

        public bool ПоказыватьКомандыОтладки
        {
            get
            {
                return getFlagFromLM("ShowDebug");
            }
        }
        /// <summary>
        /// Generic read from the per-user key. Convert.ChangeType turns the stored object into T,
        /// and any failure (no key, no value, a conversion error) returns defaultValue.
        /// </summary>
        protected T getFromCU<T>(string paramName, T defaultValue)
        {
            try
            {
                var val = KeyForRead.GetValue(paramName);
                if (val == null) return defaultValue;
                return (T)Convert.ChangeType(val, typeof(T));
            }
            catch (Exception) { return defaultValue; }
        }
        protected T getFromLM<T>(string paramName, T defaultValue)
        {
            try
            {
                // Opens the HKLM counterpart of the same path on each call and disposes it
                // afterwards. A missing key makes reg null, so val is null and the default is
                // returned.
                using (var reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key))
                {
                    var val = reg?.GetValue(paramName);
                    if (val == null) return defaultValue;
                    return (T)Convert.ChangeType(val, typeof(T));
                }
            }
            catch (Exception) { return defaultValue; }
        }
        private bool getFlagFromCU(string flagName)
        {
            try
            {
                var value = KeyForRead.GetValue(flagName);
                if (value == null) return false;
                // Stricter than getFlagFromLM: 1 is true, and 0, 2 or any other value is false.
                return (int)value == 1;
            }
            catch (Exception) { return false; }
        }

        protected bool getFlagFromLM(string flagName)
        {
            try
            {
                // Opens HKLM\key on every call. A missing key or value returns false, and any
                // non-zero DWORD returns true.
                var value = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key)?.GetValue(flagName);
                if (value == null)
                    return false;
                return (int)value != 0;
            }
            catch { return false; }
        }

        public string ForcedStretchDevices
        {
            get
            {
                try
                {
                    // Always uses the DominationTitleOriginal key rather than the per-instance
                    // key, so the value is shared by every program name.
                    RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyBase + StringConsts.DominationTitleOriginal, false);
                    string result = (string)key?.GetValue("ForcedStretchDevices");
                    key?.Close();
                    return result ?? string.Empty;
                }
                catch { }

                return string.Empty;
            }
            set
            {
                // Opens the same HKLM key writable. Unlike the getter, any exception from opening
                // or writing reaches the caller. An empty or null value removes the entry instead
                // of storing "".
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyBase + StringConsts.DominationTitleOriginal, true);
                if (string.IsNullOrEmpty(value))
                {
                    key.DeleteValue("ForcedStretchDevices", false);
                }
                else
                {
                    key.SetValue("ForcedStretchDevices", value, RegistryValueKind.String);
                }
                key.Close();
            }
        }

        public static string Title
        {
            get
            {
                try
                {
                    // Static read of the machine-wide "Title" string. It returns an empty string
                    // when the key or value is missing or unreadable.
                    RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyBase + StringConsts.DominationTitleOriginal, false);
                    string result = (string)key?.GetValue("Title");
                    key?.Close();
                    return result ?? string.Empty;
                }
                catch { }

                return string.Empty;
            }
        }

        public static string Manufacturer
        {
            get
            {
                try
                {
                    // Same pattern as Title, for the "Manufacturer" value.
                    RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyBase + StringConsts.DominationTitleOriginal, false);
                    string result = (string)key?.GetValue("Manufacturer");
                    key?.Close();
                    return result ?? string.Empty;
                }
                catch { }

                return string.Empty;
            }
        }

        public static void сохранитьПутьУстановки(string installPath, VersionInfo version, bool isNVR)
        {
            // The installer writes to keyBase + DominationTitleOriginal, with "NVR" appended when
            // isNVR is set.
            string keyName = keyBase + StringConsts.DominationTitleOriginal;
            if(isNVR)
                keyName += "NVR";
            // Explicitly targets the 32-bit registry view of HKLM. CreateSubKey creates the key if
            // it does not already exist. Errors are not caught.
            var regKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(keyName);
            regKey.SetValue(INSTALL_PATH, installPath);
            regKey.SetValue(VERSION, version.ToString());
            regKey.Close();
        }

        

        public static void разрешитьЗапись()
        {
            // Enables the WritingSupport DWORD under a driver service's Parameters key.
            var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Ext2Fsd\Parameters", true);
            // If the value is already 1, nothing is written. A missing value or a non-int value
            // makes the cast throw, the exception is caught, and the write below proceeds.
            try { if ((int)key.GetValue("WritingSupport") == 1) return; } catch { }
            key.SetValue("WritingSupport", 1);
            key.Close();
        }

        public int SubstreamTreshold
        {
            // Read from HKLM, defaulting to 800 when absent or not convertible to int.
            get { return getFromLM("SubstreamTreshold", 800); }
        }

        public bool ПоказыватьCOMПортНаIPСерверах
        {
            get
            {
                return getFromLM("ShowCOMPortOnIPServers", false);
            }
        }

        public ХотелкиКлиентовImp ХотелкиКлиентов { get; private set; }

        public bool DebugMKV
        {
            get
            {
                return getFromLM("DebugMKV", false);
            }
        }

        public int MaxSkipIFrames
        {
            get
            {
                // Backed by the HKLM value named "HddEmergencyMode", defaulting to 0.
                return getFromLM("HddEmergencyMode", 0);
            }
        }

        public static System.Collections.Generic.IEnumerable<string> DisabledModules
        {
            get
            {
                string value;
                // Reads the HKCU key for DominationTitleOriginal, not the per-instance key.
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyBase + StringConsts.DominationTitleOriginal, false))
                {
                    value = (string)key?.GetValue("DisabledModules");
                }
                
                if (string.IsNullOrEmpty(value))
                    return Enumerable.Empty<string>();
                // Empty segments are dropped, so the trailing ';' written by the setter does not
                // produce an empty module name.
                return value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
            set
            {
                // Each item is written followed by ';'. For example, ["x","y"] becomes "x;y;",
                // which the getter reads back as ["x","y"]. An empty sequence writes "".
                var builder = value.Aggregate(new StringBuilder(), (sb, item) => sb.Append(item).Append(';'));
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyBase + StringConsts.DominationTitleOriginal))
                {
                    key.SetValue("DisabledModules", builder.ToString(), RegistryValueKind.String);
                }
            }
        }

        private const string SoftwareMicrosoftWindowsCurrentversionRun = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        public bool AutoStart
        {
            get
            {
                // Autostart is determined by whether the machine-wide Run key has a value named
                // DominationTitleOriginal. If the Run key itself is missing, an exception is
                // thrown.
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SoftwareMicrosoftWindowsCurrentversionRun, false);
                if (key == null)
                    throw new Exception("Указанный ключ реестра не найден");

                var result = key.GetValue(StringConsts.DominationTitleOriginal) != null;

                key.Close();

                return result;
            }
            set
            {
                // Compares with the current state first, so assigning the same value does no
                // registry write.
                if (value != AutoStart)
                {
                    RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SoftwareMicrosoftWindowsCurrentversionRun, true);
                    if (key == null)
                        throw new Exception("Указанный ключ реестра не найден");

                    if (value)
                    {
                        // The Run entry stores the location of the entry assembly, so this depends
                        // on the process that sets it.
                        string path = Assembly.GetEntryAssembly().Location;
                        key.SetValue(StringConsts.DominationTitleOriginal, path);
                    }
                    else 
                    {
                        key.DeleteValue(StringConsts.DominationTitleOriginal, false);
                    }

                    key.Close();
                }
            }
        }

        /// <summary>
        /// Wraps a getter and setter so that registry errors are logged through ILogSystem instead
        /// of propagating. A SecurityException gets its own message about insufficient rights.
        /// </summary>
        public class SafeContext<T>
        {
            private readonly string propertyName;
            private readonly ILogSystem logSystem;
            private readonly Func<T> getter;
            private readonly Action<T> setter;

            public SafeContext(string propertyName, Func<T> getter, Action<T> setter, ILogSystem logSystem)
            {
                this.propertyName = propertyName;
                this.logSystem = logSystem;
                this.getter = getter;
                this.setter = setter;
            }

            public T Value
            {
                get
                {
                    try
                    {
                        return getter();
                    }
                    catch(System.Security.SecurityException)
                    {
                        var message = "Ошибка чтения настройки \"" + propertyName + "\" из ресстра : " + "Недостаточно прав.";
                        logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
                    }
                    catch (Exception ex)
                    {
                        var message = "Ошибка чтения настройки \"" + propertyName + "\" из ресстра : " + ex.Message;
                        logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
                    }
                    
                    // Reached only after a logged failure. The caller then gets default(T), for
                    // example 0, false or null, which cannot be told apart from a real stored
                    // default.
                    return default(T);
                }

                set
                {
                    try
                    {
                        // Failed writes are logged and swallowed, so the caller gets no exception
                        // and no return flag.
                        setter(value);
                    }
                    catch (System.Security.SecurityException)
                    {
                        var message = "Недостаточно прав для изменения настройки \"" + propertyName + "\" в реестре. Запустите программу от имени администратора.";
                        logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
                    }
                    catch (Exception ex)
                    {
                        var message = "Ошибка записи настройки \"" + propertyName + "\" в ресстр : " + ex.Message;
                        logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
                    }
                }
            }
        }

        /// <summary>
        /// Static readonly prefix of the form Software\&lt;TorlarexTitle&gt;\, shared by every key
        /// path in this class.
        /// </summary>
        protected static readonly string keyBase = @"Software\" + StringConsts.TorlarexTitle + @"\";

        /// <summary>
        /// Holds a back-reference to the owning settings instance. Its only property returns a
        /// constant.
        /// </summary>
        public class ХотелкиКлиентовImp
        {
            private Настройки настройки;

            public ХотелкиКлиентовImp(Настройки настройки)
            {
                this.настройки = настройки;
            }

            public bool СнимокЗаписьЭкспортРаздельно
            {
                get { return true; }
            }
        }
    }
}
