namespace WelraBex.Common {
    using WelraBex.Common;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:msg:form1094-1095Ctransmitterupstreammessage")]
    [System.Xml.Serialization.XmlRootAttribute("Form109495CTransmittalUpstream", Namespace="urn:us:gov:treasury:irs:msg:form1094-1095Ctransmitterupstreammessage", IsNullable=false)]
    public class Form109495CTransmittalUpstreamType {
        private Form1094CUpstreamDetailType[] form1094CUpstreamDetailField;
        
        [System.Xml.Serialization.XmlElementAttribute("Form1094CUpstreamDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
        public Form1094CUpstreamDetailType[] Form1094CUpstreamDetail
        {
            get
            {
                return this.form1094CUpstreamDetailField;
            }
            set
            {
                this.form1094CUpstreamDetailField = value;
            }
        }
    }
}
