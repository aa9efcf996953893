/*
 * Sends bytes to a URI through the server for one camera number and returns the reply bytes.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ВидеоКлиент.Imp.PassThroughTheServer
{
    public interface IPassThroughTheServerInteractionManager
    {
        Task<byte[]> RequestThroughTheServerAsync(Uri uri, byte[] data, int camNo);
    }
}
