/*
 * Event arguments for an alarm notification: the event, its time and the ФлагиДобавленияВЛог
 * flags, all set once in the constructor and exposed through read-only properties.
 */
using System;
using vi;

namespace ВидеоКлиент.Imp
{
    public class ТревогаEventArgs : System.EventArgs
    {
        Событие событие;
        DateTime time;
        ФлагиДобавленияВЛог logs;

        public Событие Событие { get { return событие; } }
        public DateTime Time { get { return time; } }
        public ФлагиДобавленияВЛог Logs { get { return logs; } }

        public ТревогаEventArgs (Событие событие, DateTime time, ФлагиДобавленияВЛог logs)
        {
            this.событие = событие;
            this.time = time;
            this.logs = logs;
        }
    }
}
