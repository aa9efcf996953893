/*
 * Callback signature carrying the ВыборИзСписка sender and the chosen parameter object.
 */
namespace ВидеоКлиент.utils.Dialogs
{
	public delegate void ВыбранНовыйПараметрHandler(ВыборИзСписка sender, object параметр);
}
