/*
 * Declares a listener called with a client and the buffer it delivered.
 */
namespace ВидеоКлиент.Imp
{
    public interface OnImageListener
    {
        void OnImage(Connections.TClient sender, Buffers.TBuffer Buffer);
    }
}
