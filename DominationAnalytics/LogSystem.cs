/*
 * Implements ILogSystem by formatting entries as single strings for a caller-given delegate. An
 * event becomes its date in invariant culture, a tab and its text; an exception becomes the
 * description, a new line and the exception text.
 */
using System;
using System.Globalization;
using vi;

namespace DominationAnalytics
{
    internal class LogSystem : ILogSystem
    {
        private readonly Action<string> _log;

        public LogSystem(Action<string> log)
        {
            _log = log;
        }

        public void log_добавитьСобытие(Событие событие)
        {
            _log(событие.Дата.ToString(CultureInfo.InvariantCulture) + "\t" + событие);
        }

        public void logException(Exception ex, string actionDescription)
        {
            _log(actionDescription + Environment.NewLine + ex);
        }
    }
}
