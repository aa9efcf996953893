using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using packetParser;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Sends ONVIF command packets to a camera through its server and waits for the answers that
    /// carry the packet's sequence number.
    /// </summary>
    public interface IServerOnvifPacketsInteractionManager : IDisposable
    {
        Task<OnvifCommandsPacket> SendCommandToServerAndGetOneResponseAsync(OnvifCommandsPacket packet);

        Task<OnvifCommandsPacket> SendCommandToServerAndGetOneResponseAsync(OnvifCommandsPacket packet, CancellationToken cancellationToken);

        /// <summary>
        /// Every answer to the packet until the time is up or the token is cancelled.
        /// </summary>
        Task<List<OnvifCommandsPacket>> SendCommandAndGetAllResponseForNSecondsAsync(OnvifCommandsPacket packet, TimeSpan time, Action<OnvifCommandsPacket> onNext, CancellationToken token);
    }

    /// <summary>
    /// A channel that carries command packets to a server and hands back its answers.
    /// </summary>
    public interface IBridge
    {
        event Action<IBridge, OnvifCommandsPacket> RecieveAnswer;

        void SendPacket(OnvifCommandsPacket packet);
    }
}
