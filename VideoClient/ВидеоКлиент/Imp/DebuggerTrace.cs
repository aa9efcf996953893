/*
 * Debug takes a message and discards it; the method body is empty.
 */
namespace ВидеоКлиент.Imp
{
 public class DebuggerTrace
 {
  public void Debug(string message)
  {
  }

 }
}
