/*
 * Callback signature that receives the name of a view as a string.
 */
namespace ВидеоКлиент.utils
{
	public delegate void ОткрытиеВидаHandler(string имяВида);
}
