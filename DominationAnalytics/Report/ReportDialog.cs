using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms.Integration;
using CommonControls.Dialogs;
using DominationAnalytics.Utils;
using vi;
using vi.Settings;
using ВидеоКлиент.Imp;
using WpfCustomControlLibrary;

namespace DominationAnalytics.Report
{
    /// <summary>
    /// The visitor-count report of the main menu: ReportViewModel's view in a dialog of the client. A
    /// report started there runs through ReportProgressViewModel: the counts of analytics-server
    /// cameras by the hour and the people-counter events of the others, summed by the hour into Rows.
    /// The cameras counted by the client's servers are kept in the project's settings.
    /// </summary>
    public class ReportDialog : ДиалогBase
    {
        private readonly ProjectSettings _settings;
        private readonly ElementHost _elementHost;
        private readonly ReportPage _page;

        public ReportDialog(IServersManager serversManager, ProjectSettings settings, IConfiguration config)
        {
            _settings = settings;
            _page = new ReportPage(new ReportViewModel(serversManager, config));
            foreach (var text in _settings?.PeopleCounterDomCameras ?? new List<string>())
                if (МаркерИсточника.TryParse(text, out var marker))
                    _page.Report.TryAddCameraMarker(marker, CameraAnalyticDataSource.DominationInOut);
            _page.Report.ReportGenerated += OnReportGenerated;

            _elementHost = new ElementHost { Dock = System.Windows.Forms.DockStyle.Fill, Child = new ReportView { DataContext = _page } };
            var close = new System.Windows.Forms.Button
            {
                Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right,
                Location = new System.Drawing.Point(564, 2),
                Size = new System.Drawing.Size(20, 20),
                Image = Properties.Resources.Close
            };
            close.Click += (s, e) => Закрыть();
            Controls.Add(close);
            Controls.Add(_elementHost);
            Name = "ReportDialog";
            Size = new System.Drawing.Size(585, 400);
        }

        internal ReportPage Page => _page;

        private async void OnReportGenerated(IReportGenerator generator)
        {
            if (_settings != null)
                _settings.PeopleCounterDomCameras = _page.Report.Cameras
                    .Where(c => c.SelectedCameraAnalyticDataSource == CameraAnalyticDataSource.DominationInOut)
                    .Select(c => c.VideoInput.Маркер.ToString()).ToList();
            await _page.RunAsync(generator, CancellationToken.None);
        }

        public override bool Закрыть()
        {
            _page.Report.ReportGenerated -= OnReportGenerated;
            foreach (var camera in _page.Report.Cameras)
                camera.Dispose();
            return base.Закрыть();
        }
    }

    /// <summary>One line of the report: a camera's ins and outs in an hour.</summary>
    public class ReportRow
    {
        public string Camera { get; set; }
        public DateTime Hour { get; set; }
        public int Ins { get; set; }
        public int Outs { get; set; }
    }

    /// <summary>What the report's view shows: the report's choices, its progress and its lines.</summary>
    internal class ReportPage : NotifyObject
    {
        private ReportProgressViewModel _progress;

        public ReportPage(ReportViewModel report)
        {
            Report = report;
        }

        public ReportViewModel Report { get; }

        public ReportProgressViewModel Progress
        {
            get => _progress;
            private set => RaisePropertyChanged(ref _progress, value);
        }

        /// <summary>Where a camera's counts may come from (the choice of each camera's line).</summary>
        public Array DataSources { get; } = Enum.GetValues(typeof(CameraAnalyticDataSource));

        public ObservableCollection<ReportRow> Rows { get; } = new ObservableCollection<ReportRow>();

        /// <summary>Runs the report and puts its lines by camera and hour into Rows.</summary>
        public async System.Threading.Tasks.Task RunAsync(IReportGenerator generator, CancellationToken cancellationToken)
        {
            Rows.Clear();
            Progress = new ReportProgressViewModel(generator);
            var counters = await Progress.GetEventsCountersAsync(cancellationToken);
            var events = await Progress.RunAsync(cancellationToken);
            foreach (var pair in counters)
                foreach (var hour in pair.Value.OrderBy(h => h.Hour))
                    Rows.Add(new ReportRow { Camera = pair.Key.VideoInput.ToString(), Hour = hour.Hour, Ins = hour.InsOuts.Ins, Outs = hour.InsOuts.Outs });
            foreach (var camera in generator.Cameras.Where(c => c.AnalyticDataSource != CameraAnalyticDataSource.ServerAnalyticsInOut))
            {
                var inverse = camera.AnalyticDataSource == CameraAnalyticDataSource.CameraInOutInverse;
                var hours = events.Where(e => e.Counter != null && Equals(e.Host, camera.VideoInput.Маркер.Host) && e.CameraID == camera.VideoInput.Маркер.Номер)
                    .GroupBy(e => e.Time.Date.AddHours(e.Time.Hour)).OrderBy(g => g.Key);
                foreach (var hour in hours)
                {
                    int ins = hour.Sum(e => e.Counter.CurrentIn), outs = hour.Sum(e => e.Counter.CurrentOut);
                    Rows.Add(new ReportRow { Camera = camera.VideoInput.ToString(), Hour = hour.Key, Ins = inverse ? outs : ins, Outs = inverse ? ins : outs });
                }
            }
        }
    }
}
