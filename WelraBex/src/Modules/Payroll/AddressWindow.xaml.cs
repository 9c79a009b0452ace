/*
 * Hosts the address maintenance view, binding it to an AddressViewModel when one is supplied and
 * disposing the main grid on close.
 */
namespace WelraBex.Modules.Payroll;

/// <summary>
/// Interaction logic for AddressWindow.xaml
/// </summary>
public partial class AddressWindow
{
    public AddressWindow(AddressViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public AddressWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        MainDataGrid.Dispose();

        base.OnClosed(e);
    }
}
