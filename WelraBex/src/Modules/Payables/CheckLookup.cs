/*
 * Bindable record for one check row, holding its amounts, identifiers, dates and SOEType. The
 * toolkit's ObservableProperty generator implements each partial property with change
 * notification.
 */
using System;

using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace WelraBex.Modules.Payables;



public partial class CheckLookup : WahooRecord
{
    #region Properties

    [ObservableProperty]
    public partial decimal? Amount { get; set; }

    [ObservableProperty]
    public partial decimal? DiscAmount { get; set; }

    [ObservableProperty]
    public partial string? CheckNbr { get; set; }

    [ObservableProperty]
    public partial DateTime EffDate { get; set; }

    [ObservableProperty]
    public partial int JrnlNbr { get; set; }

    [ObservableProperty]
    public partial string? VendorCode { get; set; }

    /// <summary>
    /// Nullable, unlike EffDate, so a row can carry no cleared date at all.
    /// </summary>
    [ObservableProperty]
    public partial DateTime? CheckCleared { get; set; }

    [ObservableProperty]
    public partial string? SOEType { get; set; }

    #endregion
}
