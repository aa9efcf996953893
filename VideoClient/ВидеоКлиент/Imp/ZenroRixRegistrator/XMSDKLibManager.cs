/*
 * Wraps the native SDK's start and cleanup, login and logout, and reading and writing of
 * configuration blocks in one object. The _initialized flag, guarded by _lock, makes repeated
 * calls to Initialize and Dispose harmless. Login starts the SDK when needed, so a caller can log
 * in without calling Initialize first. Configuration blocks are marshalled as structs through an
 * unmanaged buffer the size of the struct. A native failure becomes a RegistratorSDKException that
 * carries the SDK's error code.
 */
using System;
using System.Runtime.InteropServices;
using ВидеоКлиент.Imp.ZenroRixRegistratorWrapper;

namespace ВидеоКлиент.Imp.ZenroRixRegistrator
{
    /// <summary>
    /// The encoder maker's network SDK (NetSdk.dll): started for one settings session (Initialize)
    /// and released after it (Dispose); the registrator managers log in and read/write the
    /// device's configuration blocks through it. Where the library is missing, Initialize throws
    /// and the callers' own error path runs.
    /// </summary>
    public class XMSDKLibManager : IDisposable
    {
        private const string SdkDll = "NetSdk.dll";
        /// <summary>
        /// The wait in milliseconds passed to every GetDevConfig and SetDevConfig call, 5000 ms
        /// being 5 seconds.
        /// </summary>
        private const int ОжиданиеМс = 5000;
        private readonly object _lock = new object();
        private bool _initialized;

        public delegate void DisConnectHandler(int loginId, string ip, int port, IntPtr user);

        // Kept in a field: the SDK calls it back after Initialize returns.
        private readonly DisConnectHandler _disconnect;

        /// <summary>An encoder the SDK has lost (login handle).</summary>
        public event Action<int> Отключился;

        public XMSDKLibManager()
        {
            // Only the login handle is passed on; the ip, port and user arguments are dropped.
            _disconnect = (loginId, ip, port, user) => Отключился?.Invoke(loginId);
        }

        public void Initialize()
        {
            lock (_lock)
            {
                // A second call does nothing, so Login can call Initialize before every login.
                if (_initialized)
                    return;
                // The user pointer is zero, so the callback tells subscribers nothing but the
                // login handle.
                if (!H264_DVR_Init(_disconnect, IntPtr.Zero))
                    throw new RegistratorSDKException("Библиотека энкодера не инициализирована, код " + H264_DVR_GetLastError());
                _initialized = true;
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                if (!_initialized)
                    return;
                // The return value of Cleanup is ignored. After Dispose, a later Login starts the
                // SDK again, because _initialized is false.
                _initialized = false;
                H264_DVR_Cleanup();
            }
        }

        public int Login(string ip, int port, string login, string password)
        {
            Initialize();
            H264_DVR_DEVICEINFO info;
            int error;
            // A null password is sent as an empty string, and the port is narrowed to ushort.
            int id = H264_DVR_Login(ip, (ushort)port, login, password ?? string.Empty, out info, out error, SocketStyle.TCPSOCKET);
            // Any handle of zero or below means failure. The code comes from the error
            // out-parameter, not from GetLastError.
            if (id <= 0)
                throw new RegistratorSDKException("Не удалось подключиться к энкодеру " + ip + ":" + port + ", код " + error);
            return id;
        }

        public void Logout(int loginId)
        {
            // Non-positive handles are skipped, and so is any call made after Dispose has cleared
            // _initialized.
            if (loginId > 0 && _initialized)
                H264_DVR_Logout(loginId);
        }

        /// <summary>Reads one configuration block of a channel (-1: of the device).</summary>
        public T GetConfig<T>(int loginId, SDK_CONFIG_TYPE command, int channel) where T : struct
        {
            // The same size is given to native code, so T's marshalled layout must match the SDK's
            // block for this command.
            int size = Marshal.SizeOf(typeof(T));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                uint returned;
                // Zero or below means failure; the number of bytes returned is not checked against
                // the size.
                if (H264_DVR_GetDevConfig(loginId, (uint)command, channel, buffer, (uint)size, out returned, ОжиданиеМс) <= 0)
                    throw new RegistratorSDKException("Энкодер не отдал настройку " + command + ", код " + H264_DVR_GetLastError());
                return (T)Marshal.PtrToStructure(buffer, typeof(T));
            }
            finally
            {
                // Freed in finally, so a failed read does not leak the buffer.
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>Writes one configuration block of a channel (-1: of the device).</summary>
        public void SetConfig<T>(int loginId, SDK_CONFIG_TYPE command, int channel, T config) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // fDeleteOld is false because the buffer is freshly allocated and holds no old
                // structure to free.
                Marshal.StructureToPtr(config, buffer, false);
                if (H264_DVR_SetDevConfig(loginId, (uint)command, channel, buffer, (uint)size, ОжиданиеМс) <= 0)
                    throw new RegistratorSDKException("Энкодер не принял настройку " + command + ", код " + H264_DVR_GetLastError());
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        [DllImport(SdkDll)]
        private static extern bool H264_DVR_Init(DisConnectHandler cbDisConnect, IntPtr user);

        [DllImport(SdkDll)]
        private static extern bool H264_DVR_Cleanup();

        [DllImport(SdkDll)]
        private static extern int H264_DVR_GetLastError();

        /// <summary>
        /// Ansi marshalling sends the ip, user name and password to the SDK as single-byte ANSI
        /// strings.
        /// </summary>
        [DllImport(SdkDll, CharSet = CharSet.Ansi)]
        private static extern int H264_DVR_Login(string ip, ushort port, string userName, string password,
            out H264_DVR_DEVICEINFO deviceInfo, out int error, SocketStyle socketType);

        [DllImport(SdkDll)]
        private static extern int H264_DVR_Logout(int loginId);

        [DllImport(SdkDll)]
        private static extern int H264_DVR_GetDevConfig(int loginId, uint command, int channel, IntPtr outBuffer,
            uint outBufferSize, out uint bytesReturned, int waitTime);

        [DllImport(SdkDll)]
        private static extern int H264_DVR_SetDevConfig(int loginId, uint command, int channel, IntPtr inBuffer,
            uint inBufferSize, int waitTime);
    }
}
