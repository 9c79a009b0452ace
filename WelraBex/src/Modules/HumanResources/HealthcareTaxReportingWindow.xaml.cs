/*
 * Hosts the healthcare tax reporting view, binds it to a supplied view model, and disposes its
 * employees and covered dependents grids when the window closes.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using DataGrid = CogUiFramework.CogUiBase.CogDataGrid;
using TextBox = System.Windows.Controls.TextBox;
using RichTextBox = System.Windows.Controls.RichTextBox;

namespace WelraBex.Modules.HumanResources;

/// <summary>
/// Interaction logic for HealthcareTaxReportingWindow.xaml
/// </summary>
public partial class HealthcareTaxReportingWindow : CogBaseWindow
{

    public HealthcareTaxReportingWindow(HealthcareTaxReportingViewModel vm) : base(vm)
    {
        // The data context is set before InitializeComponent, so bindings created while the markup
        // loads already find the view model.
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// This constructor leaves the data context unset, so bindings have no source until one is
    /// assigned.
    /// </summary>
    public HealthcareTaxReportingWindow()
    {
        InitializeComponent();
        
    }

    protected override void OnClosed(EventArgs e)
    {
        // Both grids are disposed before the base close handling runs.
        EmployeesDataGrid.Dispose();
        CoveredDependentsGrid.Dispose();
        base.OnClosed(e);
    }
}
