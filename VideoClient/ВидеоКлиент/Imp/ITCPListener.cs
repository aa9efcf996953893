/*
 * Declares a TCP listener that is started on a port and stopped; its GetResponseFromServer event
 * takes a byte array and returns one.
 */
namespace ВидеоКлиент.Imp
{
	public interface ITCPListener
	{
        bool Started { get; }
		void Start (int pot);
        void Stop();
        event System.Func<byte[], byte[]> GetResponseFromServer;
	}
}
