/*
 * Record type with an effective date, an amount and an asset code, each exposed as an observable
 * property generated from its field.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using System.Diagnostics.CodeAnalysis;
using WahooORM;

namespace WelraBex.Modules.FixedAssets;

public partial class Depreciation : WahooRecord
{

    [ObservableProperty]
    private DateTime? _effDate;

    [ObservableProperty]
    private decimal? _amount;

    [ObservableProperty]
    private string? _FACode;
}
