/*
 * Adapts the Windows Forms timer to IТаймер by forwarding its Tick event, and supplies a time
 * service returning local system time.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace vi
{
	public sealed class Таймер : Timer, IТаймер
	{
		public Таймер()
		{
		}

		public Таймер(IContainer container) : base(container)
		{
		}

		public Таймер(int interval, bool enabled)
		{
			// Interval is in milliseconds and is set before the timer is enabled.
			this.Interval = interval;
			Enabled = enabled;
		}

		event EventHandler IТаймер.Tick
		{
			add { Tick += value; }
			remove { Tick -= value; }
		}
	}


	public class РеальноеВремя : ITimeService
	{
		public DateTime Now
		{
			get { return DateTime.Now; }
		}
	}
}
