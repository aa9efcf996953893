/*
 * Holds the state shared by the plans page and the editor page as WPF dependency properties: the
 * first-level plans, the selected plan, three panel widths and the title bar flag. The constructor
 * restores stored widths and the last selected plan's hash marker and tree path from the model's
 * settings, and ConstructCurrentSettings gathers them again for saving. A tree path is the list of
 * a plan's indexes from the first level down. ConstrucSelectedPlanTreePath builds it from the
 * parent chain, and GetSelectedPlanTreePath follows it back. Subclasses supply navigation,
 * selection handling and disposal, and the element queries filter a plan's elements by type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using Plans.Model.Types.PlanElement;
using Plans.ViewModel.Common;
using ВидеоКлиент.Imp.Plans;
using Plan = Plans.Model.Types.Plan.Plan;

namespace Plans.Model.Base
{
    /// <summary>
    /// The common part of the plans page and the editor page: the plans tree, the selected plan,
    /// the panel widths kept in the stored settings, and the plan's elements by kind.
    /// </summary>
    public abstract class PlansViewDataBaseViewModel : DependencyObject, INotifyPropertyChanged, INotifyPropertyChanging, IDisposable
    {
        public static readonly DependencyProperty SelectedPlanProperty = DependencyProperty.Register("SelectedPlan", typeof(Plan), typeof(PlansViewDataBaseViewModel), new PropertyMetadata(null));
        public static readonly DependencyProperty PlansProperty = DependencyProperty.Register("Plans", typeof(ObservableCollection<Plan>), typeof(PlansViewDataBaseViewModel), new PropertyMetadata(null));
        /// <summary>
        /// The defaults of 250, 250 and 200 stay in force until the constructor finds a stored
        /// width.
        /// </summary>
        public static readonly DependencyProperty LeftAreaWidthProperty = DependencyProperty.Register("LeftAreaWidth", typeof(double), typeof(PlansViewDataBaseViewModel), new PropertyMetadata(250d));
        public static readonly DependencyProperty RightAreaWidthProperty = DependencyProperty.Register("RightAreaWidth", typeof(double), typeof(PlansViewDataBaseViewModel), new PropertyMetadata(250d));
        public static readonly DependencyProperty PlanViewLeftAreaWidthProperty = DependencyProperty.Register("PlanViewLeftAreaWidth", typeof(double), typeof(PlansViewDataBaseViewModel), new PropertyMetadata(200d));
        public static readonly DependencyProperty ShowTitleBarProperty = DependencyProperty.Register("ShowTitleBar", typeof(bool), typeof(PlansViewDataBaseViewModel), new PropertyMetadata(true));

        protected PlansViewDataBaseViewModel(PersistentPlansModel model)
        {
            Provider = model.Provider;
            // LoadedCommonSettings reads the settings file anew on each access, so it is taken
            // once into a local. A missing key leaves the dependency property default in place.
            var settings = model.LoadedCommonSettings;
            object value;
            if (settings.TryGetValue(PlansSettings.LeftAreaWidth, out value))
                LeftAreaWidth = Convert.ToDouble(value);
            if (settings.TryGetValue(PlansSettings.RightAreaWidth, out value))
                RightAreaWidth = Convert.ToDouble(value);
            if (settings.TryGetValue(PlansSettings.PlanViewLeftAreaWidth, out value))
                PlanViewLeftAreaWidth = Convert.ToDouble(value);
            if (settings.TryGetValue(PlansSettings.SelectedPlanHashMarker, out value))
                LoadedSelectedPlanHashMarker = value as string;
            if (settings.TryGetValue(PlansSettings.SelectedPlanTreePath, out value))
                LoadedSelectedPlanTreePath = value as SelectedPlanTreePath ?? (value as JToken)?.ToObject<SelectedPlanTreePath>();
            // The parameter carries the new plan as Item1 and the old one as Item2. A null
            // parameter is ignored.
            SelectedItemChangedCommand = new CommandWithOneParameterHandler<Tuple<Plan, Plan>>(p => { if (p != null) SelectedItemChanged(p.Item1, p.Item2); });
            TextBoxEnterPressedCommand = new CommandWithOneParameterHandler<int?>(TextBoxEnterPressed);
        }

        public IPlanInteractionProvider Provider { get; }

        public abstract ICommand NavigationCommand { get; }
        public ICommand SelectedItemChangedCommand { get; }
        public ICommand TextBoxEnterPressedCommand { get; }

        /// <summary>The plan's camera view stays beside the plans window when set.</summary>
        public bool DontCloseWindow { get; set; }

        public Plan SelectedPlan
        {
            get { return (Plan)GetValue(SelectedPlanProperty); }
            set { SetValue(SelectedPlanProperty, value); }
        }

        /// <summary>The plans of the first level.</summary>
        public ObservableCollection<Plan> Plans
        {
            get { return (ObservableCollection<Plan>)GetValue(PlansProperty); }
            protected set { SetValue(PlansProperty, value); }
        }

        /// <summary>All plans of every level, each parent before its inner plans.</summary>
        public IEnumerable<Plan> AllLevelPlans => Flatten(Plans ?? Enumerable.Empty<Plan>());

        /// <summary>
        /// Depth-first and lazy, each plan before its inner plans, and null InternalPlans count as
        /// empty. Example: Plans [A(B, C), D] yields A, B, C, D.
        /// </summary>
        private static IEnumerable<Plan> Flatten(IEnumerable<Plan> plans)
        {
            return plans.SelectMany(p => new[] { p }.Concat(Flatten(p.InternalPlans ?? Enumerable.Empty<Plan>())));
        }

        public double LeftAreaWidth
        {
            get { return (double)GetValue(LeftAreaWidthProperty); }
            set { SetValue(LeftAreaWidthProperty, value); }
        }

        public double RightAreaWidth
        {
            get { return (double)GetValue(RightAreaWidthProperty); }
            set { SetValue(RightAreaWidthProperty, value); }
        }

        public double PlanViewLeftAreaWidth
        {
            get { return (double)GetValue(PlanViewLeftAreaWidthProperty); }
            set { SetValue(PlanViewLeftAreaWidthProperty, value); }
        }

        public bool ShowTitleBar
        {
            get { return (bool)GetValue(ShowTitleBarProperty); }
            set { SetValue(ShowTitleBarProperty, value); }
        }

        /// <summary>The selected plan's hash marker and tree path as stored at the last save of the settings.</summary>
        public string LoadedSelectedPlanHashMarker { get; }
        public SelectedPlanTreePath LoadedSelectedPlanTreePath { get; }

        /// <summary>The settings to store: the panel widths, full screen, and the selected plan.</summary>
        public Dictionary<PlansSettings, object> ConstructCurrentSettings()
        {
            // Fullscreen is true only when a main window exists with WindowStyle.None. The hash
            // marker is null when no plan is selected.
            return new Dictionary<PlansSettings, object>
            {
                { PlansSettings.LeftAreaWidth, LeftAreaWidth },
                { PlansSettings.RightAreaWidth, RightAreaWidth },
                { PlansSettings.PlanViewLeftAreaWidth, PlanViewLeftAreaWidth },
                { PlansSettings.Fullscreen, MainWindow.Instance != null && MainWindow.Instance.WindowStyle == WindowStyle.None },
                { PlansSettings.SelectedPlanHashMarker, SelectedPlan?.SimpleHashMarker },
                { PlansSettings.SelectedPlanTreePath, ConstrucSelectedPlanTreePath() }
            };
        }

        /// <summary>The selected plan's indexes from the first level down; null with no plan selected.</summary>
        public SelectedPlanTreePath ConstrucSelectedPlanTreePath()
        {
            var indexes = new List<int>();
            // Walks up from the selected plan and inserts each index at the front, so the result
            // reads root first. Example: C at index 1 inside A, with A at index 0 in Plans, gives
            // [0, 1].
            for (var plan = SelectedPlan; plan != null; plan = plan.Parent)
            {
                var level = plan.Parent == null ? (IList<Plan>)Plans : plan.Parent.InternalPlans;
                // A plan missing from its level, or a null level, means the chain is detached from
                // the tree, and no path is returned.
                if (level == null || level.IndexOf(plan) < 0)
                    return null;
                indexes.Insert(0, level.IndexOf(plan));
            }
            return indexes.Count == 0 ? null : new SelectedPlanTreePath { Indexes = indexes.ToArray() };
        }

        /// <summary>The plan at the path; the parents on the way are expanded.</summary>
        public Plan GetSelectedPlanTreePath(SelectedPlanTreePath path)
        {
            // Each plan is expanded before descending into it, so every plan on the path is
            // expanded except the last. The indexes must be in range, and every plan before the
            // last needs non-null InternalPlans, or the indexing throws. An empty path returns
            // null.
            IList<Plan> level = Plans;
            Plan plan = null;
            foreach (var index in path.Indexes)
            {
                if (plan != null)
                    plan.IsExpanded = true;
                plan = level[index];
                level = plan.InternalPlans;
            }
            return plan;
        }

        public IEnumerable<Types.PlanElement.PlanElement> GetInputPins(Plan plan) => ElementsOf(plan, ElementType.PinInput);
        public IEnumerable<Types.PlanElement.PlanElement> GetOutputPins(Plan plan) => ElementsOf(plan, ElementType.PinOutput);
        public IEnumerable<Types.PlanElement.PlanElement> GetCameras(Plan plan) => ElementsOf(plan, ElementType.Camera);
        /// <summary>
        /// Input pins come first, then output pins.
        /// </summary>
        public IEnumerable<Types.PlanElement.PlanElement> GetAllPins(Plan plan) => GetInputPins(plan).Concat(GetOutputPins(plan));

        private static IEnumerable<Types.PlanElement.PlanElement> ElementsOf(Plan plan, ElementType type)
        {
            // A null plan or null Elements gives an empty sequence, and the filter runs lazily on
            // each enumeration.
            return plan?.Elements?.Where(e => e.Type == type) ?? Enumerable.Empty<Types.PlanElement.PlanElement>();
        }

        /// <summary>
        /// Called through SelectedItemChangedCommand with the new plan first.
        /// </summary>
        protected abstract void SelectedItemChanged(Plan newPlan, Plan oldPlan);
        /// <summary>
        /// Called through TextBoxEnterPressedCommand with the plan id the text box passed, which
        /// may be null.
        /// </summary>
        protected abstract void TextBoxEnterPressed(int? planId);
        public abstract void Dispose();

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanging(PropertyChangingEventArgs e)
        {
            PropertyChanging?.Invoke(this, e);
        }
    }
}
