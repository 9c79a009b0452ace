/*
 * Holds one employee's payroll record as a WahooRecord. Each stored column is a CommunityToolkit
 * source-generated observable property, so every assignment through the property raises change
 * notifications. The NotifyPropertyChangedFor attributes also raise notifications for the computed
 * members at the bottom (names, address, enum views), so bound displays refresh when the fields
 * they read change. A few partial change hooks keep related fields in step: the seasonal and
 * full-time flags exclude each other, setting a pass code stamps its set date, and assigning a
 * healthcare plan object copies its id into the stored column. Related lists and tables hang off
 * the record, most marked WahooIgnore.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using Galteza.Data.Enums;
using Galteza.Data.Extensions;

using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

using WahooORM;

namespace Galteza.Data.Tables;

public partial class PrFile : WahooRecord
{
    /// <summary>
    /// Identity column, marked with the WahooORM PrimaryKey and AutoGen attributes. As a plain int
    /// it reads 0 until a value is assigned.
    /// </summary>
    [PrimaryKey]
    [AutoGen]
    public int PrFileId { get; set; }

    /// <summary>
    /// Starts as an empty string, while most other string fields start null. The concatenating
    /// getters below treat both the same, because C# string concatenation turns null into empty
    /// text.
    /// </summary>
    [ObservableProperty]
    private string empNbr = string.Empty;

    /// <summary>
    /// A change here raises notifications for all three computed name properties, since each of
    /// their getters reads LastName.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullName), nameof(FullNameWithEmpNbr), nameof(LastFirstFullName))]
    private string lastName;

    /// <summary>
    /// Paired with lastName: every computed name getter reads FirstName, so all three are notified.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullName), nameof(FullNameWithEmpNbr), nameof(LastFirstFullName))]
    private string firstName;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullName), nameof(FullNameWithEmpNbr))]
    private string mI;

    [ObservableProperty]
    private int? imageID = null;

    [ObservableProperty]
    private string overtimePRCode;

    [ObservableProperty]
    private string? email;

    [ObservableProperty]
    private string personalEmail;

    [ObservableProperty]
    private int? healthcarePlanId = null;

    [ObservableProperty]
    private decimal annualizedSalary = 0;

    [ObservableProperty]
    private short? deptNbr = null;

    [ObservableProperty]
    private string type;

    /// <summary>
    /// Each of the five address parts notifies FullAddressForDisplay, because that getter passes
    /// all five to the formatting extension.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string address1;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string address2;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string city;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string state;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string zipCode;

    [ObservableProperty]
    private string sSN;

    [ObservableProperty]
    private string phoneNbr;

    [ObservableProperty]
    private string ext;

    [ObservableProperty]
    private string foreignCountryCode;

    [ObservableProperty]
    private bool? plainTextOnlyEmails;

    [ObservableProperty]
    private string cellPhone;

    [ObservableProperty]
    private string payCode;

    [ObservableProperty]
    private string maritalStatus;

    [ObservableProperty]
    private short? annualNbrPays = null;

    [ObservableProperty]
    private string activeStatus;

    [ObservableProperty]
    private DateTime? dateOfHire = null;

    [ObservableProperty]
    private DateTime? dateOfLastRaise = null;

    [ObservableProperty]
    private DateTime? dateLastPaid = null;

    [ObservableProperty]
    private DateTime? dateOfBirth = null;

    [ObservableProperty]
    private bool? seasonalFlag;

    /// <summary>
    /// Keeps the seasonal and full-time flags from both being true. Only a change to true acts;
    /// false or null leaves IsFullTime as it is. Example: IsFullTime is true and SeasonalFlag is
    /// set to true, so IsFullTime becomes false. That assignment runs OnIsFullTimeChanged with
    /// false, which does nothing, so the two hooks cannot bounce back and forth.
    /// </summary>
    partial void OnSeasonalFlagChanged(bool? value)
    {
        if (value == true)
        {
            if (IsFullTime == true)
            {
                IsFullTime = false;
            }
        }
    }

    [ObservableProperty]
    private bool? isFullTime;

    /// <summary>
    /// Mirror of OnSeasonalFlagChanged. Setting full-time to true clears a true SeasonalFlag, and
    /// the resulting false value stops the chain in the other hook.
    /// </summary>
    partial void OnIsFullTimeChanged(bool? value)
    {
        if (value == true)
        {
            if (SeasonalFlag == true)
            {
                SeasonalFlag = false;
            }
        }
    }

    [ObservableProperty]
    private bool? callLogResolver;

    [ObservableProperty]
    private bool? disabilityFlag;

    [ObservableProperty]
    private bool? deferredCompFlag;

    [ObservableProperty]
    private bool? deferredRetFlag;

    [ObservableProperty]
    private bool? electionWorkerFlag;

    [ObservableProperty]
    private bool? flsaNonExemptFlag;

    [ObservableProperty]
    private bool? healthInsFlag;

    [ObservableProperty]
    private bool? retirementFlag;

    [ObservableProperty]
    private bool? supervisorFlag;

    [ObservableProperty]
    private bool? voucherOnly;

    [ObservableProperty]
    private bool? woResolver;

    [ObservableProperty]
    private decimal? mersExclPay = null;

    [ObservableProperty]
    private decimal? extraPay = null;

    [ObservableProperty]
    private DateTime? weekStartDate = null;

    [ObservableProperty]
    private int? weekStartDay = null;

    [ObservableProperty]
    private DateTime? weekEndDate = null;

    [ObservableProperty]
    private decimal? additionalRate = null;

    [ObservableProperty]
    private string picturePath;

    [ObservableProperty]
    private string insStatus;

    [ObservableProperty]
    private DateTime? insEffDate = null;

    [ObservableProperty]
    private string insCoverage;

    [ObservableProperty]
    private string insSpouseName;

    [ObservableProperty]
    private string insSpouseSSN;

    [ObservableProperty]
    private DateTime? insSpouseDOB = null;

    [ObservableProperty]
    private string insSpouseEmployer;

    [ObservableProperty]
    private string laborGrade;

    [ObservableProperty]
    private string jobDesc;

    [ObservableProperty]
    private string bargUnit;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EmployeeEthnicityEnum))]
    private string ethnicity;

    [ObservableProperty]
    private string sex;

    [ObservableProperty]
    private string emergencyContact;

    [ObservableProperty]
    private string comments;

    [ObservableProperty]
    private string emergencyPhone;

    [ObservableProperty]
    private string emergencyExt;

    [ObservableProperty]
    private string licNbr;

    [ObservableProperty]
    private DateTime? licExpDate = null;

    [ObservableProperty]
    private string licEndors;

    [ObservableProperty]
    private decimal? hoursPerDay = null;

    [ObservableProperty]
    private decimal? oTHrsDeclined = null;

    [ObservableProperty]
    private decimal? oTAccum = null;

    [ObservableProperty]
    private DateTime? oTAccumThruDate = null;

    [ObservableProperty]
    private decimal? oTMaxSickHrs = null;

    [ObservableProperty]
    private string oTDept;

    [ObservableProperty]
    private string oTSpeedDial;

    [ObservableProperty]
    private DateTime? phyExpDate = null;

    [ObservableProperty]
    private string hSADivisionNbr;

    [ObservableProperty]
    private decimal? hSAMatchPercent = null;

    [ObservableProperty]
    private DateTime? retiredDate = null;

    [ObservableProperty]
    private DateTime? seniorityDate = null;

    [ObservableProperty]
    private string radioCallNumber;

    [ObservableProperty]
    private string districeNumber;

    [ObservableProperty]
    private string miscField1;

    [ObservableProperty]
    private string miscField2;

    [ObservableProperty]
    private string miscField3;

    [ObservableProperty]
    private string miscField4;

    [ObservableProperty]
    private string miscField5;

    [ObservableProperty]
    private DateTime? miscDate1 = null;

    [ObservableProperty]
    private DateTime? miscDate2 = null;

    [ObservableProperty]
    private DateTime? miscDate3 = null;

    [ObservableProperty]
    private DateTime? miscDate4 = null;

    [ObservableProperty]
    private DateTime? miscDate5 = null;

    [ObservableProperty]
    private decimal? miscAmt1 = null;

    [ObservableProperty]
    private decimal? miscAmt2 = null;

    [ObservableProperty]
    private decimal? miscAmt3 = null;

    [ObservableProperty]
    private decimal? miscAmt4 = null;

    [ObservableProperty]
    private decimal? miscAmt5 = null;

    [ObservableProperty]
    private DateTime? eventNextRaiseDate = null;

    [ObservableProperty]
    private DateTime? eventInsuranceRenewalDate = null;

    [ObservableProperty]
    private DateTime? eventLicenseRenewalDate = null;

    [ObservableProperty]
    private DateTime? eventUpcomingRetirementDate = null;

    [ObservableProperty]
    private DateTime? eventUpcomingPhysicalDate = null;

    [ObservableProperty]
    private DateTime? eventPromotionEligableDate = null;

    [ObservableProperty]
    private DateTime? eventProbationEndingDate = null;

    [ObservableProperty]
    private DateTime? eventPerformanceReviewDate = null;

    [ObservableProperty]
    private DateTime? eventMiscNoteDate = null;

    [ObservableProperty]
    private string eventMiscNote;

    [ObservableProperty]
    private DateTime? eventMiscNote2Date = null;

    [ObservableProperty]
    private string eventMiscNote2;

    [ObservableProperty]
    private DateTime? eventMiscNote3Date = null;

    [ObservableProperty]
    private string eventMiscNote3;

    [ObservableProperty]
    private DateTime? eventMiscNote4Date = null;

    [ObservableProperty]
    private string eventMiscNote4;

    [ObservableProperty]
    private DateTime? eventMiscNote5Date = null;

    [ObservableProperty]
    private string eventMiscNote5;

    [ObservableProperty]
    private string licType;

    [ObservableProperty]
    private string passCode;

    /// <summary>
    /// The generated setter calls this hook only when the new value differs from the old one, so
    /// reassigning the same pass code keeps the earlier date. The stamp uses local time from
    /// DateTime.Now, not UTC, and it also raises its own PassCodeSetDate notification.
    /// </summary>
    partial void OnPassCodeChanged(string value)
    {
        PassCodeSetDate = DateTime.Now;
    }

    [ObservableProperty]
    private DateTime? passCodeSetDate = null;

    [ObservableProperty]
    private string empCheckMessage;

    [ObservableProperty]
    private string empPostMessage;

    /// <summary>
    /// The stored id drives EmployeeEthnicityEnum, so a change here refreshes that computed enum.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EmployeeEthnicityEnum))]
    private int? ethnicityId = null;

    [ObservableProperty]
    private decimal? billRate = null;

    /// <summary>
    /// EeoJobCategory is cast from this id, so it is notified on every change.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EeoJobCategory))]
    private int? eeoJobCategoryId;

    [ObservableProperty]
    private int? fedW4Year = null;

    [ObservableProperty]
    private int? stateW4Year = null;

    [ObservableProperty]
    private int? localW4Year = null;

    [ObservableProperty]
    private bool? w42CChecked;

    [ObservableProperty]
    private string stateMaritalStatus;

    [ObservableProperty]
    private string notes;

    [ObservableProperty]
    private bool? fmlaExempt;

    [ObservableProperty]
    private int? spouseEmployeeNbr = null;

    [ObservableProperty]
    private DateTime? fmlaTerminationReported = null;

    [ObservableProperty]
    private string payrollEmail;

    [ObservableProperty]
    private bool? is1095B;

    [ObservableProperty]
    private bool? is1095C;

    [ObservableProperty]
    private string password;

    [ObservableProperty]
    private int userStatus = 0;

    [ObservableProperty]
    private bool? disableGeofencing;

    [ObservableProperty]
    private string eligibility;

    [ObservableProperty]
    private decimal? eeo4Salary = null;

    /// <summary>
    /// This property and the four that follow are plain auto-properties, not generated observables,
    /// so assigning them raises no change notification.
    /// </summary>
    public bool? Use2020W4 { get; set; }

    public bool? FICADeferredFlag { get; set; }

    public int? W2Option { get; set; }

    public string? W2OptionGps { get; set; }

    public DateTime? W2OptionChangeDate { get; set; }

    [ObservableProperty]
    private int? ttoc = null;

    [ObservableProperty]
    private int? ttoc2 = null;

    [ObservableProperty]
    private decimal? hsaAmount = null;

    [ObservableProperty]
    private string unionName;

    [ObservableProperty]
    private bool? hasStdPolicy;

    [ObservableProperty]
    private bool? hasLtdPolicy;

    [ObservableProperty]
    private DateTime? ltdEffectiveDate = null;

    [ObservableProperty]
    private DateTime? ltdTerminationDate = null;

    [ObservableProperty]
    private DateTime? stdEffectiveDate = null;

    [ObservableProperty]
    private DateTime? stdTerminationDate = null;

    [ObservableProperty]
    private DateTime? longevityDate = null;

    [ObservableProperty]
    private string deptName;

    [ObservableProperty]
    private decimal? rate = null;

    [ObservableProperty]
    private string jobClass;

    /// <summary>
    /// Also a plain auto-property, so UI bindings do not see changes made to it in code.
    /// </summary>
    public string? SupervisorNbr { get; set; }

    [ObservableProperty]
    private DateTime? terminationDate = null;

    /// <summary>
    /// The plan object itself carries WahooIgnore on its generated property. Only HealthcarePlanId,
    /// filled in by the hook below, is a regular column.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private HealthcarePlans? empHealthcarePlan = null;

    /// <summary>
    /// Copies the selected plan's PlanId into the stored foreign-key column. Assigning null skips
    /// the copy, so clearing the plan object leaves the previous HealthcarePlanId in place.
    /// </summary>
    partial void OnEmpHealthcarePlanChanged(HealthcarePlans? value)
    {
        if (value != null)
        {
            HealthcarePlanId = value.PlanId;
        }
    }

    [ObservableProperty]
    private WahooTable<IrsHealthDetails> empIrsHealthInfoList;

    /// <summary>
    /// Raw image bytes, marked WahooIgnore and kept outside the observable pattern, so replacing
    /// the array raises no notification.
    /// </summary>
    [WahooIgnore]
    public byte[]? Image { get; set; }

    [ObservableProperty]
    [property: WahooIgnore]
    private WahooTable<Depend> dependentsList;

    [ObservableProperty]
    [property: WahooIgnore]
    private WahooTable<EmployeeHistory> empHist;

    [ObservableProperty]
    [property: WahooIgnore]
    private WahooTable<PrDeds> prDedsList;

    [ObservableProperty]
    [property: WahooIgnore]
    private ObservableCollection<PrBanks> banksList;

    [ObservableProperty]
    [property: WahooIgnore]
    private ObservableCollection<PrBenefits> benefitsList;

    [ObservableProperty]
    [property: WahooIgnore]
    private ObservableCollection<PrDeds> dedsList;

    [ObservableProperty]
    [property: WahooIgnore]
    private WahooTable<PrSupervisors> supervisorTable;

    /// <summary>
    /// A null id falls back to 0, so the result is never null even though the type is nullable. The
    /// cast does no range check: an id with no matching EthnicityEnum member yields an undefined
    /// enum value rather than an error.
    /// </summary>
    public EthnicityEnum? EmployeeEthnicityEnum => (EthnicityEnum?)(EthnicityId ?? 0);

    public string? FullNameWithEmpNbr
    {
        get
        {
            // Null parts become empty text, so the separators stay. Example: EmpNbr "1042",
            // FirstName "Ann", LastName null gives "1042 Ann ".
            return EmpNbr + " " + FirstName + " " + LastName;
        }
    }

    public string? FullName
    {
        get
        {
            // Middle initial is not included. A null FirstName with LastName "Lee" gives " Lee",
            // with a leading space.
            return FirstName + " " + LastName;
        }
    }

    public string? FullAddressForDisplay
    {
        get
        {
            // Calls an extension method with Address1 as its receiver, so a null Address1 does not
            // throw at this call site. How null or blank parts are handled depends on
            // BuildAddressForDisplay.
            return Address1.BuildAddressForDisplay(Address2, City, State, ZipCode);
        }
    }

    /// <summary>
    /// Same fallback as EmployeeEthnicityEnum: a null id maps to value 0 and is cast without
    /// checking that the value is defined.
    /// </summary>
    public EeoJobCategoryEnum EeoJobCategory => (EeoJobCategoryEnum)(EeoJobCategoryId ?? 0);

    public string? LastFirstFullName
    {
        get
        {
            // Always includes the comma, so a missing first name leaves a trailing separator.
            // Example: LastName "Lee", FirstName null gives "Lee, ".
            return LastName + ", " + FirstName;
        }
    }
}
