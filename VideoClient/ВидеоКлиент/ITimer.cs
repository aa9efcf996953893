/*
 * Declares a timer contract that exposes only a Tick event.
 */
using System;

namespace ВидеоКлиент
{
	public interface IТаймер
	{
		event System.EventHandler Tick;
	}
}
