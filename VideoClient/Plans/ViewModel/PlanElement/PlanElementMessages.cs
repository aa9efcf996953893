using System;
using System.Threading.Tasks;

namespace Plans.ViewModel.PlanElement
{
    public enum ElementMessageType
    {
        CameraShowView,
        OuputPinChangeState,
    }

    /// <summary>
    /// What an element on the plan asks of the view showing it.
    /// </summary>
    public abstract class PlanElementMessage
    {
        public ElementMessageType Type { get; }

        public Uri Uri { get; }

        protected PlanElementMessage(ElementMessageType type, Uri uri)
        {
            Type = type;
            Uri = uri;
        }
    }

    /// <summary>A click on a camera: open its view.</summary>
    public sealed class CameraShowViewMessage : PlanElementMessage
    {
        public CameraShowViewMessage(Uri uri)
            : base(ElementMessageType.CameraShowView, uri)
        {
        }
    }

    /// <summary>An output pin switched on the plan: send the new state to the server.</summary>
    public sealed class OutputPinChangeStateMessage : PlanElementMessage
    {
        public bool? State { get; }

        public OutputPinChangeStateMessage(Uri uri, bool? state)
            : base(ElementMessageType.OuputPinChangeState, uri)
        {
            State = state;
        }
    }

    public interface IMessager
    {
        void SendMessage(PlanElementMessage message);
    }

    public interface IPlanElementDataProvider
    {
        /// <summary>A snapshot of the camera at uri (image file bytes), or null.</summary>
        Task<byte[]> GetImage(Uri uri);
    }

    /// <summary>The view model an element reports to.</summary>
    public interface IPlanElementViewModel
    {
        IMessager Messager { get; }

        IPlanElementDataProvider DataProvider { get; }
    }
}
