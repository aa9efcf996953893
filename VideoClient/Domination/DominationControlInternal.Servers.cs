using ВидеоКлиент.Imp;

namespace Domination
{
    internal partial class DominationControlInternal
    {
        /// <summary>
        /// Tells the host of every change of a server in the dispatcher (ServerStateChanged); the
        /// dispatcher's actions map one to one onto ServerAction. Like StartServiceThreads it is
        /// posted to the UI thread: the host's handlers put cameras into cells (addCam runs there)
        /// under their own locks, which the UI thread takes too.
        /// </summary>
        private void ДиспетчерСерверов_ИзменилосьСостояниеСервера(IНеподключённыйСервер сервер, СостоянияСерверов состояние, ДействиеССервером действие)
        {
            ServerStateChangedHandler handler = ServerStateChanged;
            if(handler == null)
                return;
            var состояниеСервера = создатьСостояниеСервера(сервер, состояние);
            if(InvokeRequired)
                BeginInvoke(handler, состояниеСервера, (ServerAction)действие);
            else
                handler(состояниеСервера, (ServerAction)действие);
        }
    }
}
