namespace WelraBex.Common {
    using WelraBex.Common;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:msg:form1094-1095Btransmitterupstreammessage")]
    [System.Xml.Serialization.XmlRootAttribute("Form109495BTransmittalUpstream", Namespace="urn:us:gov:treasury:irs:msg:form1094-1095Btransmitterupstreammessage", IsNullable=false)]
    public class Form109495BTrnsmtUpstreamType {
        
        private Form1094BUpstreamDetailType[] form1094BUpstreamDetailField;
        
        [System.Xml.Serialization.XmlElementAttribute("Form1094BUpstreamDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
        public Form1094BUpstreamDetailType[] Form1094BUpstreamDetail
        {
            get
            {
                return this.form1094BUpstreamDetailField;
            }
            set
            {
                this.form1094BUpstreamDetailField = value;
            }
        }
    }
}
