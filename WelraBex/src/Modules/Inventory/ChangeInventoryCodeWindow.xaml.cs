/*
 * Code-behind for the change-inventory-code window; the view-model constructor hands the model to
 * the base class and binds it before XAML loads.
 */
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;

namespace WelraBex.Modules.Inventory;

public partial class ChangeInventoryCodeWindow
{
    public ChangeInventoryCodeWindow(ChangeInventoryCodeViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }
    public ChangeInventoryCodeWindow()
    {
        InitializeComponent();
    }

}
