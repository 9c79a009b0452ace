#region

using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;
using System.Windows.Controls;
using WelraBex.Common;
using Galteza.Data.Tables;
using CogUiFramework.CogUiBase;
using Syncfusion.Windows.Controls.Input;

#endregion


namespace WelraBex.Modules.Payroll;


///<summary>
/// Interaction logic for BankTypesWindow.xaml
///</summary>
public partial class BankTypesWindow
{

    #region Constructor

    ///<summary>
    /// Initializes a new instance of the <see cref="BankTypesWindow"/> class.
    ///</summary>
    ///<param name="vm">The window's data context object.</param>
    public BankTypesWindow(BankTypesViewModel vm) : base(vm)
    {
        // The data context is set before InitializeComponent so bindings resolve against the view
        // model on first load.
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// Parameterless constructor used by the XAML designer; no data context is assigned here.
    /// </summary>
    public BankTypesWindow() 
    {
        InitializeComponent();
    }

    #endregion

    protected override void OnClosed(EventArgs e)
    {
        // Both grids are disposed before the base close so their resources are released while the
        // window still exists; prtypesgrid is disposed here because it is declared in this
        // window's XAML.
        MainDataGrid.Dispose();
        prtypesgrid.Dispose();
        base.OnClosed(e);
    }
}
