using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Element – ACABulkRequestTransmitterResponse (Type) ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("ACABulkRequestTransmitterResponse", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class ACABulkRequestTransmitterResponseType
  {
    private TransmissionStatusCodeType transmissionStatusCdField;

    private string receiptIdField;

    private ErrorMessageDetailType errorMessageDetailField;

    private string versionField;

    public ACABulkRequestTransmitterResponseType()
    {
      this.versionField = "1.0";
    }

    public TransmissionStatusCodeType TransmissionStatusCd
    {
      get
      {
        return this.transmissionStatusCdField;
      }
      set
      {
        this.transmissionStatusCdField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string ReceiptId
    {
      get
      {
        return this.receiptIdField;
      }
      set
      {
        this.receiptIdField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public ErrorMessageDetailType ErrorMessageDetail
    {
      get
      {
        return this.errorMessageDetailField;
      }
      set
      {
        this.errorMessageDetailField = value;
      }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string version
    {
      get
      {
        return this.versionField;
      }
      set
      {
        this.versionField = value;
      }
    }
  }
}
