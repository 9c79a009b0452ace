using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CogUiFramework.CogUiBase.CogWindow;
using WahooORM;

namespace WelraBex.Modules.Equipment;

#region WorkOrderViewModelProxy

// Freezable-derived proxy that enables the binding system to pick up changes
// to and from the DataContext's ViewModel property.
public class WorkOrderViewModelProxy : Freezable
{
    // Freezable derived classes must override this method
    // If you want to bind across the tree, you can't use an ElementName or RelativeSource binding.
    // See https://msdn.microsoft.com/en-us/library/aa970683(v=vs.100).aspx for more information.
    protected override Freezable CreateInstanceCore()
    {
        // Freeze and clone create copies through this method, so it must return this same proxy
        // type.
        return new WorkOrderViewModelProxy();
    }

    // ViewModel Dependency Property
    public static readonly DependencyProperty ViewModelProperty =
        DependencyProperty.Register("ViewModel", typeof(WorkOrderViewModel), typeof(WorkOrderViewModelProxy),
            new UIPropertyMetadata(null));

    public WorkOrderViewModel ViewModel
    {
        get => (WorkOrderViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }
}
#endregion

#region EquPmWithName

// Extended data type for PreventiveMaintence that includes the joined Name from Equipment
public class EquPmWithName : Galteza.Data.Tables.EquPm
{
    public string Name { get; set; }

    /// <summary>
    /// WahooIgnore keeps this computed text out of the table mapping.
    /// </summary>
    [WahooIgnore]
    public string DisplayName
    {
        get
        {
            string interval = DisplayInterval;
            // When DisplayInterval is null or empty only Name is shown, with no empty parentheses.
            return !string.IsNullOrEmpty(interval) ? $"{Name} ({interval})" : Name;
        }
    }
}
#endregion

#region WoWSearchFields

// Extended data type for MultiColumnDropDownControl that includes search fields which
// can be populated using the Keywords and Description fields.
public class WoWSearchFields : Galteza.Data.Tables.WorkOrde
{
    [WahooIgnore]
    public string AggregateDescription { get; set; }
    [WahooIgnore]
    public string AggregateName { get; set; }
}
#endregion

// Window for editing Work Order Details.
public partial class WorkOrderWindow : CogBaseWindow
{
    #region Constructor
    // Constructor with ViewModel assigned as the DataContext
    public WorkOrderWindow(WorkOrderViewModel vm) : base(vm)
    {
        // DataContext is set before InitializeComponent so bindings resolve against the view model
        // as the XAML loads.
        DataContext = vm;
        InitializeComponent();
    }

    // Needed for XAML
    public WorkOrderWindow()
    {
        // With no view model the DataContext stays unset, and the handlers using "as" then do
        // nothing.
        InitializeComponent();
    }
    #endregion

    #region Event Handlers

    // CheckBox Unchecked event handler - calls OnCheckClosed in the view model.
    private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        (DataContext as WorkOrderViewModel)?.OnCheckClosed();
    }

    // Event handler for note textbox that enables SpellCheck when a textbox gets keyboard focus
    private void TextBox_EnableSpellCheckOnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // The sender pattern covers TextBox and RichTextBox; other senders are ignored.
        if (sender is TextBoxBase { } tb)
        {
            // Spell-check is only turned on, never off, so once a box has had focus it keeps
            // checking after losing it.
            SpellCheck.SetIsEnabled(tb, true);
        }
    }


    #endregion

    #region Overrides

    // Dispose the data grids when the window is closing
    protected override void OnClosed(EventArgs e)
    {
        // Release the grids before base.OnClosed so teardown runs while the window's own close
        // handling is still pending; all three grids are named in the XAML and are never null
        // here.
        MainDataGrid.Dispose();
        LaborHistGrid.Dispose();
        PartsHistGrid.Dispose();
        base.OnClosed(e);
    }
    #endregion
}
