using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Tools;

/// <summary>
/// Code-behind for the barcode printer setup window.
/// </summary>
public partial class BarcodePrinterWindow : CogBaseWindow
{
    public BarcodePrinterWindow(BarcodePrinterViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public BarcodePrinterWindow()
    {
        InitializeComponent();
    }
}
