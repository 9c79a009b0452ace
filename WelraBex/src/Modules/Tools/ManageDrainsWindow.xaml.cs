using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Tools;

/// <summary>
/// Interaction logic for ManageDrainsWindow.xaml
/// </summary>
public partial class ManageDrainsWindow : CogBaseWindow
{
    public ManageDrainsWindow(ManageDrainsViewModel? vm) : base(vm)
    {
        //This line must be specified to work properly with the CogVVMBase class.
        DataContext = vm;
        InitializeComponent();
    }

    public ManageDrainsWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {        
        // The grid is disposed before base.OnClosed, while the window and its controls are still
        // in place.
        MainDataGrid.Dispose();
        base.OnClosed(e);
    }

}
