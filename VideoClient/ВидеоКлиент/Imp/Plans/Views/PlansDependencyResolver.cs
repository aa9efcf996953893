using Plans.Model;
using ПолитикаБезопасности = ВидеоКлиент.Security.ПолитикаБезопасностиНастраиваемая;

namespace ВидеоКлиент.Imp.Plans.Views
{
    /// <summary>
    /// Makes the plans window for the client: the provider over the client's managers, the window,
    /// and the plans page shown in it (the plans stored by PersistentPlansModel).
    /// </summary>
    public sealed class PlansDependencyResolver : IPlansDependencyResolver
    {
        public static readonly PlansDependencyResolver Instance = new PlansDependencyResolver();

        public IPlanInteractionBaseProvider GetPlanDataProvider(IServersManager serverManager, IViewManager viewManager, ПолитикаБезопасности politics)
        {
            var window = new global::Plans.MainWindow();
            var provider = PlanInteractionProvider.Instance;
            provider.Initialize(window, serverManager, viewManager, politics);
            var model = new PersistentPlansModel(provider);
            window.Closed += (s, e) => model.Dispose();
            model.NavigateTo(Pages.Plans, null);
            return provider;
        }
    }
}
