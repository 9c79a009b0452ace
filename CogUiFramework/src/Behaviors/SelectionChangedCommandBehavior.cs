/*
 * Attached properties let a Selector or a Syncfusion SfDataGrid run an ICommand whenever its
 * selection changes. Setting Command on the element subscribes a static handler to its
 * SelectionChanged event, and clearing Command unsubscribes it. At event time the handler reads
 * Command, CommandParameter and CurrentUsedControl from that same element, so all three must be
 * set on the control itself. The command runs only when CurrentUsedControl is true and CanExecute
 * returns true.
 */
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace CogUiFramework.Behaviors;

public static class SelectionChangedCommandBehavior
{
    /// <summary>
    /// Defaults to false, so the command stays silent until this is set to true on the element,
    /// even when Command is already bound.
    /// </summary>
    public static readonly DependencyProperty CurrentUsedControlProperty =
        DependencyProperty.RegisterAttached("CurrentUsedControl", typeof(bool), typeof(SelectionChangedCommandBehavior), new PropertyMetadata(default));

    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(SelectionChangedCommandBehavior), new PropertyMetadata(null, OnCommandChanged));

    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(SelectionChangedCommandBehavior), new PropertyMetadata(default));

    public static ICommand GetCommand(DependencyObject obj) => (ICommand)obj.GetValue(CommandProperty);

    public static void SetCommand(DependencyObject obj, ICommand value) => obj.SetValue(CommandProperty, value);

    public static object GetCommandParameter(DependencyObject obj) => obj.GetValue(CommandParameterProperty);

    public static void SetCommandParameter(DependencyObject obj, object value) => obj.SetValue(CommandParameterProperty, value);

    public static bool GetCurrentUsedControl(DependencyObject obj) => (bool)obj.GetValue(CurrentUsedControlProperty);
    public static void SetCurrentUsedControl(DependencyObject obj, bool value) => obj.SetValue(CurrentUsedControlProperty, value);


    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if( d is Selector selector )
        {
            // Subscribes only on the null-to-command transition. Replacing one command with
            // another keeps the single subscription, and the handler still uses the new command
            // because it reads Command at each event.
            if( e.NewValue != null && e.OldValue == null )
            {
                selector.SelectionChanged += OnSelection;
                return;
            }
            if( e.NewValue == null && e.OldValue != null )
            {
                selector.SelectionChanged -= OnSelection;
                return;
            }
        }
        else if( d is SfDataGrid grid )
        {
            // Uses the same transitions as the Selector branch. An element of any other type gets
            // no handler, so a Command set on it never runs.
            if( e.NewValue != null && e.OldValue == null )
            {
                grid.SelectionChanged += OnGridSelection;
                return;
            }
            if( e.NewValue == null && e.OldValue != null )
            {
                grid.SelectionChanged -= OnGridSelection;
                return;
            }
        }
    }

    private static void OnSelection(object sender, SelectionChangedEventArgs e)
    {
        if( sender is not Selector selector )
        {
            return;
        }

        object parameter = selector.GetValue(CommandParameterProperty);
        bool? currentUsed = selector.GetValue(CurrentUsedControlProperty) as bool?;
        // With CurrentUsedControl false the event is ignored, even when Command and CanExecute
        // would allow it.
        if( !currentUsed.GetValueOrDefault() )
        {
            return;
        }

        if( selector.GetValue(CommandProperty) is ICommand cmd && cmd.CanExecute(parameter) )
        {
            cmd.Execute(parameter);
        }
    }

    /// <summary>
    /// Mirrors OnSelection for SfDataGrid, which needs its own handler because its SelectionChanged
    /// event uses GridSelectionChangedEventArgs.
    /// </summary>
    private static void OnGridSelection(object sender, GridSelectionChangedEventArgs e)
    {
        if( sender is not SfDataGrid grid )
        {
            return;
        }

        object parameter = grid.GetValue(CommandParameterProperty);
        bool? currentUsed = grid.GetValue(CurrentUsedControlProperty) as bool?;
        if( !currentUsed.GetValueOrDefault() )
        {
            return;
        }

        if( grid.GetValue(CommandProperty) is ICommand cmd && cmd.CanExecute(parameter) )
        {
            cmd.Execute(parameter);
        }
    }
}
