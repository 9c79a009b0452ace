/*
 * Adds caption, naming, toolbar-icon, selection-brush and pull-to-refresh properties to the data
 * grid, plus a command run on row selection. Most properties only store a value for templates and
 * callers to read. RowSelectedCommand is the one with behaviour: its change callback attaches or
 * detaches a SelectionChanged handler. That handler runs the command with the grid's current
 * SelectedItem.
 */
using System.Windows;
using System.Windows.Input;
using Syncfusion.UI.Xaml.Grid;

namespace CogUiFramework.CogUiBase;

/// <summary>How selected rows are painted: by the theme, or with the grid's own RowSelectionBrush.</summary>
public enum RowSelectionBrushMode
{
    Default,
    Custom
}

public partial class CogDataGrid
{
    /// <summary>Name that tells this grid apart from the other grids of its window.</summary>
    public static readonly DependencyProperty GridNameProperty = DependencyProperty.Register(nameof(GridName), typeof(string),
        typeof(CogDataGrid), new PropertyMetadata(string.Empty));
    /// <summary>
    /// Defaults to an empty string rather than null.
    /// </summary>
    public string GridName
    {
        get => (string)GetValue(GridNameProperty);
        set => SetValue(GridNameProperty, value);
    }

    /// <summary>Caption of the grid.</summary>
    public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register(nameof(HeaderText), typeof(string),
        typeof(CogDataGrid), new PropertyMetadata(string.Empty));
    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    /// <summary>Run with the selected item each time a row is selected.</summary>
    public static readonly DependencyProperty RowSelectedCommandProperty = DependencyProperty.Register(nameof(RowSelectedCommand), typeof(ICommand),
        typeof(CogDataGrid), new PropertyMetadata(null, OnRowSelectedCommandChanged));
    public ICommand RowSelectedCommand
    {
        get => (ICommand)GetValue(RowSelectedCommandProperty);
        set => SetValue(RowSelectedCommandProperty, value);
    }

    /// <summary>
    /// Despite the "Is" prefix the type is Visibility, not bool; Collapsed by default, so the icon
    /// shows only when set to Visible.
    /// </summary>
    public static readonly DependencyProperty IsWelcomeTileToolbarIconVisibleProperty = DependencyProperty.Register(nameof(IsWelcomeTileToolbarIconVisible), typeof(Visibility),
        typeof(CogDataGrid), new PropertyMetadata(Visibility.Collapsed));
    public Visibility IsWelcomeTileToolbarIconVisible
    {
        get => (Visibility)GetValue(IsWelcomeTileToolbarIconVisibleProperty);
        set => SetValue(IsWelcomeTileToolbarIconVisibleProperty, value);
    }

    /// <summary>
    /// Also a Visibility that defaults to Collapsed.
    /// </summary>
    public static readonly DependencyProperty IsFoldingToolbarIconVisibleProperty = DependencyProperty.Register(nameof(IsFoldingToolbarIconVisible), typeof(Visibility),
        typeof(CogDataGrid), new PropertyMetadata(Visibility.Collapsed));
    public Visibility IsFoldingToolbarIconVisible
    {
        get => (Visibility)GetValue(IsFoldingToolbarIconVisibleProperty);
        set => SetValue(IsFoldingToolbarIconVisibleProperty, value);
    }

    public static readonly DependencyProperty RowSelectionBrushModeProperty = DependencyProperty.Register(nameof(RowSelectionBrushMode), typeof(RowSelectionBrushMode),
        typeof(CogDataGrid), new PropertyMetadata(RowSelectionBrushMode.Default));
    public RowSelectionBrushMode RowSelectionBrushMode
    {
        get => (RowSelectionBrushMode)GetValue(RowSelectionBrushModeProperty);
        set => SetValue(RowSelectionBrushModeProperty, value);
    }

    /// <summary>Pull-to-refresh is a touch gesture; a desktop grid keeps the setting only.</summary>
    public static readonly DependencyProperty AllowPullToRefreshProperty = DependencyProperty.Register(nameof(AllowPullToRefresh), typeof(bool),
        typeof(CogDataGrid), new PropertyMetadata(false));
    public bool AllowPullToRefresh
    {
        get => (bool)GetValue(AllowPullToRefreshProperty);
        set => SetValue(AllowPullToRefreshProperty, value);
    }

    /// <summary>
    /// Runs each time the command property changes, including a change back to null.
    /// </summary>
    private static void OnRowSelectedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var grid = (CogDataGrid)d;
        // Removing first keeps at most one subscription however often the command is replaced;
        // removing a handler that was never added does nothing.
        grid.SelectionChanged -= grid.RunRowSelectedCommand;
        // A null command leaves the handler detached, so selection changes cost nothing.
        if (e.NewValue is not null)
            grid.SelectionChanged += grid.RunRowSelectedCommand;
    }

    /// <summary>
    /// Uses the grid's SelectedItem at the time of the event rather than the items in the event
    /// args.
    /// </summary>
    private void RunRowSelectedCommand(object sender, GridSelectionChangedEventArgs e)
    {
        var item = SelectedItem;
        // The command is read afresh each time. Selecting a row calls Execute with that item,
        // while clearing the selection gives a null SelectedItem and nothing runs; CanExecute
        // false also skips the call.
        if (item is not null && RowSelectedCommand is { } command && command.CanExecute(item))
            command.Execute(item);
    }
}
