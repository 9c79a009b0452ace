/*
 * Adds a maintenance button to the right side of the window header, placed first among the header
 * items and bound to ShowParentWindowCommand, and exposes a data grid through a dependency
 * property.
 */
using System.Data.SqlTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Syncfusion.Windows.Tools.Controls;
using Syncfusion.UI.Xaml.Grid;


namespace CogUiFramework.CogUiBase.CogWindow;

public partial class CogMaintSearchWindow : CogBaseWindow
{
    /// <summary>
    /// No default value or change callback is registered, so the grid is null until assigned or
    /// bound.
    /// </summary>
    public static readonly DependencyProperty MainDataGridProperty = DependencyProperty.Register(nameof(MainDataGrid), typeof(SfDataGrid), typeof(CogMaintSearchWindow));
    public SfDataGrid MainDataGrid { get { return (SfDataGrid)GetValue(MainDataGridProperty); } set { SetValue(MainDataGridProperty, value); } }

    public ButtonAdv ShowParentWindowButton { get; }

    public CogMaintSearchWindow() : base()
    {
        InitializeComponent();
        ShowParentWindowButton = new()
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0, 0, 0, 0),
            Margin = new Thickness(0, 0, 5, 0),
            SizeMode = SizeMode.Small,
            Command = ShowParentWindowCommand,
            Visibility = Visibility.Visible,
            Label = "Maint",
            Focusable = false,
            IsTabStop = false,
            ToolTip = "Maintenance Window"
        };
        // Without this, clicks on the button inside the title-bar chrome would go to the window
        // chrome instead of the button.
        Syncfusion.Windows.WindowChrome.SetIsHitTestVisibleInChrome(ShowParentWindowButton, true);
        // The icon is looked up by resource key, so it follows later resource changes.
        ShowParentWindowButton.SetResourceReference(ButtonAdv.SmallIconProperty, "ShowParentFormIcon");
        (RightHeaderItemsSource as ObservableCollection<object>)?.Insert(0, ShowParentWindowButton);
    }
}
