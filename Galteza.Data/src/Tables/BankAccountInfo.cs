/*
 * Defines a bank account record for the WahooORM layer whose fields turn into change-notifying
 * properties through the CommunityToolkit source generator. The class must stay partial so the
 * generator can add those properties beside the fields. Bindings and callers work with the
 * generated properties, such as Name or AccountNumber, rather than the underscore fields.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class BankAccountInfo : WahooRecord
{
    /// <summary>
    /// The key starts at -1 instead of the default 0, and AutoGen marks it as a generated key.
    /// </summary>
    [PrimaryKey, AutoGen]
    public int BankAccountInfoId { get; set; } = -1;

    /// <summary>
    /// Each field here becomes a public property named without the underscore, with the first
    /// letter capitalized.
    /// </summary>
    [ObservableProperty] private string _name;
    [ObservableProperty] private string _accountNumber;
    [ObservableProperty] private string _routingNumber;
    [ObservableProperty] private string _bankAccountDescription;

    [ObservableProperty] private int? _accountType;
    [ObservableProperty] private int? _positivePayType;
    [ObservableProperty] private string _positivePayMisc;

    [ObservableProperty] private decimal? _openingBalance;
    [ObservableProperty] private DateTime? _openingDate;
    [ObservableProperty] private bool _isClosed;

    [ObservableProperty] private string _immediateDestination;
    [ObservableProperty] private string _immediateDestinationName;
    [ObservableProperty] private string _immediateOrigin;
    [ObservableProperty] private string _immediateOriginName;
    [ObservableProperty] private string _referenceCode;

    [ObservableProperty] private string _companyIdentification;
    [ObservableProperty] private string _companyDiscretionaryData;
    [ObservableProperty] private string _originatingDfiIdentification;
    [ObservableProperty] private string _routingNumberOfAchOperator;

    [ObservableProperty] private bool? _includeCreditEntry;
    [ObservableProperty] private string _companyName;
    [ObservableProperty] private bool? _includeAchBlocking;

    /// <summary>
    /// The property target puts WahooIgnore on the generated BankToAccountMapTable property rather
    /// than on the backing field.
    /// </summary>
    [property: WahooIgnore][ObservableProperty] private WahooTable<BankToAccountMap> _bankToAccountMapTable;

    public BankAccountInfo() {}
}
