using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Plans.Infrastructure;
using Plans.Model.SourceDataBinding;
using Plans.View;
using Plans.ViewModel;
using ВидеоКлиент.Imp.Plans;

namespace Plans.Model
{
    /// <summary>The pages of the plans window.</summary>
    public enum Pages
    {
        Plans,
        PlansEdit
    }

    /// <summary>The keys of the plans window's stored visual settings.</summary>
    public enum PlansSettings
    {
        Fullscreen,
        LeftAreaWidth,
        RightAreaWidth,
        PlanViewLeftAreaWidth,
        SelectedPlanHashMarker,
        SelectedPlanTreePath
    }

    /// <summary>
    /// A plan's place in the plans tree: the index of each plan from the root level down.
    /// </summary>
    public sealed class SelectedPlanTreePath
    {
        public int[] Indexes { get; set; } = new int[0];
    }

    /// <summary>
    /// The plans and the window's settings, stored as JSON (Plans.json, PlansSettings.json) in the
    /// client's user data folder, and the page shown in the plans window.
    /// </summary>
    public sealed class PersistentPlansModel : IDisposable
    {
        private static readonly JsonSerializerSettings PlansJson = new JsonSerializerSettings
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            Formatting = Formatting.Indented
        };

        private readonly string _folder;
        private IDisposable _page;

        public PersistentPlansModel(IPlanInteractionProvider provider, string folder = null)
        {
            Provider = provider;
            _folder = folder ?? Path.Combine(ВидеоКлиент.Imp.Helpers.AppDataPath, "Plans");
        }

        public IPlanInteractionProvider Provider { get; }

        private string PlansFile => Path.Combine(_folder, "Plans.json");
        private string SettingsFile => Path.Combine(_folder, "PlansSettings.json");

        /// <summary>The stored plans (the root level), read anew at each call.</summary>
        public Types.Plan.Plan[] LoadedPlans =>
            File.Exists(PlansFile)
                ? JsonConvert.DeserializeObject<Types.Plan.Plan[]>(File.ReadAllText(PlansFile), PlansJson) ?? new Types.Plan.Plan[0]
                : new Types.Plan.Plan[0];

        public Dictionary<PlansSettings, object> LoadedCommonSettings =>
            File.Exists(SettingsFile)
                ? JsonConvert.DeserializeObject<Dictionary<PlansSettings, object>>(File.ReadAllText(SettingsFile)) ?? new Dictionary<PlansSettings, object>()
                : new Dictionary<PlansSettings, object>();

        public void SavePlans(Types.Plan.Plan[] plans)
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(PlansFile, JsonConvert.SerializeObject(plans, PlansJson));
        }

        public void SaveVisualSettings(Dictionary<PlansSettings, object> settings)
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(SettingsFile, JsonConvert.SerializeObject(settings, Formatting.Indented));
        }

        /// <summary>The servers, their cameras and the cameras' pins, as the source tree of the editor.</summary>
        public IEnumerable<ServerDataBinding> GetSourceData()
        {
            return Provider.GetSourceData().Select(s => new ServerDataBinding(s));
        }

        /// <summary>Shows the page in the plans window with a new view model; the previous one is released.</summary>
        public void NavigateTo(Pages page, SelectedPlanTreePath path)
        {
            _page?.Dispose();
            if (page == Pages.Plans)
            {
                var viewModel = new PlansViewViewModel(this);
                if (path != null)
                    viewModel.SetSelctedPlan(path);
                _page = viewModel;
                MainWindow.Instance.ContentContainer.Content = new PlansView { DataContext = viewModel };
            }
            else
            {
                var viewModel = new PlansViewEditViewModel(this);
                if (path != null)
                    viewModel.SetSelctedPlanOnStart(path);
                _page = viewModel;
                MainWindow.Instance.ContentContainer.Content = new PlansEditView { DataContext = viewModel };
            }
        }

        public void Dispose()
        {
            _page?.Dispose();
            _page = null;
        }
    }
}
