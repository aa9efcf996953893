using System;

namespace Plans.Infrastructure
{
    /// <summary>A new state of an input or output pin at Location.</summary>
    public class PinSignal : EventArgs
    {
        public Uri Location { get; }

        public bool? State { get; }

        public PinSignal(Uri location, bool? state)
        {
            Location = location;
            State = state;
        }
    }

    /// <summary>A camera on a plan was switched on or off.</summary>
    public class CameraInfo : EventArgs
    {
        public Uri CameraUri { get; }

        public bool IsConnected { get; }

        public CameraInfo(Uri cameraUri, bool isConnected)
        {
            CameraUri = cameraUri;
            IsConnected = isConnected;
        }
    }

    /// <summary>A server ("host:port") connected, disconnected or was removed.</summary>
    public class ServerInfo : EventArgs
    {
        public string ServerHost { get; }

        public ServerInfo(string serverHost)
        {
            ServerHost = serverHost;
        }
    }

    /// <summary>
    /// A server, camera or pin offered for placing on a plan, with its address and its children.
    /// </summary>
    public class DominationObject
    {
        public string Name { get; set; }

        public Uri Location { get; set; }

        public DominationObject[] Children { get; set; } = new DominationObject[0];

        public override string ToString()
        {
            return Name;
        }
    }

    public static class Global
    {
        /// <summary>True until the plans view has been set up once.</summary>
        public static bool IsFirstStart = true;

        /// <summary>The deepest plan level (plans of levels 1..3; a level-3 plan gets no inner plans).</summary>
        public const int PlansMaxLevel = 3;
    }
}
