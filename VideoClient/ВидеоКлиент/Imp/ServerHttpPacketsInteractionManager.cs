/*
 * Sends ONVIF command packets over the server connection and collects replies by subscribing to
 * the control client's answer event. Replies are matched to the request by sequence number. One
 * method awaits the first matching reply and can be cancelled. The other gathers every matching
 * reply for a fixed time, handing each one to an optional callback. Both methods subscribe before
 * sending and unsubscribe afterwards, and Dispose does nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using packetParser;
using vi;
using commonUtils;
using Clients;
using ВидеоКлиент.utils;
using System.Threading.Tasks;

namespace ВидеоКлиент.Imp
{
    public sealed class ServerHttpPacketsInteractionManager : IServerOnvifPacketsInteractionManager
    {
        readonly Сервер _сервер;

        public ServerHttpPacketsInteractionManager(Сервер сервер)
        {
            _сервер = сервер;
        }

        public Task<OnvifCommandsPacket> SendCommandToServerAndGetOneResponseAsync(OnvifCommandsPacket packet)
        {
            // With CancellationToken.None the wait ends only when a matching reply arrives or the
            // send throws.
            return SendCommandToServerAndGetOneResponseAsync(packet, CancellationToken.None);
        }

        public void Dispose()
        {
        }

        public async Task<OnvifCommandsPacket> SendCommandToServerAndGetOneResponseAsync(OnvifCommandsPacket packet, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<OnvifCommandsPacket>();
            // Cancelling the token moves the task to Canceled, so the await below throws; the
            // registration is released in the outer finally.
            var reg = cancellationToken.Register(() => tcs.TrySetCanceled());

            // Replies to other requests arrive on the same event and are ignored. TrySetResult
            // keeps only the first match and quietly drops later duplicates.
            RecieveOnvifAnswerHandler handler = (clnt, pack) =>
                                                                   {
                                                                       if (pack.seqno == packet.seqno)
                                                                           tcs.TrySetResult(pack);
                                                                   };
            try
            {
                ((TControlClient)_сервер.соединение.Server).RecieveOnvifAnswer += handler;
                try
                {
                    try
                    {
                        _сервер.соединение.SendOnvifCommandPacket(packet);
                    }
                    catch (Exception e)
                    {
                        // A send failure is stored in the task instead of being thrown here, so
                        // the await rethrows it while the finally block still detaches the
                        // handler.
                        tcs.TrySetException(e);
                    }
                    var res = await tcs.Task.ConfigureAwait(false);
                    return res;
                }
                finally
                {
                    ((TControlClient)_сервер.соединение.Server).RecieveOnvifAnswer -= handler;
                }
            }
            finally
            {
                reg.Dispose();
            }
        }

        /// <summary>
        /// Collects every reply with the request's seqno until the time span ends or the token is
        /// cancelled. Cancellation only ends the wait early: the replies gathered so far are still
        /// returned and nothing is thrown.
        /// </summary>
        public async Task<List<OnvifCommandsPacket>> SendCommandAndGetAllResponseForNSecondsAsync(OnvifCommandsPacket packet, TimeSpan time, Action<OnvifCommandsPacket> onNext,
                                                                                               CancellationToken token)
        {
            var result = new List<OnvifCommandsPacket>();

            var tcs = new TaskCompletionSource<List<OnvifCommandsPacket>>();

            // Each match is appended to result and passed to onNext, on whatever thread raises the
            // event.
            RecieveOnvifAnswerHandler handler = (clnt, packetFromServer) =>
                                                                   {
                                                                       if (packetFromServer.seqno == packet.seqno)
                                                                       {
                                                                           result.Add(packetFromServer);
                                                                           if (onNext != null)
                                                                               onNext(packetFromServer);
                                                                       }
                                                                   };

            ((TControlClient)_сервер.соединение.Server).RecieveOnvifAnswer += handler;

            _сервер.соединение.SendOnvifCommandPacket(packet);

            try
            {
                // OperationCanceledException is swallowed so that cancellation behaves like the
                // end of the time span.
                await TaskEx.Delay(time, token);
            }
            catch (OperationCanceledException)
            {
            }

            tcs.SetResult(result);

            ((TControlClient)_сервер.соединение.Server).RecieveOnvifAnswer -= handler;

            return result;
        }
    }
}
