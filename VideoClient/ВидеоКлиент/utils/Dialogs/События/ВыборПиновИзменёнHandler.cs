/*
 * Callback signature carrying the ВыборПиновДиалог sender and an integer argument.
 */
namespace ВидеоКлиент.utils.Dialogs.События
{
	public delegate void ВыборПиновИзменёнHandler(ВыборПиновДиалог sender, int evet_args);
}
