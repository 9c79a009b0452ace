using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class Funds : WahooRecord
{
    /// <summary>
    /// Unlike every other member this is a plain auto-property, so setting FundId raises no change
    /// notification. A freshly constructed record holds -1 here, not 0, until a key is assigned.
    /// </summary>
    [PrimaryKey, AutoGen]
    public int FundId { get; set; } = -1;

    /// <summary>
    /// The generator names each property by dropping the leading underscore and capitalizing the
    /// first letter, so _accountLink becomes AccountLink. It also declares partial
    /// OnAccountLinkChanging and OnAccountLinkChanged hooks that this class may implement. This is
    /// the only link typed as plain int, so a new record holds 0 here while every later link starts
    /// as null.
    /// </summary>
    [ObservableProperty]
    private int _accountLink;

    /// <summary>
    /// The nullable links from here down to _stateAdjustLink set the order that the string slot
    /// groups below repeat. Null means nothing has been set, and reading .Value on a null link
    /// throws InvalidOperationException, so callers check HasValue first.
    /// </summary>
    [ObservableProperty]
    private int? _payrollCashLink;

    [ObservableProperty]
    private int? _discountEarnedLink;

    [ObservableProperty]
    private int? _accruedPayrollLink;

    [ObservableProperty]
    private int? _accountsPayableLink;

    [ObservableProperty]
    private int? _equipmentRentalLink;

    [ObservableProperty]
    private int? _employerMatchLink;

    [ObservableProperty]
    private int? _accountsPayableCashLink;

    [ObservableProperty]
    private int? _fundBalanceLink;

    [ObservableProperty]
    private int? _expenseCreditLink;

    [ObservableProperty]
    private int? _revenueCreditLink;

    [ObservableProperty]
    private int? _undepositedFundsLink;

    [ObservableProperty]
    private int? _otherAdjustLink;

    [ObservableProperty]
    private int? _signsAdjustLink;

    [ObservableProperty]
    private int? _partsAdjustLink;

    /// <summary>
    /// Only the first character changes case, so _roadMAdjustLink yields RoadMAdjustLink with its
    /// capital M kept as written.
    /// </summary>
    [ObservableProperty]
    private int? _roadMAdjustLink;

    [ObservableProperty]
    private int? _fuelAdjustLink;

    [ObservableProperty]
    private int? _stateAdjustLink;

    /// <summary>
    /// _dueTo and _dueFrom are nullable ints like the links, but no string slot group below
    /// corresponds to them.
    /// </summary>
    [ObservableProperty]
    private int? _dueTo;

    [ObservableProperty]
    private int? _dueFrom;

    /// <summary>
    /// A bool field defaults to false, so a newly constructed fund has IsActive false until
    /// something sets it.
    /// </summary>
    [ObservableProperty]
    private bool _isActive;

    /// <summary>
    /// Description has no initializer and starts as null, and unlike FundNumber it carries no
    /// WahooIgnore.
    /// </summary>
    [ObservableProperty]
    private string? _description;

    /// <summary>
    /// The property: target places WahooIgnore on the generated FundNumber property rather than on
    /// this private field, so anything that reads attributes from the public property sees it. The
    /// string.Empty initializer keeps FundNumber non-null from construction, as its non-nullable
    /// type promises.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string _fundNumber = string.Empty;

    /// <summary>
    /// IsChecked is an observable flag with no ORM attribute, defaulting to false.
    /// </summary>
    [ObservableProperty]
    private bool _isChecked;

    /// <summary>
    /// This starts the string slot groups. Each kind has eight numbered slots, each slot declared
    /// with the same two attributes, so every one generates a notifying property tagged
    /// WahooIgnore. This first group sits in the position of PayrollCashLink, the first nullable
    /// link above.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _payrollAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _payrollAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _payrollAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _payrollAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _payrollAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _payrollAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _payrollAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _payrollAcct8;

    /// <summary>
    /// The second group lines up with DiscountEarnedLink, and like every slot each one starts as
    /// null.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _discountAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _discountAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _discountAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _discountAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _discountAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _discountAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _discountAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _discountAcct8;

    /// <summary>
    /// The Pr abbreviation carries into the generated names, giving AccruedPrAcct1 through
    /// AccruedPrAcct8 in the AccruedPayrollLink position.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _accruedPrAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _accruedPrAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _accruedPrAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _accruedPrAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _accruedPrAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _accruedPrAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _accruedPrAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _accruedPrAcct8;

    /// <summary>
    /// These generate names that begin AcctsPayable, while the matching link is
    /// AccountsPayableLink, so the two prefixes differ in text as well as in suffix.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _acctsPayableAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _acctsPayableAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _acctsPayableAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _acctsPayableAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _acctsPayableAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _acctsPayableAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _acctsPayableAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _acctsPayableAcct8;

    /// <summary>
    /// EquipmentRentalAcct1 through EquipmentRentalAcct8 hold the fifth position, matching
    /// EquipmentRentalLink.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _equipmentRentalAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _equipmentRentalAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _equipmentRentalAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _equipmentRentalAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _equipmentRentalAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _equipmentRentalAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _equipmentRentalAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _equipmentRentalAcct8;

    /// <summary>
    /// The generated setter compares old and new values first. Assigning EmployerMatchAcct3 the
    /// string it already holds raises no notification, while a different string raises both the
    /// changing and the changed events.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _employerMatchAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _employerMatchAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _employerMatchAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _employerMatchAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _employerMatchAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _employerMatchAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _employerMatchAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _employerMatchAcct8;

    /// <summary>
    /// ApCash is the short prefix in the AccountsPayableCashLink position, so these generate
    /// ApCashAcct1 to ApCashAcct8.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _apCashAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _apCashAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _apCashAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _apCashAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _apCashAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _apCashAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _apCashAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _apCashAcct8;

    /// <summary>
    /// The FundBalance group is the eighth, matching FundBalanceLink.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fundBalanceAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fundBalanceAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fundBalanceAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fundBalanceAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fundBalanceAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fundBalanceAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fundBalanceAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fundBalanceAcct8;

    /// <summary>
    /// ExpenseCredit and the RevenueCredit group after it keep the ninth and tenth positions,
    /// matching ExpenseCreditLink and RevenueCreditLink.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _expenseCreditAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _expenseCreditAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _expenseCreditAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _expenseCreditAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _expenseCreditAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _expenseCreditAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _expenseCreditAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _expenseCreditAcct8;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _revenueCreditAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _revenueCreditAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _revenueCreditAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _revenueCreditAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _revenueCreditAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _revenueCreditAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _revenueCreditAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _revenueCreditAcct8;

    /// <summary>
    /// UndepositedFundsAcct1 through UndepositedFundsAcct8 match UndepositedFundsLink, the last
    /// non-adjustment link.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _undepositedFundsAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _undepositedFundsAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _undepositedFundsAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _undepositedFundsAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _undepositedFundsAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _undepositedFundsAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _undepositedFundsAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _undepositedFundsAcct8;

    /// <summary>
    /// From here through the state group, the adjustment groups follow OtherAdjustLink through
    /// StateAdjustLink in the same order as those links are declared.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _otherAdjustAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _otherAdjustAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _otherAdjustAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _otherAdjustAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _otherAdjustAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _otherAdjustAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _otherAdjustAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _otherAdjustAcct8;

    /// <summary>
    /// The Signs group generates SignsAdjustAcct1 through SignsAdjustAcct8, in the SignsAdjustLink
    /// position.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _signsAdjustAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _signsAdjustAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _signsAdjustAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _signsAdjustAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _signsAdjustAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _signsAdjustAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _signsAdjustAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _signsAdjustAcct8;

    /// <summary>
    /// The Parts group holds the PartsAdjustLink position.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _partsAdjustAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _partsAdjustAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _partsAdjustAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _partsAdjustAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _partsAdjustAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _partsAdjustAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _partsAdjustAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _partsAdjustAcct8;

    /// <summary>
    /// The capital M survives here too, generating RoadMAdjustAcct1 through RoadMAdjustAcct8.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _roadMAdjustAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _roadMAdjustAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _roadMAdjustAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _roadMAdjustAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _roadMAdjustAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _roadMAdjustAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _roadMAdjustAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _roadMAdjustAcct8;

    /// <summary>
    /// The Fuel group generates FuelAdjustAcct1 through FuelAdjustAcct8, in the FuelAdjustLink
    /// position.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fuelAdjustAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fuelAdjustAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fuelAdjustAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fuelAdjustAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fuelAdjustAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fuelAdjustAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fuelAdjustAcct7;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _fuelAdjustAcct8;

    /// <summary>
    /// This last group matches StateAdjustLink, the last nullable link. A new link kind keeps the
    /// pairing only if its field goes among the links above and its eight slots go at the same
    /// position here.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _stateAdjustAcct1;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _stateAdjustAcct2;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _stateAdjustAcct3;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _stateAdjustAcct4;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _stateAdjustAcct5;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _stateAdjustAcct6;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _stateAdjustAcct7;

    /// <summary>
    /// Slot 8 is the highest index in every group, and no group declares a ninth, so code that
    /// walks the slots by number stops at eight.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private string? _stateAdjustAcct8;
}
