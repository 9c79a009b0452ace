// The attached behaviour Irs1099EntryWindow.xaml names (behaviors:ControlBehaviors.Lostfocus).
using System.Windows;
using System.Windows.Input;

namespace WelraBex.Behaviors;

/// <summary>
/// Lostfocus: when the control loses keyboard focus, the bound value is run, a command with the
/// control's DataContext as parameter or an action. The 1099 entry boxes bind the entry's
/// state-tracking reset to it, so each edited box is taken in as soon as focus leaves it.
/// </summary>
public static class ControlBehaviors
{
    public static readonly DependencyProperty LostfocusProperty =
        DependencyProperty.RegisterAttached("Lostfocus", typeof(object), typeof(ControlBehaviors),
            new PropertyMetadata(null, OnLostfocusChanged));

    public static object GetLostfocus(DependencyObject element) => element.GetValue(LostfocusProperty);

    public static void SetLostfocus(DependencyObject element, object value) => element.SetValue(LostfocusProperty, value);

    private static void OnLostfocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UIElement element)
            return;

        element.LostKeyboardFocus -= OnLostKeyboardFocus;
        if (e.NewValue is not null)
            element.LostKeyboardFocus += OnLostKeyboardFocus;
    }

    private static void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (sender is not FrameworkElement element)
            return;

        switch (GetLostfocus(element))
        {
            case ICommand command when command.CanExecute(element.DataContext):
                command.Execute(element.DataContext);
                break;
            case Action action:
                action();
                break;
        }
    }
}
