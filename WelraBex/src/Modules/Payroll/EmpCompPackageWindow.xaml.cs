using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// Represents the main window for managing employee compensation packages, providing access to payroll-related views
/// and data entry features.
/// </summary>
/// <remarks>This window extends CogBaseWindow and works with the associated view model to coordinate user
/// interactions and data operations. It relies on XAML declarations for its user interface, and its data grids
/// are disposed when the window is closed.</remarks>
public partial class EmpCompPackageWindow : CogBaseWindow
{
    /// <summary>
    /// Null when the window is built through the parameterless XAML constructor, so every handler
    /// uses null-conditional calls.
    /// </summary>
    private readonly EmpCompPackageViewModel? _vm;

    //Constructor for situation like WindowManager.CreateNewWindow(vm) to work.
    public EmpCompPackageWindow(EmpCompPackageViewModel vm) : base(vm)
    {

        // DataContext is set before InitializeComponent so bindings declared in XAML resolve
        // against the view model from the start.
        DataContext = vm;
        _vm = vm;
        InitializeComponent();
    }

    //constructor for XAML to work.
    public EmpCompPackageWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Deduction drop-down; passes the chosen code to the view model to add a deduction.
    /// </summary>
    private void SfMultiColumnDropDownControl_SelectionChanged(object sender, Syncfusion.UI.Xaml.Grid.SelectionChangedEventArgs e)
    {
        _vm?.NewDedCodeSelected(e.SelectedItem);
    }

    /// <summary>
    /// Bank drop-down handler.
    /// </summary>
    private void SfMultiColumnDropDownControl_SelectionChanged_1(object sender, Syncfusion.UI.Xaml.Grid.SelectionChangedEventArgs e)
    {
        _vm?.NewBankCodeSelected(e.SelectedItem);
    }

    /// <summary>
    /// Benefit drop-down handler.
    /// </summary>
    private void SfMultiColumnDropDownControl_SelectionChanged_2(object sender, Syncfusion.UI.Xaml.Grid.SelectionChangedEventArgs e)
    {
        _vm?.NewBenefitCodeSelected(e.SelectedItem);
    }

    /// <summary>
    /// The grids are disposed before the base close logic runs, while the named controls are still
    /// reachable.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
        MainDataGrid.Dispose();
        BanksGrid.Dispose();
        BankHistGrid.Dispose();
        BenefitsGrid.Dispose();
        DeductionsGrid.Dispose();
        DedHistGrid.Dispose();

        base.OnClosed(e);
    }
}
