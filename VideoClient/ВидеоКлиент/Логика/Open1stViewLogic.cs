/*
 * Once started, checks the view state every period on a thread-pool timer and, when the current
 * view is not real-time and the stored playback direction is 0, switches to the first real-time
 * view in the project's view list. The switch call goes through the ISynchronizeInvoke object when
 * one is given; otherwise it runs on the timer thread.
 */
using System;
using System.Threading;
using vi;
using System.Linq;
using System.ComponentModel;

namespace ВидеоКлиент.Логика
	{
	/// <summary>
	/// Класс отвечает за открытие первого вида в цикле:
	/// при бездействии открывается первый вид реального времени.
	/// Бездействием считается отсутствие воспроизведения и перемотки в архиве в течение заданного периода.
	/// </summary>
	public class Open1stViewLogic
		{
		readonly IViewManager viewManager;
		readonly TProject project;
		readonly ISynchronizeInvoke synchronizeInvoke;
		readonly TimeSpan period;
		Timer timer;
		/// <summary>
		/// Any nonzero value blocks the switch in TimerCallback.
		/// </summary>
		int curDirection;

		public Open1stViewLogic(IViewManager viewManager, vi.TProject project, ISynchronizeInvoke synchronizeInvoke, TimeSpan period)
			{
			this.viewManager = viewManager;
			this.project = project;
			this.synchronizeInvoke = synchronizeInvoke;
			this.period = period;
			}

		public void ChangePlayDirection(int direction)
			{
			curDirection = direction;
			// Change restarts both the due time and the interval, so the idle period is counted
			// again from the last direction change, including a change back to 0.
			if (timer != null) timer.Change(period, period);
			}

		public void Start()
			{
			// Stopping first keeps a repeated Start from leaving an earlier timer running.
			Stop();

			if (period == TimeSpan.Zero) return;
			timer = new Timer(TimerCallback, null, period, period);
			}

		void TimerCallback(object state)
			{
			// Runs on a System.Threading.Timer thread, not the UI thread.
			if (viewManager.Вид.вРеальномВремени || curDirection != 0) return;

			var ВидРВ = project.GetViewList(false).FirstOrDefault(v => v.вРеальномВремени);
			if (ВидРВ == null) return;

			if (synchronizeInvoke != null)
				synchronizeInvoke.BeginInvoke((Action<string>)viewManager.сменаВидаНезакрываяДиалоги, new object[] { ВидРВ.имя.ToString() });
			else
				viewManager.сменаВидаНезакрываяДиалоги(ВидРВ.имя);
			}

		public void Stop()
			{
			if (timer != null)
				{
				timer.Dispose();
				timer = null;
				}
			}
		}
	}
