/*
 * Holds one customer row as a WahooRecord, with most columns written as fields that the MVVM
 * toolkit turns into change-notifying properties. The contacts list and default account object sit
 * beside the columns, and a computed display address stays in step with its five parts.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data.Extensions;
using System.Xml.Serialization;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class Customers : WahooRecord
{
	[AutoGen, PrimaryKey]
	public int CustomerID { get; set; } = -1;

	[ObservableProperty]
	private string _customerCode = String.Empty;

	[ObservableProperty]
	private string _customerName = String.Empty;

	[ObservableProperty]
	private string _customerType;

	/// <summary>
	/// Each address part also raises PropertyChanged for FullAddressForDisplay, since that property
	/// has no field of its own to announce a change.
	/// </summary>
	[ObservableProperty, NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
	private string _address1;

	[ObservableProperty, NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
	private string _address2;

	[ObservableProperty, NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
	private string _city;

	[ObservableProperty, NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
	private string _state;

	[ObservableProperty, NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
	private string _zip;

	[ObservableProperty]
	private string _comments;

	[ObservableProperty] private string _phoneNumber;

	[ObservableProperty]
	private string _fax;

	[ObservableProperty]
	private string _eMail;

	[ObservableProperty]
	public bool? _taxableFlag;

	[ObservableProperty]
	private string _acct1;

	[ObservableProperty]
	private string _acct2;

	[ObservableProperty]
	private string _acct3;

	[ObservableProperty]
	private string _acct4;

	[ObservableProperty]
	private string _acct5;

	[ObservableProperty]
	private string _acct6;

	[ObservableProperty]
	private string _acct7;

	[ObservableProperty]
	private string _acct8;

	[ObservableProperty]
	private string _blanketPONbr;

	[ObservableProperty]
	private string _federalIDNbr;

	[ObservableProperty]
	private string _revenueAccount;

	[ObservableProperty]
	private string _assetAccount;

	[ObservableProperty]
	private int? _daysBeforeDue;

	[ObservableProperty]
	private string _customerStatus;

	[ObservableProperty]
	private string _arInvoiceMemoOverride;

	[ObservableProperty]
	[property: WahooIgnore]
	private WahooTable<Contacts> _customerContacts;

	/// <summary>
	/// These four are plain auto-properties, so setting them raises no PropertyChanged, unlike the
	/// generated ones.
	/// </summary>
	public string ChangeUser { get; set; }

	public DateTime? LastChangeDate { get; set; }

	public string ReasonForChange { get; set; }

	public string ContactName { get; set; }

	[ObservableProperty]
	[property: WahooIgnore]
	private GLAccts _defaultAccountNumber;

	[ObservableProperty]
	private int? _defaultAccountId;

	/// <summary>
	/// Rebuilt from the five address parts on every read.
	/// </summary>
	public string FullAddressForDisplay => StringExtensions.BuildAddressForDisplay(Address1, Address2, City, State, Zip);
}
