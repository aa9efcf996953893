using System.Net;

namespace Alrelin.AppFramework
{
    /// <summary>
    /// One recognition channel: the row of the channels table (id_ch, channel_index, channel_name,
    /// host_ip, host_port, cam_index, app_key). A cell with no camera has camera index -999.
    /// </summary>
    public class ChannelDescription
    {
        public const int NoCamera = -999;

        public int ch_id;
        public int channelIndex;
        public string channelName;
        public string ip;
        public ushort port;
        public int camIndex;
        public string appKey;

        public ChannelDescription(int ch_id, int channelIndex, string channelName, string ip, ushort port, int camIndex, string appKey)
        {
            this.ch_id = ch_id;
            this.channelIndex = channelIndex;
            this.channelName = channelName;
            this.ip = ip;
            this.port = port;
            this.camIndex = camIndex;
            this.appKey = appKey;
        }

        public ChannelDescription(string ip, ushort port, int channelIndex, string channelName, int camIndex)
            : this(-1, channelIndex, channelName, ip, port, camIndex, null)
        {
        }

        /// <summary>A new description that no row filled (each call gives its own copy).</summary>
        public static ChannelDescription Empty
        {
            get { return new ChannelDescription(-1, -1, null, null, 0, NoCamera, null); }
        }

        /// <summary>A camera is set for the channel.</summary>
        public bool Correct
        {
            get { return camIndex != NoCamera && !string.IsNullOrEmpty(ip); }
        }

        public bool IsIpAddressCorrect
        {
            get { IPAddress a; return ip != null && IPAddress.TryParse(ip, out a); }
        }

        /// <summary>True when at least one of the channels has a camera.</summary>
        public static bool Check(ChannelDescription[] channels)
        {
            foreach (ChannelDescription c in channels)
                if (c != null && c.Correct)
                    return true;
            return false;
        }
    }
}
