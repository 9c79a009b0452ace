/*
 * An attached SelectAllOnFocus flag makes a TextBox select all its text when it gains focus by
 * keyboard or by mouse. Keyboard focus selects at once. For a mouse click, the mouse-capture
 * handler does the selecting and then removes itself, so later clicks in the same focus session
 * place the caret normally. Losing keyboard focus re-arms that handler for the next click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CogUiFramework.Behaviors;

public static class TextSelectionBehavior
{
    public static readonly DependencyProperty SelectAllOnFocusProperty =
        DependencyProperty.RegisterAttached("SelectAllOnFocus", typeof(bool), typeof(TextSelectionBehavior), new FrameworkPropertyMetadata(false, OnSelectAllOnFocusPropertyChanged));

    public static bool GetSelectAllOnFocus(DependencyObject obj)
    {
        return (bool)obj.GetValue(SelectAllOnFocusProperty);
    }

    public static void SetSelectAllOnFocus(DependencyObject obj, bool value)
    {
        obj.SetValue(SelectAllOnFocusProperty, value);
    }

    private static void OnSelectAllOnFocusPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if( sender is not TextBox textBox )
        {
            // Throws for any element that is not a TextBox, whether the value is being set to true
            // or to false.
            throw new ArgumentException("The dependency property can only be attached to a TextBox", nameof(sender));
        }

        if( (bool)e.NewValue )
        {
            // Removing each handler before adding it keeps it attached once, even if the flag is
            // set to true repeatedly.
            textBox.GotMouseCapture -= TextBox_GotMouseCapture;
            textBox.GotMouseCapture += TextBox_GotMouseCapture;
            textBox.GotKeyboardFocus -= TextBox_GotKeyboardFocus;
            textBox.GotKeyboardFocus += TextBox_GotKeyboardFocus;
            textBox.LostKeyboardFocus -= TextBox_LostKeyboardFocus;
            textBox.LostKeyboardFocus += TextBox_LostKeyboardFocus;
        }
        else
        {
            textBox.GotMouseCapture -= TextBox_GotMouseCapture;
            textBox.GotKeyboardFocus -= TextBox_GotKeyboardFocus;
            textBox.LostKeyboardFocus -= TextBox_LostKeyboardFocus;
        }
    }

    private static void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Leaves the text as it is when something is already selected.
        if( sender is TextBox textBox && textBox.SelectionLength == 0 )
        {
            textBox.SelectAll();
        }
    }

    private static void TextBox_GotMouseCapture(object sender, MouseEventArgs e)
    {
        if( sender is not TextBox textBox )
        {
            return;
        }

        if( textBox.SelectionLength == 0 )
        {
            textBox.SelectAll();
        }

        textBox.GotMouseCapture -= TextBox_GotMouseCapture;
    }

    private static void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if( sender is TextBox textbox )
        {
            // Removing before re-adding keeps the handler single when it was still attached
            // because no mouse capture happened during this focus.
            textbox.GotMouseCapture -= TextBox_GotMouseCapture;
            textbox.GotMouseCapture += TextBox_GotMouseCapture;
        }
    }
}
