/*
 * Disposable wrapper that sends an integer event code with a camera id.
 */
using System;

namespace ВидеоКлиент.Логика.Интеграция
{
	public interface IOrionConnectionWrapper : IDisposable
	{
		void SendEvent(int @event, int camId);
	}
}
