namespace WelraBex.Common
{
   [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   [global::System.Xml.Serialization.XmlRootAttribute("CoveredIndividualMonthlyIndGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
   [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
   [global::System.SerializableAttribute()]
   [global::System.Diagnostics.DebuggerStepThroughAttribute()]
   [global::System.ComponentModel.DesignerCategoryAttribute("code")]
   public class MonthIndGrpType
   {
      /// <summary>
      /// Each month uses two fields: the indicator itself and a bool that starts false. A freshly
      /// created instance therefore serializes with no month elements at all.
      /// </summary>
      private DigitBooleanType januaryIndField;
      private bool januaryIndFieldSpecified;
      private DigitBooleanType februaryIndField;
      private bool februaryIndFieldSpecified;
      private DigitBooleanType marchIndField;
      private bool marchIndFieldSpecified;
      private DigitBooleanType aprilIndField;
      private bool aprilIndFieldSpecified;
      private DigitBooleanType mayIndField;
      private bool mayIndFieldSpecified;
      private DigitBooleanType juneIndField;
      private bool juneIndFieldSpecified;
      private DigitBooleanType julyIndField;
      private bool julyIndFieldSpecified;
      private DigitBooleanType augustIndField;
      private bool augustIndFieldSpecified;
      private DigitBooleanType septemberIndField;
      private bool septemberIndFieldSpecified;
      private DigitBooleanType octoberIndField;
      private bool octoberIndFieldSpecified;
      private DigitBooleanType novemberIndField;
      private bool novemberIndFieldSpecified;
      private DigitBooleanType decemberIndField;
      private bool decemberIndFieldSpecified;
      
      /// <summary>
      /// Assigning JanuaryInd alone changes nothing in the XML. JanuaryIndSpecified must also be
      /// true for the element to appear.
      /// </summary>
      public DigitBooleanType JanuaryInd
      {
         get
         {
            return this.januaryIndField;
         }
         set
         {
            this.januaryIndField = value;
         }
      }
      
      /// <summary>
      /// XmlSerializer recognises the Specified suffix. When writing, it skips JanuaryInd while
      /// this flag is false; when reading, it sets the flag to true if a JanuaryInd element was
      /// present. XmlIgnore keeps the flag itself out of the XML.
      /// </summary>
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool JanuaryIndSpecified
      {
         get
         {
            return this.januaryIndFieldSpecified;
         }
         set
         {
            this.januaryIndFieldSpecified = value;
         }
      }
      
      public DigitBooleanType FebruaryInd
      {
         get
         {
            return this.februaryIndField;
         }
         set
         {
            this.februaryIndField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool FebruaryIndSpecified
      {
         get
         {
            return this.februaryIndFieldSpecified;
         }
         set
         {
            this.februaryIndFieldSpecified = value;
         }
      }
      
      public DigitBooleanType MarchInd
      {
         get
         {
            return this.marchIndField;
         }
         set
         {
            this.marchIndField = value;
         }
      }
      
      /// <summary>
      /// Setting this flag to true without ever assigning MarchInd does not omit March. Instead it
      /// writes the indicator's default value for that month.
      /// </summary>
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool MarchIndSpecified
      {
         get
         {
            return this.marchIndFieldSpecified;
         }
         set
         {
            this.marchIndFieldSpecified = value;
         }
      }
      
      public DigitBooleanType AprilInd
      {
         get
         {
            return this.aprilIndField;
         }
         set
         {
            this.aprilIndField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool AprilIndSpecified
      {
         get
         {
            return this.aprilIndFieldSpecified;
         }
         set
         {
            this.aprilIndFieldSpecified = value;
         }
      }
      
      /// <summary>
      /// Each month's value and flag are independent fields, and changing MayInd never touches
      /// MayIndSpecified. To clear a month, set its flag to false; resetting the value is not
      /// enough.
      /// </summary>
      public DigitBooleanType MayInd
      {
         get
         {
            return this.mayIndField;
         }
         set
         {
            this.mayIndField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool MayIndSpecified
      {
         get
         {
            return this.mayIndFieldSpecified;
         }
         set
         {
            this.mayIndFieldSpecified = value;
         }
      }
      
      public DigitBooleanType JuneInd
      {
         get
         {
            return this.juneIndField;
         }
         set
         {
            this.juneIndField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool JuneIndSpecified
      {
         get
         {
            return this.juneIndFieldSpecified;
         }
         set
         {
            this.juneIndFieldSpecified = value;
         }
      }
      
      /// <summary>
      /// After reading a document that lists only some months, the unlisted months keep their
      /// default indicator and a false flag. Check the flag before trusting JulyInd.
      /// </summary>
      public DigitBooleanType JulyInd
      {
         get
         {
            return this.julyIndField;
         }
         set
         {
            this.julyIndField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool JulyIndSpecified
      {
         get
         {
            return this.julyIndFieldSpecified;
         }
         set
         {
            this.julyIndFieldSpecified = value;
         }
      }
      
      public DigitBooleanType AugustInd
      {
         get
         {
            return this.augustIndField;
         }
         set
         {
            this.augustIndField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool AugustIndSpecified
      {
         get
         {
            return this.augustIndFieldSpecified;
         }
         set
         {
            this.augustIndFieldSpecified = value;
         }
      }
      
      /// <summary>
      /// Months don't depend on each other. Any subset, contiguous or not, may be flagged, and the
      /// output lists just those months in calendar order.
      /// </summary>
      public DigitBooleanType SeptemberInd
      {
         get
         {
            return this.septemberIndField;
         }
         set
         {
            this.septemberIndField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool SeptemberIndSpecified
      {
         get
         {
            return this.septemberIndFieldSpecified;
         }
         set
         {
            this.septemberIndFieldSpecified = value;
         }
      }
      
      public DigitBooleanType OctoberInd
      {
         get
         {
            return this.octoberIndField;
         }
         set
         {
            this.octoberIndField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool OctoberIndSpecified
      {
         get
         {
            return this.octoberIndFieldSpecified;
         }
         set
         {
            this.octoberIndFieldSpecified = value;
         }
      }
      
      public DigitBooleanType NovemberInd
      {
         get
         {
            return this.novemberIndField;
         }
         set
         {
            this.novemberIndField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool NovemberIndSpecified
      {
         get
         {
            return this.novemberIndFieldSpecified;
         }
         set
         {
            this.novemberIndFieldSpecified = value;
         }
      }
      
      public DigitBooleanType DecemberInd
      {
         get
         {
            return this.decemberIndField;
         }
         set
         {
            this.decemberIndField = value;
         }
      }
      
      /// <summary>
      /// This is the last flag in the class, so December is the final element written. Clearing
      /// this flag drops December even when DecemberInd holds a value.
      /// </summary>
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool DecemberIndSpecified
      {
         get
         {
            return this.decemberIndFieldSpecified;
         }
         set
         {
            this.decemberIndFieldSpecified = value;
         }
      }
   }
}
