using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data.Extensions;
using System.ComponentModel.DataAnnotations;
using WahooORM;

namespace Galteza.Data.Tables
{
    /// <summary>
    /// Represents a W-2 for a single employee, collected during an annual tax return project.
    /// </summary>
    public partial class PRW2 : WahooRecord
    {
        /// <summary>The employee's full name with middle initial spaced out, e.g. "John A Doe".</summary>
        [Display(AutoGenerateField = false)]
        public string FullNameWithInitial => $"{FirstName} {MI} {LastName}";

        /// <summary>The employee's address formatted for on-screen display.</summary>
        [Display(AutoGenerateField = false)]
        public string EmployeeAddressForDisplay => StringExtensions.BuildAddressForDisplay(Addr1, Addr2, City, State, Zip);

        /// <summary>The employer's name and address formatted for on-screen display.</summary>
        [Display(AutoGenerateField = false)]
        public string EmployerAddressForDisplay
        {
            get
            {
                // The employer name always comes first, followed by Environment.NewLine and then
                // the formatted address. If EmployeerName is empty, the text therefore begins with
                // a bare line break. The value is rebuilt on every read and never stored.
                return $"{EmployeerName}{Environment.NewLine}{StringExtensions.BuildAddressForDisplay(
                    EmployeerAddr1, EmployeerAddr2, EmployeerCity, EmployeerState, EmployeerZip)}";
            }
        }

        #region Properties mapped to the PRW2 table columns

        #region Source-generated properties

        /// <summary>Primary key.</summary>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        [PrimaryKey]
        [AutoGen]
        public partial int PRW2ID { get; set; }

        /// <summary>The payroll year this W-2 belongs to.</summary>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial int PRYear { get; set; }

        /// <summary>The employee number.</summary>
        [ObservableProperty]
        [Display(Name = "Employee nbr")]
        public partial string EmpNbr { get; set; } = string.Empty;

        /// <summary>The record's sequence number.</summary>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial short Sequence { get; set; }

        /// <summary>The employer-assigned control number from the paper W-2.</summary>
        [ObservableProperty]
        [Display(Name = "Control nbr")]
        public partial string ControlNumber { get; set; } = string.Empty;

        /// <summary>The employer's EIN.</summary>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string EmployeerID { get; set; } = string.Empty;

        /// <summary>The employer's name.</summary>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string EmployeerName { get; set; } = string.Empty;

        /// <summary>The employer's address lines (line one, and lines two/city/state/ZIP).</summary>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string EmployeerAddr1 { get; set; }
        /// <inheritdoc cref="EmployeerAddr1"/>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string EmployeerAddr2 { get; set; }
        /// <inheritdoc cref="EmployeerAddr1"/>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string EmployeerCity { get; set; } = string.Empty;
        /// <inheritdoc cref="EmployeerAddr1"/>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string EmployeerState { get; set; } = string.Empty;
        /// <inheritdoc cref="EmployeerAddr1"/>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string EmployeerZip { get; set; } = string.Empty;

        /// <summary>The employee's Social Security number.</summary>
        [ObservableProperty]
        public partial string SSN { get; set; } = string.Empty;

        /// <summary>The employee's last name.</summary>
        [ObservableProperty]
        [Display(Name = "Last name")]
        public partial string LastName { get; set; } = string.Empty;

        /// <summary>The employee's first name.</summary>
        [ObservableProperty]
        [Display(Name = "First name")]
        public partial string FirstName { get; set; } = string.Empty;

        /// <summary>The employee's middle initial, if any.</summary>
        [ObservableProperty]
        public partial string MI { get; set; }

        /// <summary>The employee's address lines (line one, and lines two/city/state/ZIP).</summary>
        [ObservableProperty]
        [Display(Name = "Address 1")]
        public partial string Addr1 { get; set; }
        /// <inheritdoc cref="Addr1"/>
        [ObservableProperty]
        [Display(Name = "Address 2")]
        public partial string Addr2 { get; set; }
        /// <inheritdoc cref="Addr1"/>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(EmployeeAddressForDisplay))]
        public partial string City { get; set; } = string.Empty;
        /// <inheritdoc cref="Addr1"/>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(EmployeeAddressForDisplay))]
        public partial string State { get; set; } = string.Empty;
        /// <inheritdoc cref="Addr1"/>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(EmployeeAddressForDisplay))]
        public partial string Zip { get; set; } = string.Empty;

        /// <summary>Box 1: wages, tips, other compensation, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Federal wages")]
        [DataType(DataType.Currency)]
        public partial decimal WagesTipsOther { get; set; }

        /// <summary>Box 2: federal income tax withheld, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Federal tax withheld")]
        [DataType(DataType.Currency)]
        public partial decimal FIT { get; set; }

        /// <summary>Box 3: social security wages, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Social security wages")]
        [DataType(DataType.Currency)]
        public partial decimal SocSecWages { get; set; }

        /// <summary>Box 4: social security tax withheld, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Social security withheld")]
        [DataType(DataType.Currency)]
        public partial decimal SocSecWithheld { get; set; }

        /// <summary>Box 5: medicare wages and tips, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Medicare wages")]
        [DataType(DataType.Currency)]
        public partial decimal MedicareWages { get; set; }

        /// <summary>Box 6: medicare tax withheld, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Medicare withheld")]
        [DataType(DataType.Currency)]
        public partial decimal MedicareWithheld { get; set; }

        /// <summary>Box 7: social security tips, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Social security tips")]
        [DataType(DataType.Currency)]
        public partial decimal SocSecTips { get; set; }

        /// <summary>Box 8: allocated tips, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Allocated tips")]
        [DataType(DataType.Currency)]
        public partial decimal AllocatedTips { get; set; }

        /// <summary>Box 9: advance EIC payment, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Advance EIC payment")]
        [DataType(DataType.Currency)]
        public partial decimal AdvanceEICPayment { get; set; }

        /// <summary>Box 10: dependent care benefits, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Dependent care benefits")]
        [DataType(DataType.Currency)]
        public partial decimal DependentCareBene { get; set; }

        /// <summary>Box 11: nonqualified plans, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Non-classified plans")]
        [DataType(DataType.Currency)]
        public partial decimal NonClassifiedPlans { get; set; }

        /// <summary>Box 12: the letter code of an entry.</summary>
        [ObservableProperty]
        [Display(Name = "Box 12A code")]
        public partial string Box12ACode { get; set; }
        /// <summary>Box 12: the dollar amount of the associated entry of Box 12, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Box 12A amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12AAmt { get; set; }
        /// <inheritdoc cref="Box12ACode"/>
        [ObservableProperty]
        [Display(Name = "Box 12B code")]
        public partial string Box12BCode { get; set; }
        /// <inheritdoc cref="Box12AAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 12B amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12BAmt { get; set; }
        /// <inheritdoc cref="Box12ACode"/>
        [ObservableProperty]
        [Display(Name = "Box 12C code")]
        public partial string Box12CCode { get; set; }
        /// <inheritdoc cref="Box12AAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 12C amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12CAmt { get; set; }
        /// <inheritdoc cref="Box12ACode"/>
        [ObservableProperty]
        [Display(Name = "Box 12D code")]
        public partial string Box12DCode { get; set; }
        /// <inheritdoc cref="Box12AAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 12D amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12DAmt { get; set; }
        /// <inheritdoc cref="Box12ACode"/>
        [ObservableProperty]
        [Display(Name = "Box 12E code")]
        public partial string Box12ECode { get; set; }
        /// <inheritdoc cref="Box12AAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 12E amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12EAmt { get; set; }
        /// <inheritdoc cref="Box12ACode"/>
        [ObservableProperty]
        [Display(Name = "Box 12F code")]
        public partial string Box12FCode { get; set; }
        /// <inheritdoc cref="Box12AAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 12F amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12FAmt { get; set; }
        /// <inheritdoc cref="Box12ACode"/>
        [ObservableProperty]
        [Display(Name = "Box 12G code")]
        public partial string Box12GCode { get; set; }
        /// <inheritdoc cref="Box12AAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 12G amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12GAmt { get; set; }
        /// <inheritdoc cref="Box12ACode"/>
        [ObservableProperty]
        [Display(Name = "Box 12H code")]
        public partial string Box12HCode { get; set; }
        /// <inheritdoc cref="Box12AAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 12H amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12HAmt { get; set; }
        /// <inheritdoc cref="Box12ACode"/>
        [ObservableProperty]
        [Display(Name = "Box 12I code")]
        public partial string Box12ICode { get; set; }
        /// <inheritdoc cref="Box12AAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 12I amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12IAmt { get; set; }
        /// <inheritdoc cref="Box12ACode"/>
        [ObservableProperty]
        [Display(Name = "Box 12J code")]
        public partial string Box12JCode { get; set; }
        /// <inheritdoc cref="Box12AAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 12J amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12JAmt { get; set; }
        /// <inheritdoc cref="Box12ACode"/>
        [ObservableProperty]
        [Display(Name = "Box 12K code")]
        public partial string Box12KCode { get; set; }
        /// <inheritdoc cref="Box12AAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 12K amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12KAmt { get; set; }
        /// <inheritdoc cref="Box12ACode"/>
        [ObservableProperty]
        [Display(Name = "Box 12L code")]
        public partial string Box12LCode { get; set; }
        /// <inheritdoc cref="Box12AAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 12L amount")]
        [DataType(DataType.Currency)]
        public partial decimal? Box12LAmt { get; set; }

        /// <summary>Box 13: whether the employee was a statutory employee.</summary>
        [ObservableProperty]
        [Display(Name = "Statutory employee")]
        public partial bool? StatutoryEmp { get; set; }

        /// <summary>Box 13: whether the employee participates in a retirement plan.</summary>
        [ObservableProperty]
        [Display(Name = "Retirement plan")]
        public partial bool? RetirementPlan { get; set; }

        /// <summary>Box 13: whether the W-2 relates to third-party sick pay.</summary>
        [ObservableProperty]
        [Display(Name = "Third party sick pay")]
        public partial bool? ThirdParySickPay { get; set; }

        /// <summary>Box 14: the description of a miscellaneous line.</summary>
        [ObservableProperty]
        [Display(Name = "Box 14A code")]
        public partial string OtherACode { get; set; }
        /// <summary>Box 14: the dollar amount of a miscellaneous line, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Box 14A amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherAAmt { get; set; }
        /// <inheritdoc cref="OtherACode"/>
        [ObservableProperty]
        [Display(Name = "Box 14B code")]
        public partial string OtherBCode { get; set; }
        /// <inheritdoc cref="OtherAAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 14B amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherBAmt { get; set; }
        /// <inheritdoc cref="OtherACode"/>
        [ObservableProperty]
        [Display(Name = "Box 14C code")]
        public partial string OtherCCode { get; set; }
        /// <inheritdoc cref="OtherAAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 14C amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherCAmt { get; set; }
        /// <inheritdoc cref="OtherACode"/>
        [ObservableProperty]
        [Display(Name = "Box 14D code")]
        public partial string OtherDCode { get; set; }
        /// <inheritdoc cref="OtherAAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 14D amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherDAmt { get; set; }
        /// <inheritdoc cref="OtherACode"/>
        [ObservableProperty]
        [Display(Name = "Box 14E code")]
        public partial string OtherECode { get; set; }
        /// <inheritdoc cref="OtherAAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 14E amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherEAmt { get; set; }
        /// <inheritdoc cref="OtherACode"/>
        [ObservableProperty]
        [Display(Name = "Box 14F code")]
        public partial string OtherFCode { get; set; }
        /// <inheritdoc cref="OtherAAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 14F amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherFAmt { get; set; }
        /// <inheritdoc cref="OtherACode"/>
        [ObservableProperty]
        [Display(Name = "Box 14G code")]
        public partial string OtherGCode { get; set; }
        /// <inheritdoc cref="OtherAAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 14G amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherGAmt { get; set; }
        /// <inheritdoc cref="OtherACode"/>
        [ObservableProperty]
        [Display(Name = "Box 14H code")]
        public partial string OtherHCode { get; set; }
        /// <inheritdoc cref="OtherAAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 14H amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherHAmt { get; set; }
        /// <inheritdoc cref="OtherACode"/>
        [ObservableProperty]
        [Display(Name = "Box 14I code")]
        public partial string OtherICode { get; set; }
        /// <inheritdoc cref="OtherAAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 14I amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherIAmt { get; set; }
        /// <inheritdoc cref="OtherACode"/>
        [ObservableProperty]
        [Display(Name = "Box 14J code")]
        public partial string OtherJCode { get; set; }
        /// <inheritdoc cref="OtherAAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 14J amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherJAmt { get; set; }
        /// <inheritdoc cref="OtherACode"/>
        [ObservableProperty]
        [Display(Name = "Box 14K code")]
        public partial string OtherKCode { get; set; }
        /// <inheritdoc cref="OtherAAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 14K amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherKAmt { get; set; }
        /// <inheritdoc cref="OtherACode"/>
        [ObservableProperty]
        [Display(Name = "Box 14L code")]
        public partial string OtherLCode { get; set; }
        /// <inheritdoc cref="OtherAAmt"/>
        [ObservableProperty]
        [Display(Name = "Box 14L amount")]
        [DataType(DataType.Currency)]
        public partial decimal? OtherLAmt { get; set; }

        /// <summary>Box 15: the first of up to three state abbreviations for this W-2.</summary>
        [ObservableProperty]
        [Display(Name = "State code 1")]
        public partial string State1Code { get; set; } = string.Empty;
        /// <summary>Box 15: the second state abbreviation, if the W-2 spans more than one state.</summary>
        [ObservableProperty]
        [Display(Name = "State code 2")]
        public partial string State2Code { get; set; }
        /// <inheritdoc cref="State2Code"/>
        [ObservableProperty]
        [Display(Name = "State code 3")]
        public partial string State3Code { get; set; }

        /// <summary>Box 15: the employer's state ID number for the first state code.</summary>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string EmployeerStateID1 { get; set; }
        /// <inheritdoc cref="EmployeerStateID1"/>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string EmployeerStateID2 { get; set; }
        /// <inheritdoc cref="EmployeerStateID1"/>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string EmployeerStateID3 { get; set; }

        /// <summary>Box 16: the employee's wages and tips subject to the first state's tax, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "State wages 1")]
        [DataType(DataType.Currency)]
        public partial decimal? State1WagesTips { get; set; }
        /// <inheritdoc cref="State1WagesTips"/>
        [ObservableProperty]
        [Display(Name = "State wages 2")]
        [DataType(DataType.Currency)]
        public partial decimal? State2WagesTips { get; set; }
        /// <inheritdoc cref="State1WagesTips"/>
        [ObservableProperty]
        [Display(Name = "State wages 3")]
        [DataType(DataType.Currency)]
        public partial decimal? State3WagesTips { get; set; }

        /// <summary>Box 17: state income tax withheld by the first state, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "State tax 1")]
        [DataType(DataType.Currency)]
        public partial decimal? State1IncomeTax { get; set; }
        /// <inheritdoc cref="State1IncomeTax"/>
        [ObservableProperty]
        [Display(Name = "State tax 2")]
        [DataType(DataType.Currency)]
        public partial decimal? State2IncomeTax { get; set; }
        /// <inheritdoc cref="State1IncomeTax"/>
        [ObservableProperty]
        [Display(Name = "State tax 3")]
        [DataType(DataType.Currency)]
        public partial decimal? State3IncomeTax { get; set; }

        /// <summary>Box 18: local wages and tips subject to the first local tax, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Local wages 1")]
        [DataType(DataType.Currency)]
        public partial decimal? Local1WagesTips { get; set; }
        /// <inheritdoc cref="Local1WagesTips"/>
        [ObservableProperty]
        [Display(Name = "Local wages 2")]
        [DataType(DataType.Currency)]
        public partial decimal? Local2WagesTips { get; set; }
        /// <inheritdoc cref="Local1WagesTips"/>
        [ObservableProperty]
        [Display(Name = "Local wages 3")]
        [DataType(DataType.Currency)]
        public partial decimal? Local3WagesTips { get; set; }

        /// <summary>Box 19: local income tax withheld for the first local tax, in dollars and cents.</summary>
        [ObservableProperty]
        [Display(Name = "Local tax 1")]
        [DataType(DataType.Currency)]
        public partial decimal? Local1IncomeTax { get; set; }
        /// <inheritdoc cref="Local1IncomeTax"/>
        [ObservableProperty]
        [Display(Name = "Local tax 2")]
        [DataType(DataType.Currency)]
        public partial decimal? Local2IncomeTax { get; set; }
        /// <inheritdoc cref="Local1IncomeTax"/>
        [ObservableProperty]
        [Display(Name = "Local tax 3")]
        [DataType(DataType.Currency)]
        public partial decimal? Local3IncomeTaX { get; set; }

        /// <summary>Box 20: the locality name for the first local tax code.</summary>
        [ObservableProperty]
        [Display(Name = "Local name 1")]
        public partial string Local1Name { get; set; }
        /// <inheritdoc cref="Local1Name"/>
        [ObservableProperty]
        [Display(Name = "Local name 2")]
        public partial string Local2Name { get; set; }
        /// <inheritdoc cref="Local1Name"/>
        [ObservableProperty]
        [Display(Name = "Local name 3")]
        public partial string Local3Name { get; set; }

        /// <summary>The user that last modified this record.</summary>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string ModifiedBy { get; set; }

        /// <summary>The date and time this record was last modified.</summary>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial DateTime? Modifiedon { get; set; }

        /// <summary>The employee's foreign country code, if any.</summary>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        public partial string ForeignCountryCode { get; set; }

        /// <summary>
        /// This property has no WahooIgnore attribute, so it is mapped to a table column like the
        /// other generated properties. Because it is a nullable int, a null column value stays
        /// distinct from zero.
        /// </summary>
        [ObservableProperty]
        public partial int? Ttoc { get; set; }

        /// <summary>
        /// This is mapped to a table column in the same way as Ttoc. It is nullable, so callers
        /// must handle null separately from zero.
        /// </summary>
        [ObservableProperty]
        public partial int? Ttoc2 { get; set; }

        /// <summary>
        /// This is stored in the table, because it has no WahooIgnore attribute, unlike the
        /// expected-withholding figures below. As a nullable decimal, null means no value was
        /// saved, which is different from a total of 0.00.
        /// </summary>
        [ObservableProperty]
        public partial decimal? CompRunningTotal { get; set; }

        #endregion Source-generated properties

        #region Calculated properties

        /// <summary>Expected Social Security (FICA) withholding; not stored in the table.</summary>
        [ObservableProperty]
        [DataType(DataType.Currency)]
        [Display(Name = "Expected FICA Withholding")]
        [WahooIgnore]
        public partial decimal? ExpectedFicaWithhold { get; set; }

        /// <summary>Expected Medicare withholding; not stored in the table.</summary>
        [ObservableProperty]
        [DataType(DataType.Currency)]
        [Display(Name = "Expected Medicare Withholding")]
        [WahooIgnore]
        public partial decimal? ExpectedMediWithhold { get; set; }

        /// <summary>
        /// This flag is not saved, because WahooIgnore excludes it from the table. It starts as
        /// false on every loaded or new record. Nothing here ties it to AnomalyList, so whatever
        /// fills the list must set this flag as well.
        /// </summary>
        [ObservableProperty]
        [Display(AutoGenerateField = false)]
        [WahooIgnore]
        public partial bool HasAnomaly { get; set; }

        /// <summary>The list of detected anomalies linked to this W-2.</summary>
        [ObservableProperty]
        [WahooIgnore]
        public partial System.Collections.ObjectModel.ObservableCollection<TaxAnomaly> AnomalyList { get; set; } = [];

        #endregion Calculated properties

        #endregion Properties mapped to the PRW2 table columns
    }
}
