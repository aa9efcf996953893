/*
 * Callback signature that passes the МенеджерЛокальныхСобытий raising it.
 */
namespace ВидеоКлиент.Imp.События
{
	public delegate void МенеджерЛокальныхСобытийHandler(МенеджерЛокальныхСобытий sender);
}
