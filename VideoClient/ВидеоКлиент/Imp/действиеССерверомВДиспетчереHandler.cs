/*
 * Declares a callback that receives a server from the dispatcher.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void действиеССерверомВДиспетчереHandler(IСерверВДиспетчере сервер);
}
