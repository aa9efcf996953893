/*
 * Declares an object with a settable current zone index and detector zone names.
 */
namespace ВидеоКлиент.Imp
{
	public interface IОбъектСЗонами
	{
		int ТекущаяЗона { get; set; }
        НазванияЗонДетектора НазванияЗон { get; }
	}
}
