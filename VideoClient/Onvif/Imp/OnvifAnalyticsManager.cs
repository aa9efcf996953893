/*
 * Wraps one camera's ONVIF rule engine and analytics engine services for a single analytics
 * configuration token. The constructor builds a proxy for each service from the camera interaction
 * manager's URI, account, camera clock and request sender, and wraps each passed configuration in
 * a VideoAnalytic. Each Fill method sends one request and stores the reply, and each Modify method
 * sends configs back under the same token. RulesAreSupports reads SupportedRules, which no method
 * here assigns, so a caller has to set that property before reading it.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ВидеоКлиент.Imp.Onvif;
using Onvif.OnvifInterfaces;
using Onvif.Services;

namespace Onvif.Imp
{
    public class OnvifAnalyticsManager : IOnvifAnalyticsManager
        {
            /// <summary>
            /// Set once in the constructor and sent with every Get and Modify request.
            /// </summary>
            private readonly string _configurationToken;
            private readonly RuleEnginePort _onvifRuleEngineType;
            private readonly AnalyticsEnginePort _analyticsEnginePort;

            /// <summary>
            /// Stays null until FillRulesAsync or FillAnalyticsModules runs, and each call replaces
            /// the whole array.
            /// </summary>
            private Config[] _rules;
            private Config[] _analyticModules;

            public VideoAnalytic[] VideoAnalytics { get; set; }

            public SupportedRules SupportedRules { get; set; }

            public SupportedAnalyticsModules SupportedAnalyticsModules { get; set; }

            public Capabilities6 Capabilities { get; set; }
            public OnvifAnalyticsManager(string token, VideoAnalyticsConfiguration[] videoAnalyticsConfigurations, OnvifServerCameraInteractionManager camInteraction, string xAddr)
            {
                _onvifRuleEngineType = Proxy<Onvif.Services.RuleEnginePort>.Create(camInteraction.Uri, camInteraction.Account,
                    xAddr, camInteraction.GetCameraDateTime, camInteraction.PostRequest);
                _analyticsEnginePort = Proxy<Onvif.Services.AnalyticsEnginePort>.Create(camInteraction.Uri, camInteraction.Account,
                    xAddr, camInteraction.GetCameraDateTime, camInteraction.PostRequest);
                // One VideoAnalytic per configuration, in input order; an empty input gives an
                // empty array.
                VideoAnalytics = new VideoAnalytic[videoAnalyticsConfigurations.Length];
                var i = 0;
                foreach (var videoAnalyticsConfiguration in videoAnalyticsConfigurations)
                {
                    VideoAnalytics[i] = new VideoAnalytic(videoAnalyticsConfiguration);
                    i++;
                }
                _configurationToken = token;
            }

            /// <summary>
            /// Takes the raw XML of the module's first parameter element item and deserializes it
            /// as a CellLayout in the ONVIF schema namespace. An empty ElementItem array throws
            /// here, because the indexing sits outside the try.
            /// </summary>
            public static CellLayout GetCellLayoutOfModule(Config analyticsModule)
            {
                CellLayout cellLayout = null;
                var xml = analyticsModule.Parameters.ElementItem[0].Any.OuterXml;
                var serializer = new XmlSerializer(typeof (CellLayout), "http://www.onvif.org/ver10/schema");
                var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
                // Only deserialization is guarded: any exception from it is swallowed and the
                // method returns null.
                try
                {
                    cellLayout = (CellLayout) serializer.Deserialize(stream);
                }
                catch (System.Exception)
                {
                }
                return cellLayout;
            }

            public bool RuleSupport { get; set; }

            public bool AnalyticsModuleSupport { get; set; }

            public bool CellBasedSceneDescriptionSupported { get; set; }

            /// <summary>
            /// Replaces Capabilities with the reply on each call; the request carries no token.
            /// </summary>
            public async Task FillCapabilitiesAsync()
            {
                var capabilitiesResp =
                    await
                        _analyticsEnginePort.GetServiceCapabilitiesAsync(new GetServiceCapabilitiesRequest6())
                            .ConfigureAwait(false);
                Capabilities = capabilitiesResp.Capabilities;
            }

            /// <summary>
            /// True only when both the rule descriptions and the schema locations have at least one
            /// entry.
            /// </summary>
            public bool RulesAreSupports
            {
                get
                {
                    return SupportedRules.RuleDescription.Any() && SupportedRules.RuleContentSchemaLocation.Any();
                }

                // Assigned values are discarded, so the getter always recomputes from
                // SupportedRules.
                set { }
            }

            public async Task FillSupportedAnalyticsModules()
            {
                var supModuleReq = new GetSupportedAnalyticsModulesRequest(_configurationToken);
                var supModuleResp =
                     await
                         _analyticsEnginePort.GetSupportedAnalyticsModulesAsync(supModuleReq)
                             .ConfigureAwait(false);
                // Overwrites any earlier value; this uses the analytics engine port, not the rule
                // engine port.
                SupportedAnalyticsModules = supModuleResp.SupportedAnalyticsModules;
            }

            public async Task FillRulesAsync()
            {
                var rulesReq = new GetRulesRequest(_configurationToken);
                var rulesResp =
                    await
                        _onvifRuleEngineType.GetRulesAsync(rulesReq)
                            .ConfigureAwait(false);

                _rules = rulesResp.Rule;
            }

            public async Task FillAnalyticsModules()
            {
                var modReq = new GetAnalyticsModulesRequest(_configurationToken);
                var modResp =
                    await
                        _analyticsEnginePort.GetAnalyticsModulesAsync(modReq)
                            .ConfigureAwait(false);

                _analyticModules = modResp.AnalyticsModule;
            }

            /// <summary>
            /// Sends all given rule configs in one request and completes when the reply arrives;
            /// the stored rules are not refreshed.
            /// </summary>
            public async Task ModifyRules(Config[] rule)
            {
                var modReq = new ModifyRulesRequest(_configurationToken, rule);
                await
                    _onvifRuleEngineType.ModifyRulesAsync(modReq)
                        .ConfigureAwait(false);
            }

            /// <summary>
            /// Sends the module configs through the analytics engine port; call
            /// FillAnalyticsModules again to see the result.
            /// </summary>
            public async Task ModifyEngine(Config[] module)
            {
                var modReq = new ModifyAnalyticsModulesRequest(_configurationToken, module);
                await
                    _analyticsEnginePort.ModifyAnalyticsModulesAsync(modReq)
                        .ConfigureAwait(false);
            }
        }
}
