/*
 * Flag values that combine by bitwise OR; for example, 1 | 16 gives 17.
 */
using System;

namespace ВидеоКлиент.utils
{
	[Flags]
	public enum FilterDecorators
	{
		Ничего = 0,
		ФильтрЧастьЗелёный = 1,
		ФильтрЧастьСиний = 2,
		ФильтрЧастьКрасный = 4,
		ФильтрВсёЗелёное = 8,
		ФильтрЗвукаНаКамереЗелёный = 16
	}
}
