/*
 * Holds one row of third-party pay and withholding amounts; the toolkit's source generator turns
 * each underscored field into a public property that raises change notifications, so the class
 * must stay partial.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class PRThirdPartyPay : WahooRecord
{
    [AutoGen, PrimaryKey]
    public int PRThirdPartyPayId { get; set; }
    /// <summary>
    /// EmpNbr and the key are plain properties, so editing them raises no change notification;
    /// EmpNbr starts empty, not null.
    /// </summary>
    public string EmpNbr { get; set; } = string.Empty;

    [ObservableProperty]
    DateTime _effDate;

    [ObservableProperty]
    decimal? _payAmount;

    [ObservableProperty]
    decimal? _fedWH;

    /// <summary>
    /// The generated property drops the underscore and capitalizes the first letter, giving FICAWH.
    /// </summary>
    [ObservableProperty]
    decimal? _fICAWH;

    [ObservableProperty]
    decimal? _medWH;

    [ObservableProperty]
    string? _stateCode;

    [ObservableProperty]
    decimal? _stateWH;

    [ObservableProperty]
    string? _cityCode;

    [ObservableProperty]
    decimal? _cityWH;

    [ObservableProperty]
    bool? _ficaExempt;

    [ObservableProperty]
    string? _description;
}
