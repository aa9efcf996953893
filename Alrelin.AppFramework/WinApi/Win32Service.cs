/*
 * Declares Service Control Manager access rights, service states, the status record and the native
 * calls that open, query and stop a service, plus a helper that turns a Win32 error code into
 * system text. OpenService takes an SCM handle from the caller and returns a service handle for
 * QueryServiceStatus or ControlService. Each import sets SetLastError, so after a failed call
 * Marshal.GetLastWin32Error gives the code to pass to GetErrorMessage.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

// In the enclosing namespace of both service installers (Alrelin.BL.WinApi.Service, Alrelin.SQLSetup.Services).
namespace Alrelin
{
    /// <summary>
    /// Service Control Manager: access rights, states, status and the calls that take them
    /// </summary>
    public static class Win32Service
    {
        /// <summary>
        /// Rights combine with |; SERVICE_QUERY_STATUS | SERVICE_STOP gives 0x0024.
        /// </summary>
        [Flags]
        public enum SERVICE_ACCESS
        {
            SERVICE_QUERY_STATUS = 0x0004,
            SERVICE_START = 0x0010,
            SERVICE_STOP = 0x0020,
            DELETE = 0x10000,
        }

        public enum SERVICE_STATE : uint
        {
            /// <summary>Службы нет (или ее не удалось открыть)</summary>
            MY_SERVICE_NOT_EXISTS = 0,
            SERVICE_STOPPED = 1,
            SERVICE_START_PENDING = 2,
            SERVICE_STOP_PENDING = 3,
            SERVICE_RUNNING = 4,
            SERVICE_CONTINUE_PENDING = 5,
            SERVICE_PAUSE_PENDING = 6,
            SERVICE_PAUSED = 7,
        }

        public enum SERVICE_CONTROL : uint
        {
            STOP = 1,
        }

        /// <summary>
        /// Seven 32-bit fields in sequence let the native call fill this record directly; the state
        /// field keeps its size because the enum is based on uint.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SERVICE_STATUS
        {
            public uint dwServiceType;
            public SERVICE_STATE dwCurrentState;
            public uint dwControlsAccepted;
            public uint dwWin32ExitCode;
            public uint dwServiceSpecificExitCode;
            public uint dwCheckPoint;
            public uint dwWaitHint;
        }

        /// <summary>
        /// Returns IntPtr.Zero when the service cannot be opened.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "OpenServiceW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, SERVICE_ACCESS dwDesiredAccess);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool QueryServiceStatus(IntPtr hService, out SERVICE_STATUS lpServiceStatus);

        /// <summary>
        /// With STOP, the status filled in may still read SERVICE_STOP_PENDING rather than
        /// SERVICE_STOPPED.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ControlService(IntPtr hService, SERVICE_CONTROL dwControl, out SERVICE_STATUS lpServiceStatus);

        /// <summary>Текст системной ошибки по ее коду</summary>
        public static string GetErrorMessage(int errorCode)
        {
            return new Win32Exception(errorCode).Message;
        }
    }
}
