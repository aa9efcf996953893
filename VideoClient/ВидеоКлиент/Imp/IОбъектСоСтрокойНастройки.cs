/*
 * Declares an object with a full settings string, a display string and a parent of the same kind.
 */
namespace ВидеоКлиент.Imp
{
	public interface IОбъектСоСтрокойНастройки
	{
        string ПолнаяСтрокаНастройки { get; }
		string СтрокаПредставления { get; }
        IОбъектСоСтрокойНастройки Parent { get; }
	}
}
