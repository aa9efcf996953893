using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;

namespace Onvif.Imp
{
    /// <summary>
    /// Sends ONVIF requests of one server's cameras as command packets: the server relays the
    /// bytes to the camera's address and sends the camera's answer back under the same sequence
    /// number.
    /// </summary>
    public class OnvifServerInteractionManager : IOnvifServerInteractionManager
    {
        private readonly IOnvifCommandsPacketWorker _packetWorker;

        /// <summary>
        /// The packet channel, also handed to the camera managers made for this server.
        /// </summary>
        public IServerOnvifPacketsInteractionManager PacketSender { get; }

        public OnvifServerInteractionManager(IServerOnvifPacketsInteractionManager packetSender, IOnvifCommandsPacketWorker packetWorker)
        {
            PacketSender = packetSender;
            _packetWorker = packetWorker;
        }

        public async Task<string> PostRequest(int camIndex, Uri uri, string request)
        {
            var packet = _packetWorker.PrepareOnvifCommandToServer(uri, SeqNumberManager.GetNextValue(), camIndex, Encoding.UTF8.GetBytes(request));
            var answer = await PacketSender.SendCommandToServerAndGetOneResponseAsync(packet).ConfigureAwait(false);
            return answer.GetResponse();
        }

        /// <summary>
        /// Sends the request once (a broadcast address reaches every device) and hands each answer
        /// that comes within awaitingTime to onNext.
        /// </summary>
        public Task PostRequest(Uri to, string request, TimeSpan awaitingTime, Action<packetParser.OnvifCommandsPacket> onNext, CancellationToken cancellationToken)
        {
            var packet = _packetWorker.PrepareOnvifCommandToServer(to, SeqNumberManager.GetNextValue(), 0, Encoding.UTF8.GetBytes(request));
            return PacketSender.SendCommandAndGetAllResponseForNSecondsAsync(packet, awaitingTime, onNext, cancellationToken);
        }

        public IDiscoverySession StartDiscovery(TimeSpan awaitingTime, CancellationToken cancellationToken, Action<string, Uri> onNextResponse)
        {
            return new DiscoverySession(this, awaitingTime, cancellationToken, onNextResponse);
        }

        public void Dispose()
        {
            PacketSender.Dispose();
        }
    }
}
