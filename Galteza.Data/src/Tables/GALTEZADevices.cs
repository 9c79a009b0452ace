/*
 * Device row with a change-notifying name and a nested table of its device-product rows, which is
 * marked WahooIgnore.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public sealed partial class GALTEZADevices : WahooORM.WahooRecord
{
    [ObservableProperty]
    [property: AutoGen, PrimaryKey]
    private int _deviceID = -1;

    [ObservableProperty]
    private string _deviceName = string.Empty;

    [ObservableProperty]
    [property: WahooIgnore]
    private WahooORM.WahooTable<GALTEZADeviceProduct>? _galtezaDeviceProductTable;
}
