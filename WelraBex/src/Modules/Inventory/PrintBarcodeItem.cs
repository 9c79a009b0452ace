/*
 * Holds one inventory code's label row; only Qty, the label count, raises property-change
 * notifications when set.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace WelraBex.Modules.Inventory;

public partial class PrintBarcodeItem : ObservableObject
{
    public string InvCode {get;set;}
    [ObservableProperty]
    private int _qty;
    public DateTime EffDate {get;set;}
    public string Description {get;set;}
}
