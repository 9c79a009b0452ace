namespace WelraBex.Common {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:msg:form1094-1095BCtransmitterreqmessage")]
    [System.Xml.Serialization.XmlRootAttribute("TransmitterManifestRequest", Namespace="urn:us:gov:treasury:irs:msg:form1094-1095BCtransmitterreqmessage", IsNullable=false)]
    public class TransmitterManifestRequestType {
        
        private ACATrnsmtManifestReqDtlType aCATransmitterManifestReqDtlField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
        public ACATrnsmtManifestReqDtlType ACATransmitterManifestReqDtl
        {
            get
            {
                return this.aCATransmitterManifestReqDtlField;
            }
            set
            {
                this.aCATransmitterManifestReqDtlField = value;
            }
        }
    }
}
