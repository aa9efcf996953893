using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DominationAnalytics.Tools;

namespace DominationAnalytics
{
	public partial class AnalyticsShowerControl : UserControl
	{
		public AnalyticsShowerControl()
		{
			_showAnimation = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(500)));
			_showAnimation.Freeze();
			_hideAnimation = new DoubleAnimation( 0, new Duration(TimeSpan.FromMilliseconds(500)));
			_hideAnimation.Freeze();
			InitializeComponent();
		}

		/// <summary>Puts the event into the panel (the view model's list, newest first).</summary>
		public void AddEvent(AnalyticsEvent analyticsEvent)
		{
			(DataContext as AnalyticsViewModel)?.AddEvent(analyticsEvent);
		}

		public void ClearCollection()
		{
			(DataContext as AnalyticsViewModel)?.Clear();
		}

		private void ImageGrid_OnMouseEnter(object sender, MouseEventArgs e)
		{
			if (!(sender is FrameworkElement element))
			{
				return;
			}
			if (element.Tag is AnalyticsEvent eventData)
			{
				eventData.ValidMediaCheck();
			}
		}

		private readonly DoubleAnimation _showAnimation;
		private readonly DoubleAnimation _hideAnimation;

		private void SelectItemWrapper_OnMouseEnter(object sender, MouseEventArgs e)
		{
			if (!(sender is Grid grid))
				return;

			var child = VisualTreeHelper.GetChild(grid, 0) as ContentControl;
			child?.BeginAnimation(OpacityProperty, _showAnimation);
		}

		private void SelectItemWrapper_OnMouseLeave(object sender, MouseEventArgs e)
		{
			if (!(sender is Grid grid))
				return;

			var child = VisualTreeHelper.GetChild(grid, 0) as ContentControl;
			child?.BeginAnimation(OpacityProperty, _hideAnimation);
		}
#if !PATCH

		public static readonly DependencyProperty IsInWindowProperty = DependencyProperty.Register(nameof(IsInWindow), typeof(bool), typeof(AnalyticsShowerControl));
		private const int ZoomedSize = 801;
		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				if (e.Delta > 0)
				{
					if (ImageSizeSlider.Value + 50 < ImageSizeSlider.Maximum)
					{
						ImageSizeSlider.Value += 50;
					}
					else
					{
						ImageSizeSlider.Value = ImageSizeSlider.Maximum;
					}
				}
				else
				{
					if (ImageSizeSlider.Value - 50 > ImageSizeSlider.Minimum)
					{
						ImageSizeSlider.Value -= 50;
					}
					else
					{
						ImageSizeSlider.Value = ImageSizeSlider.Minimum;
					}
				}

				ScrollToSelectedElementVisibility();
			}
		}

		private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (!(((sender as Grid)?.Parent) is Grid))
			{
				return;
			}
			if (Math.Abs(((Grid)sender.As<Grid>().Parent).Width - ZoomedSize) > 2)
			{
				(((Grid)sender.As<Grid>().Parent).Width) = ZoomedSize;
				(((Grid)sender.As<Grid>().Parent).Height) = ZoomedSize;
			}
			else
			{
				var widthBinding = new Binding()
				{
					ElementName = "ImageSizeSlider",
					Path = new PropertyPath("Value"),
					Mode = BindingMode.OneWay
				};
				sender.As<Grid>().Parent.As<Grid>().SetBinding(WidthProperty, widthBinding);
				sender.As<Grid>().Parent.As<Grid>().SetBinding(HeightProperty, widthBinding);
			}
		}

		private void ImageSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			ScrollToSelectedElementVisibility();
		}

		internal void ScrollToSelectedElementVisibility()
		{
			var item = EventsListBox?.SelectedItem;
			if (item == null)
			{
				return;
			}
			EventsListBox.ScrollIntoView(item);
		}

		private void SelectItemButton_OnClick(object sender, RoutedEventArgs e)
		{
			if (!(sender is FrameworkElement element))
			{
				return;
			}
			if (element.Tag is AnalyticsEvent eventData)
			{
				if (eventData.IsValid)
				{
					(DataContext as AnalyticsViewModel)?.OnSelectItem(eventData);
					EventsListBox.SelectedItem = eventData;
				}
			}
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);
			var window = Window.GetWindow(this);
			IsInWindow = window != null;
		}

		public bool IsInWindow
		{
			get => (bool)GetValue(IsInWindowProperty);
			set => SetValue(IsInWindowProperty, value);
		}
#endif
	}
}
