using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Group – ACA Transmitter Business Header Response (Type) ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("ACATransmitterBusinessHeaderResponse", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class ACABulkBusinessHeaderResponseType
  {
    private string aIRBusinessCorrelationIdField;

    private System.DateTime timestampField;

    [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
    public string AIRBusinessCorrelationId
    {
      get
      {
        return this.aIRBusinessCorrelationIdField;
      }
      set
      {
        this.aIRBusinessCorrelationIdField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public System.DateTime Timestamp
    {
      get
      {
        return this.timestampField;
      }
      set
      {
        this.timestampField = value;
      }
    }
  }
}
