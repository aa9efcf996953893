using System;
using System.Collections.Generic;
using System.Linq;
using DominationAnalytics;
using NetVideo.Analytics.SDK;
using Xunit;

namespace Tests
{
    /// <summary>The plug-in's live analytics-events panel (its view model: the view itself is WPF).</summary>
    public class PluginPanelTests
    {
        [Fact]
        public void TheLivePanelStreamsTheActiveSourcesAndShowsTheChosenEventTypes()
        {
            var config = new PluginTests.Config();
            var server = new AnalyticsServerConnectionInfo("127.0.0.1", 5000, new ServerUser("admin", "admin"));
            var filters = new List<List<FilterEventSettings>>();
            using (var panel = new AnalyticsViewModel(null, config, filters.Add))
            {
                // the analytics servers are told to stream the channels of the active sources
                config.ActiveAnalyticsSources.Add(new AnalyticsSourceType { ConnectionInfo = server, Index = 2 });
                config.ActiveAnalyticsSources.Add(new AnalyticsSourceType { ConnectionInfo = server, Index = 3 });
                var last = Assert.Single(filters.Last());
                Assert.Same(server, last.ServerConnectionInfo);
                Assert.Equal(new[] { 2, 3 }, last.Channels);

                var t = new DateTime(2026, 12, 14, 12, 0, 0);
                panel.AddEvent(new AnalyticsEvent(t, KnownEventType.CrossLine, null, "1"));
                panel.AddEvent(new AnalyticsEvent(t.AddSeconds(1), KnownEventType.Face, null, "2"));
                panel.AddEvent(new AnalyticsEvent(t.AddSeconds(2), KnownEventType.CrossLine, null, "3"));
                Assert.Equal(new[] { "3", "2", "1" }, panel.ShownEvents.Select(e => e.Id));
                Assert.Equal(2, panel.EventTypes.Single(f => f.EventType == KnownEventType.CrossLine).EventCount);

                // the user unticks a type: its events leave the panel, the others stay newest first
                panel.EventTypes.Single(f => f.EventType == KnownEventType.CrossLine).IsChecked = false;
                Assert.Equal(new[] { "2" }, panel.ShownEvents.Select(e => e.Id));
            }
            var count = filters.Count;
            config.ActiveAnalyticsSources.Clear(); // the panel is gone: its changes no longer reach the servers
            Assert.Equal(count, filters.Count);
        }
    }
}
