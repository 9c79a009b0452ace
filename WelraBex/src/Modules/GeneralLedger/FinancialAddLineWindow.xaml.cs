/*
 * Code-behind for a dialog that binds to a FinancialAddLineViewModel. Changing the drop-down
 * selection or the date asks the view model to add adjustments for the selected budget line.
 * Cancel releases the view model's property notification and returns false, while the other button
 * returns true.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;

namespace WelraBex.Modules.GeneralLedger;

public partial class FinancialAddLineWindow : CogBaseWindow
{
    public FinancialAddLineViewModel? Aldvm { get; set; }
    
    public FinancialAddLineWindow(FinancialAddLineViewModel vm) : base(vm)
    {
        DataContext = vm;

        Aldvm = vm;

        InitializeComponent();
    }

    /// <summary>
    /// With this constructor Aldvm stays null, so every handler's null-conditional check makes it
    /// do nothing beyond setting DialogResult.
    /// </summary>
    public FinancialAddLineWindow()
    {
        InitializeComponent();
    }

    private void Button_ClickCancel(object sender, RoutedEventArgs e)
    {
        Aldvm?.ReleasePropertyNotify();
        DialogResult = false;
    }

    private void SfMultiColumnDropDownControl_SelectionChanged(object sender, Syncfusion.UI.Xaml.Grid.SelectionChangedEventArgs e)
    {
        // Skips AddAdjustments when there is no view model or no budget line is selected yet.
        if(Aldvm?.SelectedBudgetLine == null)
        {
            return;
        }

        Aldvm.AddAdjustments();
    }

    private void ButtonAdv_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }

    private void DateTimeEdit_SelectionChanged(object sender, RoutedEventArgs e)
    {
        // The same guard as the drop-down handler, so a date change only adds adjustments once a
        // budget line exists.
        if (Aldvm?.SelectedBudgetLine == null)
        {
            return;
        }

        Aldvm.AddAdjustments();
    }
}
