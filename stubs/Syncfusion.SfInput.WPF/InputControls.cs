// Stand-ins for Syncfusion.Windows.Controls.Input.SfGridSplitter and SfDateTimeEdit
// (Syncfusion.SfInput.WPF): WPF's GridSplitter, and the DateTimeEdit date picker with a clear
// button setting.
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;

namespace Syncfusion.Windows.Controls.Input;

public class SfGridSplitter : GridSplitter
{
}

public class SfDateTimeEdit : DateTimeEdit
{
    public static readonly DependencyProperty ShowClearButtonProperty =
        DependencyProperty.Register(nameof(ShowClearButton), typeof(bool), typeof(SfDateTimeEdit), new PropertyMetadata(false));
    public bool ShowClearButton
    {
        get => (bool)GetValue(ShowClearButtonProperty);
        set => SetValue(ShowClearButtonProperty, value);
    }
}
