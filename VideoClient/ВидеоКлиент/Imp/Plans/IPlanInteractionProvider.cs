/*
 * Sets out the two-way link between the plans window and the client. The events push pin signals,
 * server connection changes and camera plan state to the window. The methods let the window pull
 * source data, pin states, camera images and views. The subscribe calls take arrays of plan URIs
 * and choose which pins and cameras the window follows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plans.Infrastructure;

namespace ВидеоКлиент.Imp.Plans
{
    /// <summary>
    /// What the plans window asks of the client: its servers, cameras and pins by their plan
    /// addresses (domination://host:port/channels/N/inputs|outputs/M), their signals and the views.
    /// </summary>
    public interface IPlanInteractionProvider : IPlanInteractionBaseProvider
    {
        event EventHandler<PinSignal> PinInputSignal;
        event EventHandler<PinSignal> PinOutputSignal;
        event EventHandler<ServerInfo> ServerConnect;
        event EventHandler<ServerInfo> ServerDisconnect;
        event EventHandler<ServerInfo> ServerRemove;
        event EventHandler<CameraInfo> CameraOnPlanStateChanged;

        IEnumerable<string> ConnectedServers { get; }
        bool Profile { get; }

        /// <summary>
        /// The sync and async forms of the same source-data request.
        /// </summary>
        DominationObject[] GetSourceData();
        Task<DominationObject[]> GetSourceDataAsync();
        bool? GetPinState(Uri pinUri);
        Видеовход GetCameraObject(string host, int cameraId);
        Task<byte[]> GetImageAsync(Uri cameraUri);
        void ShowView(Uri cameraUri);
        void OnPinOutputSignal(PinSignal signal);

        void SubscribeInputs(Uri[] inputPins);
        void SubscribeOutputs(Uri[] ouputPins);
        void SubscribeCameras(Uri[] cameras);
        /// <summary>
        /// Each subscribe call has an unsubscribe call that takes the same kind of URI array.
        /// </summary>
        void UnSubscribeInputs(Uri[] inputPins);
        void UnSubscribeOutputs(Uri[] ouputPins);
        void UnSubscribeCameras(Uri[] camerasUri);
        void UnsubscribeAll();
    }
}
