/*
 * Message contracts for the analytics service operations. OnvifServiceProxy.SerializeBody writes
 * each Request class as its WrapperName element in the analytics namespace, and each Response
 * class names the reply element the answer is read into. The pairs cover reading service
 * capabilities, listing supported module types and their options, and creating, deleting, reading
 * and modifying the analytics modules of a configuration. Every class keeps a public parameterless
 * constructor, which XmlSerializer needs and which the proxy uses to build an empty request when
 * none is passed.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Onvif.Services
{
    /// <summary>
    /// This request has no body members, so its body is just the empty wrapper element; the proxy
    /// can also build it by itself from a null request.
    /// </summary>
    [MessageContract(WrapperName = "GetServiceCapabilities", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class GetServiceCapabilitiesRequest6
    {
        public GetServiceCapabilitiesRequest6()
        {
        }
    }

    /// <summary>
    /// Capabilities is filled from the reply's Capabilities element in the analytics namespace and
    /// stays null when the reply lacks that element.
    /// </summary>
    [MessageContract(WrapperName = "GetServiceCapabilitiesResponse", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class GetServiceCapabilitiesResponse6
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        public Capabilities6 Capabilities;

        public GetServiceCapabilitiesResponse6()
        {
        }

        public GetServiceCapabilitiesResponse6(Capabilities6 Capabilities)
        {
            this.Capabilities = Capabilities;
        }
    }

    /// <summary>
    /// ConfigurationToken names the analytics configuration that is asked about. A null token is
    /// left out of the XML, because XmlSerializer skips null reference fields that are not marked
    /// nullable.
    /// </summary>
    [MessageContract(WrapperName = "GetSupportedAnalyticsModules", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class GetSupportedAnalyticsModulesRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        public string ConfigurationToken;

        public GetSupportedAnalyticsModulesRequest()
        {
        }

        public GetSupportedAnalyticsModulesRequest(string ConfigurationToken)
        {
            this.ConfigurationToken = ConfigurationToken;
        }
    }

    [MessageContract(WrapperName = "GetSupportedAnalyticsModulesResponse", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class GetSupportedAnalyticsModulesResponse
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        public SupportedAnalyticsModules SupportedAnalyticsModules;

        public GetSupportedAnalyticsModulesResponse()
        {
        }

        public GetSupportedAnalyticsModulesResponse(SupportedAnalyticsModules SupportedAnalyticsModules)
        {
            this.SupportedAnalyticsModules = SupportedAnalyticsModules;
        }
    }

    [MessageContract(WrapperName = "GetAnalyticsModuleOptions", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class GetAnalyticsModuleOptionsRequest
    {
        /// <summary>
        /// XmlSerializer writes the qualified name as prefix:name text and declares a prefix for
        /// its Namespace, so the module type stays resolvable on the camera side.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        public System.Xml.XmlQualifiedName Type;

        /// <summary>
        /// Declared after Type, in line with the Order values.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 1)]
        public string ConfigurationToken;

        public GetAnalyticsModuleOptionsRequest()
        {
        }

        public GetAnalyticsModuleOptionsRequest(System.Xml.XmlQualifiedName Type, string ConfigurationToken)
        {
            this.Type = Type;
            this.ConfigurationToken = ConfigurationToken;
        }
    }

    [MessageContract(WrapperName = "GetAnalyticsModuleOptionsResponse", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class GetAnalyticsModuleOptionsResponse
    {
        /// <summary>
        /// XmlElement makes each option a repeated Options element directly inside the wrapper,
        /// with no container element; two options arrive as two sibling Options elements and are
        /// gathered into this array.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        [XmlElement("Options")]
        public AnalyticsModuleConfigOptions[] Options;

        public GetAnalyticsModuleOptionsResponse()
        {
        }

        public GetAnalyticsModuleOptionsResponse(AnalyticsModuleConfigOptions[] Options)
        {
            this.Options = Options;
        }
    }

    [MessageContract(WrapperName = "CreateAnalyticsModules", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class CreateAnalyticsModulesRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        public string ConfigurationToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 1)]
        [XmlElement("AnalyticsModule")]
        public Config[] AnalyticsModule;

        public CreateAnalyticsModulesRequest()
        {
        }

        public CreateAnalyticsModulesRequest(string ConfigurationToken, Config[] AnalyticsModule)
        {
            this.ConfigurationToken = ConfigurationToken;
            this.AnalyticsModule = AnalyticsModule;
        }
    }

    /// <summary>
    /// Carries no data, so the caller learns only that the call returned.
    /// </summary>
    [MessageContract(WrapperName = "CreateAnalyticsModulesResponse", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class CreateAnalyticsModulesResponse
    {
        public CreateAnalyticsModulesResponse()
        {
        }
    }

    [MessageContract(WrapperName = "DeleteAnalyticsModules", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class DeleteAnalyticsModulesRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        public string ConfigurationToken;

        /// <summary>
        /// Each name becomes its own AnalyticsModuleName element, and a null array writes no names.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 1)]
        [XmlElement("AnalyticsModuleName")]
        public string[] AnalyticsModuleName;

        public DeleteAnalyticsModulesRequest()
        {
        }

        public DeleteAnalyticsModulesRequest(string ConfigurationToken, string[] AnalyticsModuleName)
        {
            this.ConfigurationToken = ConfigurationToken;
            this.AnalyticsModuleName = AnalyticsModuleName;
        }
    }

    [MessageContract(WrapperName = "DeleteAnalyticsModulesResponse", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class DeleteAnalyticsModulesResponse
    {
        public DeleteAnalyticsModulesResponse()
        {
        }
    }

    [MessageContract(WrapperName = "GetAnalyticsModules", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class GetAnalyticsModulesRequest
    {
        /// <summary>
        /// Names the analytics configuration whose modules are asked for.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        public string ConfigurationToken;

        public GetAnalyticsModulesRequest()
        {
        }

        public GetAnalyticsModulesRequest(string ConfigurationToken)
        {
            this.ConfigurationToken = ConfigurationToken;
        }
    }

    [MessageContract(WrapperName = "GetAnalyticsModulesResponse", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class GetAnalyticsModulesResponse
    {
        /// <summary>
        /// Uses the same repeated-element layout as the create and modify requests, so Config
        /// objects read here fit those requests directly.
        /// </summary>
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        [XmlElement("AnalyticsModule")]
        public Config[] AnalyticsModule;

        public GetAnalyticsModulesResponse()
        {
        }

        public GetAnalyticsModulesResponse(Config[] AnalyticsModule)
        {
            this.AnalyticsModule = AnalyticsModule;
        }
    }

    [MessageContract(WrapperName = "ModifyAnalyticsModules", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class ModifyAnalyticsModulesRequest
    {
        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 0)]
        public string ConfigurationToken;

        [MessageBodyMember(Namespace = OnvifNamespaces.Analytics, Order = 1)]
        [XmlElement("AnalyticsModule")]
        public Config[] AnalyticsModule;

        public ModifyAnalyticsModulesRequest()
        {
        }

        public ModifyAnalyticsModulesRequest(string ConfigurationToken, Config[] AnalyticsModule)
        {
            this.ConfigurationToken = ConfigurationToken;
            this.AnalyticsModule = AnalyticsModule;
        }
    }

    /// <summary>
    /// Like the create and delete replies, carries no data.
    /// </summary>
    [MessageContract(WrapperName = "ModifyAnalyticsModulesResponse", WrapperNamespace = OnvifNamespaces.Analytics, IsWrapped = true)]
    public class ModifyAnalyticsModulesResponse
    {
        public ModifyAnalyticsModulesResponse()
        {
        }
    }

}
