/*
 * Declares a read-only video source token and an asynchronous fill of video sources.
 */
using Onvif.OnvifInterfaces;
using System.Threading.Tasks;

namespace Onvif.OnvifInterfaces {
    public interface IOnvifDeviceIOManager
    {
        string VideoSourceToken { get;}

        Task FillVideoSourcesAsync();
    }
}
