/*
 * Declares a tree object, also a signal source, that exposes its audio input.
 */
namespace ВидеоКлиент.Imp
{
	public interface IКамераСоЗвуком : IОбъектВДереве, IИсточникСигнала
	{
		IАудиоустройство Аудиовход { get; }
	}
}
