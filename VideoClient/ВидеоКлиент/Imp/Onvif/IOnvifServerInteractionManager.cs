/*
 * Transport for ONVIF traffic: it posts a request string to a camera URI, returns the reply text,
 * and starts discovery sessions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ВидеоКлиент.Imp.Onvif
{
    public interface IOnvifServerInteractionManager : IDisposable
    {
        Task<string> PostRequest(int camIndex, Uri uri, string request);

        IDiscoverySession StartDiscovery(TimeSpan awaitingTime, CancellationToken cancellationToken, Action<string, Uri> onNextResponse);
    }
}
