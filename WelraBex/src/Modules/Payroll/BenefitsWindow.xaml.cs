#region

using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;
using System.Windows.Controls;
using WelraBex.Common;
using Galteza.Data.Tables;
using CogUiFramework.CogUiBase;

#endregion


namespace WelraBex.Modules.Payroll;


///<summary>
///Interaction logic for BenefitsWindow.xaml
///</summary>
public partial class BenefitsWindow
{

	#region Constructor

	///<summary>
	///Initializes a new instance of the <see cref="BenefitsWindow"/> class.
	///</summary>
	///<param name="vm">The window's data context object.</param>
	public BenefitsWindow(BenefitsViewModel vm) : base(vm)
	{
		// The data context is set before InitializeComponent so the drop-down bindings resolve on
		// first load.
		DataContext = vm;
		InitializeComponent();
	}

    /// <summary>
    /// Parameterless constructor used by the XAML designer; no data context is assigned here.
    /// </summary>
    public BenefitsWindow() 
	{
		InitializeComponent();
	}

	#endregion

    protected override void OnClosed(EventArgs e)
    {
        // The grid is disposed before the base close so its resources are released while the
        // window still exists.
        MainDataGrid.Dispose();
        base.OnClosed(e);
    }
}
