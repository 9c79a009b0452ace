using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Group– ACA Bulk Transmitter Service Status Response Detail Group (Type) ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("ACABulkReqTrnsmtStsRespGrpDtl", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class ACABulkReqTrnsmtStsRespGrpDtlType
  {
    private byte[] bulkExchangeFileField;

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common", DataType = "base64Binary")]
    public byte[] BulkExchangeFile
    {
      get
      {
        return this.bulkExchangeFileField;
      }
      set
      {
        this.bulkExchangeFileField = value;
      }
    }
  }
}
