namespace Domination.AutoGen {
  using System.Xml.Serialization;

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
  public partial class ipcams {
    
    private cam[] itemsField;
    
    private ipcamsBrand[] itemsField1;
    
    private ipcamsTranslation[] oldModelsField;

    private string verField;


        /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("cam", IsNullable=false)]
    [XmlArray(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public cam[] types {
      get {
        return this.itemsField;
      }
      set {
        this.itemsField = value;
      }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("brand", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
    [XmlArray(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public ipcamsBrand[] models {
      get {
        return this.itemsField1;
      }
      set {
        this.itemsField1 = value;
      }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Translation", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
    [XmlArray(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public ipcamsTranslation[] OldModels {
      get {
        return this.oldModelsField;
      }
      set {
        this.oldModelsField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string ver {
      get {
        return this.verField;
      }
      set {
        this.verField = value;
      }
    }
  }
  
  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public partial class ipcamsBrand {
    
    private cam[] camField;
    
    private string названиеField;

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("cam")]
    public cam[] cam {
      get {
        return this.camField;
      }
      set {
        this.camField = value;
      }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Название {
      get {
        return this.названиеField;
      }
      set {
        this.названиеField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
  public partial class cam {
    
      private url[] urlsField;
    
    private url[] urs2Field;

    private camPTZBehavior pTZBehaviorField;
    
    private string номерField;
    
    private string названиеField;
    
    private string mediaTypeField;
    
    private string serverVersion16Field;
    
    private string urlField;
    
    private string urL2Field;
    
    private string portRTSPField;
    
    private string iPPTZField;
    
    private string serverVersion17Field;
    
    private string portHTTPField;
    
    private string serverVersion18Field;
    
    private string звукField;
    
    private string mediaTypeMJPEGField;
    
    private string urlMJPEGField;
    
    private string maxInPinsField;
    
    private string maxOutPinsField;
    
    private string uRLFixedField;

    private string portOnvifField;

    private string autonymField;

    private string rtspTransport;
    private string isAnalytic;
    private string audioSender;

        /// <summary>
        /// Адрес сервера онвифа для получения асинхронных событий
        /// </summary>
        private string onvifEventsUrl;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("url", IsNullable=false)]
        [XmlArray(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public url[] urls {
            get {
                return this.urlsField;
            }
            set {
                this.urlsField = value;
            }
        }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("url", IsNullable=false)]
    [XmlArray(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public url[] urls2 {
      get {
        return this.urs2Field;
      }
      set {
        this.urs2Field = value;
      }
    }

      [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
      public camPTZBehavior PTZBehavior {
          get {
              return this.pTZBehaviorField;
          }
          set {
              this.pTZBehaviorField = value;
          }
      }
    
    /// <remarks/>
    [XmlAttribute()]
    public string Номер {
      get {
        return this.номерField;
      }
      set {
        this.номерField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string Название {
      get {
        return this.названиеField;
      }
      set {
        this.названиеField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string MediaType {
      get {
        return this.mediaTypeField;
      }
      set {
        this.mediaTypeField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string ServerVersion16 {
      get {
        return this.serverVersion16Field;
      }
      set {
        this.serverVersion16Field = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string URL {
      get {
        return this.urlField;
      }
      set {
        this.urlField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string URL2 {
      get {
        return this.urL2Field;
      }
      set {
        this.urL2Field = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string PortRTSP {
      get {
        return this.portRTSPField;
      }
      set {
        this.portRTSPField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string IPPTZ {
      get {
        return this.iPPTZField;
      }
      set {
        this.iPPTZField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string ServerVersion17 {
      get {
        return this.serverVersion17Field;
      }
      set {
        this.serverVersion17Field = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string PortHTTP {
      get {
        return this.portHTTPField;
      }
      set {
        this.portHTTPField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string ServerVersion18 {
      get {
        return this.serverVersion18Field;
      }
      set {
        this.serverVersion18Field = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string Звук {
      get {
        return this.звукField;
      }
      set {
        this.звукField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string MediaTypeMJPEG {
      get {
        return this.mediaTypeMJPEGField;
      }
      set {
        this.mediaTypeMJPEGField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string URLMJPEG {
      get {
        return this.urlMJPEGField;
      }
      set {
        this.urlMJPEGField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string MaxInPins {
      get {
        return this.maxInPinsField;
      }
      set {
        this.maxInPinsField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string MaxOutPins {
      get {
        return this.maxOutPinsField;
      }
      set {
        this.maxOutPinsField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string URLFixed {
      get {
        return this.uRLFixedField;
      }
      set {
        this.uRLFixedField = value;
      }
    }

    /// <remarks/>
    [XmlAttribute()]
    public string PortOnVif {
      get {
        return portOnvifField;
      }
      set {
        portOnvifField = value;
      }
    }

    [XmlAttribute()]
    public string Autonym {
      get {
        return autonymField;
      }
      set {
        autonymField = value;
      }
    }

      [XmlAttribute()]
      public string RTSPTransport {
          get {
            return rtspTransport;
          }
          set {
            rtspTransport = value;
          }
      }

      [XmlAttribute()]
      public string IsAnalytic {
          get {
              return isAnalytic;
          }
          set {
              isAnalytic = value;
          }
      }

    /// <remarks/>
    [XmlAttribute()]
    public string AudioSender {
      get {
            return audioSender;
      }
      set {
         
            audioSender = value;
      }
    }

    [XmlAttribute()]
    public string OnvifEventsUrl {
      get {
        return onvifEventsUrl;
      }
      set {
        onvifEventsUrl = value;
      }
    }
  }
  
  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
  public partial class url {
    
    private string valueField;
    
    private string descField;
    
    private string звукField;
    
    /// <remarks/>
    [XmlAttribute()]
    public string value {
      get {
        return this.valueField;
      }
      set {
        this.valueField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string desc {
      get {
        return this.descField;
      }
      set {
        this.descField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string Звук {
      get {
        return this.звукField;
      }
      set {
        this.звукField = value;
      }
    }
  }
  
  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public partial class camPTZBehavior {
    
    private camPTZBehaviorSpeeds zoomSpeedsField;
    
    private camPTZBehaviorSpeeds panTiltSpeedsField;
    
    private camPTZBehaviorSpeeds focusSpeedsField;
    
    private camPTZBehaviorContinuesPTZ continuesPTZField;
    
    /// <remarks/>
    [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public camPTZBehaviorSpeeds ZoomSpeeds {
      get {
        return this.zoomSpeedsField;
      }
      set {
        this.zoomSpeedsField = value;
      }
    }
    
    /// <remarks/>
    [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public camPTZBehaviorSpeeds PanTiltSpeeds {
      get {
        return this.panTiltSpeedsField;
      }
      set {
        this.panTiltSpeedsField = value;
      }
    }
    
    /// <remarks/>
    [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public camPTZBehaviorSpeeds FocusSpeeds {
      get {
        return this.focusSpeedsField;
      }
      set {
        this.focusSpeedsField = value;
      }
    }
    
    /// <remarks/>
    [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public camPTZBehaviorContinuesPTZ ContinuesPTZ {
      get {
        return this.continuesPTZField;
      }
      set {
        this.continuesPTZField = value;
      }
    }
  }
  
  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public partial class camPTZBehaviorSpeeds {
    
    private string valueField;
    
    private string intervalField;
    
    /// <remarks/>
    [XmlAttribute()]
    public string value {
      get {
        return this.valueField;
      }
      set {
        this.valueField = value;
      }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string interval {
      get {
        return this.intervalField;
      }
      set {
        this.intervalField = value;
      }
    }
  }
  
  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public partial class camPTZBehaviorContinuesPTZ {
    
    private string valueField;
    
    /// <remarks/>
    [XmlAttribute()]
    public string value {
      get {
        return this.valueField;
      }
      set {
        this.valueField = value;
      }
    }
  }
}
