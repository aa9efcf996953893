using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Onvif.Services {
    
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class SupportedRules {
        
        private string[] ruleContentSchemaLocationField;
        
        private ConfigDescription[] ruleDescriptionField;
        
        private SupportedRulesExtension extensionField;
        
        private System.Xml.XmlAttribute[] anyAttrField;
        
        [XmlElementAttribute("RuleContentSchemaLocation", DataType="anyURI", Order=0)]
        public string[] RuleContentSchemaLocation {
            get {
                return this.ruleContentSchemaLocationField;
            }
            set {
                this.ruleContentSchemaLocationField = value;
            }
        }
        
        [XmlElementAttribute("RuleDescription", Order=1)]
        public ConfigDescription[] RuleDescription {
            get {
                return this.ruleDescriptionField;
            }
            set {
                this.ruleDescriptionField = value;
            }
        }
        
        [XmlElementAttribute(Order=2)]
        public SupportedRulesExtension Extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        [XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr {
            get {
                return this.anyAttrField;
            }
            set {
                this.anyAttrField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class ConfigDescription {
        
        private ItemListDescription parametersField;
        
        private ConfigDescriptionMessages[] messagesField;
        
        private ConfigDescriptionExtension extensionField;
        
        private System.Xml.XmlQualifiedName nameField;
        
        private bool fixedField;
        
        private bool fixedFieldSpecified;
        
        private string maxInstancesField;
        
        private System.Xml.XmlAttribute[] anyAttrField;
        
        [XmlElementAttribute(Order=0)]
        public ItemListDescription Parameters {
            get {
                return this.parametersField;
            }
            set {
                this.parametersField = value;
            }
        }
        
        [XmlElementAttribute("Messages", Order=1)]
        public ConfigDescriptionMessages[] Messages {
            get {
                return this.messagesField;
            }
            set {
                this.messagesField = value;
            }
        }
        
        [XmlElementAttribute(Order=2)]
        public ConfigDescriptionExtension Extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public System.Xml.XmlQualifiedName Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public bool @fixed {
            get {
                return this.fixedField;
            }
            set {
                this.fixedField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool fixedSpecified {
            get {
                return this.fixedFieldSpecified;
            }
            set {
                this.fixedFieldSpecified = value;
            }
        }
        
        [XmlAttributeAttribute(DataType="integer")]
        public string maxInstances {
            get {
                return this.maxInstancesField;
            }
            set {
                this.maxInstancesField = value;
            }
        }
        
        [XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr {
            get {
                return this.anyAttrField;
            }
            set {
                this.anyAttrField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class ItemListDescription {
        
        private ItemListDescriptionSimpleItemDescription[] simpleItemDescriptionField;
        
        private ItemListDescriptionElementItemDescription[] elementItemDescriptionField;
        
        private ItemListDescriptionExtension extensionField;
        
        private System.Xml.XmlAttribute[] anyAttrField;
        
        [XmlElementAttribute("SimpleItemDescription", Order=0)]
        public ItemListDescriptionSimpleItemDescription[] SimpleItemDescription {
            get {
                return this.simpleItemDescriptionField;
            }
            set {
                this.simpleItemDescriptionField = value;
            }
        }
        
        [XmlElementAttribute("ElementItemDescription", Order=1)]
        public ItemListDescriptionElementItemDescription[] ElementItemDescription {
            get {
                return this.elementItemDescriptionField;
            }
            set {
                this.elementItemDescriptionField = value;
            }
        }
        
        [XmlElementAttribute(Order=2)]
        public ItemListDescriptionExtension Extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        [XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr {
            get {
                return this.anyAttrField;
            }
            set {
                this.anyAttrField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/schema")]
    public class ItemListDescriptionSimpleItemDescription {
        
        private string nameField;
        
        private System.Xml.XmlQualifiedName typeField;
        
        [XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public System.Xml.XmlQualifiedName Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/schema")]
    public class ItemListDescriptionElementItemDescription {
        
        private string nameField;
        
        private System.Xml.XmlQualifiedName typeField;
        
        [XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public System.Xml.XmlQualifiedName Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/schema")]
    public class ConfigDescriptionMessages : MessageDescription {
        
        private string parentTopicField;
        
        [XmlElementAttribute(Order=0)]
        public string ParentTopic {
            get {
                return this.parentTopicField;
            }
            set {
                this.parentTopicField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public class MessageDescription {
        
        private ItemListDescription sourceField;
        
        private ItemListDescription keyField;
        
        private ItemListDescription dataField;
        
        private MessageDescriptionExtension extensionField;
        
        private bool isPropertyField;
        
        private bool isPropertyFieldSpecified;
        
        private System.Xml.XmlAttribute[] anyAttrField;
        
        [XmlElementAttribute(Order=0)]
        public ItemListDescription Source {
            get {
                return this.sourceField;
            }
            set {
                this.sourceField = value;
            }
        }
        
        [XmlElementAttribute(Order=1)]
        public ItemListDescription Key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        [XmlElementAttribute(Order=2)]
        public ItemListDescription Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        [XmlElementAttribute(Order=3)]
        public MessageDescriptionExtension Extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public bool IsProperty {
            get {
                return this.isPropertyField;
            }
            set {
                this.isPropertyField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool IsPropertySpecified {
            get {
                return this.isPropertyFieldSpecified;
            }
            set {
                this.isPropertyFieldSpecified = value;
            }
        }
        
        [XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr {
            get {
                return this.anyAttrField;
            }
            set {
                this.anyAttrField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSupportedRules", WrapperNamespace="http://www.onvif.org/ver20/analytics/wsdl", IsWrapped=true)]
    public class GetSupportedRulesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/analytics/wsdl", Order=0)]
        public string ConfigurationToken;
        
        public GetSupportedRulesRequest() {
        }
        
        public GetSupportedRulesRequest(string ConfigurationToken) {
            this.ConfigurationToken = ConfigurationToken;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSupportedRulesResponse", WrapperNamespace="http://www.onvif.org/ver20/analytics/wsdl", IsWrapped=true)]
    public class GetSupportedRulesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/analytics/wsdl", Order=0)]
        public SupportedRules SupportedRules;
        
        public GetSupportedRulesResponse() {
        }
        
        public GetSupportedRulesResponse(SupportedRules SupportedRules) {
            this.SupportedRules = SupportedRules;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateRules", WrapperNamespace="http://www.onvif.org/ver20/analytics/wsdl", IsWrapped=true)]
    public class CreateRulesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/analytics/wsdl", Order=0)]
        public string ConfigurationToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/analytics/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("Rule")]
        public Config[] Rule;
        
        public CreateRulesRequest() {
        }
        
        public CreateRulesRequest(string ConfigurationToken, Config[] Rule) {
            this.ConfigurationToken = ConfigurationToken;
            this.Rule = Rule;
        }
    }
}
