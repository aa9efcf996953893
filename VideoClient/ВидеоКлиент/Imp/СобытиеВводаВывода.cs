using System;
using vi;

namespace ВидеоКлиент.Imp
{
	/// <summary>
	/// An entry of a server's event stream (I/O devices, journal): the client log's event with the
	/// server it came from and the time the server gives it (not the time it reached the client).
	/// </summary>
	public class СобытиеВводаВывода : Событие
	{
		protected readonly IСервер сервер;
		private string описание;

		public СобытиеВводаВывода(string описание, ТипСобытияEnum типСобытия, МаркерИсточника маркерИсточника, IСервер сервер, DateTime time)
			: base(описание, типСобытия, маркерИсточника)
		{
			this.описание = описание;
			this.сервер = сервер;
			Time = time;
		}

		public DateTime Time { get; private set; }

		public IСервер Сервер
		{
			get { return сервер; }
		}

		public new string Описание
		{
			get { return описание; }
			protected set { описание = value; }
		}

		public override string ToString()
		{
			return описание;
		}

		public override int GetHashCode()
		{
			return Time.GetHashCode() ^ (int)ТипСобытия ^ (описание ?? string.Empty).GetHashCode();
		}

		/// <summary>
		/// The same event: same kind, time, source and text.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as СобытиеВводаВывода;
			return other != null && other.GetType() == GetType()
				&& other.Time == Time && other.ТипСобытия == ТипСобытия
				&& Equals(other.МаркерИсточника, МаркерИсточника)
				&& other.описание == описание;
		}
	}
}
