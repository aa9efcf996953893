/*
 * Declares an asynchronous search for device addresses, taking a per-item callback and a
 * cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ВидеоКлиент.Imp.Onvif
{
    public interface IRemoteDiscoveryManager
    {
        Task<List<Uri>> GetAllDevices(Action<Uri> onNext, CancellationToken token);
    }
}
