using System.Diagnostics;
using System.Threading;

namespace vi
{
	/// <summary>
	/// Получение (по запросу) текущего WaitState ожидающего потока из любого потока.
	/// </summary>
	public class WaitDiagnosticHelper
	{
		private bool infoRequired;
		private WaitState waitState;

		/// <summary>
		/// Требуется ли забирать информацию о текущем запросе
		/// </summary>
		public bool InfoRequired
		{
			get { return infoRequired; }
		}

		/// <summary>
		/// Получение текущего состояния. Вызывается в любом потоке, запрашивающем сведения.
		/// Устанавливает InfoRequired в true и ждёт установки состояния.
		/// </summary>
		public WaitState GetWaitState()
		{
			
			// The waiting thread is expected to poll InfoRequired and call SetWaitState when it
			// sees true.
			infoRequired = true;
			// Polls up to 100 times, 10 ms apart, so the caller waits at most about one second
			// before getting null.
			for (int i = 0; i < 100; i++)
			{
				// Exchange takes the state and clears it, so each published state reaches only one
				// requester.
				var ws = Interlocked.Exchange(ref waitState, null);
				if (ws != null) return ws;
				Thread.Sleep(10);
			}
			return null;
		}

		/// <summary>
		/// Установка информации для запрашиваемого потока.
		/// </summary>
		/// <param name="userObject">информация, которая будет запрошена запрашиваемым потоком. Кладётся в свойство UserObject WaitState</param>
		public void SetWaitState(object userObject)
		{
			// Cleared before publishing so the waiting thread does not capture a second stack for
			// the same request.
			infoRequired = false;

			// The stack trace is captured on the calling thread, which must be the waiting thread.
			var ws = new WaitState(new StackTrace(true), userObject);

			Interlocked.Exchange(ref waitState, ws);
		}

		/// <summary>
		/// Состояние, в котором находится ожидающий поток. Используется при дианостике.
		/// </summary>
		public class WaitState
		{
			private readonly StackTrace stackTrace;

			/// <summary>
			/// Конструктор.
			/// </summary>
			/// <param name="stackTrace">Трейс со стека</param>
			public WaitState(StackTrace stackTrace, object userObject)
			{
				this.stackTrace = stackTrace;
				this.userObject = userObject;
			}

			/// <summary>
			/// Трейс со стека ожидающего потока
			/// </summary>
			public StackTrace StackTrace
			{
				get { return stackTrace; }
			}

			private readonly object userObject;

			/// <summary>
			/// Особые данные ожидающего потока
			/// </summary>
			public object UserObject
			{
				get { return userObject; }
			}
		}
	}
}
