/*
 * Runs the visitor-count report end to end against a local AnalyticsServer started by
 * PluginTests.StartStandIn, and checks that a report on a server that cannot be reached still
 * ends. Events are posted to that server, and a camera line maps the server's channel 0 to a
 * camera of the client. A ReportGenerator built from that line is handed to the plug-in's internal
 * ReportPage, whose RunAsync is called by reflection and whose Rows are read once the run has
 * ended.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DominationAnalytics;
using DominationAnalytics.Report;
using DominationAnalytics.UserControls;
using NetVideo.Analytics.SDK;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>The visitor-count report as its dialog runs it, for a camera of the client counted by an analytics server.</summary>
    [Collection("packetConsts")]
    public class PluginReportTests
    {
        [Fact]
        public void TheReportCountsTheVisitorsOfAClientCameraByTheHour()
        {
            ClientStartTests.СКлиентом("secret", (форма, адрес) =>
            {
                var камера = ClientStartTests.Готовый(форма).Видеоустройства[1];

                using (PluginTests.StartStandIn(out var port))
                {
                    // Four events on channel 0: two ins and one out in hour 10 and one out in hour
                    // 12. These give the rows 10:2:1 and 12:0:1 checked below, and hour 11, which
                    // has no events, is expected to give no row.
                    PluginTests.Post(port, "0;2026-12-14T10:15:00;in\n0;2026-12-14T10:40:00;in\n0;2026-12-14T10:50:00;out\n0;2026-12-14T12:05:00;out");
                    // the analytics server's channel 0 analyses the client's camera 1 (as the configuration lists its sources)
                    var sources = new ObservableCollection<AnalyticsSourceType> { new AnalyticsSourceType
                    {
                        ConnectionInfo = new AnalyticsServerConnectionInfo("127.0.0.1", port, new ServerUser("admin", "secret")),
                        Index = 0, RealHost = адрес, RealIndex = 1
                    } };
                    // the camera's line of the report dialog, its counts taken from the analytics server
                    var line = new AnalyticsCameraControlViewModel(sources, камера) { SelectedCameraAnalyticDataSource = CameraAnalyticDataSource.ServerAnalyticsInOut };
                    // An EndTime one tick before midnight keeps the range to the single day of the
                    // posted events, which is split into one-hour divisions.
                    var generator = new ReportGenerator
                    {
                        Cameras = new ReadOnlyCollection<VideoInputAndAnalyticDataSource>(new[] { line.InputAndAnalyticDataSource }),
                        StartTime = new DateTime(2026, 12, 14), EndTime = new DateTime(2026, 12, 15).AddTicks(-1),
                        Division = TimeSpan.FromHours(1), DebounceInterval = TimeSpan.FromSeconds(1),
                        EventTypes = new[] { vi.AnalyticsEventType.PeopleCounter }, AvailableAnalyticsSources = sources
                    };

                    var pageType = typeof(ReportGenerator).Assembly.GetType("DominationAnalytics.Report.ReportPage");
                    var page = Activator.CreateInstance(pageType, new object[] { null });
                    // no WinForms context for the awaits: under Mono its posts go to the process's first WinForms thread
                    var context = SynchronizationContext.Current;
                    SynchronizationContext.SetSynchronizationContext(null);
                    Task run;
                    try
                    {
                        run = (Task)pageType.GetMethod("RunAsync").Invoke(page, new object[] { generator, CancellationToken.None });
                    }
                    finally
                    {
                        // Restored in finally, so this thread gets its context back even when the
                        // reflected call throws.
                        SynchronizationContext.SetSynchronizationContext(context);
                    }
                    Assert.True(ClientStartTests.ЖдатьПока(() => run.IsCompleted), "the report did not end");
                    // Wait rethrows a fault of the run, so a failed report fails the test here
                    // rather than at the row check.
                    run.Wait();

                    var rows = ((IEnumerable)pageType.GetProperty("Rows").GetValue(page)).Cast<ReportRow>()
                        .Select(r => r.Camera + " " + r.Hour.Hour + ":" + r.Ins + ":" + r.Outs);
                    Assert.Equal(new[] { камера + " 10:2:1", камера + " 12:0:1" }, rows);
                }
            });
        }

        [Fact]
        public void TheReportOfAServerThatCannotBeReachedEnds()
        {
            var generator = new ReportGenerator { StartTime = new DateTime(2026, 12, 14), EventTypes = new[] { vi.AnalyticsEventType.PeopleCounter } };
            // FreePort gives a port that nothing listens on, so the connection fails. The test
            // needs the task to end faulted rather than hang.
            var run = generator.ProcessServer("127.0.0.1", ObserverTests.FreePort(), "admin", "secret", 1, _ => { }, CancellationToken.None);
            Assert.True(ClientStartTests.ЖдатьПока(() => run.IsCompleted), "the report did not end");
            Assert.True(run.IsFaulted);
        }
    }
}
