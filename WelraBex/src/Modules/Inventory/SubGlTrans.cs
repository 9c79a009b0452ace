/*
 * Observable record holding an inventory code with received quantity, amount and receive date,
 * each raising change notifications through toolkit-generated property bodies.
 */
namespace WelraBex.Modules.Inventory;

using System;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

public partial class SubGlTrans : WahooRecord
{
    [ObservableProperty]
    public partial string InvCode { get; set; }

    [ObservableProperty]
    public partial decimal? QtyReceived { get; set; }

    [ObservableProperty]
    public partial decimal? Amount { get; set; }

    [ObservableProperty]
    public partial DateTime? DateReceived { get; set; }
}
