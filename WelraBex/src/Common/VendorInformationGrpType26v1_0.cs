using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Group – ACA Transmitter Vendor Information Group (Type) ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("VendorInformationGrp", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class VendorInformationGrpType
  {
    private string vendorCdField;

    private OtherCompletePersonNameType1 contactNameGrpField;

    private string contactPhoneNumField;

    public string VendorCd
    {
      get
      {
        return this.vendorCdField;
      }
      set
      {
        this.vendorCdField = value;
      }
    }

    public OtherCompletePersonNameType1 ContactNameGrp
    {
      get
      {
        return this.contactNameGrpField;
      }
      set
      {
        this.contactNameGrpField = value;
      }
    }

    public string ContactPhoneNum
    {
      get
      {
        return this.contactPhoneNumField;
      }
      set
      {
        this.contactPhoneNumField = value;
      }
    }
  }
}
