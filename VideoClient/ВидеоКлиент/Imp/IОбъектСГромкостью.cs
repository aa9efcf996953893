/*
 * Declares an object with a read-only on/off state and a write-only volume.
 */
namespace ВидеоКлиент.Imp
{
	public interface IОбъектСГромкостью
	{
        utils.ВклВыклType Состояние { get; }
		int Громкость { set; }
	}
}
