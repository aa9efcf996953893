/*
 * Disposable dispatcher that opens views for a source, resets itself, can be told to ignore calls,
 * and accepts mechanisms with blocking.
 */
using System;
using vi;
using ВидеоКлиент.utils.Convertors.События;

namespace ВидеоКлиент.Логика
{
	public interface IДиспетчерОткрытияВидовПоТревоге : IDisposable
	{
		void открытьВид(МаркерИсточника sender, vi.АргументыУдержанияВида аргументыУдержанияВида);

		void сброс();

		bool ИгнорироватьОбращения { get; set; }

		void добавитьМеханизмСБлокировкой(IМеханизмСБлокировкой механизмСБлокировкой);
	}
}
