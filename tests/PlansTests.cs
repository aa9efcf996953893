/*
 * Checks the floor plans' element addresses and the plans window's stored settings. One test reads
 * an element's server (host and port) and channel number out of its address; the other saves
 * settings through one PersistentPlansModel over a new temporary folder and reads them back
 * through new models, as at a next start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Plans.Infrastructure;
using Plans.Model;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The floor plans (WPF: its windows, plans and provider do not load under Mono): the element
    /// addresses and the plans window's stored settings.
    /// </summary>
    public class PlansTests
    {
        [Fact]
        public void PlanAddressesNameTheServerAndCameraOfAnElement()
        {
            var pin = new Uri("domination://127.0.0.1:7000/channels/3/inputs/2", UriKind.RelativeOrAbsolute);
            Assert.Equal("127.0.0.1:7000", PlanUriParser.GetHost(pin));
            Assert.Equal(3, PlanUriParser.GetCameraId(pin));
            // A two-digit channel with a trailing slash and no input still gives its number, 12.
            Assert.Equal(12, PlanUriParser.GetCameraId(new Uri("domination://127.0.0.1:7000/channels/12/", UriKind.RelativeOrAbsolute)));
        }

        [Fact]
        public void PlansWindowSettingsAreStoredAndReadBackAtTheNextStart()
        {
            // A new folder per run, so each run starts with nothing stored; the finally block
            // deletes it.
            var папка = Path.Combine(Path.GetTempPath(), "plans-" + Guid.NewGuid().ToString("N"));
            try
            {
                var модель = new PersistentPlansModel(null, папка);
                // the first start: no full screen key (the plans page then opens windowed)
                Assert.Throws<KeyNotFoundException>(() => модель.LoadedCommonSettings[PlansSettings.Fullscreen]);
                модель.SaveVisualSettings(new Dictionary<PlansSettings, object>
                {
                    { PlansSettings.Fullscreen, true },
                    { PlansSettings.PlanViewLeftAreaWidth, 320.5d },
                });

                // A fresh model over the same folder shows the values came back from disk, not
                // from the first model's memory.
                var настройки = new PersistentPlansModel(null, папка).LoadedCommonSettings;
                Assert.True((bool)настройки[PlansSettings.Fullscreen]);
                Assert.Equal(320.5d, Convert.ToDouble(настройки[PlansSettings.PlanViewLeftAreaWidth]));
                // Saving only settings leaves no plans.
                Assert.Empty(new PersistentPlansModel(null, папка).LoadedPlans);
            }
            finally
            {
                if (Directory.Exists(папка))
                    Directory.Delete(папка, true);
            }
        }
    }
}
