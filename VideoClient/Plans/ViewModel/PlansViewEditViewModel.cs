/*
 * Backs a WPF editor for a tree of plans. Its commands create, rename and remove nested plans,
 * attach or clear a plan's background image, place and remove elements on the selected plan, and
 * resize the two side panels. It shares SelectedPlan, Plans, AllLevelPlans and Provider with
 * PlansViewDataBaseViewModel. The persistent model supplies the camera source tree and the loaded
 * plans, and it receives the saved plans and panel settings. Selecting a plan reloads its pin
 * states from Provider. Leaving the editor saves every top-level plan, and it passes the selected
 * tree path only after SetSelctedPlanOnStart has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Plans.Infrastructure;
using Plans.Model.Base;
using Plans.Model.Interfaces;
using Plans.Model.SourceDataBinding;
using Plans.Model.SourceDataBinding.Base;
using Plans.Model.Types.Common;
using Plans.Model.Types.PlanElement;
using Plans.ViewModel.Common;
using Plans.Model;
using Brush = System.Windows.Media.Brush;
using Image = System.Windows.Controls.Image;

namespace Plans.ViewModel
{
    /// <summary>
    /// Модель представления редактирования планов
    /// </summary>
    public sealed class PlansViewEditViewModel : PlansViewDataBaseViewModel
    {
        /// <summary>
        /// Persistent model used for reading source data and for saving plans and panel settings
        /// and navigating, so it must not be null.
        /// </summary>
        private readonly PersistentPlansModel _model;

        /// <summary>
        /// Dependency property behind StretchModes; it stays null until the constructor fills it.
        /// </summary>
        public static readonly DependencyProperty StretchModesProperty =
            DependencyProperty.Register("StretchModes", typeof(ObservableCollection<Stretch>), typeof(PlansViewEditViewModel),
                                        new PropertyMetadata(null));

        public ObservableCollection<Stretch> StretchModes
        {
            get { return (ObservableCollection<Stretch>)GetValue(StretchModesProperty); }
            private set
            {
                OnPropertyChanging(new PropertyChangingEventArgs("SelectedPlan"));
                SetValue(StretchModesProperty, value);
                OnPropertyChanged("StretchModes");
            }
        }

        /// <summary>
        /// Set by SetSelctedPlanOnStart; GoToMainMode builds a selected-plan tree path to pass on
        /// only while this is true.
        /// </summary>
        private bool _isSetupSelectedPlanOnStart;

        #region Commands

        public override ICommand NavigationCommand { get; }
        public ICommand CreatePlanCommand { get; private set; }
        public ICommand RemovePlanCommand { get; private set; }
        public ICommand RenamePlanCommand { get; private set; }
        public ICommand CreateInternalPlanCommand { get; private set; }
        public ICommand UpdateSourceTreeCommand { get; private set; }
        public ICommand LoadImageCommand { get; private set; }
        public ICommand RemoveImageCommand { get; private set; }
        public ICommand RemovePlanElementCommand { get; private set; }
        public ICommand ImageStretchModeChangedCommand { get; private set; }

        /// <summary>
        /// Both splitter commands take the horizontal drag offset as a double and clamp the
        /// matching panel width before saving settings.
        /// </summary>
        public ICommand LeftAreaDragCompletedCommand { get; private set; }
        public ICommand RightAreaDragCompletedCommand { get; private set; }

        #endregion

        #region Data of tree

        public ObservableCollection<ServerDataBinding> CamerasTree { get; private set; }

        #endregion

        public PlansViewEditViewModel(PersistentPlansModel model)
            : base(model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            _model = model;

            #region Initiation of PlansTree and command handlers

            // UpdateSourceTree later refills this same collection instance rather than replacing
            // it, so bindings to CamerasTree stay attached.
            CamerasTree = new ObservableCollection<ServerDataBinding>(_model.GetSourceData());

            // The collection constructor copies the references from LoadedPlans, so adding or
            // removing top-level plans here changes only this list until GoToMainMode saves it.
            Plans = new ObservableCollection<global::Plans.Model.Types.Plan.Plan>(_model.LoadedPlans);

            UpdateSourceTreeCommand = new CommandHandler(UpdateSourceTree, true);
            NavigationCommand = new CommandHandler(GoToMainMode, true);
            CreatePlanCommand = new CommandHandler(CreateBaseLevelPlan, true);
            RemovePlanCommand = new CommandHandler(RemovePlan, true);
            RenamePlanCommand = new CommandHandler(RenamePlan, true);
            CreateInternalPlanCommand = new CommandHandler(CreateInternalPlan, true);
            LoadImageCommand = new CommandHandler(LoadImage, true);
            RemoveImageCommand = new CommandHandler(RemoveImage, true);
            RemovePlanElementCommand = new CommandHandler(RemovePlanElement, true);
            ImageStretchModeChangedCommand = new CommandWithOneParameterHandler<Stretch>(ImageStretchModeChanged, true);
            LeftAreaDragCompletedCommand = new CommandWithOneParameterHandler<double>(LeftAreaDragCompleted, true);
            RightAreaDragCompletedCommand = new CommandWithOneParameterHandler<double>(RightAreaDragCompleted, true);

            // These four modes fill the stretch picker; the choice comes back through
            // ImageStretchModeChangedCommand.
            StretchModes = new ObservableCollection<Stretch>
                {
                    Stretch.None, Stretch.Fill, Stretch.Uniform, Stretch.UniformToFill
                };

            #endregion
        }

        /// <summary>
        /// The right panel grows when the offset is negative and is kept between 200 and 400. Width
        /// 350 with offset -80 gives 430, which is clamped to 400. Width 250 with offset +70 gives
        /// 180, which is clamped to 200. Width 300 with offset +50 becomes 250. A zero offset adds
        /// nothing but still saves.
        /// </summary>
        private void RightAreaDragCompleted(double widthOffset)
        {
            if (Math.Sign(widthOffset) < 0)
            {
                if ((RightAreaWidth + -widthOffset) >= 400.0d)
                {
                    RightAreaWidth = 400.0d;
                    _model.SaveVisualSettings(ConstructCurrentSettings());
                    return;
                }
            }
            else if (Math.Sign(widthOffset) > 0)
            {
                if ((RightAreaWidth - widthOffset) <= 200.0d)
                {
                    RightAreaWidth = 200.0d;
                    _model.SaveVisualSettings(ConstructCurrentSettings());
                    return;
                }
            }

            RightAreaWidth += -widthOffset;
            _model.SaveVisualSettings(ConstructCurrentSettings());
        }

        /// <summary>
        /// The left panel grows with a positive offset and is kept between 150 and 400. Width 180
        /// with offset -50 gives 130, which is clamped to 150. Width 380 with offset +40 gives 420,
        /// which is clamped to 400. Every path saves the settings.
        /// </summary>
        private void LeftAreaDragCompleted(double widthOffset)
        {
            if (Math.Sign(widthOffset) < 0)
            {
                if ((LeftAreaWidth + widthOffset) <= 150.0d)
                {
                    LeftAreaWidth = 150.0d;
                    _model.SaveVisualSettings(ConstructCurrentSettings());
                    return;
                }
            }
            else if (Math.Sign(widthOffset) > 0)
            {
                if ((LeftAreaWidth + widthOffset) >= 400.0d)
                {
                    LeftAreaWidth = 400.0d;
                    _model.SaveVisualSettings(ConstructCurrentSettings());
                    return;
                }
            }

            LeftAreaWidth += widthOffset;
            _model.SaveVisualSettings(ConstructCurrentSettings());
        }

        protected override async void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SelectedPlanProperty)
            {
                if (SelectedPlan == null)
                    return;

                // SelectedPlan is read again after this await, so the pins refreshed belong to
                // whichever plan is selected once loading finishes.
                await Provider.GetSourceDataAsync(); //При смене плана подгружаем состояния местсобытий с сервера (особенно после загрузки)
                foreach (var pin in GetAllPins(SelectedPlan))
                {
                    //Обновляем состояния сенсоров
                    var state = Provider.GetPinState(pin.Uri);
                    // SkipStateChanged is raised only for the duration of this one State
                    // assignment and cleared straight after it.
                    pin.SkipStateChanged = true;
                    pin.State = state;
                    pin.SkipStateChanged = false;
                }
            }
        }

        /// <summary>
        /// Resolves the path to a plan and selects it through SelectedItemChanged, which also ends
        /// rename mode on the others and triggers the pin refresh. It then sets the flag that
        /// GoToMainMode checks.
        /// </summary>
        public void SetSelctedPlanOnStart(SelectedPlanTreePath path)
        {
            var plan = GetSelectedPlanTreePath(path);
            SelectedItemChanged(plan, null);

            _isSetupSelectedPlanOnStart = true;
        }

        public async void CreateElement(SourceDataBindingBase treeSelected, ElementType type, bool? state, PointD coordinates)
        {
            // The element takes its name and URI from the dropped tree node and is flagged
            // IsNewOnPanel.
            var element = new Model.Types.PlanElement.PlanElement(treeSelected.Name, treeSelected.Uri, type, state) { Coordinates = coordinates, IsNewOnPanel = true };

            // For pins, the state comes from freshly loaded provider data. The parent name is
            // taken from the camera in CamerasTree whose host and camera id, parsed from its URI,
            // match the pin's URI. Only the children of the top-level tree nodes are searched.
            if (type == ElementType.PinInput || type == ElementType.PinOutput)
            {
                //Поиск имени камеры по ссылке
                var server = string.Empty;
                var cameraId = 0;
                await Provider.GetSourceDataAsync(); //Подгружаем данные по последних изменениях (если они были)
                element.State = Provider.GetPinState(treeSelected.Uri);
                cameraId = PlanUriParser.GetCameraId(treeSelected.Uri);
                server = PlanUriParser.GetHost(treeSelected.Uri);

                var parent =
                    CamerasTree.SelectMany(c => c.Children)
                               .OfType
                               <CameraDataBinding>()
                               .FirstOrDefault(c => server == PlanUriParser.GetHost(c.Uri) &&
                                                    cameraId == PlanUriParser.GetCameraId(c.Uri));
                element.ParentElementName = parent.Name;
            }
            else
            {
                // Plan transitions use the host part of their URI as the parent name; other
                // element types get no parent name.
                if (type == ElementType.PlanTransition)
                    element.ParentElementName = treeSelected.Uri.Host;
            }

            // The add happens after any await above, so the element lands on the plan selected at
            // that moment.
            SelectedPlan.Elements.Add(element);
        }

        /// <summary>
        /// Only an explicit Negative answer cancels. On confirmation both the image and all of the
        /// plan's elements are removed.
        /// </summary>
        private async void RemoveImage()
        {
            var result = await DialogManager.ShowMessageAsync(MainWindow.Instance, "Удаление изображения плана",
                "Вы действительно хотите удалить изображение выделенного плана?",
                MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings()
                {
                    AffirmativeButtonText = "Да",
                    NegativeButtonText = "Нет",
                    DefaultButtonFocus = MessageDialogResult.Affirmative,
                    DialogMessageFontSize = 17d,
                    AnimateShow = true
                });

            if (result == MessageDialogResult.Negative)
                return;

            SelectedPlan.ImageSource = null;
            SelectedPlan.Elements.Clear();
        }

        /// <summary>
        /// Collection Remove does nothing when the selected element is null or not in the list.
        /// </summary>
        private void RemovePlanElement()
        {
            var selectedElement = SelectedPlan.SelectedElement;
            SelectedPlan.Elements.Remove(selectedElement);
        }

        private void ImageStretchModeChanged(Stretch stretch)
        {
            SelectedPlan.ImageStretchMode = stretch;
        }

        private void LoadImage()
        {
            #region Getting path of image

            // The filter lists PNG, JPEG and JPG as separate choices, so only files of the chosen
            // kind are shown.
            var dialog = new OpenFileDialog { DefaultExt = ".jpg", Filter = "PNG Files (*.png)|*.png|JPEG Files (*.jpeg)|*.jpeg|JPG Files (*.jpg)|*.jpg" };
            var result = dialog.ShowDialog();

            // ShowDialog returns a nullable bool; null or false means no file was chosen.
            if (!result.HasValue || !result.Value)
                return;

            var path = dialog.FileName;

            #endregion

            var image = new BitmapImage();

            // The file is read fully into memory and decoded with OnLoad caching during EndInit.
            // As a result the image holds no handle on the file once these using blocks close.
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (var memory = new MemoryStream())
                {
                    fileStream.CopyTo(memory);
                    // Rewinds after the copy; otherwise CopyTo would start at the end and copy
                    // nothing.
                    memory.Position = 0;

                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = new MemoryStream();
                    memory.CopyTo(image.StreamSource);
                    // The decoder reads StreamSource from its current position, so it must be
                    // rewound after being filled.
                    image.StreamSource.Seek(0, SeekOrigin.Begin);
                    image.EndInit();
                }
            }

            SelectedPlan.ImageSource = image;
        }

        /// <summary>
        /// Reloads the source tree from the model into the existing collection.
        /// </summary>
        private void UpdateSourceTree()
        {
            CamerasTree.Clear();
            foreach (var item in _model.GetSourceData())
            {
                CamerasTree.Add(item);
            }
        }

        private void CreateInternalPlan()
        {
            // First needs exactly one selection to find and throws InvalidOperationException when
            // no plan is selected.
            var selectedPlan = AllLevelPlans.First(p => p.IsSelected);

            // Plans already at Infrastructure.Global.PlansMaxLevel get no children; nothing
            // changes in that case.
            if (selectedPlan.Level >= Infrastructure.Global.PlansMaxLevel)
                return;

            #region Clear EditModeFromAll

            foreach (var plan in AllLevelPlans)
            {
                plan.EditNameMode = false;
            }

            #endregion

            // The child starts one level below its parent, selected and with a placeholder name
            // asking the user to set one. The parent is then expanded so the child is visible.
            var newPlan = new global::Plans.Model.Types.Plan.Plan("Задайте имя плана", selectedPlan, selectedPlan.Level + 1, true) { IsSelected = true };

            selectedPlan.IsExpanded = true;

            // InternalPlans may be null on a plan without children and is created on first use.
            if (selectedPlan.InternalPlans == null)
                selectedPlan.InternalPlans = new ObservableCollection<global::Plans.Model.Types.Plan.Plan>();

            selectedPlan.InternalPlans.Add(newPlan);

            UpdatePlansId();
        }

        private void RenamePlan()
        {
            var selectedPlan = AllLevelPlans.First(p => p.IsSelected);

            if (!selectedPlan.EditNameMode)
                selectedPlan.EditNameMode = true;
        }

        private async void RemovePlan()
        {
            // First throws if no plan is selected.
            var selectedPlan = AllLevelPlans.First(p => p.IsSelected);

            var result = await DialogManager.ShowMessageAsync(MainWindow.Instance, "Удаление плана",
                String.Format("Вы действительно хотите удалить выделенный план '{0}'?", selectedPlan.Name),
                MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings()
                {
                    AffirmativeButtonText = "Да",
                    NegativeButtonText = "Нет",
                    DefaultButtonFocus = MessageDialogResult.Affirmative,
                    DialogMessageFontSize = 17d,
                    AnimateShow = true
                });

            if (result == MessageDialogResult.Negative)
                return;

            // Level 1 plans live in Plans and levels 2 and 3 live in their parent's InternalPlans.
            // Any other level removes nothing, but IDs are still renumbered.
            switch (selectedPlan.Level)
            {
                case 1:
                    Plans.Remove(selectedPlan);
                    break;
                case 2:
                case 3:
                    selectedPlan.Parent.InternalPlans.Remove(selectedPlan);
                    break;
            }

            UpdatePlansId();
        }

        /// <summary>
        /// Обновление идентификаторов планов после создания нового
        /// </summary>
        private void UpdatePlansId()
        {
            // Each ID becomes the plan's position in AllLevelPlans order, so three plans get 0, 1
            // and 2. The list is rebuilt for every plan, which costs quadratic time in the number
            // of plans.
            foreach (var plan in AllLevelPlans)
            {
                plan.ID = AllLevelPlans.ToList().IndexOf(plan);
            }
        }

        /// <summary>
        /// Создание плана первого уровня
        /// </summary>
        private void CreateBaseLevelPlan()
        {
            #region Clear EditModeFromAll

            // Ends rename mode on every existing plan before the new top-level plan is appended.
            foreach (var plan in AllLevelPlans)
            {
                plan.EditNameMode = false;
            }



            #endregion

            var newPlan = new global::Plans.Model.Types.Plan.Plan("Задайте имя плана", null, 1, true) { IsSelected = true };
            Plans.Add(newPlan);

            UpdatePlansId();
        }

        protected override void TextBoxEnterPressed(int? planId)
        {
            // A null planId is ignored. Otherwise the first plan in rename mode leaves it,
            // whatever the id was, and First throws if none is in that mode.
            if (planId == null)
                return;

            var selectedPlan = AllLevelPlans.First(p => p.EditNameMode);
            selectedPlan.EditNameMode = false;
        }

        protected override void SelectedItemChanged(global::Plans.Model.Types.Plan.Plan newPlan, global::Plans.Model.Types.Plan.Plan oldPlan)
        {
            // Every plan except the new one leaves rename mode. Marking the new plan and assigning
            // SelectedPlan then triggers the pin-state refresh in OnPropertyChanged.
            foreach (var plan in AllLevelPlans.Where(p => !Equals(p, newPlan)))
            {
                plan.EditNameMode = false;
            }

            if (newPlan != null)
                newPlan.IsSelected = true;

            SelectedPlan = newPlan;
        }

        private void GoToMainMode()
        {
            // Plans are saved before navigating away, so edits made in this view are persisted on
            // every exit through this command.
            _model.SavePlans(Plans.ToArray());

            SelectedPlanTreePath selectedPlanTreePath = null;

            if (_isSetupSelectedPlanOnStart)
                selectedPlanTreePath = ConstrucSelectedPlanTreePath();

            _model.NavigateTo(Pages.Plans, selectedPlanTreePath);
        }

        public override void Dispose()
        {
        }
    }
}
