/*
 * Carries a cancellable server-restart notice whose Обоснование text is built once, in a
 * constructor, by putting the server into a message template.
 */
namespace ВидеоКлиент.Imp
{
	public class ПерезапускСервераEventArgs
	{
		bool cancel;
		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}

		string обоснование;
		public string Обоснование
		{
			get { return обоснование; }
		}

		public ПерезапускСервераEventArgs(Сервер сервер)
		{
			обоснование = string.Format(главнаяФорма.res_GetString(Сообщение.НеобходимПерезапуск), сервер.ToString());
		}
		public ПерезапускСервераEventArgs(Сервер сервер, string обоснование)
		{
			// The caller's text is used as a format string, so {0} receives the server.
			this.обоснование = string.Format(обоснование, сервер);
		}
	}
}
