/*
 * Control exposing a TimeSpan value that can be read and set.
 */
using System;

namespace ВидеоКлиент.utils
{
	public interface ITimeControl
	{
		TimeSpan Value {get; set;}
	}
}
