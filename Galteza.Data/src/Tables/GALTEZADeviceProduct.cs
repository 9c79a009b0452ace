/*
 * Device-to-product link row whose observable fields become change-notifying properties;
 * ProductName carries WahooIgnore, unlike the other columns.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public sealed partial class GALTEZADeviceProduct : WahooORM.WahooRecord
{
    [AutoGen, PrimaryKey]
    public int ID { get; set; } = -1;

    [ObservableProperty]
    private Guid? _deviceGuid;

    [ObservableProperty]
    private bool _productActive;

    [ObservableProperty]
    private string _deviceCode = string.Empty;

    [ObservableProperty]
    private DateTime? _registrationDate;

    [ObservableProperty]
    private short _productID;

    [ObservableProperty]
    private int? _deviceID;

    [ObservableProperty]
    [property: WahooIgnore]
    private string? _productName;
}
