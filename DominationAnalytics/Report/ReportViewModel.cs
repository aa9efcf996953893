/*
 * View model for a one-day report setup. Cameras come in by drag-and-drop, either as camera
 * objects or as source markers resolved through the servers manager, or through
 * TryAddCameraMarker. Each becomes an AnalyticsCameraControlViewModel in Cameras. StartCommand
 * builds a ReportGenerator over those cameras and hands it to ReportGenerated subscribers. IsValid
 * is computed, so every path that changes Cameras raises its change notice by hand.
 */
using IDropTarget = GongSolutions.Wpf.DragDrop.IDropTarget;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using DominationAnalytics.UserControls;
using DominationAnalytics.Utils;
using GongSolutions.Wpf.DragDrop;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;
using WpfCustomControlLibrary;
using vi;
using vi.Annotations;
using Application = System.Windows.Application;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using DragDropEffects = System.Windows.DragDropEffects;
using IDataObject = System.Windows.IDataObject;

namespace DominationAnalytics.Report
{
    internal class ReportViewModel: NotifyObject, IDropTarget
    {
        private readonly IServersManager _serversManager;
        private readonly IConfiguration _configuration;
        private DateTime _day = DateTime.Today;

        public DateTime Day
        {
            get => _day;
            set => RaisePropertyChanged(ref _day, value, nameof(Day));
        }

        public ObservableCollection<AnalyticsCameraControlViewModel> Cameras { get; } = new ObservableCollection<AnalyticsCameraControlViewModel>();

        public bool IsValid => Cameras.Count > 0;

        public event Action<IReportGenerator> ReportGenerated;

        public RelayCommand StartCommand { get; }

        public RelayCommand<AnalyticsCameraControlViewModel> DeleteCameraCommand { get; }

        public ReportViewModel([NotNull]IServersManager serversManager, [NotNull]IConfiguration configuration)
        {
            _serversManager = serversManager;
            _configuration = configuration;
            StartCommand = new RelayCommand(GenerateReport);
            DeleteCameraCommand = new RelayCommand<AnalyticsCameraControlViewModel>(vm =>
            {
                // The entry is disposed before it leaves the collection.
                vm.Dispose();
                Cameras.Remove(vm);
                OnPropertyChanged(nameof(IsValid));
            });
        }

        /// <summary>
        /// Accepts two payloads. A camera object gets Move. A wrapped marker gets Copy with a
        /// custom cursor, but only if it is of the camera type and resolves to a camera. Anything
        /// else leaves Effects untouched.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is IВидеовход)
            {
                dropInfo.Effects = DragDropEffects.Move;
                return;
            }

            var marker = (dropInfo.Data as IDataObject)?.GetData(typeof(DragNDropData)) as DragNDropData;
            var markerSource = marker?.obj as МаркерИсточника;
            // FindCam runs on each DragOver call for marker drags, resolving the marker again each
            // time.
            if (markerSource != null && markerSource.Тип == ТипИсточникаEnum.CODE_CAMERA && FindCam(markerSource) != null)
            {
                dropInfo.Effects = DragDropEffects.Copy;
                System.Windows.Forms.Cursor.Current = MyCursors.CamDrag;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            // Resolves the camera in the same order as DragOver, but the marker path here does not
            // check the marker type.
            IВидеовход camera = dropInfo.Data as IВидеовход;
            if (camera == null)
            {
                var marker = (dropInfo.Data as IDataObject)?.GetData(typeof(DragNDropData)) as DragNDropData;
                МаркерИсточника markerSource = marker?.obj as МаркерИсточника;
                if (markerSource != null)
                {
                    camera = FindCam(markerSource);
                }
            }

            // The drop is ignored unless the target is an observable collection of camera view
            // models.
            var collection = dropInfo.TargetCollection as ObservableCollection<AnalyticsCameraControlViewModel>;

            if (camera == null || collection == null)
                return;

            // The view model is built before the effect is checked. For effects other than Copy or
            // Move, nothing is added.
            var viewModel = new AnalyticsCameraControlViewModel(_configuration.AvailableAnalyticsSources, camera)
            {
                Name = camera.ToString()
            };
            switch (dropInfo.Effects)
            {
                case DragDropEffects.Copy:
                    if (CanAddCamera(camera))
                    {
                        collection.Add(viewModel);
                    }
                    break;
                case DragDropEffects.Move:
                    var cam = camera;
                    ((ObservableCollection<IВидеовход>)dropInfo.DragInfo.SourceCollection).Remove(cam);
                    if (CanAddCamera(camera))
                    {
                        collection.Add(viewModel);
                    }
                    break;
            }
            // This is raised even when nothing was added.
            OnPropertyChanged(nameof(IsValid));
        }

        private void GenerateReport()
        {
            var evs = new[] { AnalyticsEventType.ATTENTION_FACE, AnalyticsEventType.COUNTER, AnalyticsEventType.DYNAMIC,AnalyticsEventType.SIMPLE };
            // Each camera contributes its chosen input and data source pair.
            var cams = Cameras.Select(c => c.InputAndAnalyticDataSource).ToList();
            ReportGenerator reportGenerator = new ReportGenerator
                                              {
                                                  Cameras = new ReadOnlyCollection<VideoInputAndAnalyticDataSource>(cams),
                                                  StartTime = Day,
                                                  EndTime = Day.AddDays(1).AddTicks(-1),
                                                  Division = TimeSpan.FromHours(1),
                                                  DebounceInterval = TimeSpan.FromSeconds(1),
                                                  EventTypes = evs,
                                                  AvailableAnalyticsSources = _configuration.AvailableAnalyticsSources
                                              };
            // The generator is only built here and is passed on unrun. With no subscribers it is
            // dropped.
            ReportGenerated?.Invoke(reportGenerator);
        }

        private IВидеовход FindCam(МаркерИсточника marker)
        {
            // The lookup is passed a null storage dispatcher and false. The "as" cast turns any
            // non-camera result into null.
            return Helpers.найтиОбъектПоМаркеру(_serversManager, (ДиспетчерХранилищ)null, marker, false) as IВидеовход;
        }

        /// <summary>
        /// Adds a camera without drag-and-drop and preselects its data source. Returns false, and
        /// leaves Cameras unchanged, when the marker does not resolve to a camera.
        /// </summary>
        public bool TryAddCameraMarker(МаркерИсточника marker,CameraAnalyticDataSource selectedDataSource)
        {
            IВидеовход cam = FindCam(marker);
            if(cam==null)
                return false;
            var viewModel = new AnalyticsCameraControlViewModel(_configuration.AvailableAnalyticsSources, cam)
            {
                Name = cam.ToString(),
                SelectedCameraAnalyticDataSource = selectedDataSource
            };
            Cameras.Add(viewModel);
            OnPropertyChanged(nameof(IsValid));
            return true;
        }

        private bool CanAddCamera(IВидеовход cam)
        {
            // Only null is rejected, so the same camera can be added more than once.
            return cam != null;
        }
    }
}
