using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Type – BusinessNameType ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("BusinessName", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class BusinessNameType
  {
    private string businessNameLine1TxtField;

    private string businessNameLine2TxtField;

    public string BusinessNameLine1Txt
    {
      get
      {
        return this.businessNameLine1TxtField;
      }
      set
      {
        this.businessNameLine1TxtField = value;
      }
    }

    public string BusinessNameLine2Txt
    {
      get
      {
        return this.businessNameLine2TxtField;
      }
      set
      {
        this.businessNameLine2TxtField = value;
      }
    }
  }
}
