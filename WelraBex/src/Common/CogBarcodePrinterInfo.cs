/*
 * Holds one barcode printer's settings for data binding. The toolkit generates change-notifying
 * properties from the marked fields, but ConnectionString does not notify.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace WelraBex.Common;

public partial class CogBarcodePrinterInfo : ObservableObject
{
    [ObservableProperty]
    private string? _printerName;

    [ObservableProperty]
    private string? _labelSize;

    [ObservableProperty]
    private bool _defaultPrinter;

    [ObservableProperty]
    private BarcodePrinterConnectionTypes _connectionType;

    public string ConnectionString { get; set; } = null!;

    public override string ToString() => PrinterName ?? string.Empty;
}
