/*
 * Wraps the Windows service control manager through advapi32 P/Invoke to create, delete, query,
 * start and stop services on the local machine. The constructor opens one manager handle, and
 * every other method uses it, either to create a service or to open a per-service handle with just
 * the rights that operation needs. Each operation closes its per-service handle before returning
 * and writes progress and failures to InstallLog. Start and stop poll the service status at a
 * wait-hint based interval until the pending state ends or progress stalls. Dispose closes the
 * manager handle, so calls made after it pass a zero handle.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using Alrelin.Extentions.Loging;


namespace Alrelin.SQLSetup.Services
{
    /// <summary>
    /// Installs / removes / starts / stops services.
    /// </summary>
    public class DirectServiceInstaller : IDisposable
	{
		public static readonly int maxIterCount = 120;
		/// <summary>
		/// Combined service access mask, built in the constructor from the rights below: 0xF0000 |
		/// 0x1FF = 0xF01FF. It is passed to CreateService as the desired access for the handle it
		/// returns.
		/// </summary>
		private int SERVICE_ALL_ACCESS;

		[DllImport("advapi32.dll", EntryPoint = "OpenSCManager")]
		public static extern IntPtr OpenSCManager(string lpMachineName, string lpSCDB, int scParameter);

		[DllImport("Advapi32.dll", EntryPoint = "CreateService")]
		public static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName, string lpDisplayName,
			int dwDesiredAccess, int dwServiceType, int dwStartType, int dwErrorControl, string lpPathName,
			string lpLoadOrderGroup, int lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);

		[DllImport("advapi32.dll", EntryPoint = "CloseServiceHandle")]
		public static extern void CloseServiceHandle(IntPtr SCHANDLE);

		[DllImport("advapi32.dll", EntryPoint = "StartService")]
		public static extern int StartService(IntPtr SVHANDLE, int dwNumServiceArgs, string lpServiceArgVectors);

		[DllImport("advapi32.dll", EntryPoint = "ControlService")]
		public static extern int ControlService(IntPtr SVHANDLE, int dwControl, object pServiceStatus);

		[DllImport("advapi32.dll", EntryPoint = "OpenService", SetLastError = true)]
		public static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);

		[DllImport("advapi32.dll", EntryPoint = "DeleteService")]
		public static extern int DeleteService(IntPtr SVHANDLE);

		[DllImport("kernel32.dll", EntryPoint = "GetLastError")]
		public static extern int GetLastError();


		/// <summary>
		/// Each read calls GetLastError and turns the code into text via
		/// Win32Service.GetErrorMessage, so it reflects the most recent failing Win32 call made on
		/// this thread.
		/// </summary>
		private string ErrorMessage { get
		{
			return Win32Service.GetErrorMessage(GetLastError());
		}}

		/// <summary>
		/// Service control manager handle opened by the constructor and shared by every operation;
		/// Dispose closes it and resets it to zero.
		/// </summary>
		private IntPtr _sc_handle;

		/// <summary>
		/// Win32 access rights, service type, start type and error-control values passed to the API
		/// calls; the per-service access bits are combined into SERVICE_ALL_ACCESS.
		/// </summary>
		private int SC_MANAGER_CREATE_SERVICE = 0x0002,

		SC_MANAGER_CONNECT = 0x0001,

		GENERIC_WRITE = 0x40000000,

		SERVICE_WIN32_OWN_PROCESS = 0x00000010,

		SERVICE_ERROR_NORMAL = 0x00000001,

		STANDARD_RIGHTS_REQUIRED = 0xF0000,

		SERVICE_QUERY_CONFIG = 0x0001,

		SERVICE_CHANGE_CONFIG = 0x0002,

		SERVICE_QUERY_STATUS = 0x0004,

		SERVICE_ENUMERATE_DEPENDENTS = 0x0008,

		SERVICE_START = 0x0010,

		SERVICE_STOP = 0x0020,

		SERVICE_PAUSE_CONTINUE = 0x0040,

		SERVICE_INTERROGATE = 0x0080,

		SERVICE_USER_DEFINED_CONTROL = 0x0100,

		SERVICE_AUTO_START = 0x00000002;

		public DirectServiceInstaller()
		{
			// The constructor opens the service control manager

			_sc_handle = OpenSCManager(null, null, SC_MANAGER_CREATE_SERVICE | SC_MANAGER_CONNECT | GENERIC_WRITE);

			// Comparing with IntPtr.Zero works for any handle value on both 32-bit and 64-bit
			// processes.
			if (_sc_handle == IntPtr.Zero)
			{
				// The failure text is logged and then used as the exception message, so
				// construction fails rather than leaving an object with no manager handle.
				InstallLog.AddLog("Диспечер служб не открыт: " + ErrorMessage);
				throw new Exception(ErrorMessage);
			}

			SERVICE_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | // 0xF0000

								  SERVICE_QUERY_CONFIG | // 0x0001

								  SERVICE_CHANGE_CONFIG | // 0x0002

								  SERVICE_QUERY_STATUS | // 0x0004

								  SERVICE_ENUMERATE_DEPENDENTS | // 0x0008

								  SERVICE_START | // 0x0010

								  SERVICE_STOP | // 0x0020

								  SERVICE_PAUSE_CONTINUE | // 0x0040

								  SERVICE_INTERROGATE | // 0x0080

								  SERVICE_USER_DEFINED_CONTROL); // 0x0100
		}

		#region Установка, Удаление

		/// <summary>
		/// Registers svcPath as an auto-start service running in its own process, with normal error
		/// control and no load-order group, dependencies or account. The handle CreateService
		/// returns is only needed to confirm success, so it is closed at once. If a service with
		/// svcName already exists, creation fails and false is returned.
		/// </summary>
		public bool InstallService(string svcPath, string svcName, string svcDispName)
		{
			IntPtr sc_handle = CreateService(_sc_handle, svcName, svcDispName, SERVICE_ALL_ACCESS,
				SERVICE_WIN32_OWN_PROCESS, SERVICE_AUTO_START, SERVICE_ERROR_NORMAL, svcPath, null, 0, null, null, null);

			if (sc_handle != IntPtr.Zero)
			{
				InstallLog.AddLog("Служба установлена");
				CloseServiceHandle(sc_handle);
				return true;
			}
			InstallLog.AddLog("Служба не установлена" + ErrorMessage);
			CloseServiceHandle(sc_handle);
			return false;
		}

		/// <summary>
		/// Opens the service with query and delete rights only and asks the manager to delete it.
		/// False means either the open failed, for example because no such service exists, or
		/// deletion was refused; the reason is logged in both cases. Windows removes a service
		/// marked for deletion only after it stops and its handles close.
		/// </summary>
		public bool UnInstallService(string svcName)
		{
			InstallLog.AddLog(String.Format("Удаление службы {0}",svcName));
			IntPtr svcHndle = Win32Service.OpenService(_sc_handle,
														svcName,
														Win32Service.SERVICE_ACCESS.SERVICE_QUERY_STATUS |
														Win32Service.SERVICE_ACCESS.DELETE);

			if (svcHndle == IntPtr.Zero)
			{
				InstallLog.AddLog("Не удалось получить доступ к службе: " + ErrorMessage);
				return false;
			}

			// DeleteService returns zero on failure and non-zero on success.
			int retDel = DeleteService(svcHndle);

			if (retDel == 0)
			{
				InstallLog.AddLog("Служба не была удалена " + ErrorMessage);
				CloseServiceHandle(svcHndle);
				return false;
			}
			InstallLog.AddLog("Служба удалена успешно");
			CloseServiceHandle(svcHndle);
			return true;
		}
		#endregion

		#region Старт, Стоп, Доступы
		/// <summary>
		/// Returns the state reported by QueryServiceStatus. Any failure to open the service, not
		/// only a missing one, is reported as MY_SERVICE_NOT_EXISTS, while a failed status query
		/// throws. The finally block closes the handle on both the return path and the throw path.
		/// </summary>
		public Win32Service.SERVICE_STATE GetStatus(string svcName)
		{
			IntPtr svcHndle = Win32Service.OpenService(_sc_handle, svcName, Win32Service.SERVICE_ACCESS.SERVICE_QUERY_STATUS);
			if (svcHndle == IntPtr.Zero)
			{
				InstallLog.AddLog("Не удалось открыть службу: " + ErrorMessage);
				return Win32Service.SERVICE_STATE.MY_SERVICE_NOT_EXISTS;
			}

			try
			{
				Win32Service.SERVICE_STATUS svcStat;

				if (!Win32Service.QueryServiceStatus(svcHndle, out svcStat))
				{
					InstallLog.AddLog("Не удалось получить статус состояния службы: " + ErrorMessage);
					throw new Exception("Не удалось получить статус состояния службы: " + ErrorMessage);
				}

				return svcStat.dwCurrentState;
			}
			finally
			{
				CloseServiceHandle(svcHndle);
			}
		}

		/// <summary>
		/// Starts the service with no arguments and waits while it reports SERVICE_START_PENDING.
		/// Returns true only if the last state read is SERVICE_RUNNING; otherwise it logs the final
		/// status fields and returns false.
		/// </summary>
		public bool StartService(string svcName)
		{
			IntPtr svcHndle;
			Win32Service.SERVICE_STATUS svcStat;

			// Wait-loop progress tracking: the last checkpoint seen and the tick count at which it
			// last advanced.
			uint dwOldCheckPoint = 0;
			uint dwStartTickCount = (uint)Environment.TickCount;

			svcHndle = Win32Service.OpenService(_sc_handle, svcName, Win32Service.SERVICE_ACCESS.SERVICE_QUERY_STATUS | Win32Service.SERVICE_ACCESS.SERVICE_START);
			if (svcHndle == IntPtr.Zero)
			{
				InstallLog.AddLog("Не удалось открыть службу: " + ErrorMessage);
				return false;
			}

			// Resolves to the extern overload that takes a handle. Zero means the start request
			// failed, for example because the service is already running.
			if (StartService(svcHndle, 0, null) == 0)
			{
				InstallLog.AddLog("Не удалось запустить службу: " + ErrorMessage);
				CloseServiceHandle(svcHndle);
				return false;
			}
			
			if (!Win32Service.QueryServiceStatus(svcHndle, out svcStat))
			{
				InstallLog.AddLog("Не удалось получить статус службы: " + ErrorMessage);
				CloseServiceHandle(svcHndle);
				return false;
			}

			while (svcStat.dwCurrentState == Win32Service.SERVICE_STATE.SERVICE_START_PENDING)
			{
				// The poll interval is a tenth of the wait hint, clamped to 1–10 s. A hint of
				// 30000 ms gives 3000 ms; 5000 ms gives 500, raised to 1000; 200000 ms gives
				// 20000, cut to 10000.
				uint dwWaitTime = svcStat.dwWaitHint / 10;
				if (dwWaitTime < 1000)
					dwWaitTime = 1000;
				else if (dwWaitTime > 10000)
					dwWaitTime = 10000;
				Thread.Sleep((int)dwWaitTime);
				if (!Win32Service.QueryServiceStatus(svcHndle, out svcStat))
					break;

				// A rising checkpoint proves progress, so the stall timer restarts. Otherwise the
				// loop gives up once more than dwWaitHint ms pass with no new checkpoint: with a
				// hint of 5000 and the checkpoint stuck for 6 s, it breaks while still pending and
				// false is returned. The uint subtraction stays correct when TickCount wraps.
				if (svcStat.dwCheckPoint > dwOldCheckPoint)
				{
					dwStartTickCount = (uint)Environment.TickCount;
					dwOldCheckPoint = svcStat.dwCheckPoint;
				}
				else
				{
					if ((((uint)Environment.TickCount) - dwStartTickCount) > svcStat.dwWaitHint)
						break;
				}
			}

			if (svcStat.dwCurrentState == Win32Service.SERVICE_STATE.SERVICE_RUNNING)
			{
				CloseServiceHandle(svcHndle);
				return true;
			}
			InstallLog.AddLog("Служба не запущена: " + ErrorMessage);
			InstallLog.AddLog("Текущий статус службы: " + svcStat.dwCurrentState);
			InstallLog.AddLog("Exit Code: " + svcStat.dwWin32ExitCode);
			InstallLog.AddLog("Service Specific Exit Code: " + svcStat.dwServiceSpecificExitCode);
			InstallLog.AddLog("Check Point: " + svcStat.dwCheckPoint);
			InstallLog.AddLog("Wait Hint: " + svcStat.dwWaitHint);
			CloseServiceHandle(svcHndle);
			return false;
		}

		/// <summary>
		/// Sends the stop control and waits while the service reports SERVICE_STOP_PENDING, using
		/// the same interval and stall rules as StartService. Returns true only if the final state
		/// is SERVICE_STOPPED.
		/// </summary>
		public bool StopService(string svcName)
		{
			IntPtr svcHndle;
			Win32Service.SERVICE_STATUS svcStat;

			uint dwOldCheckPoint = 0;
			uint dwStartTickCount = (uint)Environment.TickCount;

			InstallLog.AddLog(String.Format("Остановка службы {0}", svcName));

			svcHndle = Win32Service.OpenService(_sc_handle, svcName, Win32Service.SERVICE_ACCESS.SERVICE_QUERY_STATUS | Win32Service.SERVICE_ACCESS.SERVICE_STOP);
			if (svcHndle == IntPtr.Zero)
			{
				InstallLog.AddLog("Не удалось получить доступ к службе: " + ErrorMessage);
				return false;
			}

			if (!Win32Service.ControlService(svcHndle, Win32Service.SERVICE_CONTROL.STOP, out svcStat))
			{
				InstallLog.AddLog("Не удалось получить контроль над службой." + ErrorMessage);
				// Forcing a non-stopped state makes a refused stop request, such as one sent to a
				// service that is already stopped, fall through to the failure branch below and
				// return false.
				svcStat.dwCurrentState = Win32Service.SERVICE_STATE.MY_SERVICE_NOT_EXISTS;
			}
			else
			{
				// When this query fails the wait loop is skipped, and the check below decides the
				// result from the status last written to svcStat.
				if (!Win32Service.QueryServiceStatus(svcHndle, out svcStat))
				{
					InstallLog.AddLog("Не удалось получить статус службы: " + ErrorMessage);
				}
				else
				while (svcStat.dwCurrentState == Win32Service.SERVICE_STATE.SERVICE_STOP_PENDING)
				{
					uint dwWaitTime = svcStat.dwWaitHint / 10;
					if (dwWaitTime < 1000)
						dwWaitTime = 1000;
					else if (dwWaitTime > 10000)
						dwWaitTime = 10000;
					Thread.Sleep((int)dwWaitTime);
					if (!Win32Service.QueryServiceStatus(svcHndle, out svcStat))
						break;

					if (svcStat.dwCheckPoint > dwOldCheckPoint)
					{
						dwStartTickCount = (uint)Environment.TickCount;
						dwOldCheckPoint = svcStat.dwCheckPoint;
					}
					else
					{
						if ((((uint)Environment.TickCount) - dwStartTickCount) > svcStat.dwWaitHint)
							break;
					}
				}
			}

			if (svcStat.dwCurrentState != Win32Service.SERVICE_STATE.SERVICE_STOPPED)
			{
				InstallLog.AddLog("Служба не остановлена: " + ErrorMessage);
				InstallLog.AddLog("Текущий статус службы: " + svcStat.dwCurrentState);
				InstallLog.AddLog("Exit Code: " + svcStat.dwWin32ExitCode);
				InstallLog.AddLog("Service Specific Exit Code: " + svcStat.dwServiceSpecificExitCode);
				InstallLog.AddLog("Check Point: " + svcStat.dwCheckPoint);
				InstallLog.AddLog("Wait Hint: " + svcStat.dwWaitHint);
				CloseServiceHandle(svcHndle);
				return false;
			}
			CloseServiceHandle(svcHndle);
			return true;
		}
		#endregion

		/// <summary>
		/// Closes the manager handle once; zeroing it makes repeated Dispose calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (_sc_handle != IntPtr.Zero)
			{
				CloseServiceHandle(_sc_handle);
				_sc_handle = IntPtr.Zero;
			}
		}

	}
}
