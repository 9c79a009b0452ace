/*
 * Window for the rental rate update; the injected constructor hands the view model to the base
 * window and sets it as DataContext.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Equipment;

public partial class UpdateStateRentalRateWindow : CogBaseWindow
{
    public UpdateStateRentalRateWindow(UpdateStateRentalRateViewModel vm) : base(vm)
    {
        InitializeComponent();
        DataContext = vm;
    }

    public UpdateStateRentalRateWindow()
    {
        InitializeComponent();
    }
}
