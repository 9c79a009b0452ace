using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Group – BusinessAddressGrpType ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("EmployeeMailingAddress", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class BusinessAddressGrpType
  {
    private object itemField;

    [System.Xml.Serialization.XmlElementAttribute("ForeignAddressGrp", typeof(ForeignAddressGrpType))]
    [System.Xml.Serialization.XmlElementAttribute("USAddressGrp", typeof(USAddressGrpType))]
    public object Item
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
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("ForeignAddressGrp", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class ForeignAddressGrpType
  {
    private string addressLine1TxtField;

    private string addressLine2TxtField;

    private string cityNmField;

    private object itemField;

    private string foreignProvinceNmField;

    private string foreignPostalCdField;

    public string AddressLine1Txt
    {
      get
      {
        return this.addressLine1TxtField;
      }
      set
      {
        this.addressLine1TxtField = value;
      }
    }

    public string AddressLine2Txt
    {
      get
      {
        return this.addressLine2TxtField;
      }
      set
      {
        this.addressLine2TxtField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string CityNm
    {
      get
      {
        return this.cityNmField;
      }
      set
      {
        this.cityNmField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute("CountryCd", typeof(CountryType))]
    [System.Xml.Serialization.XmlElementAttribute("CountryNm", typeof(string))]
    public object Item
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

    public string ForeignProvinceNm
    {
      get
      {
        return this.foreignProvinceNmField;
      }
      set
      {
        this.foreignProvinceNmField = value;
      }
    }

    public string ForeignPostalCd
    {
      get
      {
        return this.foreignPostalCdField;
      }
      set
      {
        this.foreignPostalCdField = value;
      }
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("USAddressGrp", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class USAddressGrpType
  {
    private string addressLine1TxtField;

    private string addressLine2TxtField;

    private string cityNmField;

    private StateType uSStateCdField;

    private string uSZIPCdField;

    private string uSZIPExtensionCdField;

    public string AddressLine1Txt
    {
      get
      {
        return this.addressLine1TxtField;
      }
      set
      {
        this.addressLine1TxtField = value;
      }
    }

    public string AddressLine2Txt
    {
      get
      {
        return this.addressLine2TxtField;
      }
      set
      {
        this.addressLine2TxtField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string CityNm
    {
      get
      {
        return this.cityNmField;
      }
      set
      {
        this.cityNmField = value;
      }
    }

    public StateType USStateCd
    {
      get
      {
        return this.uSStateCdField;
      }
      set
      {
        this.uSStateCdField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string USZIPCd
    {
      get
      {
        return this.uSZIPCdField;
      }
      set
      {
        this.uSZIPCdField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string USZIPExtensionCd
    {
      get
      {
        return this.uSZIPExtensionCdField;
      }
      set
      {
        this.uSZIPExtensionCdField = value;
      }
    }
  }
}
