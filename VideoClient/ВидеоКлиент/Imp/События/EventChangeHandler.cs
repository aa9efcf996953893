/*
 * Callback signature for a change to an Event, passing that Event as the sender.
 */
namespace ВидеоКлиент.Imp.События
{
	public delegate void EventChangeHandler(Event sender);
}
