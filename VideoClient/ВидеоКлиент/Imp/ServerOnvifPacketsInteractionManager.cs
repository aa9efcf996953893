/*
 * Pairs ONVIF command packets sent over the server connection with their answers by seqno. Pending
 * requests sit in a concurrent dictionary. An entry is removed and completed by whichever comes
 * first: the matching answer, the one-second timer failing requests older than 60 s, token
 * cancellation, or Dispose. A second method works apart from that dictionary: it attaches its own
 * handler, collects every answer with the request's seqno for a fixed time, and returns them.
 */
using Clients;
namespace ВидеоКлиент.Imp
{
    using ВидеоКлиент.Imp.Onvif;
    using packetParser;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class ServerOnvifPacketsInteractionManager : IServerOnvifPacketsInteractionManager, IDisposable
    {
        /// <summary>
        /// The timer checks ages once a second, so a request that gets no answer fails between
        /// about 60 and 61 seconds after it was sent.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
        private readonly Сервер _сервер;
        /// <summary>
        /// Keyed by packet.seqno. Completion always uses TrySet*, so whichever path completes an
        /// entry first decides the result and later paths do nothing.
        /// </summary>
        private readonly ConcurrentDictionary<int, RequestDescriptor> requests = new ConcurrentDictionary<int, RequestDescriptor>();
        private readonly Timer timer;

        private class RequestDescriptor : IDisposable
        {
            private readonly CancellationTokenRegistration cancelRegistration;
            private readonly int sequenceIndex;
            private readonly OnvifCommandsPacket packet;
            /// <summary>
            /// The removal callback lets a cancelled request drop its own dictionary entry through
            /// the key it holds.
            /// </summary>
            private readonly Action<int> removeRequest;

            public TaskCompletionSource<OnvifCommandsPacket> TaskCompletionSource { get; }

            public Stopwatch Stopwatch { get; }

            public RequestDescriptor(OnvifCommandsPacket packet, Action<int> removeRequest,
                                     CancellationToken cancellationToken)
            {
                sequenceIndex = packet.seqno;
                this.packet = packet;
                this.removeRequest = removeRequest;

                TaskCompletionSource = new TaskCompletionSource<OnvifCommandsPacket>();
                Stopwatch = Stopwatch.StartNew();

                // On cancellation the task is marked canceled, the entry is removed by seqno and
                // the registration is disposed.
                cancelRegistration = cancellationToken.Register(() =>
                {
                    TaskCompletionSource.TrySetCanceled();
                    this.removeRequest(sequenceIndex);
                    Dispose();
                });
            }

            public string RequestAsString()
            {
                // Decodes the request payload as UTF-8 text.
                return Encoding.UTF8.GetString(packet.data);
            }

            public void Dispose()
            {
                cancelRegistration.Dispose();
            }
        }

        public ServerOnvifPacketsInteractionManager(Сервер сервер)
        {
            _сервер = сервер;
            _сервер.соединение.Server.RecieveOnvifAnswer += ServerOnRecieveOnvifAnswer;

            timer = new Timer(TimerCallback, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        private void TimerCallback(object state)
        {
            // Enumerating a ConcurrentDictionary while entries are removed does not throw, so this
            // loop can run alongside answers and cancellations.
            foreach (var request in requests)
            {
                if (request.Value.Stopwatch.Elapsed > Timeout)
                {
                    RequestDescriptor requestDescriptor;
                    if (requests.TryRemove(request.Key, out requestDescriptor))
                    {
                        requestDescriptor.Dispose();
                    }
                    // Set even when another path won the TryRemove; TrySetException does nothing
                    // on a task that is already complete.
                    request.Value.TaskCompletionSource.TrySetException(new OnvifCameraTimeoutException());
                }
            }
        }

        private void ServerOnRecieveOnvifAnswer(TControlClient sender, OnvifCommandsPacket responsePacket)
        {
            RequestDescriptor descriptor;
            // An answer whose seqno is not pending, such as one for a request that timed out or
            // was cancelled, or a packet sent by SendCommandAndGetAllResponseForNSecondsAsync, is
            // dropped here.
            if (requests.TryRemove(responsePacket.seqno, out descriptor))
            {
                descriptor.TaskCompletionSource.TrySetResult(responsePacket);
                descriptor.Dispose();
            }
        }

        public Task<OnvifCommandsPacket> SendCommandToServerAndGetOneResponseAsync(OnvifCommandsPacket packet)
        {
            return SendCommandToServerAndGetOneResponseAsync(packet, CancellationToken.None);
        }

        public Task<OnvifCommandsPacket> SendCommandToServerAndGetOneResponseAsync(OnvifCommandsPacket packet, CancellationToken cancellationToken)
        {
            var descriptor = new RequestDescriptor(packet, sequenceIndex =>
            {
                RequestDescriptor trash;
                requests.TryRemove(sequenceIndex, out trash);
            }, cancellationToken);

            // A seqno that is already pending makes the call throw before anything is sent.
            if (!requests.TryAdd(packet.seqno, descriptor))
            {
                throw new Exception();
            }

            _сервер.соединение.SendOnvifCommandPacket(packet);
            return descriptor.TaskCompletionSource.Task;
        }

        public void Dispose()
        {
            _сервер.соединение.Server.RecieveOnvifAnswer -= ServerOnRecieveOnvifAnswer;
            timer.Dispose();
            // Every request still pending at disposal ends as canceled.
            foreach (var requestDescriptor in requests.Values)
            {
                requestDescriptor.TaskCompletionSource.TrySetCanceled();
                requestDescriptor.Dispose();
            }
            requests.Clear();
        }

        public async Task<List<OnvifCommandsPacket>> SendCommandAndGetAllResponseForNSecondsAsync(OnvifCommandsPacket packet, TimeSpan time, Action<OnvifCommandsPacket> onNext, CancellationToken token)
        {
            var result = new List<OnvifCommandsPacket>();
            var tcs = new TaskCompletionSource<List<OnvifCommandsPacket>>();

            // May fire many times. Every answer with the same seqno is appended and passed to
            // onNext as it arrives.
            RecieveOnvifAnswerHandler hndlr = (client, packetFromServer) =>
                                                                    {
                                                                        if (packetFromServer.seqno == packet.seqno)
                                                                        {
                                                                            result.Add(packetFromServer);
                                                                            onNext?.Invoke(packetFromServer);
                                                                        }
                                                                    };

            _сервер.соединение.Server.RecieveOnvifAnswer += hndlr;
            _сервер.соединение.SendOnvifCommandPacket(packet);

            try
            {
                // Cancelling the token only ends the wait early; the method still returns the
                // packets collected so far instead of throwing.
                await TaskEx.Delay(time, token);
            }
            catch (OperationCanceledException) { }

            tcs.SetResult(result);

            // The handler is detached only after the wait, so answers arriving later are not
            // collected.
            _сервер.соединение.Server.RecieveOnvifAnswer -= hndlr;

            return result;
        }
    }
}
