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
    [ExcludeFromCodeCoverage]
    private string empNbr = string.Empty;

    /// <summary>
    /// A change raises change notices for every derived name property that reads LastName. Any new
    /// derived property that uses it must be added to this list, or bound views will show stale
    /// text.
    /// </summary>
    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullName), nameof(FullNameWithEmpNbr), nameof(LastFirstFullName))]
    private string lastName;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullName), nameof(FullNameWithEmpNbr), nameof(LastFirstFullName))]
    private string firstName;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullName), nameof(FullNameWithEmpNbr))]
    private string mI;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private int? imageID = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string overtimePRCode;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string? email;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string personalEmail;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private int? healthcarePlanId = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal annualizedSalary = 0;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private short? deptNbr = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string type;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string address1;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string address2;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string city;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string state;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    private string zipCode;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string sSN;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string phoneNbr;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string ext;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string foreignCountryCode;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? plainTextOnlyEmails;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string cellPhone;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string payCode;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string maritalStatus;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private short? annualNbrPays = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string activeStatus;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? dateOfHire = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? dateOfLastRaise = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? dateLastPaid = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? dateOfBirth = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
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
    [ExcludeFromCodeCoverage]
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
    [ExcludeFromCodeCoverage]
    private bool? callLogResolver;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? disabilityFlag;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? deferredCompFlag;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? deferredRetFlag;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? electionWorkerFlag;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? flsaNonExemptFlag;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? healthInsFlag;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? retirementFlag;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? supervisorFlag;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? voucherOnly;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? woResolver;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? mersExclPay = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? extraPay = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? weekStartDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private int? weekStartDay = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? weekEndDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? additionalRate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string picturePath;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string insStatus;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? insEffDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string insCoverage;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string insSpouseName;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string insSpouseSSN;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? insSpouseDOB = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string insSpouseEmployer;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string laborGrade;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string jobDesc;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string bargUnit;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(EmployeeEthnicityEnum))]
    private string ethnicity;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string sex;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string emergencyContact;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string comments;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string emergencyPhone;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string emergencyExt;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string licNbr;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? licExpDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string licEndors;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? hoursPerDay = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? oTHrsDeclined = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? oTAccum = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? oTAccumThruDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? oTMaxSickHrs = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string oTDept;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string oTSpeedDial;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? phyExpDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string hSADivisionNbr;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? hSAMatchPercent = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? retiredDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? seniorityDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string radioCallNumber;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string districeNumber;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string miscField1;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string miscField2;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string miscField3;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string miscField4;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string miscField5;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? miscDate1 = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? miscDate2 = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? miscDate3 = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? miscDate4 = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? miscDate5 = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? miscAmt1 = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? miscAmt2 = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? miscAmt3 = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? miscAmt4 = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? miscAmt5 = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventNextRaiseDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventInsuranceRenewalDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventLicenseRenewalDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventUpcomingRetirementDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventUpcomingPhysicalDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventPromotionEligableDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventProbationEndingDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventPerformanceReviewDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventMiscNoteDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string eventMiscNote;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventMiscNote2Date = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string eventMiscNote2;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventMiscNote3Date = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string eventMiscNote3;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventMiscNote4Date = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string eventMiscNote4;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? eventMiscNote5Date = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string eventMiscNote5;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string licType;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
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
    [ExcludeFromCodeCoverage]
    private DateTime? passCodeSetDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string empCheckMessage;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string empPostMessage;

    /// <summary>
    /// Feeds EmployeeEthnicityEnum, so a change refreshes that property.
    /// </summary>
    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(EmployeeEthnicityEnum))]
    private int? ethnicityId = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? billRate = null;

    /// <summary>
    /// Feeds EeoJobCategory, so a change refreshes that property.
    /// </summary>
    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [NotifyPropertyChangedFor(nameof(EeoJobCategory))]
    private int? eeoJobCategoryId;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private int? fedW4Year = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private int? stateW4Year = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private int? localW4Year = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? w42CChecked;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string stateMaritalStatus;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string notes;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? fmlaExempt;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private int? spouseEmployeeNbr = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? fmlaTerminationReported = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string payrollEmail;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? is1095B;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? is1095C;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string password;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private int userStatus = 0;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? disableGeofencing;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string eligibility;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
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
    [ExcludeFromCodeCoverage]
    private int? ttoc = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private int? ttoc2 = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? hsaAmount = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string unionName;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? hasStdPolicy;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private bool? hasLtdPolicy;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? ltdEffectiveDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? ltdTerminationDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? stdEffectiveDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? stdTerminationDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? longevityDate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string deptName;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private decimal? rate = null;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private string jobClass;

    /// <summary>
    /// Plain property with no change notification, so setting it does not update bound views.
    /// </summary>
    public string? SupervisorNbr { get; set; }

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    private DateTime? terminationDate = null;

    /// <summary>
    /// Marked as ignored by the ORM, so only HealthcarePlanId is stored for the plan.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    [ExcludeFromCodeCoverage]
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
    [ExcludeFromCodeCoverage]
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
    [ExcludeFromCodeCoverage]
    private WahooTable<Depend> dependentsList;

    [ObservableProperty]
    [property: WahooIgnore]
    [ExcludeFromCodeCoverage]
    private WahooTable<EmployeeHistory> empHist;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [property: WahooIgnore]
    private WahooTable<PrDeds> prDedsList;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [property: WahooIgnore]
    private ObservableCollection<PrBanks> banksList;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [property: WahooIgnore]
    private ObservableCollection<PrBenefits> benefitsList;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
    [property: WahooIgnore]
    private ObservableCollection<PrDeds> dedsList;

    [ObservableProperty]
    [ExcludeFromCodeCoverage]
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
