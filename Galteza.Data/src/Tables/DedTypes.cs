using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables
{
    /// <summary>
    /// Holds one deduction type row. The get-only properties are derived from CalcType,
    /// RetirementPlan and W2BoxLocation and are not backed by fields, while the ObservableProperty
    /// fields raise change notices for bound views.
    /// </summary>
    public partial class DedTypes : WahooRecord
    {
        /// <summary>
        /// Starts at -1 so an unsaved record can be told apart from one with a generated key.
        /// </summary>
        [PrimaryKey]
        [AutoGen]
        public int DedTypesId { get; set; } = -1;

        /// <summary>
        /// Gets a value indicating whether the exempt/deferred options should be visible.
        /// Hidden for CalcTypes 1, 2, 3, 4, 18, 36, 38 and 40.
        /// </summary>
        public bool ShowExemptDeferred =>
            CalcType is not (1 or 2 or 3 or 4 or 18 or 36 or 38 or 40);

        /// <summary>
        /// Gets a value indicating whether the deduction is a state deduction code (CalcType 3 or 36 - Earnings Withholding).
        /// </summary>
        public bool IsStateDeductionCode =>
            CalcType is 3 or 36;

        /// <summary>
        /// Gets a value indicating whether the deduction is a payroll deduction code (no CalcType, or CalcType 1 or 2 or 3 or 4 or 18 or 36 or 40).
        /// </summary>
        public bool IsPayrollTaxDeductionCode =>
             CalcType is null or 1 or 2 or 3 or 4 or 18 or 36 or 40;

        /// <summary>
        /// Gets a value indicating whether the deduction is a city deduction code (no CalcType, or CalcType 4 - Benefit Withholding).
        /// </summary>
        public bool IsCityDeductionCode =>
            CalcType is null or 4;

        /// <summary>
        /// Gets a value indicating whether the deduction is MERS-compatible.
        /// Visible for RetirementPlan = 1 (MERS) but excludes specific CalcTypes:
        /// Member (1), Union (2), Earnings Withholding (3), Benefit Withholding (4),
        /// CalcType 36, 38, 40, and 18.
        /// </summary>
        public bool IsMersCompatible =>
            RetirementPlan == 1 && CalcType is not (1 or 2 or 3 or 4 or 18 or 36 or 38 or 40);

        /// <summary>
        /// Gets a value indicating whether the deduction is MissionSquare-compatible.
        /// Visible for RetirementPlan = 2 (MissionSquare) but excludes specific CalcTypes:
        /// Member (1), Union (2), Earnings Withholding (3), Benefit Withholding (4),
        /// CalcType 36, 38, 40, and 18.
        /// </summary>
        public bool IsMissionSquareCompatible =>
            RetirementPlan == 2 && CalcType is not (1 or 2 or 3 or 4 or 18 or 36 or 38 or 40);

        /// <summary>
        /// Gets a value indicating whether W2 Box 12 is selected.
        /// </summary>
        public bool W2Box12Selected =>
            W2BoxLocation == (int)Enums.W2BoxLocation.Box12;

        /// <summary>
        /// Gets a value indicating whether W2 Box 14 is selected.
        /// </summary>
        public bool W2Box14Selected =>
            W2BoxLocation == (int)Enums.W2BoxLocation.Box14;

        /// <summary>
        /// Gets a value indicating whether W2 Box 10 is selected.
        /// </summary>
        public bool W2Box10Selected =>
            W2BoxLocation == (int)Enums.W2BoxLocation.DependentCare;

        /// <summary>
        /// Starts empty rather than null, unlike most string fields here, which start as null! and
        /// hold null until loaded.
        /// </summary>
        [ObservableProperty]
        private string _dedCode = string.Empty;

        [ObservableProperty]
        private string _description = null!;

        [ObservableProperty]
        private string _shortName1 = null!;

        [ObservableProperty]
        private string _shortName2 = null!;

        /// <summary>
        /// Every computed CalcType property is listed here because they have no setter of their
        /// own; a new property derived from CalcType must be added to this list or bound views will
        /// keep its old value.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShowExemptDeferred))]
        [NotifyPropertyChangedFor(nameof(IsStateDeductionCode))]
        [NotifyPropertyChangedFor(nameof(IsCityDeductionCode))]
        [NotifyPropertyChangedFor(nameof(IsPayrollTaxDeductionCode))]
        [NotifyPropertyChangedFor(nameof(IsMersCompatible))]
        [NotifyPropertyChangedFor(nameof(IsMissionSquareCompatible))]
        private int? _calcType;

        [ObservableProperty]
        private string _frequency = null!;

        /// <summary>
        /// Null means unset; only an explicit true takes part in the exclusive rule with
        /// ExemptFlag.
        /// </summary>
        [ObservableProperty]
        private bool? _deferredCompFlag;

        partial void OnDeferredCompFlagChanged(bool? value)
        {
            // Only a change to true clears the other flag, so the two can never both be true;
            // setting false or null leaves ExemptFlag untouched. Clearing ExemptFlag runs
            // OnExemptFlagChanged with false, which does nothing, so the pair cannot loop.
            if (value == true && ExemptFlag == true)
                ExemptFlag = false;
        }

        [ObservableProperty]
        private bool? _exemptFlag;

        partial void OnExemptFlagChanged(bool? value)
        {
            // Mirror of OnDeferredCompFlagChanged: turning exempt on clears deferred compensation.
            // The nested change passes false, which stops the chain after one step.
            if (value == true && DeferredCompFlag == true)
                DeferredCompFlag = false;
        }

        [ObservableProperty]
        private bool? _flag1;

        [ObservableProperty]
        private int? _calcOrder;

        [ObservableProperty]
        private string _param1Title = null!;

        [ObservableProperty]
        private string _param2Title = null!;

        [ObservableProperty]
        private string _param3Title = null!;

        [ObservableProperty]
        private string _param4Title = null!;

        [ObservableProperty]
        private string _param5Title = null!;

        [ObservableProperty]
        private decimal? _param1;

        [ObservableProperty]
        private decimal? _param2;

        [ObservableProperty]
        private decimal? _param3;

        [ObservableProperty]
        private decimal? _param4;

        [ObservableProperty]
        private decimal? _param5;

        [ObservableProperty]
        private string _paramFile1 = null!;

        [ObservableProperty]
        private string _paramFile2 = null!;

        [ObservableProperty]
        private string _pRParam1Title = null!;

        [ObservableProperty]
        private string _pRParam2Title = null!;

        [ObservableProperty]
        private string _pRParam3Title = null!;

        [ObservableProperty]
        private string _pRParam4Title = null!;

        [ObservableProperty]
        private string _pRParam5Title = null!;

        [ObservableProperty]
        private string _pRSParam1Title = null!;

        [ObservableProperty]
        private string _pRSParam2Title = null!;

        [ObservableProperty]
        private string _pRSParam3Title = null!;

        [ObservableProperty]
        private string _bankAddressCode = null!;

        [ObservableProperty]
        private string _bankAccountNbr = null!;

        [ObservableProperty]
        private string _employeeNbr = null!;

        [ObservableProperty]
        private string _w2TaxID = null!;

        [ObservableProperty]
        private bool? _w2StateLocalTax;

        /// <summary>
        /// Gets or sets the W2 box location for the deduction.
        /// 1 = W2Box12, 2 = W2Box14, 3 = W2Box10.
        /// This ensures only one box can be selected at a time.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(W2Box10Selected))]
        [NotifyPropertyChangedFor(nameof(W2Box12Selected))]
        [NotifyPropertyChangedFor(nameof(W2Box14Selected))]
        private int? _w2BoxLocation;

        [ObservableProperty]
        private bool? _depositTypeDeduction;

        [ObservableProperty]
        private bool? _includeBenefitEarnings;

        [ObservableProperty]
        private int? _mersPlanID;

        [ObservableProperty]
        private bool? _mersLoanPaymentFlag;

        [ObservableProperty]
        private int? _contributionSource;

        [ObservableProperty]
        private bool? _missionSquareLoanFlag;

        /// <summary>
        /// Gets or sets the retirement plan associated with the deduction.
        /// Changes update IsMissionSquareCompatible and IsMersCompatible.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsMissionSquareCompatible))]
        [NotifyPropertyChangedFor(nameof(IsMersCompatible))]
        private int? _retirementPlan;

        [ObservableProperty]
        private int? _missionSquarePlanId;

        [ObservableProperty]
        private string _missionSquareContributionType = null!;

        /// <summary>
        /// Starts empty rather than null, so a new record has a non-null status before any load.
        /// </summary>
        [ObservableProperty]
        private string _activeStatus = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether the deduction code is selected/included in the calculation window.
        /// </summary>
        [ObservableProperty]
        private bool _isSelectedForCalc;
    }

}
