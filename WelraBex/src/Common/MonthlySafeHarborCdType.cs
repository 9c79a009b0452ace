namespace WelraBex.Common
{
   [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   [global::System.Xml.Serialization.XmlRootAttribute("MonthlySafeHarborGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
   [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
   [global::System.SerializableAttribute()]
   [global::System.Diagnostics.DebuggerStepThroughAttribute()]
   [global::System.ComponentModel.DesignerCategoryAttribute("code")]
   public class MonthlySafeHarborCdType
   {
      /// <summary>
      /// Code and flag fields alternate month by month. Every flag starts false, so nothing is
      /// serialized until a caller turns flags on.
      /// </summary>
      private SafeHarborCdType janSafeHarborCdField;
      private bool janSafeHarborCdFieldSpecified;
      private SafeHarborCdType febSafeHarborCdField;
      private bool febSafeHarborCdFieldSpecified;
      private SafeHarborCdType marSafeHarborCdField;
      private bool marSafeHarborCdFieldSpecified;
      private SafeHarborCdType aprSafeHarborCdField;
      private bool aprSafeHarborCdFieldSpecified;
      private SafeHarborCdType maySafeHarborCdField;
      private bool maySafeHarborCdFieldSpecified;
      private SafeHarborCdType junSafeHarborCdField;
      private bool junSafeHarborCdFieldSpecified;
      private SafeHarborCdType julSafeHarborCdField;
      private bool julSafeHarborCdFieldSpecified;
      private SafeHarborCdType augSafeHarborCdField;
      private bool augSafeHarborCdFieldSpecified;
      private SafeHarborCdType sepSafeHarborCdField;
      private bool sepSafeHarborCdFieldSpecified;
      private SafeHarborCdType octSafeHarborCdField;
      private bool octSafeHarborCdFieldSpecified;
      private SafeHarborCdType novSafeHarborCdField;
      private bool novSafeHarborCdFieldSpecified;
      private SafeHarborCdType decSafeHarborCdField;
      private bool decSafeHarborCdFieldSpecified;
      
      /// <summary>
      /// Writing JanSafeHarborCd by itself leaves January out of the XML; the paired flag must be
      /// set as well.
      /// </summary>
      public SafeHarborCdType JanSafeHarborCd
      {
         get
         {
            return this.janSafeHarborCdField;
         }
         set
         {
            this.janSafeHarborCdField = value;
         }
      }
      
      /// <summary>
      /// Marked XmlIgnore, so it never appears as an element. The serializer treats it only as the
      /// on/off switch for JanSafeHarborCd.
      /// </summary>
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool JanSafeHarborCdSpecified
      {
         get
         {
            return this.janSafeHarborCdFieldSpecified;
         }
         set
         {
            this.janSafeHarborCdFieldSpecified = value;
         }
      }
      
      public SafeHarborCdType FebSafeHarborCd
      {
         get
         {
            return this.febSafeHarborCdField;
         }
         set
         {
            this.febSafeHarborCdField = value;
         }
      }
      
      /// <summary>
      /// Worked case: with FebSafeHarborCdSpecified true and FebSafeHarborCd never assigned,
      /// February is still written, carrying the code type's default value rather than being left
      /// out.
      /// </summary>
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool FebSafeHarborCdSpecified
      {
         get
         {
            return this.febSafeHarborCdFieldSpecified;
         }
         set
         {
            this.febSafeHarborCdFieldSpecified = value;
         }
      }
      
      public SafeHarborCdType MarSafeHarborCd
      {
         get
         {
            return this.marSafeHarborCdField;
         }
         set
         {
            this.marSafeHarborCdField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool MarSafeHarborCdSpecified
      {
         get
         {
            return this.marSafeHarborCdFieldSpecified;
         }
         set
         {
            this.marSafeHarborCdFieldSpecified = value;
         }
      }
      
      public SafeHarborCdType AprSafeHarborCd
      {
         get
         {
            return this.aprSafeHarborCdField;
         }
         set
         {
            this.aprSafeHarborCdField = value;
         }
      }
      
      /// <summary>
      /// On reading, an April element in the input sets both AprSafeHarborCd and this flag. If
      /// April is absent, the flag stays false and the code stays at its default.
      /// </summary>
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool AprSafeHarborCdSpecified
      {
         get
         {
            return this.aprSafeHarborCdFieldSpecified;
         }
         set
         {
            this.aprSafeHarborCdFieldSpecified = value;
         }
      }
      
      public SafeHarborCdType MaySafeHarborCd
      {
         get
         {
            return this.maySafeHarborCdField;
         }
         set
         {
            this.maySafeHarborCdField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool MaySafeHarborCdSpecified
      {
         get
         {
            return this.maySafeHarborCdFieldSpecified;
         }
         set
         {
            this.maySafeHarborCdFieldSpecified = value;
         }
      }
      
      /// <summary>
      /// Any mix of months can be flagged. For instance, flags on only June and December produce
      /// just those two elements, with June before December.
      /// </summary>
      public SafeHarborCdType JunSafeHarborCd
      {
         get
         {
            return this.junSafeHarborCdField;
         }
         set
         {
            this.junSafeHarborCdField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool JunSafeHarborCdSpecified
      {
         get
         {
            return this.junSafeHarborCdFieldSpecified;
         }
         set
         {
            this.junSafeHarborCdFieldSpecified = value;
         }
      }
      
      /// <summary>
      /// Each month's pair is independent, so setting July touches no other month's code or flag.
      /// </summary>
      public SafeHarborCdType JulSafeHarborCd
      {
         get
         {
            return this.julSafeHarborCdField;
         }
         set
         {
            this.julSafeHarborCdField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool JulSafeHarborCdSpecified
      {
         get
         {
            return this.julSafeHarborCdFieldSpecified;
         }
         set
         {
            this.julSafeHarborCdFieldSpecified = value;
         }
      }
      
      public SafeHarborCdType AugSafeHarborCd
      {
         get
         {
            return this.augSafeHarborCdField;
         }
         set
         {
            this.augSafeHarborCdField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool AugSafeHarborCdSpecified
      {
         get
         {
            return this.augSafeHarborCdFieldSpecified;
         }
         set
         {
            this.augSafeHarborCdFieldSpecified = value;
         }
      }
      
      /// <summary>
      /// To remove a month from the output, set its flag to false. Resetting the code alone does
      /// not remove the element.
      /// </summary>
      public SafeHarborCdType SepSafeHarborCd
      {
         get
         {
            return this.sepSafeHarborCdField;
         }
         set
         {
            this.sepSafeHarborCdField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool SepSafeHarborCdSpecified
      {
         get
         {
            return this.sepSafeHarborCdFieldSpecified;
         }
         set
         {
            this.sepSafeHarborCdFieldSpecified = value;
         }
      }
      
      /// <summary>
      /// When copying a month between instances, copy both the code and its flag. Otherwise the
      /// copy may be silently dropped or written with a default code.
      /// </summary>
      public SafeHarborCdType OctSafeHarborCd
      {
         get
         {
            return this.octSafeHarborCdField;
         }
         set
         {
            this.octSafeHarborCdField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool OctSafeHarborCdSpecified
      {
         get
         {
            return this.octSafeHarborCdFieldSpecified;
         }
         set
         {
            this.octSafeHarborCdFieldSpecified = value;
         }
      }
      
      public SafeHarborCdType NovSafeHarborCd
      {
         get
         {
            return this.novSafeHarborCdField;
         }
         set
         {
            this.novSafeHarborCdField = value;
         }
      }
      
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool NovSafeHarborCdSpecified
      {
         get
         {
            return this.novSafeHarborCdFieldSpecified;
         }
         set
         {
            this.novSafeHarborCdFieldSpecified = value;
         }
      }
      
      /// <summary>
      /// December is declared last and is therefore the last element written when its flag is on.
      /// </summary>
      public SafeHarborCdType DecSafeHarborCd
      {
         get
         {
            return this.decSafeHarborCdField;
         }
         set
         {
            this.decSafeHarborCdField = value;
         }
      }
      
      /// <summary>
      /// Reading code should test this flag before trusting DecSafeHarborCd. An unflagged month
      /// still holds a default code that looks like a real value.
      /// </summary>
      [global::System.Xml.Serialization.XmlIgnoreAttribute()]
      public bool DecSafeHarborCdSpecified
      {
         get
         {
            return this.decSafeHarborCdFieldSpecified;
         }
         set
         {
            this.decSafeHarborCdFieldSpecified = value;
         }
      }
   }
}
