/*
 * Represents one item placed on a plan, such as a camera or an output pin, with its name, type,
 * URI, position as a PointD, size, rotation, color and parent element name. Behavior goes through
 * an IPlanElementViewModel passed to Initialize, and each action does nothing while it is null.
 * Clicking an enabled, connected camera sends a CameraShowViewMessage. Opening a camera's tooltip
 * fetches snapshot bytes through the view model's DataProvider and decodes them into
 * ScreenShortImage. A State change on a PinOutput element sends an OutputPinChangeStateMessage
 * unless SkipStateChanged is set. Runtime values such as State, IsEnabled, IsConnected and the
 * screenshot are not serialized.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MahApps.Metro;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;
using Plans.Model.Serialization.Converters;
using Plans.Model.Types.Common;
using Plans.Properties;
using Plans.ViewModel.Common;
using Plans.ViewModel.PlanElement;

namespace Plans.Model.Types.PlanElement
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class PlanElement : DependencyObject, Interfaces.IPlanElement, INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until Initialize is called, and Click, ToolTipOpening and the state-change
        /// hook all check for that.
        /// </summary>
        private IPlanElementViewModel _viewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        #region DependencyProperty
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(PlanElement), new PropertyMetadata(null));

        [JsonProperty]
        public string Name
        {
            get { return ((string)GetValue(NameProperty)); }
            // Name and Type have private setters, so outside this class only the four-argument
            // constructor or the JSON deserializer, which honors JsonProperty on private setters,
            // can set them.
            private set { SetValue(NameProperty, value); }
        }

        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(ElementType), typeof(PlanElement), new PropertyMetadata(ElementType.Camera));
        [JsonProperty]
        public ElementType Type
        {
            get { return ((ElementType)GetValue(TypeProperty)); }
            private set { SetValue(TypeProperty, value); }
        }

        public static readonly DependencyProperty CoordinatesProperty = DependencyProperty.Register("Coordinates", typeof(PointD), typeof(PlanElement), new PropertyMetadata(null));
        [JsonProperty]
        public PointD Coordinates
        {
            get { return ((PointD)GetValue(CoordinatesProperty)); }
            set { SetValue(CoordinatesProperty, value); }
        }

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(PlanElement), new PropertyMetadata((double)0));
        [JsonProperty]
        public double Height
        {
            get { return ((double)GetValue(HeightProperty)); }
            set { SetValue(HeightProperty, value); }
        }

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(PlanElement), new PropertyMetadata((double)0));
        [JsonProperty]
        public double Width
        {
            get { return ((double)GetValue(WidthProperty)); }
            set { SetValue(WidthProperty, value); }
        }

        public static readonly DependencyProperty RotateTransformProperty = DependencyProperty.Register("RotateTransform", typeof(System.Windows.Media.Transform), typeof(PlanElement), new PropertyMetadata(null));
        [JsonProperty]
        [JsonConverter(typeof(RotateTransformConverter))]
        public System.Windows.Media.Transform RotateTransform
        {
            get { return ((System.Windows.Media.Transform)GetValue(RotateTransformProperty)); }
            set { SetValue(RotateTransformProperty, value); }
        }

        public static readonly DependencyProperty ElementColorProperty = DependencyProperty.Register("ElementColor", typeof(Accent), typeof(PlanElement), new PropertyMetadata(null));
        [JsonProperty]
        [JsonConverter(typeof(ElementColorConverter))]
        public Accent ElementColor
        {
            get { return ((Accent)GetValue(ElementColorProperty)); }
            set { SetValue(ElementColorProperty, value); }
        }

        public static readonly DependencyProperty ScreenShortImageProperty = DependencyProperty.Register("ScreenShortImage", typeof(BitmapImage), typeof(PlanElement), new PropertyMetadata(null));
        public BitmapImage ScreenShortImage
        {
            get { return ((BitmapImage)GetValue(ScreenShortImageProperty)); }
            set { SetValue(ScreenShortImageProperty, value); }
        }

        /// <summary>
        /// State is a nullable bool, so null is a third value separate from true and false.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(bool?), typeof(PlanElement), new PropertyMetadata(null));

        public static readonly DependencyProperty ParentElementNameProperty = DependencyProperty.Register("ParentElementName", typeof(string), typeof(PlanElement), new PropertyMetadata(null));
        [JsonProperty]
        public string ParentElementName
        {
            get { return ((string)GetValue(ParentElementNameProperty)); }
            set { SetValue(ParentElementNameProperty, value); }
        }

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(PlanElement), new PropertyMetadata(false));
        public bool IsEnabled
        {
            get { return ((bool)GetValue(IsEnabledProperty)); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsConnectedProperty = DependencyProperty.Register("IsConnected", typeof(bool), typeof(PlanElement), new PropertyMetadata(false));
        public bool IsConnected
        {
            get { return ((bool)GetValue(IsConnectedProperty)); }
            set { SetValue(IsConnectedProperty, value); }
        }

        public bool? State
        {
            get { return ((bool?)GetValue(StateProperty)); }
            set
            {
                // Nullable equality treats null == null as true, so assigning the current value,
                // including null again, neither writes nor notifies.
                if (State == value)
                    return;
                SetValue(StateProperty, value);
                // SetValue has already run the OnPropertyChanged override, so any pin message goes
                // out before PropertyChanged is raised here.
                OnPropertyChanged(nameof(State));
            }
        }
        #endregion

        [JsonProperty]
        public Uri Uri { get; set; }
        public ICommand ToolTipOpeningCommand { get; }
        public ICommand ClickCommand { get; }
        public bool IsNewOnPanel { get; set; }
        /// <summary>
        /// Lets a caller assign State without the override sending an OutputPinChangeStateMessage.
        /// It must be set before the assignment and cleared afterwards by the caller.
        /// </summary>
        public bool SkipStateChanged { get; set; }

        /// <summary>
        /// State is assigned last, after Type. Even for a PinOutput with a state, no message is
        /// sent here, because _viewModel is still null until Initialize.
        /// </summary>
        public PlanElement(string name, Uri uri, ElementType type, bool? state) : this()
        {
            Uri = uri;
            Name = name;
            Type = type;
            State = state;
        }

        public void Initialize(IPlanElementViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public PlanElement()
        {
            // Takes the accent at index 9 in the enumeration order of ThemeManager.Accents. It
            // throws if fewer than ten accents are registered.
            ElementColor = ThemeManager.Accents.ToArray()[9];
            ToolTipOpeningCommand = new CommandHandler(ToolTipOpening, true);
            ClickCommand = new CommandHandler(Click, true);
        }

        /// <summary>
        /// Runs for every dependency property change on this object, including ones made by
        /// bindings or direct SetValue calls, not only through the State setter.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The three conditions mean that only PinOutput elements report state changes, and
            // only when the caller has not asked to skip them.
            if (e.Property == StateProperty && !SkipStateChanged && Type == ElementType.PinOutput)
            {
                _viewModel?.Messager.SendMessage(new OutputPinChangeStateMessage(Uri, State));
            }
        }

        private void Click()
        {
            // All four conditions must pass: the element is a camera, has a view model, and is
            // both enabled and connected. Otherwise the click is ignored.
            if (Type != ElementType.Camera || _viewModel == null || !IsEnabled || !IsConnected)
            {
                return;
            }
            _viewModel.Messager.SendMessage(new CameraShowViewMessage(Uri));
        }

        /// <summary>
        /// As an async void command callback, it returns to the command at the await.
        /// ScreenShortImage is set later, after GetImage completes. When started on the WPF UI
        /// thread, the continuation resumes there, which is where this DependencyObject's values
        /// must be set.
        /// </summary>
        private async void ToolTipOpening()
        {
            if (Type != ElementType.Camera || _viewModel == null) return;
            var image = await _viewModel.DataProvider.GetImage(Uri);
            // A null or empty result leaves the previous screenshot in place instead of clearing
            // it.
            if (image != null && image.Length != 0)
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad makes EndInit read the whole stream into the bitmap, so the image no
                // longer depends on the MemoryStream afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = new System.IO.MemoryStream(image);
                bitmap.EndInit();
                ScreenShortImage = bitmap;
            }
        }

        /// <summary>
        /// Only the State setter calls this, so PropertyChanged on this type reports State alone.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
