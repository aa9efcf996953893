/*
 * View model for one camera that tracks which analytics paths apply to its video input. The
 * constructor wraps the input in a VideoInputAndAnalyticDataSource and picks a matching analytics
 * server source from the shared collection. It then follows that collection's Add and Remove
 * changes to attach or clear the source until Dispose unsubscribes. It also mirrors the server's
 * analytics settings into IsDominationAnalyzing and flags IP camera inputs.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using DominationAnalytics.Report;
using DominationAnalytics.Utils;
using ВидеоКлиент.Imp;
using WpfCustomControlLibrary;

namespace DominationAnalytics.UserControls
{
	public class AnalyticsCameraControlViewModel : NotifyObject, IDisposable
	{
		private string _name;
		private bool _isIpCameraAnalyzing;
		private bool _isDomintaionAnalyzing;


		private readonly ObservableCollection<AnalyticsSourceType> _availableAnalyticsSources;
		/// <summary>
		/// Serves only as the RaisePropertyChanged backing store; the property getter reads the
		/// wrapped object instead.
		/// </summary>
		private CameraAnalyticDataSource _selectedCameraAnalyticDataSource;

		public VideoInputAndAnalyticDataSource InputAndAnalyticDataSource { get; }


		public IВидеовход VideoInput
		{
			get { return InputAndAnalyticDataSource.VideoInput; }
		}

		public DominationSourceType DominationSourceType { get; set; }

		public bool IsSelectingAnalyticDataSourceAvailable
		{
			// Selection is offered only while no DominationSourceType is assigned.
			get { return DominationSourceType == null;  }
		}

		public string Name
		{
			get { return _name; }
			set { RaisePropertyChanged(ref _name, value, nameof(Name)); }
		}

		public bool IsIpCameraAnalyzing
		{
			get { return _isIpCameraAnalyzing; }
			set { RaisePropertyChanged(ref _isIpCameraAnalyzing, value, nameof(IsIpCameraAnalyzing)); }
		}

		public bool IsDominationAnalyzing
		{
			get { return _isDomintaionAnalyzing; }
			set { RaisePropertyChanged(ref _isDomintaionAnalyzing, value, nameof(IsDominationAnalyzing)); }
		}

		public bool IsAnalyticServerAnalyzing
		{
			// Derived, not stored, so every change to AnalyticsServerSource must be followed by a
			// manual notification for this name, as the handlers below do.
			get { return InputAndAnalyticDataSource.AnalyticsServerSource != null ; }
		}

		public CameraAnalyticDataSource SelectedCameraAnalyticDataSource
		{
			get { return InputAndAnalyticDataSource.AnalyticDataSource;}
			set
			{
				// Notifies through the backing field first, then copies the value into the wrapped
				// object, which is what the getter and the report code read.
				RaisePropertyChanged(ref _selectedCameraAnalyticDataSource, value, nameof(SelectedCameraAnalyticDataSource));
				InputAndAnalyticDataSource.AnalyticDataSource = _selectedCameraAnalyticDataSource;
			}
		}

		public AnalyticsCameraControlViewModel(ObservableCollection<AnalyticsSourceType> availableAnalyticsSources, IВидеовход videoInput)
		{
			InputAndAnalyticDataSource = new VideoInputAndAnalyticDataSource(videoInput);

			_selectedCameraAnalyticDataSource = InputAndAnalyticDataSource.AnalyticDataSource;

			_availableAnalyticsSources = availableAnalyticsSources;

			SetAnalyticSources();

			// Keeps the server source in step with later additions and removals; Dispose removes
			// this handler from the shared collection.
			_availableAnalyticsSources.CollectionChanged += AvailableAnalyticsSourcesOnCollectionChanged;
		}

		private void AvailableAnalyticsSourcesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			switch (args.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// An attached source is kept as it is; new items are only considered when none
					// is attached, and if several match, the last one wins.
					if (InputAndAnalyticDataSource.AnalyticsServerSource != null)
						return;
					foreach (AnalyticsSourceType r in args.NewItems)
					{
						// A source matches when the marker's text contains the source host's text
						// and RealIndex equals the marker's Номер.
						if (VideoInput.Маркер.ToString().Contains(r.RealHost.ToString()) &&
							r.RealIndex == VideoInput.Маркер.Номер)
						{
							InputAndAnalyticDataSource.AnalyticsServerSource = r;
							OnPropertyChanged("IsAnalyticServerAnalyzing");
						}
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					// Clears the attached source when any removed item matches by the same rule,
					// even if it is a different instance.
					if (InputAndAnalyticDataSource.AnalyticsServerSource == null)
						return;
					foreach (AnalyticsSourceType r in args.OldItems)
					{
						if (VideoInput.Маркер.ToString().Contains(r.RealHost.ToString()) &&
							r.RealIndex == VideoInput.Маркер.Номер)
						{
							InputAndAnalyticDataSource.AnalyticsServerSource = null;
							OnPropertyChanged("IsAnalyticServerAnalyzing");
						}
					}
					break;
			}
		}

		private void SetAnalyticSources()
		{
			// Takes the first available source matching by marker text and channel index, or null
			// when none matches.
			InputAndAnalyticDataSource.AnalyticsServerSource =
				_availableAnalyticsSources.FirstOrDefault(s =>
					VideoInput.Маркер.ToString().Contains(s.RealHost.ToString()) && s.RealIndex == VideoInput.Маркер.Номер);

			OnPropertyChanged("IsAnalyticServerAnalyzing");


			// Tracking applies only when the input's server is a Сервер. The flag is computed once
			// now and again on each CameraChanged, and is true only when analytics are enabled for
			// this exact marker.
			var server = VideoInput.Сервер as Сервер;
			if (server != null)
			{
				server.AnalyticsSettings.CameraChanged +=
					(ServerAnalyticsSettings sender) =>
					{
						IsDominationAnalyzing = server.AnalyticsSettings.Enabled &&
						                        server.AnalyticsSettings.Camera == VideoInput.Маркер;
					};

				IsDominationAnalyzing = server.AnalyticsSettings.Enabled &&
				                        server.AnalyticsSettings.Camera == VideoInput.Маркер;
			}

			// Within this class, IsIpCameraAnalyzing is only ever set to true, and only for
			// IPКамера inputs.
			if (VideoInput is IPКамера)
			{
				IsIpCameraAnalyzing = true;
			}
		}

		public void Dispose()
		{
			_availableAnalyticsSources.CollectionChanged -= AvailableAnalyticsSourcesOnCollectionChanged;
		}
	}
}
