/*
 * Declares a video signal source that has connect and disconnect calls.
 */
namespace ВидеоКлиент.Imp
{
    public interface IИсточникВидеоСигнала : IИсточникСигналаСПравами
    {
        void подключиться(); 
        void отключиться();
    }
}
