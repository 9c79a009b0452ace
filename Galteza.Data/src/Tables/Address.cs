/*
 * Address record whose private fields become bindable properties through the CommunityToolkit
 * source generator. Each of the five address-part fields also raises change notices for the two
 * computed display strings, and Category raises one for DisplayCategory. Marking the address
 * verified fills in today's date when none is set.
 */
namespace Galteza.Data.Tables;

using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using WahooORM;

public partial class Address : WahooRecord
{
    [PrimaryKey, AutoGen]
    public int AddressId { get; set; } = -1;

    [ObservableProperty]
    private string _addressCode = string.Empty;

    [ObservableProperty]
    private string? _name;

    [ObservableProperty]
    private decimal? _rate;

    /// <summary>
    /// The display properties are getters with no backing field, so without these attributes bound
    /// views would not refresh when a part changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    [NotifyPropertyChangedFor(nameof(AddressForOneLineDisplay))]
    private string? _address1;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    [NotifyPropertyChangedFor(nameof(AddressForOneLineDisplay))]
    private string? _address2;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    [NotifyPropertyChangedFor(nameof(AddressForOneLineDisplay))]
    private string? _city;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    [NotifyPropertyChangedFor(nameof(AddressForOneLineDisplay))]
    private string? _state;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
    [NotifyPropertyChangedFor(nameof(AddressForOneLineDisplay))]
    private string? _zipCode;

    [ObservableProperty]
    private string? _contact;

    [ObservableProperty]
    private string? _phoneNbr;

    [ObservableProperty]
    private string? _ext;

    [ObservableProperty]
    private string? _faxNbr;

    [ObservableProperty]
    private string? _emailAddress;

    [ObservableProperty]
    private string? _dDRoutingNbr;

    [ObservableProperty]
    private string? _dDAccountNbr;

    [ObservableProperty]
    private bool? _addressVerified;

    /// <summary>
    /// Starts as false, while AddressVerified starts as null.
    /// </summary>
    [ObservableProperty]
    private bool? _voucherOnly = false;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayCategory))]
    private int _category;

    [ObservableProperty]
    private DateTime? _lastDateVerified;

    public string FullAddressForDisplay => StringExtensions.BuildAddressForDisplay(Address1, Address2, City, State, ZipCode);

    /// <summary>
    /// String concatenation turns a null part into empty text. For example, Address1 "12 Main",
    /// City null and State "TX" give "12 Main  TX", with a double space. Address2 and ZipCode are
    /// left out.
    /// </summary>
    public string AddressForOneLineDisplay => Address1 + " " + City + " " + State;

    /// <summary>
    /// When Category matches no AddressType member, Enum.GetName returns null, and the result falls
    /// back to an empty string.
    /// </summary>
    public string DisplayCategory => Enum.GetName((AddressType)Category) ?? string.Empty;


    /// <summary>
    /// Generated hook that runs after AddressVerified changes. An existing date is kept, and
    /// setting false or null leaves LastDateVerified untouched.
    /// </summary>
    partial void OnAddressVerifiedChanged(bool? value)
    {
        if (value == true)
        {
            if (!LastDateVerified.HasValue)
            {
                LastDateVerified = DateTime.Today;
            }
        }
    }
}
