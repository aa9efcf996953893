/*
 * Declares a found server that adds an INN string and accepts an updated server description.
 */
using vi;

namespace ВидеоКлиент.Imp
{
	public interface IНайденныйСервер : IНеподключённыйСервер
	{
		string INN { get; }
        void UpdateDescription(ServerDescription desc);
	}
}
