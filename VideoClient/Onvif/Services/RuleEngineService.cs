/*
 * Declares the client side of the ONVIF analytics rule engine for WCF. GetRules reads the rules of
 * one video analytics configuration, and ModifyRules sends rules back to it. Both requests name
 * the configuration by ConfigurationToken. Rules travel as Config entries, the same type that
 * RuleEngineConfiguration holds inside a profile.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Onvif.Services
{
    [MessageContract(WrapperName = "GetRules", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class GetRulesRequest
    {
        /// <summary>
        /// The token of the VideoAnalyticsConfiguration, from its ConfigurationEntity token
        /// attribute, whose rules are wanted.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        public string ConfigurationToken;

        public GetRulesRequest()
        {
        }

        public GetRulesRequest(string ConfigurationToken)
        {
            this.ConfigurationToken = ConfigurationToken;
        }
    }

    [MessageContract(WrapperName = "GetRulesResponse", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class GetRulesResponse
    {
        /// <summary>
        /// Each rule is a sibling Rule element inside the response wrapper.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        [XmlElement("Rule")]
        public Config[] Rule;

        public GetRulesResponse()
        {
        }

        public GetRulesResponse(Config[] Rule)
        {
            this.Rule = Rule;
        }
    }

    [MessageContract(WrapperName = "ModifyRules", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class ModifyRulesRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        public string ConfigurationToken;

        /// <summary>
        /// Order 1 places the rules after ConfigurationToken, each as a sibling Rule element inside
        /// the ModifyRules wrapper.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 1)]
        [XmlElement("Rule")]
        public Config[] Rule;

        public ModifyRulesRequest()
        {
        }

        public ModifyRulesRequest(string ConfigurationToken, Config[] Rule)
        {
            this.ConfigurationToken = ConfigurationToken;
            this.Rule = Rule;
        }
    }

    [MessageContract(WrapperName = "ModifyRulesResponse", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class ModifyRulesResponse
    {
        public ModifyRulesResponse()
        {
        }
    }

    /// <summary>Analytics rule engine (tan): rules of a video analytics configuration.</summary>
    [ServiceContract(Namespace = OnvifNamespaces.Analytics, ConfigurationName = "Services.RuleEnginePort")]
    public interface RuleEnginePort
    {
        /// <summary>
        /// The Action URIs repeat the analytics namespace literally, so a change to one must be
        /// matched in the other.
        /// </summary>
        [OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/GetRules", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<GetRulesResponse> GetRulesAsync(GetRulesRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/ModifyRules", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<ModifyRulesResponse> ModifyRulesAsync(ModifyRulesRequest request);
    }

}
