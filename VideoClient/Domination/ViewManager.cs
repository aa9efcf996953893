/*
 * COM interfaces for switching between named views and opening a virtual view from a ViewType,
 * with a CamAdded event whose name matches IViewManagerEvents.CamAdded. Version 3 extends version
 * 1 directly and repeats its members. It adds view descriptions, a current-view change event, and
 * calls that suspend and resume video output.
 */
using System.Runtime.InteropServices;
using Domination.VideoOutput;
using vi;

namespace Domination
{
    [GuidAttribute("48836DA7-DEB0-4296-892C-7AF3E9D95276"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IViewManager
    {
        string[] Views { get; }

        void changeView(string view);

        IView CurrentView { get; }

        void openVirtualView(ViewType view);

        event CamAddedHandler CamAdded;
    }

    [GuidAttribute("4226773F-98E8-4086-9C38-7B45953794BB"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IViewManager2 : IViewManager
    {
        ViewType[] ViewsDescription { get; }
    }

    /// <summary>
    /// Derives from IViewManager rather than IViewManager2, so it declares ViewsDescription itself.
    /// </summary>
    [GuidAttribute("ED7FCF0C-E42F-4c08-A052-23A21E5F3B04"),
    ComVisibleAttribute(true),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    public interface IViewManager3 : IViewManager
    {
        new string[] Views { get; }

        new void changeView(string view);

        new IView CurrentView { get; }

        new void openVirtualView(ViewType view);

        new event CamAddedHandler CamAdded;

        ViewType[] ViewsDescription { get; }

        event ViewChangedHandler CurrentViewChanged;

        void SuspendVideoOutput();

        void ResumeVideoOutput();
    }

    [GuidAttribute("22420DFA-7A41-427c-B157-FCD4E2613FAC"),
    ComVisibleAttribute(true)]
    public interface IViewManagerEvents
    {
        void CamAdded(IView view, ICell cell);
    }

    [GuidAttribute("0305E478-256C-47e8-828C-17142A197D85"),
    ComVisibleAttribute(true)]
    public interface IViewManagerEvents2 : IViewManagerEvents
    {
        new void CamAdded(IView view, ICell cell);

        /// <summary>
        /// Carries no arguments; the new view is available through CurrentView on the manager.
        /// </summary>
        void CurrentViewChanged();
    }
}
