using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Group – ACA Bulk Transmitter Service Status Request Detail Group (Type) ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("ACABulkReqTrnsmtStsReqGrpDtl", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class ACABulkReqTrnsmtStsReqGrpDtlType
  {
    private string itemField;

    private ItemChoiceType2 itemElementNameField;

    [System.Xml.Serialization.XmlElementAttribute("ReceiptId", typeof(string))]
    [System.Xml.Serialization.XmlElementAttribute("UniqueTransmissionId", typeof(string), DataType = "token")]
    [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
    public string Item
    {
      get
      {
        return this.itemField;
      }
      set
      {
        this.itemField = value;
      }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public ItemChoiceType2 ItemElementName
    {
      get
      {
        return this.itemElementNameField;
      }
      set
      {
        this.itemElementNameField = value;
      }
    }
  }
}
