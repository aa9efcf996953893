/*
 * Wraps the Windows Forms timer behind IТаймер. The interface's Tick subscriptions are forwarded
 * to the base timer's Tick event, so handlers run on the UI thread like any Forms timer.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


namespace ВидеоКлиент
{
    public class Таймер : System.Windows.Forms.Timer, IТаймер
	{
        public Таймер()
            : base()
        { }

        public Таймер(IContainer container)
            : base (container)
        { }

        public Таймер(int interval, bool enabled)
        {
            Interval = interval;
            Enabled = enabled;
        }

        event EventHandler IТаймер.Tick
        {
            add { base.Tick += value; }
            remove { base.Tick -= value; }
        }
	}
}
