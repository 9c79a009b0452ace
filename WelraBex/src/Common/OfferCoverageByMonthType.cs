namespace WelraBex.Common
{
   [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   [global::System.Xml.Serialization.XmlRootAttribute("MonthlyOfferCoverageGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
   [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
   [global::System.SerializableAttribute()]
   [global::System.Diagnostics.DebuggerStepThroughAttribute()]
   [global::System.ComponentModel.DesignerCategoryAttribute("code")]
   public class OfferCoverageByMonthType
   {
      /// <summary>
      /// Twelve code fields alternate with twelve flags that default to false, so a new instance
      /// writes an empty group.
      /// </summary>
      private OfferCoverageType janOfferCdField;
      private bool janOfferCdFieldSpecified;
      private OfferCoverageType febOfferCdField;
      private bool febOfferCdFieldSpecified;
      private OfferCoverageType marOfferCdField;
      private bool marOfferCdFieldSpecified;
      private OfferCoverageType aprOfferCdField;
      private bool aprOfferCdFieldSpecified;
      private OfferCoverageType mayOfferCdField;
      private bool mayOfferCdFieldSpecified;
      private OfferCoverageType junOfferCdField;
      private bool junOfferCdFieldSpecified;
      private OfferCoverageType julOfferCdField;
      private bool julOfferCdFieldSpecified;
      private OfferCoverageType augOfferCdField;
      private bool augOfferCdFieldSpecified;
      private OfferCoverageType sepOfferCdField;
      private bool sepOfferCdFieldSpecified;
      private OfferCoverageType octOfferCdField;
      private bool octOfferCdFieldSpecified;
      private OfferCoverageType novOfferCdField;
      private bool novOfferCdFieldSpecified;
      private OfferCoverageType decOfferCdField;
      private bool decOfferCdFieldSpecified;
      
      /// <summary>
      /// Assigning JanOfferCd without setting JanOfferCdSpecified to true keeps January out of the
      /// XML.
      /// </summary>
      public OfferCoverageType JanOfferCd
      {
         get
         {
            return this.janOfferCdField;
         }
         set
         {
            this.janOfferCdField = value;
         }
      }
      /// <summary>
      /// XmlIgnore hides this flag from the XML. The serializer uses its Specified suffix to decide
      /// whether JanOfferCd is emitted.
      /// </summary>
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool JanOfferCdSpecified
      {
         get
         {
            return this.janOfferCdFieldSpecified;
         }
         set
         {
            this.janOfferCdFieldSpecified = value;
         }
      }
      public OfferCoverageType FebOfferCd
      {
         get
         {
            return this.febOfferCdField;
         }
         set
         {
            this.febOfferCdField = value;
         }
      }
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool FebOfferCdSpecified
      {
         get
         {
            return this.febOfferCdFieldSpecified;
         }
         set
         {
            this.febOfferCdFieldSpecified = value;
         }
      }
      /// <summary>
      /// Worked case: setting MarOfferCdSpecified to true while leaving MarOfferCd untouched does
      /// not omit March. It writes March with the code type's default value.
      /// </summary>
      public OfferCoverageType MarOfferCd
      {
         get
         {
            return this.marOfferCdField;
         }
         set
         {
            this.marOfferCdField = value;
         }
      }
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool MarOfferCdSpecified
      {
         get
         {
            return this.marOfferCdFieldSpecified;
         }
         set
         {
            this.marOfferCdFieldSpecified = value;
         }
      }
      public OfferCoverageType AprOfferCd
      {
         get
         {
            return this.aprOfferCdField;
         }
         set
         {
            this.aprOfferCdField = value;
         }
      }
      /// <summary>
      /// After deserialization, this flag says whether April was in the input. If it is false,
      /// AprOfferCd holds only a default and should not be read as a real code.
      /// </summary>
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool AprOfferCdSpecified
      {
         get
         {
            return this.aprOfferCdFieldSpecified;
         }
         set
         {
            this.aprOfferCdFieldSpecified = value;
         }
      }
      public OfferCoverageType MayOfferCd
      {
         get
         {
            return this.mayOfferCdField;
         }
         set
         {
            this.mayOfferCdField = value;
         }
      }
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool MayOfferCdSpecified
      {
         get
         {
            return this.mayOfferCdFieldSpecified;
         }
         set
         {
            this.mayOfferCdFieldSpecified = value;
         }
      }
      /// <summary>
      /// Example: flags set on January and June only yield two elements, JanOfferCd then
      /// JunOfferCd, with no placeholders for the months in between.
      /// </summary>
      public OfferCoverageType JunOfferCd
      {
         get
         {
            return this.junOfferCdField;
         }
         set
         {
            this.junOfferCdField = value;
         }
      }
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool JunOfferCdSpecified
      {
         get
         {
            return this.junOfferCdFieldSpecified;
         }
         set
         {
            this.junOfferCdFieldSpecified = value;
         }
      }
      /// <summary>
      /// July's code and flag are independent of every other month, so months can be flagged in any
      /// combination.
      /// </summary>
      public OfferCoverageType JulOfferCd
      {
         get
         {
            return this.julOfferCdField;
         }
         set
         {
            this.julOfferCdField = value;
         }
      }
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool JulOfferCdSpecified
      {
         get
         {
            return this.julOfferCdFieldSpecified;
         }
         set
         {
            this.julOfferCdFieldSpecified = value;
         }
      }
      /// <summary>
      /// To drop August from the output, set AugOfferCdSpecified to false. Changing AugOfferCd
      /// alone leaves the element in place.
      /// </summary>
      public OfferCoverageType AugOfferCd
      {
         get
         {
            return this.augOfferCdField;
         }
         set
         {
            this.augOfferCdField = value;
         }
      }
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool AugOfferCdSpecified
      {
         get
         {
            return this.augOfferCdFieldSpecified;
         }
         set
         {
            this.augOfferCdFieldSpecified = value;
         }
      }
      public OfferCoverageType SepOfferCd
      {
         get
         {
            return this.sepOfferCdField;
         }
         set
         {
            this.sepOfferCdField = value;
         }
      }
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool SepOfferCdSpecified
      {
         get
         {
            return this.sepOfferCdFieldSpecified;
         }
         set
         {
            this.sepOfferCdFieldSpecified = value;
         }
      }
      /// <summary>
      /// When moving codes between instances, copy each flag along with its code. Otherwise a month
      /// may vanish or be written with a default code.
      /// </summary>
      public OfferCoverageType OctOfferCd
      {
         get
         {
            return this.octOfferCdField;
         }
         set
         {
            this.octOfferCdField = value;
         }
      }
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool OctOfferCdSpecified
      {
         get
         {
            return this.octOfferCdFieldSpecified;
         }
         set
         {
            this.octOfferCdFieldSpecified = value;
         }
      }
      public OfferCoverageType NovOfferCd
      {
         get
         {
            return this.novOfferCdField;
         }
         set
         {
            this.novOfferCdField = value;
         }
      }
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool NovOfferCdSpecified
      {
         get
         {
            return this.novOfferCdFieldSpecified;
         }
         set
         {
            this.novOfferCdFieldSpecified = value;
         }
      }
      /// <summary>
      /// December is declared last, so when flagged it is the final element in the group.
      /// </summary>
      public OfferCoverageType DecOfferCd
      {
         get
         {
            return this.decOfferCdField;
         }
         set
         {
            this.decOfferCdField = value;
         }
      }
      /// <summary>
      /// This is the last of the twelve flags. With every flag false, the group is written with no
      /// child elements at all.
      /// </summary>
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool DecOfferCdSpecified
      {
         get
         {
            return this.decOfferCdFieldSpecified;
         }
         set
         {
            this.decOfferCdFieldSpecified = value;
         }
      }
   }
}
