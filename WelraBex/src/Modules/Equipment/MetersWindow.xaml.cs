/*
 * Defines an observable row of equipment meter readings (hours and miles, each with a date and
 * source) and the code-behind for a window that works with them. The window subscribes to the view
 * model's MeterSubmitted event to put keyboard focus back on the text box inside EquBox. It also
 * submits when Enter is pressed in a numeric box, scrolls the grid to a newly selected row, and
 * disposes the grid on close.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Utility;

using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Equipment;

using EquType = int;

public partial class MeterTableRow : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    public EquType EquId { get; set; }
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    public partial DateTime? HoursDate { get; set; }
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    public partial decimal? Hours { get; set; }        
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    public partial DateTime? MilesDate { get; set; }
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    public partial decimal? Miles { get; set; }
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    public partial string MilesSource { get; set; }
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    public partial string HoursSource { get; set; }
    public string EquCode { get; set; } = string.Empty;
}

public partial class MetersWindow : CogBaseWindow
{

    public MetersWindow(MetersViewModel vm) : base(vm)
    {
        DataContext = vm;
        // Removing before adding keeps a single subscription if this handler was already attached
        // to the same view model.
        vm.MeterSubmitted -= GoToEquBox;
        vm.MeterSubmitted += GoToEquBox;
        InitializeComponent();
    }

    void GoToEquBox()
    {
        // The text box is searched among EquBox's descendants; if none is found, focus is left
        // unchanged.
        if (GridUtil.FindDescendantChildByType(EquBox, typeof(TextBox)) is TextBox textBox)
        {
            Keyboard.Focus(textBox);
        }
    }

    /// <summary>
    /// This constructor leaves DataContext unset, while DoubleTextBox_KeyDown casts DataContext to
    /// MetersViewModel.
    /// </summary>
    public MetersWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        MetersGrid.Dispose();
        base.OnClosed(e);
    }

    private void Window_Rendered(object sender, EventArgs e)
    {
        Keyboard.Focus(DateBox);
    }

    private void MetersGrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
    {
        // Only the first added item is used, so a cleared selection or a sender that is not the
        // grid just returns.
        if (sender is not SfDataGrid dg || e.AddedItems.FirstOrDefault() is not GridRowInfo ri)
        {
            return;
        }

        dg.ScrollInView(new Syncfusion.UI.Xaml.ScrollAxis.RowColumnIndex(ri.RowIndex, 0));
    }

    private void DoubleTextBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            ((MetersViewModel)DataContext).SubmitCommand.Execute(null);
            // Marking the key handled stops Enter from being processed further after the submit.
            e.Handled = true;
        }
    }
}
