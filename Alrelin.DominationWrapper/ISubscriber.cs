/*
 * Contract for a camera subscription: add or refuse cameras by host and index or by channel
 * description, refuse all or resubscribe, report connection changes through three events, and
 * count connected and disconnected entries.
 */
using Domination;
using Alrelin.AppFramework;

namespace Alrelin.DominationWrapper
{
    public delegate void CameraDescriptionHandler(HOST camHost, int camIndex);
    public interface ISubscriber
    {
        void AddCam(HOST camHost, int camIndex, int speed);
        void AddCam(ChannelDescription channel, int speed);
        void RefuseCam(HOST camHost, int camIndex);
        void RefuseCam(ChannelDescription channel);
        void RefuseAllCam();
        void Resubscribe();
        event CameraDescriptionHandler CameraConnected;
        event CameraDescriptionHandler CameraDisconnected;
        event CameraDescriptionHandler CameraRestore;

        int ConnectCount { get; }
        int DisconnectedCount { get; }
    }
}
