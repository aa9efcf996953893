// Stand-in for GongSolutions.Wpf.DragDrop (not served): a drop target (IDropTarget) set on an element with
// DragDrop.IsDropTarget and DragDrop.DropHandler is asked by DragOver which effect a drop has and gets the data
// by Drop; the data is the drag's IDataObject (drags from other windows), as the library hands those on.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDragInfo
    {
        IEnumerable SourceCollection { get; }
    }

    /// <summary>
    /// The library's IDropInfo also carries the target item, the insert position and more; this
    /// stub keeps only these four members.
    /// </summary>
    public interface IDropInfo
    {
        object Data { get; }
        IDragInfo DragInfo { get; }
        IEnumerable TargetCollection { get; }
        DragDropEffects Effects { get; set; }
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    public static class DragDrop
    {
        private class DragInfo : IDragInfo
        {
            public IEnumerable SourceCollection { get; set; }
        }

        private class DropInfo : IDropInfo
        {
            public object Data { get; set; }
            public IDragInfo DragInfo { get; set; }
            public IEnumerable TargetCollection { get; set; }
            public DragDropEffects Effects { get; set; }
        }

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, IsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        /// <summary>The collection the dragged item came from, set by the drag's source.</summary>
        public static readonly DependencyProperty SourceCollectionProperty = DependencyProperty.RegisterAttached(
            "SourceCollection", typeof(IEnumerable), typeof(DragDrop));

        public static bool GetIsDropTarget(UIElement element) => (bool)element.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement element, bool value) => element.SetValue(IsDropTargetProperty, value);
        public static IDropTarget GetDropHandler(UIElement element) => (IDropTarget)element.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement element, IDropTarget value) => element.SetValue(DropHandlerProperty, value);
        public static IEnumerable GetSourceCollection(UIElement element) => (IEnumerable)element.GetValue(SourceCollectionProperty);
        public static void SetSourceCollection(UIElement element, IEnumerable value) => element.SetValue(SourceCollectionProperty, value);

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.DragOver -= OnDragOver;
            element.Drop -= OnDrop;
            if ((bool)e.NewValue)
            {
                element.DragOver += OnDragOver;
                element.Drop += OnDrop;
            }
        }

        private static DropInfo Info(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            return new DropInfo
            {
                Data = e.Data,
                DragInfo = new DragInfo { SourceCollection = (e.Data.GetData(typeof(UIElement)) as UIElement)?.GetValue(SourceCollectionProperty) as IEnumerable },
                TargetCollection = (element as ItemsControl)?.ItemsSource,
                Effects = DragDropEffects.None
            };
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var handler = GetDropHandler((UIElement)sender);
            // With no DropHandler set, this stub leaves the drag unhandled, unlike the library,
            // which falls back to its default drop handler.
            if (handler == null)
                return;
            var info = Info(sender, e);
            handler.DragOver(info);
            e.Effects = info.Effects;
            e.Handled = true;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            var handler = GetDropHandler((UIElement)sender);
            if (handler == null)
                return;
            var info = Info(sender, e);
            handler.DragOver(info);
            if (info.Effects != DragDropEffects.None)
                handler.Drop(info);
            e.Effects = info.Effects;
            e.Handled = true;
        }
    }
}
