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
    /// The ORM generates this key, so it is not meant to be assigned for new records.
    /// </summary>
    [PrimaryKey]
    [AutoGen]
    public int PrFileId { get; set; }

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string empNbr = string.Empty;

    /// <summary>
    /// A change raises change notices for every derived name property that reads LastName. Any new
    /// derived property that uses it must be added to this list, or bound views will show stale
    /// text.
    /// </summary>
    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullName), nameof(FullNameWithEmpNbr), nameof(LastFirstFullName))]
    private string lastName;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullName), nameof(FullNameWithEmpNbr), nameof(LastFirstFullName))]
    private string firstName;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullName), nameof(FullNameWithEmpNbr))]
    private string mI;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private int? imageID = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string overtimePRCode;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string? email;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string personalEmail;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private int? healthcarePlanId = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal annualizedSalary = 0;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private short? deptNbr = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string type;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string address1;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string address2;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string city;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string state;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string zipCode;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string sSN;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string phoneNbr;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string ext;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string foreignCountryCode;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? plainTextOnlyEmails;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string cellPhone;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string payCode;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string maritalStatus;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private short? annualNbrPays = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string activeStatus;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? dateOfHire = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? dateOfLastRaise = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? dateLastPaid = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? dateOfBirth = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? seasonalFlag;

    /// <summary>
    /// Setting seasonal to true clears IsFullTime, so the two flags are never both true. False or
    /// null leaves IsFullTime as it is, so both may be false or null at once. Clearing IsFullTime
    /// here runs OnIsFullTimeChanged with false, which does nothing, so the two handlers cannot
    /// loop.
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
    [property: ExcludeFromCodeCoverage]
    private bool? isFullTime;

    /// <summary>
    /// Mirror of OnSeasonalFlagChanged. Setting full-time to true clears SeasonalFlag. Setting it
    /// to false or null leaves SeasonalFlag as it is.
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
    [property: ExcludeFromCodeCoverage]
    private bool? callLogResolver;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? disabilityFlag;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? deferredCompFlag;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? deferredRetFlag;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? electionWorkerFlag;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? flsaNonExemptFlag;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? healthInsFlag;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? retirementFlag;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? supervisorFlag;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? voucherOnly;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? woResolver;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? mersExclPay = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? extraPay = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? weekStartDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private int? weekStartDay = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? weekEndDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? additionalRate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string picturePath;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string insStatus;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? insEffDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string insCoverage;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string insSpouseName;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string insSpouseSSN;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? insSpouseDOB = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string insSpouseEmployer;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string laborGrade;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string jobDesc;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string bargUnit;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(EmployeeEthnicityEnum))]
    private string ethnicity;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string sex;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string emergencyContact;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string comments;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string emergencyPhone;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string emergencyExt;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string licNbr;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? licExpDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string licEndors;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? hoursPerDay = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? oTHrsDeclined = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? oTAccum = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? oTAccumThruDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? oTMaxSickHrs = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string oTDept;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string oTSpeedDial;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? phyExpDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string hSADivisionNbr;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? hSAMatchPercent = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? retiredDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? seniorityDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string radioCallNumber;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string districeNumber;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string miscField1;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string miscField2;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string miscField3;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string miscField4;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string miscField5;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? miscDate1 = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? miscDate2 = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? miscDate3 = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? miscDate4 = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? miscDate5 = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? miscAmt1 = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? miscAmt2 = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? miscAmt3 = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? miscAmt4 = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? miscAmt5 = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventNextRaiseDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventInsuranceRenewalDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventLicenseRenewalDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventUpcomingRetirementDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventUpcomingPhysicalDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventPromotionEligableDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventProbationEndingDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventPerformanceReviewDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventMiscNoteDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string eventMiscNote;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventMiscNote2Date = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string eventMiscNote2;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventMiscNote3Date = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string eventMiscNote3;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventMiscNote4Date = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string eventMiscNote4;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? eventMiscNote5Date = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string eventMiscNote5;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string licType;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string passCode;

    /// <summary>
    /// The toolkit calls this only when the new value differs from the old one, so assigning the
    /// same passcode again keeps the earlier PassCodeSetDate. The stamp uses local time, not UTC.
    /// </summary>
    partial void OnPassCodeChanged(string value)
    {
        PassCodeSetDate = DateTime.Now;
    }

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? passCodeSetDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string empCheckMessage;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string empPostMessage;

    /// <summary>
    /// Feeds EmployeeEthnicityEnum, so a change refreshes that property.
    /// </summary>
    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(EmployeeEthnicityEnum))]
    private int? ethnicityId = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? billRate = null;

    /// <summary>
    /// Feeds EeoJobCategory, so a change refreshes that property.
    /// </summary>
    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(EeoJobCategory))]
    private int? eeoJobCategoryId;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private int? fedW4Year = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private int? stateW4Year = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private int? localW4Year = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? w42CChecked;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string stateMaritalStatus;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string notes;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? fmlaExempt;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private int? spouseEmployeeNbr = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? fmlaTerminationReported = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string payrollEmail;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? is1095B;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? is1095C;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string password;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private int userStatus = 0;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? disableGeofencing;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string eligibility;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? eeo4Salary = null;

    /// <summary>
    /// These plain auto-properties raise no change notification, unlike the generated fields around
    /// them, so bound views do not refresh when they are set directly.
    /// </summary>
    public bool? Use2020W4 { get; set; }

    public bool? FICADeferredFlag { get; set; }

    public int? W2Option { get; set; }

    public string? W2OptionGps { get; set; }

    public DateTime? W2OptionChangeDate { get; set; }

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private int? ttoc = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private int? ttoc2 = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? hsaAmount = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string unionName;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? hasStdPolicy;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private bool? hasLtdPolicy;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? ltdEffectiveDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? ltdTerminationDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? stdEffectiveDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? stdTerminationDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? longevityDate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string deptName;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private decimal? rate = null;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private string jobClass;

    /// <summary>
    /// Plain property with no change notification, so setting it does not update bound views.
    /// </summary>
    public string? SupervisorNbr { get; set; }

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private DateTime? terminationDate = null;

    /// <summary>
    /// Marked as ignored by the ORM, so only HealthcarePlanId is stored for the plan.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    [property: ExcludeFromCodeCoverage]
    private HealthcarePlans? empHealthcarePlan = null;

    /// <summary>
    /// Only copies the plan's id into the stored HealthcarePlanId column, because the plan object
    /// itself is not persisted by the ORM. Setting the plan to null leaves the previous
    /// HealthcarePlanId in place rather than clearing it.
    /// </summary>
    partial void OnEmpHealthcarePlanChanged(HealthcarePlans? value)
    {
        if (value != null)
        {
            HealthcarePlanId = value.PlanId;
        }
    }

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    private WahooTable<IrsHealthDetails> empIrsHealthInfoList;

    /// <summary>
    /// Ignored by the ORM, so the image bytes are not stored with this row. ImageID is the stored
    /// column.
    /// </summary>
    [WahooIgnore]
    public byte[]? Image { get; set; }

    /// <summary>
    /// This and the lists that follow are ignored by the ORM, so their contents are not saved with
    /// this row.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    [property: ExcludeFromCodeCoverage]
    private WahooTable<Depend> dependentsList;

    [ObservableProperty]
    [property: WahooIgnore]
    [property: ExcludeFromCodeCoverage]
    private WahooTable<EmployeeHistory> empHist;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [property: WahooIgnore]
    private WahooTable<PrDeds> prDedsList;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [property: WahooIgnore]
    private ObservableCollection<PrBanks> banksList;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [property: WahooIgnore]
    private ObservableCollection<PrBenefits> benefitsList;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [property: WahooIgnore]
    private ObservableCollection<PrDeds> dedsList;

    [ObservableProperty]
    [property: ExcludeFromCodeCoverage]
    [property: WahooIgnore]
    private WahooTable<PrSupervisors> supervisorTable;

    /// <summary>
    /// A null EthnicityId is cast as 0, so this never returns null despite its nullable type.
    /// Ethnicity also notifies this property when it changes, but the value is computed from
    /// EthnicityId alone.
    /// </summary>
    public EthnicityEnum? EmployeeEthnicityEnum => (EthnicityEnum?)(EthnicityId ?? 0);

    /// <summary>
    /// Null parts are joined as empty strings. For example, EmpNbr "104", FirstName "Ann" and
    /// LastName "Lee" give "104 Ann Lee", while a null LastName gives "104 Ann ". MI notifies this
    /// property but is not part of the text.
    /// </summary>
    public string? FullNameWithEmpNbr
    {
        get
        {
            return EmpNbr + " " + FirstName + " " + LastName;
        }
    }

    /// <summary>
    /// FirstName "Ann" and LastName "Lee" give "Ann Lee". A null part leaves a stray space, and two
    /// nulls give " ". MI notifies this property but is not used.
    /// </summary>
    public string? FullName
    {
        get
        {
            return FirstName + " " + LastName;
        }
    }

    /// <summary>
    /// Address1, Address2, City, State and ZipCode each notify this property, so bindings refresh
    /// when any of them changes. A new field used here needs the same NotifyPropertyChangedFor
    /// attribute.
    /// </summary>
    public string? FullAddressForDisplay
    {
        get
        {
            return Address1.BuildAddressForDisplay(Address2, City, State, ZipCode);
        }
    }

    /// <summary>
    /// A null EeoJobCategoryId is read as 0. Any other number is cast as it is, even if the enum
    /// does not define it.
    /// </summary>
    public EeoJobCategoryEnum EeoJobCategory => (EeoJobCategoryEnum)(EeoJobCategoryId ?? 0);

    /// <summary>
    /// FirstName "Ann" and LastName "Lee" give "Lee, Ann". Null names still keep the comma, so two
    /// nulls give ", ".
    /// </summary>
    public string? LastFirstFullName
    {
        get
        {
            return LastName + ", " + FirstName;
        }
    }
}
