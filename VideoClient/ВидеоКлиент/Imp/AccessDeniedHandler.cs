using Connections;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The server refused a request of the given connection for a too low access level.
    /// </summary>
    public delegate void AccessDeniedHandler(TTCPClient client);
}
