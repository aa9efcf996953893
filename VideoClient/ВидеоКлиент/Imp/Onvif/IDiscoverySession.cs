/*
 * Handle for a running device discovery; its task can be awaited until discovery finishes.
 */
using System.Threading.Tasks;

namespace ВидеоКлиент.Imp.Onvif
{
    public interface IDiscoverySession
    {
        Task Await();
    }
}
