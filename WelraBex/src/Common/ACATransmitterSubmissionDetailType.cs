#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("ACATransmitterSubmissionDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class ACATransmitterSubmissionDetailType {
        
        private TransmitterErrorDetailGrpType[] transmitterErrorDetailGrpField;
        
        [System.Xml.Serialization.XmlElementAttribute("TransmitterErrorDetailGrp")]
        public TransmitterErrorDetailGrpType[] TransmitterErrorDetailGrp {
            get {
                return this.transmitterErrorDetailGrpField;
            }
            set {
                this.transmitterErrorDetailGrpField = value;
            }
        }
    }
}

#pragma warning restore 1591
