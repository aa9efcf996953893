/*
 * Cycles through real-time views on a once-a-second timer. start subscribes to Tick and holds the
 * opened view. Each tick counts down that view's hold time and, at zero, moves to the next
 * real-time view among the first getChageViewButtonIndex() views, wrapping to the first real-time
 * view. When the count drops below 2 or no view is found, the handler unsubscribes and raises
 * OnStop. ИгнорироватьТаймер, Suspend and Resume make ticks do nothing without unsubscribing.
 */
using System;
using vi;
using System.Collections.ObjectModel;
using System.Collections;

namespace ВидеоКлиент.Логика
	{
	/// <summary>
	/// Переключает вид
	/// </summary>
	public class МеханизмПереключенияВидовПоТаймеру: IМеханизмСБлокировкой
		{
		Таймер секундныйТаймер;
		readonly Func<ReadOnlyCollection<ВидType>> getViewList;
		readonly Func<int> getChageViewButtonIndex;
		IViewManager менеджерВидов;
		ILogSystem logSystem;

		public МеханизмПереключенияВидовПоТаймеру(Таймер секундныйТаймер, Func<ReadOnlyCollection<ВидType>> getViewList, Func<int> getChageViewButtonIndex, IViewManager менеджерВидов, ILogSystem logSystem)
			{
			this.секундныйТаймер = секундныйТаймер;
			this.getViewList = getViewList;
			this.getChageViewButtonIndex = getChageViewButtonIndex;
			this.менеджерВидов = менеджерВидов;
			this.logSystem = logSystem;
			}

		bool игнорироватьТаймер;
		bool игнорироватьТаймерSuspendValue;
		public bool ИгнорироватьТаймер
			{
			get { return игнорироватьТаймер; }
			// A direct set also overwrites the saved value, so a following Resume keeps the newly
			// set state.
			set { игнорироватьТаймер = игнорироватьТаймерSuspendValue = value; }
			}

		bool IМеханизмСБлокировкой.Блокировка
			{
			get { return ИгнорироватьТаймер; }
			set { ИгнорироватьТаймер = value; }
			}

		public event EventHandler OnStop;

		/// <summary>
		/// Активирует переключение по времени.
		/// К моменту вызова: </br>
		/// - секундныйТаймер уже работает </br>
		/// - смена видов уже доступна </br>
		/// - запрос на переменее вида не ушёл (это сделает timer1_Tick). 
		/// </summary>
		/// <param name="открытыйВид"></param>
		public void start(ВидType открытыйВид)
			{
			удерживаемыйВид = new УдержаниеВида( открытыйВид.имя, открытыйВид.ВремяУдержания );
			// Each call adds one more handler. The matching stop removes one delegate with the
			// same target and method.
			секундныйТаймер.Tick += new EventHandler( секундныйТаймер_Tick );
			}

		public void stop()
			{
			секундныйТаймер.Tick -= new EventHandler( секундныйТаймер_Tick );
			}

		/// <summary>
		/// Останавливает переключения видов по таймеру, если они идут.
		/// </summary>
		public void Suspend()
			{
			// Two Suspend calls with no Resume between them save true, so the later Resume leaves
			// ticks ignored.
			игнорироватьТаймерSuspendValue = игнорироватьТаймер;
			игнорироватьТаймер = true;
			}

		/// <summary>
		/// Возобновляет переключения видов по приостановленому таймеру, если они до приостановки идут.
		/// </summary>
		public void Resume()
			{
			игнорироватьТаймер = игнорироватьТаймерSuspendValue;
			}


		class УдержаниеВида
			{
			public УдержаниеВида(string ИмяВида, int ОсталосьУдерживать)
				{
				this.ИмяВида = ИмяВида;
				this.ОсталосьУдерживать = ОсталосьУдерживать;
				}

			public string ИмяВида;
			public int ОсталосьУдерживать;
			}

		УдержаниеВида удерживаемыйВид;

		void секундныйТаймер_Tick(object sender, EventArgs e)
			{
			// нужно менять вид или уже выставили режим, при котором смена невозможна?
			if (getChageViewButtonIndex() < 2)
				{
				// Execution goes on after stopping, so this same tick can still switch a view.
				stop();
				if( OnStop != null )
					OnStop( this, EventArgs.Empty );
				}


			if (игнорироватьТаймер)
				return;


			if( удерживаемыйВид != null )
				{
				// For example, with ВремяУдержания 5 the count reaches 0 on the fifth tick after
				// start, and only then is the next view looked up.
				удерживаемыйВид.ОсталосьУдерживать--;
				if( удерживаемыйВид.ОсталосьУдерживать > 0 )
					return;

				// Returns null when the held view is the last one in range. The null check below
				// then wraps to the first real-time view.
				удерживаемыйВид = найтиСледующийВид( удерживаемыйВид.ИмяВида );
				}


			if (удерживаемыйВид == null)
				удерживаемыйВид = найтиПервыйВид();


			if( удерживаемыйВид == null )
				{
				stop();
				if( OnStop != null )
					OnStop( this, EventArgs.Empty );
				return;
				}


			// The new view is shown immediately. Its hold time is counted down from the next tick.
			менеджерВидов.сменаВидаНезакрываяДиалоги( удерживаемыйВид.ИмяВида );
			}

		УдержаниеВида найтиСледующийВид(string имяУдерживаемогоВида)
			{
			ICollection openedFlowViewTypeController_viewList = getViewList();
			int numRealtimeViews = getChageViewButtonIndex();
			if( numRealtimeViews < 1 )
				return null;

			int индекс = 0;
			bool найден = false;
			// Only the leading run of real-time views is walked, and at most numRealtimeViews of
			// them. For example, with 3 and real-time A, B, C: holding B returns C; holding C
			// reaches index 3 and returns null.
			foreach (ВидType вид in openedFlowViewTypeController_viewList)
				{
				if( !вид.вРеальномВремени )
					break;

				if( индекс >= numRealtimeViews )
					break;

				if( найден)
					return new УдержаниеВида( вид.имя, вид.ВремяУдержания );

				if( вид.имя == имяУдерживаемогоВида )
					найден = true;
				++индекс;
				}

			return null;
			}

		УдержаниеВида найтиПервыйВид()
			{
			ICollection openedFlowViewTypeController_viewList = getViewList();
			int numRealtimeViews = getChageViewButtonIndex();
			if( numRealtimeViews < 1 )
				return null;

			foreach (ВидType вид in openedFlowViewTypeController_viewList)
				{
				// Unlike найтиСледующийВид, there is no index limit here; the first real-time view
				// anywhere in the list is taken.
				if (вид.вРеальномВремени )
					return new УдержаниеВида( вид.имя, вид.ВремяУдержания );
				}

			return null;
			}
		}
	}
