namespace WelraBex.Common
{
   [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   [global::System.Xml.Serialization.XmlRootAttribute("CoveredIndividualGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
   [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
   [global::System.SerializableAttribute()]
   [global::System.Diagnostics.DebuggerStepThroughAttribute()]
   [global::System.ComponentModel.DesignerCategoryAttribute("code")]
   public class EmployerCoveredIndividualType
   {
      private OtherCompletePersonNameType1 coveredIndividualNameField;
      private string personNameControlTxtField;
      private TINRequestTypeCodeType tINRequestTypeCdField;
      private bool tINRequestTypeCdFieldSpecified;
      private object itemField;
      private object item1Field;
      
      public OtherCompletePersonNameType1 CoveredIndividualName
      {
         get
         {
            return this.coveredIndividualNameField;
         }
         set
         {
            this.coveredIndividualNameField = value;
         }
      }
      
      public string PersonNameControlTxt
      {
         get
         {
            return this.personNameControlTxtField;
         }
         set
         {
            this.personNameControlTxtField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
      public TINRequestTypeCodeType TINRequestTypeCd
      {
         get
         {
            return this.tINRequestTypeCdField;
         }
         set
         {
            this.tINRequestTypeCdField = value;
         }
      }
      
      /// <summary>
      /// XmlSerializer writes TINRequestTypeCd only while this flag is true, and sets the flag to
      /// true when it reads that element. The flag itself never appears in the XML.
      /// </summary>
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool TINRequestTypeCdSpecified
      {
         get
         {
            return this.tINRequestTypeCdFieldSpecified;
         }
         set
         {
            this.tINRequestTypeCdFieldSpecified = value;
         }
      }
      
      /// <summary>
      /// Storing a string emits SSN in the common namespace. Storing a DateTime emits BirthDt with
      /// only its date part, so any time of day is dropped. A value of any other type makes
      /// serialization fail.
      /// </summary>
      [global::System.Xml.Serialization.XmlElementAttribute("SSN", typeof(string), Namespace="urn:us:gov:treasury:irs:common")]
      [global::System.Xml.Serialization.XmlElementAttribute("BirthDt", typeof(System.DateTime), DataType="date")]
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
      
      /// <summary>
      /// A DigitBooleanType value emits CoveredIndividualAnnualInd and a MonthIndGrpType value
      /// emits CoveredIndividualMonthlyIndGrp. Because only one object is held, the two forms
      /// cannot both be present, and null writes neither.
      /// </summary>
      [global::System.Xml.Serialization.XmlElementAttribute("CoveredIndividualAnnualInd", typeof(DigitBooleanType))]
      [global::System.Xml.Serialization.XmlElementAttribute("CoveredIndividualMonthlyIndGrp", typeof(MonthIndGrpType))]
      public object Item1
      {
         get
         {
            return this.item1Field;
         }
         set
         {
            this.item1Field = value;
         }
      }
   }
}
