/*
 * Represents one node in a tree of plans: a name, a level, a background image with its stretch
 * mode, the elements placed on it, the child plans in InternalPlans, and a Parent reference
 * pointing back up. Most values are dependency properties so WPF can bind to them. The view-only
 * state (EditNameMode, IsExpanded, IsSelected, ID, SelectedElement) is left out of JSON, because
 * serialization is opt-in. The image is written through BitmapImageByteArrayConverter. The
 * parameterless constructor gives every plan its own empty Elements and InternalPlans collections,
 * and the other constructor chains to it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Plans.Model.Serialization.Converters;
using Plans.Model.Types.PlanElement;
using Plans.Properties;

namespace Plans.Model.Types.Plan
{
    /// <summary>
    /// The Order values fix the JSON sequence: Name, Level, ImageSource, ImageStretchMode,
    /// InternalPlans, Elements, Parent.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class Plan : DependencyObject, INotifyPropertyChanged, IDisposable
    {
        #region DependencyProperty
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(Plan), new PropertyMetadata(null));
        [JsonProperty(Order = 1)]
        public string Name
        {
            get { return ((string)GetValue(NameProperty)); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly DependencyProperty EditNameModeProperty = DependencyProperty.Register("EditNameMode", typeof(bool), typeof(Plan), new PropertyMetadata(false));
        public bool EditNameMode
        {
            get { return ((bool)GetValue(EditNameModeProperty)); }
            set { SetValue(EditNameModeProperty, value); }
        }

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(Plan), new PropertyMetadata(false));
        public bool IsExpanded
        {
            get { return ((bool)GetValue(IsExpandedProperty)); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(Plan), new PropertyMetadata(false));
        public bool IsSelected
        {
            get { return ((bool)GetValue(IsSelectedProperty)); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IDProperty = DependencyProperty.Register("ID", typeof(int), typeof(Plan), new PropertyMetadata(0));
        public int ID
        {
            get { return ((int)GetValue(IDProperty)); }
            set { SetValue(IDProperty, value); }
        }

        public static readonly DependencyProperty LevelProperty = DependencyProperty.Register("Level", typeof(int), typeof(Plan), new PropertyMetadata(0));
        [JsonProperty(Order = 2)]
        public int Level
        {
            get { return ((int)GetValue(LevelProperty)); }
            set { SetValue(LevelProperty, value); }
        }

        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(BitmapImage), typeof(Plan), new PropertyMetadata(null));

        [JsonProperty(Order = 3)]
        [JsonConverter(typeof(BitmapImageByteArrayConverter))]
        public BitmapImage ImageSource
        {
            get { return ((BitmapImage)GetValue(ImageSourceProperty)); }
            // ImageSource is the only dependency property here that also raises the
            // INotifyPropertyChanged event, so listeners on PropertyChanged hear only about image
            // changes.
            set { SetValue(ImageSourceProperty, value); OnPropertyChanged(nameof(ImageSource)); }
        }

        /// <summary>
        /// The metadata default is null rather than a collection, because a reference-type default
        /// in metadata would be one instance shared by every Plan. The constructor assigns each
        /// plan its own collection instead.
        /// </summary>
        public static readonly DependencyProperty ElementsProperty = DependencyProperty.Register("Elements", typeof(ObservableCollection<PlanElement.PlanElement>), typeof(Plan), new PropertyMetadata(null));

        [JsonProperty(Order = 6)]
        public ObservableCollection<PlanElement.PlanElement> Elements
        {
            get { return ((ObservableCollection<PlanElement.PlanElement>)GetValue(ElementsProperty)); }
            set { SetValue(ElementsProperty, value); }
        }

        public static readonly DependencyProperty ImageStretchModeProperty = DependencyProperty.Register("ImageStretchMode", typeof(Stretch), typeof(Plan), new PropertyMetadata(Stretch.None));
        [JsonProperty(Order = 4)]
        public Stretch ImageStretchMode
        {
            get { return ((Stretch)GetValue(ImageStretchModeProperty)); }
            set { SetValue(ImageStretchModeProperty, value); }
        }

        public static readonly DependencyProperty SelectedElementProperty = DependencyProperty.Register("SelectedElement", typeof(PlanElement.PlanElement), typeof(Plan), new PropertyMetadata(null));
        public PlanElement.PlanElement SelectedElement
        {
            get { return ((PlanElement.PlanElement)GetValue(SelectedElementProperty)); }
            set
            {
                // Compares by reference, since PlanElement does not overload ==, and skips the
                // write when that element is already selected.
                if (SelectedElement == value)
                    return;
                SetValue(SelectedElementProperty, value);
            }
        }
        #endregion

        [JsonProperty(Order = 5)]
        public ObservableCollection<Plan> InternalPlans { get; set; }

        [JsonProperty(Order = 7)]
        public Plan Parent { get; set; }

        /// <summary>
        /// Joins three hash codes as text. An int hashes to itself, so Level 2 with 3 elements
        /// makes the string end in "23". The marker changes only when the name, level or element
        /// count changes, not when an element moves. Name must be non-null, because GetHashCode is
        /// called on it.
        /// </summary>
        public string SimpleHashMarker => $"{Name.GetHashCode()}{Level.GetHashCode()}{Elements.Count.GetHashCode()}";

        /// <summary>
        /// Chains to the parameterless constructor first so the collections exist. It does not add
        /// the new plan to parent.InternalPlans; the caller must do that to link the tree both
        /// ways.
        /// </summary>
        public Plan(string planName, Plan parent, int level, bool editNameMode = false) : this()
        {
            Level = level;
            Parent = parent;
            Name = planName;
            EditNameMode = editNameMode;
        }

        public Plan()
        {
            Elements = new ObservableCollection<PlanElement.PlanElement>();
            InternalPlans = new ObservableCollection<Plan>();
            // Stretch.None matches the metadata default, but this assignment stores it as a local
            // value on the instance.
            ImageStretchMode = Stretch.None;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Holds nothing to release, so disposing a plan has no effect.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
