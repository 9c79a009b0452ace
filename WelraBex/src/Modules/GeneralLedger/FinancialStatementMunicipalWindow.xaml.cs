/*
 * WPF window code-behind deriving from CogBaseWindow; one constructor hands a view model to the
 * base class and binds it, the other only loads the XAML.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.GeneralLedger;

public partial class FinancialStatementMunicipalWindow : CogBaseWindow
{
    public FinancialStatementMunicipalWindow(FinancialStatementMunicipalViewModel vm)
        : base(vm)
    {
        // Setting DataContext before InitializeComponent lets bindings created while the XAML
        // loads resolve against the view model.
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// DataContext stays unset here, so bindings have no source until one is assigned.
    /// </summary>
    public FinancialStatementMunicipalWindow()
    {
        InitializeComponent();
    }
}
