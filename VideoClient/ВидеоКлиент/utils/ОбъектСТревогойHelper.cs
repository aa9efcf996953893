using System;
using System.Collections;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.События;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// What an alarm source (contact, loop, pin) does when its state changes: raise its alarm with
	/// its message, and check the local events bound to it.
	/// </summary>
	public static class ОбъектСТревогойHelper
	{
		/// <summary>
		/// Raises the alarm (and its ActiveX twin) with the object's current message at its alarm
		/// level, into the events list and the I/O log.
		/// </summary>
		public static void OnТревога(IОбъектСОповещением объект, ТревогаHandler тревога, ТревогаHandler тревогаДляActiveX, DateTime time)
		{
			if (тревога == null && тревогаДляActiveX == null)
				return;
			var args = new ТревогаEventArgs(new Событие(объект.Сообщение, объект.УровеньТревоги, объект.Маркер), time,
				ФлагиДобавленияВЛог.вСобытия | ФлагиДобавленияВЛог.вIO);
			if (тревога != null)
				тревога(объект, args);
			if (тревогаДляActiveX != null)
				тревогаДляActiveX(объект, args);
		}

		/// <summary>
		/// Offers what happened to every local event of the source (under its lock).
		/// </summary>
		public static void проверитьЛокальныеСобытия(IИсточникСигнала источник, LocalEventArgs происходящее, ArrayList локСобытия, NamedObject syncRoot)
		{
			LocalEvent[] события;
			using (TimedLock.Lock(syncRoot))
			{
				события = new LocalEvent[локСобытия.Count];
				локСобытия.CopyTo(события);
			}
			DateTime now = DateTime.Now;
			foreach (LocalEvent событие in события)
				событие.check(источник, происходящее, now);
		}
	}
}
