/*
 * Installs, removes, starts, stops and queries Windows services by calling the Service Control
 * Manager in advapi32 directly. The constructor opens one manager handle, and the other methods
 * use it to open a service handle for each call, which they close before returning; Dispose closes
 * the manager handle itself. StartService and StopService send their command and then poll the
 * service status, sleeping for part of the reported wait hint. They give up when the checkpoint
 * stops advancing for longer than that hint. Most failures go to InstallLog with the last Win32
 * error text and come back as false, but the constructor and a failed status query in GetStatus
 * throw instead.
 */
using System;
using System.Runtime.InteropServices;
using Alrelin.Extentions.Loging;

namespace Alrelin.BL.WinApi.Service
{
    public class DirectServiceInstaller:IDisposable
    {
        /// <summary>
        /// Manager handle opened in the constructor and shared by every method; it is IntPtr.Zero
        /// after Dispose.
        /// </summary>
        private IntPtr _sc_handle;
        private int SC_MANAGER_CREATE_SERVICE = 0x0002;
        private int SC_MANAGER_CONNECT = 0x0001;
        /// <summary>
        /// Filled in the constructor by OR-ing the standard required rights with every
        /// service-specific right listed below, and passed to CreateService.
        /// </summary>
        private int SERVICE_ALL_ACCESS;
        private int GENERIC_WRITE = 0x40000000;
        private int SERVICE_WIN32_OWN_PROCESS = 0x00000010;
        private int SERVICE_ERROR_NORMAL = 0x00000001;
        private int STANDARD_RIGHTS_REQUIRED = 0xF0000;
        private int SERVICE_QUERY_CONFIG = 0x0001;
        private int SERVICE_CHANGE_CONFIG = 0x0002;
        private int SERVICE_QUERY_STATUS = 0x0004;
        private int SERVICE_ENUMERATE_DEPENDENTS = 0x0008;
        private int SERVICE_START = 0x0010;
        private int SERVICE_STOP = 0x0020;
        private int SERVICE_PAUSE_CONTINUE = 0x0040;
        private int SERVICE_INTERROGATE = 0x0080;
        private int SERVICE_USER_DEFINED_CONTROL = 0x0100;
        private int SERVICE_AUTO_START = 0x00000002;

        [DllImport("advapi32.dll")]
        public static extern IntPtr OpenSCManager(string lpMachineName, string lpSCDB, int scParameter);
        [DllImport("Advapi32.dll")]
        public static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName, string lpDisplayName,
int dwDesiredAccess, int dwServiceType, int dwStartType, int dwErrorControl, string lpPathName,
string lpLoadOrderGroup, int lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);
        [DllImport("advapi32.dll")]
        public static extern void CloseServiceHandle(IntPtr SCHANDLE);
        [DllImport("advapi32.dll")]
        public static extern int StartService(IntPtr SVHANDLE, int dwNumServiceArgs, string lpServiceArgVectors);
        [DllImport("advapi32.dll")]
        public static extern int ControlService(IntPtr SVHANDLE, int dwControl, object pServiceStatus);
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);
        [DllImport("advapi32.dll")]
        public static extern int DeleteService(IntPtr SVHANDLE);
        [DllImport("kernel32.dll")]
        public static extern int GetLastError();
        /// <summary>
        /// Reads the thread's last Win32 error each time it is accessed, so it has to be read
        /// straight after the failing call, before another call can change that error.
        /// </summary>
        private string ErrorMessage
        {
            get
            {
                return Win32Service.GetErrorMessage(GetLastError());
            }
        }

        public static readonly int maxIterCount = 120;

        public DirectServiceInstaller()
        {
            // Null machine and database names select the local machine and its active services
            // database; the rights asked for are connect and create.
            _sc_handle = OpenSCManager(null, null, SC_MANAGER_CREATE_SERVICE| SC_MANAGER_CONNECT|GENERIC_WRITE);
            // Comparing with IntPtr.Zero works for any handle value on both 32-bit and 64-bit
            // processes.
            if (_sc_handle == IntPtr.Zero)
            {
                InstallLog.AddLog("Диспечер служб не открыт: " + ErrorMessage);
                throw new Exception(ErrorMessage);
            }
            SERVICE_ALL_ACCESS =
            (
            STANDARD_RIGHTS_REQUIRED        |
            SERVICE_QUERY_CONFIG            |
            SERVICE_CHANGE_CONFIG           |
            SERVICE_QUERY_STATUS            |
            SERVICE_ENUMERATE_DEPENDENTS    |
            SERVICE_START                   |
            SERVICE_STOP                    |
            SERVICE_PAUSE_CONTINUE          |
            SERVICE_INTERROGATE             |
            SERVICE_USER_DEFINED_CONTROL
            );
        }

        public Win32Service.SERVICE_STATE GetStatus(string svcName)
        {/// получаем статус состояния службы
            // Any failure to open the service is reported as MY_SERVICE_NOT_EXISTS rather than as
            // an exception, not only the case of a missing service.
            var schService = Win32Service.OpenService(_sc_handle, svcName, Win32Service.SERVICE_ACCESS.SERVICE_QUERY_STATUS);
            if (schService == IntPtr.Zero)
            {
                InstallLog.AddLog("Не удалось открыть службу: " + ErrorMessage);
                return Win32Service.SERVICE_STATE.MY_SERVICE_NOT_EXISTS;
            }
            try
            {
                Win32Service.SERVICE_STATUS ssStatus;
                if (!Win32Service.QueryServiceStatus(schService, out ssStatus))
                {
                    InstallLog.AddLog("Не удалось получить статус состояния службы: " + ErrorMessage);
                    throw new Exception("Не удалось получить статус состояния службы: " + ErrorMessage);
                }
                return ssStatus.dwCurrentState;
            }
            finally
            {
                // Closes the service handle on both the return path and the throw path.
                CloseServiceHandle(schService);
            }
        }

        public bool StartService(string svcName)
        {
            /// запуск службы
            IntPtr schService;
            Win32Service.SERVICE_STATUS ssStatus;
            uint dwOldCheckPoint = 0;
            // Marks the start of the window in which the checkpoint must advance; it is reset
            // whenever the checkpoint does advance.
            uint dwStartTickCount = (uint)Environment.TickCount;

            schService = Win32Service.OpenService(_sc_handle, svcName, Win32Service.SERVICE_ACCESS.SERVICE_QUERY_STATUS | Win32Service.SERVICE_ACCESS.SERVICE_START);

            if (schService == IntPtr.Zero)
            {
                InstallLog.AddLog("Не удалось открыть службу: " + ErrorMessage);
                return false;
            }

            // A zero return means the start request failed; no start arguments are passed.
            if (StartService(schService, 0, null) == 0)
            {
                InstallLog.AddLog("Не удалось запустить службу: " + ErrorMessage);
                CloseServiceHandle(schService);
                return false;
            }

            if (!Win32Service.QueryServiceStatus(schService, out ssStatus))
            {
                InstallLog.AddLog("Не удалось получить статус службы: " + ErrorMessage);
                CloseServiceHandle(schService);
                return false;
            }

            while (ssStatus.dwCurrentState == Win32Service.SERVICE_STATE.SERVICE_START_PENDING)
            {
                // Waits a tenth of the service's wait hint, clamped to between 1 and 10 seconds: a
                // hint of 30000 ms gives 3000 ms, 5000 ms gives 1000 ms and 200000 ms gives 10000
                // ms.
                uint dwWaitTime = ssStatus.dwWaitHint / 10;

                if (dwWaitTime < 1000)
                    dwWaitTime = 1000;
                else if (dwWaitTime > 10000)
                    dwWaitTime = 10000;

                System.Threading.Thread.Sleep((int)dwWaitTime);

                if (!Win32Service.QueryServiceStatus(schService, out ssStatus))
                    break;

                // A rising checkpoint means the service is still making progress, so the timeout
                // window starts again.
                if (ssStatus.dwCheckPoint > dwOldCheckPoint)
                {
                    dwStartTickCount = (uint)Environment.TickCount;
                    dwOldCheckPoint = ssStatus.dwCheckPoint;
                }
                else
                {
                    // Unsigned subtraction gives the elapsed milliseconds even when
                    // Environment.TickCount wraps around. The loop ends once no progress has been
                    // seen for longer than the wait hint.
                    if ((uint)Environment.TickCount - dwStartTickCount > ssStatus.dwWaitHint)
                    {
                        break;
                    }
                }
            }

            // Only RUNNING counts as success. A service that is still pending after the loop, or
            // one that has stopped, is logged with its status fields and reported as false.
            if (ssStatus.dwCurrentState == Win32Service.SERVICE_STATE.SERVICE_RUNNING)
            {
                CloseServiceHandle(schService);
                return true;
            }
            else
            {
                InstallLog.AddLog("Служба не запущена: " + ErrorMessage);
                InstallLog.AddLog("Текущий статус службы: " + ssStatus.dwCurrentState.ToString());
                InstallLog.AddLog("Exit Code: " + ssStatus.dwWin32ExitCode.ToString());
                InstallLog.AddLog("Service Specific Exit Code: " + ssStatus.dwServiceSpecificExitCode.ToString());
                InstallLog.AddLog("Check Point: " + ssStatus.dwCheckPoint.ToString());
                InstallLog.AddLog("Wait Hint: " + ssStatus.dwWaitHint.ToString());


                CloseServiceHandle(schService);
                return false;
            }
        }

        public bool StopService(string svcName)
        {   
            // остановка службы
            IntPtr schService;
            Win32Service.SERVICE_STATUS ssStatus;
            uint dwOldCheckPoint = 0;
            uint dwStartTickCount = (uint)Environment.TickCount; 

            // The service name is logged before any work starts, so the error lines that follow
            // can be tied to it.
            InstallLog.AddLog(string.Format("Остановка службы {0}", svcName));

            schService = Win32Service.OpenService(_sc_handle, svcName, Win32Service.SERVICE_ACCESS.SERVICE_QUERY_STATUS | Win32Service.SERVICE_ACCESS.SERVICE_STOP);

            if (schService == IntPtr.Zero)
            {
                InstallLog.AddLog("Не удалось получить доступ к службе: " + ErrorMessage);
                return false;
            }

            //// посылка команды сервису STOP
            if (!Win32Service.ControlService(schService, Win32Service.SERVICE_CONTROL.STOP, out ssStatus))
            {
                InstallLog.AddLog("Не удалось получить контроль над службой." + ErrorMessage);
                // Records the not-exists state so that the common check below decides the result
                // from it.
                ssStatus.dwCurrentState = Win32Service.SERVICE_STATE.MY_SERVICE_NOT_EXISTS;
            }
            else
            {
                //// получаем статус службы
                if (!Win32Service.QueryServiceStatus(schService, out ssStatus))
                {
                    InstallLog.AddLog("Не удалось получить статус службы: " + ErrorMessage);
                }
                else
                {
                    // Uses the same polling rule as StartService: sleep a clamped tenth of the
                    // wait hint, and stop when the checkpoint stalls for longer than the hint.
                    while (ssStatus.dwCurrentState == Win32Service.SERVICE_STATE.SERVICE_STOP_PENDING)
                    {
                        //// ожидаем изменения статуса службы
                        uint dwWaitTime = ssStatus.dwWaitHint / 10;

                        if (dwWaitTime < 1000)
                            dwWaitTime = 1000;
                        else if (dwWaitTime > 10000)
                            dwWaitTime = 10000;

                        System.Threading.Thread.Sleep((int)dwWaitTime);

                        //// снова получаем статус службы
                        if (!Win32Service.QueryServiceStatus(schService, out ssStatus))
                        {
                            break;
                        }

                        if (ssStatus.dwCheckPoint > dwOldCheckPoint)
                        {
                            // continue waiting and check progress
                            dwStartTickCount = (uint)Environment.TickCount;
                            dwOldCheckPoint = ssStatus.dwCheckPoint;
                        }
                        else
                        {
                            if ((uint)Environment.TickCount - dwStartTickCount > ssStatus.dwWaitHint)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // вывод в лог статуса

            if (ssStatus.dwCurrentState != Win32Service.SERVICE_STATE.SERVICE_STOPPED)
            {
                // Only a STOPPED state counts as success; anything else, including a STOP_PENDING
                // that stalled, is logged in detail and returns false.
                InstallLog.AddLog("Служба не остановлена: " + ErrorMessage);
                InstallLog.AddLog("Текущий статус службы: " + ssStatus.dwCurrentState.ToString());
                InstallLog.AddLog("Exit Code: " + ssStatus.dwWin32ExitCode.ToString());
                InstallLog.AddLog("Service Specific Exit Code: " + ssStatus.dwServiceSpecificExitCode.ToString());
                InstallLog.AddLog("Check Point: " + ssStatus.dwCheckPoint.ToString());
                InstallLog.AddLog("Wait Hint: " + ssStatus.dwWaitHint.ToString());                

                CloseServiceHandle(schService);
                return false;
            }

            CloseServiceHandle(schService);
            return true;
        }

        public  bool InstallService(string svcPath, string svcName, string svcDispName)
        {
            // Registers an own-process service that starts automatically with normal error
            // control. It has no load order group, dependencies, start account or password. The
            // new handle is only used to confirm creation and is not kept.
            IntPtr sh = CreateService(_sc_handle, svcName, svcDispName,
            SERVICE_ALL_ACCESS, SERVICE_WIN32_OWN_PROCESS, SERVICE_AUTO_START,
            SERVICE_ERROR_NORMAL, svcPath, null, 0, null, null, null);
            if (sh != IntPtr.Zero)
            {
                InstallLog.AddLog("Служба установлена");
                CloseServiceHandle(sh);
                return true;
            }
            else
            {
                InstallLog.AddLog("Служба не установлена" + ErrorMessage);
                CloseServiceHandle(sh);
                return false;
            }
        }

        public  bool UnInstallService(string svcName) {
            InstallLog.AddLog(string.Format("Удаление службы {0}", svcName));
            
            IntPtr schService;

            // DeleteService needs DELETE access on the service handle; query access is asked for
            // alongside it.
            schService = Win32Service.OpenService(_sc_handle, svcName, Win32Service.SERVICE_ACCESS.SERVICE_QUERY_STATUS | Win32Service.SERVICE_ACCESS.DELETE);

            if (schService == IntPtr.Zero)
            {
                InstallLog.AddLog("Не удалось получить доступ к службе: " + ErrorMessage);
                return false;
            }

            // A zero return means the delete request failed.
            if (DeleteService(schService) == 0)
            {
                InstallLog.AddLog("Служба не была удалена " + ErrorMessage);
                CloseServiceHandle(schService);
                return false;
            }
            else
            {
                InstallLog.AddLog("Служба удалена успешно");
                CloseServiceHandle(schService);
                return true;
            }
        }

        /// <summary>
        /// Setting the handle to zero after closing it makes repeated Dispose calls do nothing.
        /// </summary>
        public void Dispose() {
            // Закрытие менеджера служб
            if (_sc_handle != IntPtr.Zero)
            {
                CloseServiceHandle(_sc_handle);
                _sc_handle = IntPtr.Zero;
            }
        }
    }
}
