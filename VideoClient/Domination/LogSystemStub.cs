/*
 * Discards every log event and exception, giving decoders a logger with no output.
 */
using System;
using vi;

namespace Domination
{
   public class LogSystemStub : ILogSystem
   {
      public void log_добавитьСобытие(vi.Событие событие)
      {
      }

      public void logException(Exception e, string actionDescription)
      {
      }
   }
}
