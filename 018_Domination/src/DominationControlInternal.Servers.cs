using ВидеоКлиент.Imp;

namespace Domination
{
    internal partial class DominationControlInternal
    {
        /// <summary>
        /// Tells the host of every change of a server in the dispatcher (ServerStateChanged); the
        /// dispatcher's actions map one to one onto ServerAction.
        /// </summary>
        private void ДиспетчерСерверов_ИзменилосьСостояниеСервера(IНеподключённыйСервер сервер, СостоянияСерверов состояние, ДействиеССервером действие)
        {
            ServerStateChangedHandler handler = ServerStateChanged;
            if(handler != null)
                handler(создатьСостояниеСервера(сервер, состояние), (ServerAction)действие);
        }
    }
}
