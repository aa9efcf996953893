using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace commonUtils
{
	/// <summary>
	/// State of a Windows service as the service manager reports it (SERVICE_STATUS.dwCurrentState);
	/// Нет (0) means the service is not installed.
	/// </summary>
	public enum СистемныйСервисСтатус
	{
		Нет = 0,
		Остановлен = 1,
		Запускается = 2,
		Останавливается = 3,
		Работает = 4,
		Продолжается = 5,
		Приостанавливается = 6,
		Приостановлен = 7
	}

	/// <summary>
	/// Windows services (through the service manager), administrator rights and system error texts.
	/// </summary>
	public static class СистемныеСервисы
	{
		private const uint SC_MANAGER_CONNECT = 0x0001;
		private const uint SERVICE_QUERY_STATUS = 0x0004;
		private const uint SERVICE_START = 0x0010;
		private const int ERROR_SERVICE_ALREADY_RUNNING = 1056;
		private const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;

		[StructLayout(LayoutKind.Sequential)]
		private struct SERVICE_STATUS
		{
			public uint dwServiceType;
			public uint dwCurrentState;
			public uint dwControlsAccepted;
			public uint dwWin32ExitCode;
			public uint dwServiceSpecificExitCode;
			public uint dwCheckPoint;
			public uint dwWaitHint;
		}

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr OpenSCManager(string machineName, string databaseName, uint desiredAccess);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr OpenService(IntPtr scManager, string serviceName, uint desiredAccess);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool StartService(IntPtr service, uint numServiceArgs, string[] serviceArgVectors);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool QueryServiceStatus(IntPtr service, ref SERVICE_STATUS serviceStatus);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool CloseServiceHandle(IntPtr handle);

		[DllImport("shell32.dll")]
		public static extern bool IsUserAnAdmin();

		/// <summary>
		/// The calling thread's last system error code, read right after a failed system call.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern int GetLastError();

		public static string получитьСообщениеОбОшибке(int кодОшибки)
		{
			return new Win32Exception(кодОшибки).Message;
		}

		/// <summary>
		/// Starts the service in this process, which needs the rights to do so; a service that is
		/// already running counts as started. With ждатьЗапуска the call returns once the service
		/// reports it runs, and throws if it stops instead.
		/// </summary>
		public static void запуститьСлужбуInternal(string имяСлужбы, bool ждатьЗапуска)
		{
			IntPtr менеджер = открытьМенеджер();
			try
			{
				IntPtr служба = OpenService(менеджер, имяСлужбы, SERVICE_START | SERVICE_QUERY_STATUS);
				if (служба == IntPtr.Zero)
					throw new Win32Exception(Marshal.GetLastWin32Error());
				try
				{
					if (!StartService(служба, 0, null))
					{
						int ошибка = Marshal.GetLastWin32Error();
						if (ошибка != ERROR_SERVICE_ALREADY_RUNNING)
							throw new Win32Exception(ошибка);
					}
					if (!ждатьЗапуска)
						return;
					var статус = new SERVICE_STATUS();
					for (;;)
					{
						if (!QueryServiceStatus(служба, ref статус))
							throw new Win32Exception(Marshal.GetLastWin32Error());
						if (статус.dwCurrentState == (uint)СистемныйСервисСтатус.Работает)
							return;
						if (статус.dwCurrentState == (uint)СистемныйСервисСтатус.Остановлен)
							throw new Exception("Служба \"" + имяСлужбы + "\" остановилась при запуске, код " + статус.dwWin32ExitCode);
						Thread.Sleep(250);
					}
				}
				finally
				{
					CloseServiceHandle(служба);
				}
			}
			finally
			{
				CloseServiceHandle(менеджер);
			}
		}

		/// <summary>
		/// The service's current state; a service that is not installed gives Нет.
		/// </summary>
		public static СистемныйСервисСтатус статусСлужбы(string имяСлужбы)
		{
			IntPtr менеджер = открытьМенеджер();
			try
			{
				IntPtr служба = OpenService(менеджер, имяСлужбы, SERVICE_QUERY_STATUS);
				if (служба == IntPtr.Zero)
				{
					int ошибка = Marshal.GetLastWin32Error();
					if (ошибка == ERROR_SERVICE_DOES_NOT_EXIST)
						return СистемныйСервисСтатус.Нет;
					throw new Win32Exception(ошибка);
				}
				try
				{
					var статус = new SERVICE_STATUS();
					if (!QueryServiceStatus(служба, ref статус))
						throw new Win32Exception(Marshal.GetLastWin32Error());
					return (СистемныйСервисСтатус)статус.dwCurrentState;
				}
				finally
				{
					CloseServiceHandle(служба);
				}
			}
			finally
			{
				CloseServiceHandle(менеджер);
			}
		}

		/// <summary>
		/// Starts the program elevated (the "runas" verb); the system asks the user, with the window
		/// as owner of its error dialog.
		/// </summary>
		public static void ЗапуститьОтИмениАдмина(string путь, string аргументы, IntPtr окно)
		{
			Process.Start(new ProcessStartInfo(путь, аргументы)
			{
				Verb = "runas",
				UseShellExecute = true,
				ErrorDialog = true,
				ErrorDialogParentHandle = окно
			});
		}

		private static IntPtr открытьМенеджер()
		{
			IntPtr менеджер = OpenSCManager(null, null, SC_MANAGER_CONNECT);
			if (менеджер == IntPtr.Zero)
				throw new Win32Exception(Marshal.GetLastWin32Error());
			return менеджер;
		}
	}
}
