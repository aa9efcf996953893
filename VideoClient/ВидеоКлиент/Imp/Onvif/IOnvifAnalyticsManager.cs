/*
 * Contract for ONVIF analytics: the Fill methods load rules, analytics modules and capabilities
 * asynchronously, and the flags record supported features.
 */
using System.Threading.Tasks;

namespace ВидеоКлиент.Imp.Onvif
{
    public interface IOnvifAnalyticsManager
    {
        Task FillRulesAsync();
        Task FillAnalyticsModules();
        Task FillCapabilitiesAsync();
        bool RulesAreSupports { get; set; }
        bool RuleSupport { get; set; }
        bool AnalyticsModuleSupport { get; set; }
        bool CellBasedSceneDescriptionSupported { get; set; }

        Task FillSupportedAnalyticsModules();
    }
}
