/*
 * Declares an unconnected server by address and caption, whose display controller can be taken
 * over from another entry.
 */
using Domination.Net;

namespace ВидеоКлиент.Imp
{
    public interface IНеподключённыйСервер
    {
        NetAddress Host { get; }
        string Caption { get; }
        УправлениеОтображением управлениеОтображением { get; set; }
        void забратьОтображение(IНеподключённыйСервер сервер);
    }
}
