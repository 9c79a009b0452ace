/*
 * Hosts the 1094-C maintenance view. The injecting constructor binds the view model as DataContext
 * before building the XAML, and closing the window disposes the main data grid before the base
 * close handling runs.
 */
using System.Windows.Controls;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.HumanResources;

/// <summary>
/// Interaction logic for Healthcare1094CInfoWindow.xaml
/// </summary>
public partial class Healthcare1094CInfoWindow : CogBaseWindow
{
    public Healthcare1094CInfoWindow(Healthcare1094CInfoViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public Healthcare1094CInfoWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        MainDataGrid.Dispose();
        base.OnClosed(e);
    }
}
