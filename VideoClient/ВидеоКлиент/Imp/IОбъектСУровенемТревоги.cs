/*
 * Declares an object whose alarm level can be read and set.
 */
using vi;

namespace ВидеоКлиент.Imp
{
	public interface IОбъектСУровенемТревоги
    {
        ТипСобытияEnum УровеньТревоги { get; set; }
	}
}
