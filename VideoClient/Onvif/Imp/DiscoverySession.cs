/*
 * Discovers cameras by broadcasting one probe envelope, tagged with a fresh message id, and
 * passing every packet that comes back to OnNextPacket until the awaiting time ends or the token
 * is cancelled. Each packet is decoded as a probe response, dropped if its RelatesTo names a
 * different probe, and searched for a video transmitter that has a device service address. Each
 * new base address is reported once, with its advertised name, through the callback. Await returns
 * the task of the whole exchange.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Onvif;
using Onvif.Services;
using vi.Annotations;
using ВидеоКлиент.Imp.Onvif;
using ВидеоКлиент.utils;

namespace Onvif.Imp
{
    internal class DiscoverySession : IDiscoverySession
    {
        private readonly OnvifServerInteractionManager _interactionManager;
        private readonly Action<string, Uri> _onNextResponse;
        /// <summary>
        /// Identifies this probe, so replies meant for other discovery sessions can be told apart.
        /// </summary>
        private readonly Guid _messageId;
        private readonly Task _task;
        public Task Await()
        {
            return _task;
        }
        /// <summary>
        /// Holds the base addresses already reported. TryAdd lets only the first packet that names
        /// an address raise the callback, even if callbacks run on several threads.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<Uri, bool> uris = new System.Collections.Concurrent.ConcurrentDictionary<Uri, bool>();

        public DiscoverySession([NotNull] OnvifServerInteractionManager interactionManager, TimeSpan awaitingTime, CancellationToken cancellationToken, [NotNull] Action<string, Uri> onNextResponse)
        {
            if (interactionManager == null)
                throw new ArgumentNullException("interactionManager");

            if (onNextResponse == null)
                throw new ArgumentNullException("onNextResponse");

            _interactionManager = interactionManager;
            _onNextResponse = onNextResponse;
            _messageId = Guid.NewGuid();

            var to = new Uri("http://255.255.255.255:3702"); // dynamic discovery uri
            var envelope = HTTPOnvifCommandsPreparer.FindCamerasEnvelope(_messageId);

            // The request starts here in the constructor, so discovery is already running when the
            // session is returned.
            _task = _interactionManager.PostRequest(to, envelope, awaitingTime, OnNextPacket, cancellationToken);
        }

        private void OnNextPacket(packetParser.OnvifCommandsPacket packet)
        {
            var envelopeId = string.Empty;
            ProbeResponse probeResponse;

            try
            {
                // Only the first datasize bytes of the packet buffer hold the message.
                var packetData = System.Text.Encoding.UTF8.GetString(packet.data, 0, packet.datasize);
                probeResponse = SoapSerializator.DeserializeOnvifDataResponse<ProbeResponse>(packetData);
                envelopeId = SoapSerializator.ExtractRelatesTo(packetData);
            }
            catch (Exception)
            {
                // Any packet that does not decode as a probe response with a RelatesTo header is
                // ignored.
                return;
            }

            Guid guid;
            // A RelatesTo that does not parse as a GUID does not reject the packet; only a
            // well-formed GUID that differs from this session's message id does.
            if (Guid.TryParse(envelopeId, out guid) && guid != _messageId)
                return;

            foreach (var probeMatchType in probeResponse.ProbeMatch)
            {
                if (probeMatchType.Types.Contains("NetworkVideoTransmitter"))
                {
                    if (probeMatchType.XAddrs.Contains("onvif/device_service"))
                    {
                        try
                        {
                            // Only the first address in the list is used. After the device service
                            // path is stripped, that base address is also the key used for
                            // deduplication.
                            var uri = GetURIsFromXAddrs(probeMatchType.XAddrs).First();
                            if (uris.TryAdd(uri, true))
                            {
                                // Scopes are split on spaces. The first scope that starts with the
                                // name scope prefix supplies the camera name, taken as the text
                                // after the prefix; if there is none, the name is empty.
                                var name = probeMatchType.Scopes.Text.SelectMany(s => s.Split(' ')).Where(scope => scope.StartsWith("onvif://www.onvif.org/name/")).Select(scope => scope.Substring("onvif://www.onvif.org/name/".Length)).FirstOrDefault() ?? string.Empty;
                                _onNextResponse(name, uri);
                                // At most one camera is reported per packet, and later matches in
                                // the same response are skipped.
                                return;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        private static System.Collections.Generic.IEnumerable<Uri> GetURIsFromXAddrs(string xAddrs)
        {
            // Each space-separated entry becomes a Uri with the device service path removed. The
            // sequence is lazy, so a malformed entry throws only when it is enumerated, here
            // inside the First call.
            return xAddrs.Trim().Split(' ').Select(uriStr => new Uri(uriStr.Replace("/onvif/device_service", "")));
        }
    }
}
