/*
 * Layout choices numbered from -1 through 9, where 0 is Выкл and -1 is Совпадает.
 */
namespace ВидеоКлиент.utils
{
	public enum ОтладочныйМониторType
	{
		Совпадает = -1,
		Выкл = 0,
		_2х2 = 1,
		_1и5 = 2,
		_1и7 = 3,
		_3x3 = 4,
		_4x4 = 5,
		_1x1 = 6,
		_3и4 = 7,
		_2и8 = 8,
		_1и12 = 9
	}
}
