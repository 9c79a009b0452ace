/*
 * Holds one row of a SQL view listing general-ledger distribution lines as a bindable record. The
 * CommunityToolkit source generator turns each private field marked ObservableProperty into a
 * public property that raises change notifications, which is why the class is declared partial.
 * TransactionId and LevelKey are plain auto-properties, and the WahooIgnore attribute excludes
 * LevelKey from WahooORM mapping. Payee has no storage of its own: it is computed on each read
 * from SOE and one of three code fields, and setting SOE also announces a Payee change.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;

using WahooORM;


namespace Galteza.Data.SqlViews;

/// <summary>
/// One general-ledger distribution line as listed by the distributions view.
/// </summary>
/// <remarks>
/// WahooORM SQL View class
/// </remarks>
public partial class GltDistributionsListView : WahooRecord
{
	/// <summary>
	/// A plain auto-property, so assigning TransactionId raises no change notification, unlike the
	/// generated properties below.
	/// </summary>
	[PrimaryKey, AutoGen]
	public int TransactionId { get; set; } //NOT NULL
	
	/// <summary>
	/// The generated property names drop the leading underscore and capitalize the first letter, so
	/// _laborAmount becomes LaborAmount, _sOE becomes SOE and _pONbr becomes PONbr. Nullable fields
	/// match the columns whose trailing notes lack NOT NULL.
	/// </summary>
	[ObservableProperty]
	private decimal? _laborAmount; //DECIMAL
	
	[ObservableProperty]
	private decimal? _equipmentAmount; //DECIMAL
	
	[ObservableProperty]
	private decimal? _materialAmount; //DECIMAL
	
	[ObservableProperty]
	private decimal? _voucherAmount; //DECIMAL
	
	[ObservableProperty]
	private decimal? _miscAmount; //MONEY
	
	[ObservableProperty]
	private decimal? _receiptAmount; //DECIMAL
	
	[ObservableProperty]
	private decimal? _fringeAmount; //DECIMAL
	
	/// <summary>
	/// Acct1 starts as an empty string rather than null, matching its NOT NULL column, so a record
	/// that has not been loaded yet reads "" here.
	/// </summary>
	[ObservableProperty]
	private string _acct1 = string.Empty; //NOT NULL VARCHAR
	
	[ObservableProperty]
	private string? _acct2; //VARCHAR
	
	[ObservableProperty]
	private string? _acct3; //VARCHAR
	
	[ObservableProperty]
	private string? _acct4; //VARCHAR
	
	[ObservableProperty]
	private string? _acct5; //VARCHAR
	
	[ObservableProperty]
	private string? _acct6; //VARCHAR
	
	[ObservableProperty]
	private string? _acct7; //VARCHAR
	
	[ObservableProperty]
	private string? _acct8; //VARCHAR
	
	[ObservableProperty]
	private string? _sOEType; //VARCHAR
	
	/// <summary>
	/// Setting SOE also raises a change for Payee, because Payee is computed from SOE. Changing
	/// only EmpNbr, VendorCode or CustomerCode raises no Payee change, so a bound Payee refreshes
	/// only when SOE is set.
	/// </summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(Payee))]
	private string _sOE = string.Empty; //NOT NULL VARCHAR
	
	[ObservableProperty]
	private int _jrnlNbr; //NOT NULL INT
	
	[ObservableProperty]
	private int _jrnlLine; //NOT NULL INT
	
	[ObservableProperty]
	private int? _sOEControlNbr;
	
	[ObservableProperty]
	private int? _month; //INT
	
	[ObservableProperty]
	private decimal? _qty; //DECIMAL
	
	[ObservableProperty]
	private decimal? _amount; //DECIMAL
	
	[ObservableProperty]
	private string? _invoiceNbr; //VARCHAR
	
	[ObservableProperty]
	private DateTime? _invoiceDate; //DATETIME
	
	/// <summary>
	/// EffDate is not nullable, so an unloaded record holds default(DateTime). EffYear, EffMonth
	/// and EffQuarter are separate stored fields and are not derived from EffDate here.
	/// </summary>
	[ObservableProperty]
	private DateTime _effDate; //NOT NULL DATETIME
	
	[ObservableProperty]
	private short? _effYear;
	
	[ObservableProperty]
	private short? _effMonth;
	
	[ObservableProperty]
	private short? _effQuarter;
	
	[ObservableProperty]
	private DateTime? _postDate;
	
	[ObservableProperty]
	private string? _postBy; //VARCHAR
	
	[ObservableProperty]
	private DateTime? _changedDate; //DATETIME
	
	[ObservableProperty]
	private string? _changedBy; //VARCHAR
	
	[ObservableProperty]
	private decimal? _rate; //DECIMAL
	
	[ObservableProperty]
	private decimal? _annualPlan; //DECIMAL
	
	[ObservableProperty]
	private decimal? _budget; //DECIMAL
	
	[ObservableProperty]
	private decimal? _stateAmount; //DECIMAL
	
	[ObservableProperty]
	private string? _acctType; //VARCHAR
	
	[ObservableProperty]
	private string? _description; //VARCHAR
	
	[ObservableProperty]
	private string? _memo; //VARCHAR
	
	[ObservableProperty]
	private string? _activity; //VARCHAR
	
	[ObservableProperty]
	private string? _empNbr; //VARCHAR
	
	[ObservableProperty]
	private string? _hrsType; //VARCHAR
	
	[ObservableProperty]
	private string? _equNbr; //VARCHAR
	
	[ObservableProperty]
	private string? _stateCode; //VARCHAR
	
	[ObservableProperty]
	private string? _invCode; //VARCHAR
	
	[ObservableProperty]
	private string? _invCode2; //VARCHAR
	
	[ObservableProperty]
	private string? _units; //VARCHAR
	
	[ObservableProperty]
	private string? _vendorCode; //VARCHAR
	
	[ObservableProperty]
	private DateTime? _discountDate;
	
	[ObservableProperty]
	private DateTime? _netDate;
	
	[ObservableProperty]
	private decimal? _discAmount; //DECIMAL
	
	[ObservableProperty]
	private string? _customerCode; //VARCHAR
	
	[ObservableProperty]
	private string? _costCenter; //VARCHAR
	
	[ObservableProperty]
	private string? _ticketNbr; //VARCHAR
	
	[ObservableProperty]
	private string? _pONbr; //VARCHAR
	
	[ObservableProperty]
	private DateTime? _pODate;
	
	[ObservableProperty]
	private decimal? _priceEach; //DECIMAL
	
	[ObservableProperty]
	private decimal? _handlingCharge; //DECIMAL
	
	[ObservableProperty]
	private string? _checkNbr; //VARCHAR
	
	[ObservableProperty]
	private string? _voucherNbr; //VARCHAR
	
	[ObservableProperty]
	private DateTime? _betaConvertDate;
	
	[ObservableProperty]
	private int? _flag1;
	
	[ObservableProperty]
	private int? _flag2;
	
	[ObservableProperty]
	private int? _flag3;
	
	[ObservableProperty]
	private int? _flag4;
	
	[ObservableProperty]
	private bool? _opStk;
	
	[ObservableProperty]
	private string? _filler1;
	
	[ObservableProperty]
	private int? _wONbr;
	
	[ObservableProperty]
	private int? _wOLineNbr;
	
	[ObservableProperty]
	private string? _invenType;
	
	[ObservableProperty]
	private decimal? _qty2;
	
	[ObservableProperty]
	private decimal? _miscQty;
	
	[ObservableProperty]
	private decimal? _misc2Qty;
	
	[ObservableProperty]
	private int? _flag5;
	
	[ObservableProperty]
	private int? _flag6;
	
	[ObservableProperty]
	private string? _extraString1;
	
	[ObservableProperty]
	private decimal? _extraCurrency1;
	
	[ObservableProperty]
	private DateTime? _extraDate1;
	
	[ObservableProperty]
	private decimal? _extraPRRate;
	
	[ObservableProperty]
	private string? _invenType2;
	
	[ObservableProperty]
	private decimal? _encumbrance; //DECIMAL
	
	[ObservableProperty]
	private string? _fACode;
	
	[ObservableProperty]
	private bool? _mersExempt;
	
	[ObservableProperty]
	private decimal? _bankHours; //DECIMAL
	
	[ObservableProperty]
	private string? _stateLicenseNbr; //VARCHAR
	
	[ObservableProperty]
	private bool? _taxable;
	
	[ObservableProperty]
	private string? _nullField; //VARCHAR
	
	[ObservableProperty]
	private string? _jobTypeCode; //VARCHAR
	
	[ObservableProperty]
	private decimal? _jobTypeQty; //DECIMAL
	
	[ObservableProperty]
	private int? _imageID;
	
	/// <summary>
	/// Even with its capital T, the field still generates a property named TimecardTransId.
	/// </summary>
	[ObservableProperty]
	private int? _TimecardTransId;
	
	[ObservableProperty]
	private DateTime? _checkCleared;
	
	/// <summary>
	/// IsSelected and IsDeposited are non-nullable and start false, unlike the nullable bool fields
	/// above.
	/// </summary>
	[ObservableProperty]
	private bool _isSelected = false;
	
	[ObservableProperty]
	private bool _isDeposited = false;
	
	[ObservableProperty]
	private int? _referenceId;
	
	[ObservableProperty]
	private string? _jrnlDescription; //VARCHAR
	
	[ObservableProperty]
	private int _glAcctId;
	
	/// <summary>
	/// A read-only value with no backing field. It picks the code field that matches the line's
	/// SOE, so it always reflects the current field values.
	/// </summary>
	public string? Payee
	{
		get
		{
			// The match is exact and case-sensitive. For example, SOE "AP" returns VendorCode,
			// while "ap" or "GL" returns an empty string. A matched case can still return null
			// when its field is null.
			return SOE switch
			{
				"PR" => EmpNbr,
				"AP" => VendorCode,
				"DEP" => CustomerCode,
				_ => string.Empty
			};
		}
	}
	
	/// <summary>
	/// LevelKey is excluded from WahooORM mapping and has no change notification.
	/// </summary>
	[WahooIgnore]
	public string? LevelKey { get; set; }

	#region Constructor

	/// <summary>
	/// Sets no state, so every field keeps its initializer or its type default.
	/// </summary>
	public GltDistributionsListView()
	{
	}

	#endregion

}
