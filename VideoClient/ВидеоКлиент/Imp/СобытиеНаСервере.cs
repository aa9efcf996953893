using System;
using vi;

namespace ВидеоКлиент.Imp
{
	/// <summary>
	/// A log entry about something that happened on a server, at the server's time.
	/// </summary>
	public class СобытиеНаСервере : СобытиеВводаВывода
	{
		public СобытиеНаСервере(string описание, ТипСобытияEnum типСобытия, МаркерИсточника маркерИсточника, DateTime time)
			: base(описание, типСобытия, маркерИсточника, null, time)
		{
		}
	}
}
