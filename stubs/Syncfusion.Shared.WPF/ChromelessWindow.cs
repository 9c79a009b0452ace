// Stand-in for Syncfusion.Windows.Shared.ChromelessWindow (Syncfusion.Shared.WPF): a Window whose
// default template (Themes/Generic.xaml) draws a title bar with the icon, the title, the items of
// RightHeaderItemsSource and the minimise/maximise/close buttons.
using System.Collections;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Syncfusion.Windows.Shared;

public class ChromelessWindow : Window
{
    static ChromelessWindow()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ChromelessWindow), new FrameworkPropertyMetadata(typeof(ChromelessWindow)));
    }

    public ChromelessWindow()
    {
        CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (_, _) => SystemCommands.CloseWindow(this)));
        CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (_, _) => SystemCommands.MinimizeWindow(this)));
        CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, (_, _) =>
        {
            if (WindowState == WindowState.Maximized)
                SystemCommands.RestoreWindow(this);
            else
                SystemCommands.MaximizeWindow(this);
        }));
    }

    public static readonly DependencyProperty UseNativeChromeProperty =
        DependencyProperty.Register(nameof(UseNativeChrome), typeof(bool), typeof(ChromelessWindow), new PropertyMetadata(false));
    public bool UseNativeChrome
    {
        get => (bool)GetValue(UseNativeChromeProperty);
        set => SetValue(UseNativeChromeProperty, value);
    }

    public static readonly DependencyProperty ShowIconProperty =
        DependencyProperty.Register(nameof(ShowIcon), typeof(bool), typeof(ChromelessWindow), new PropertyMetadata(true));
    public bool ShowIcon
    {
        get => (bool)GetValue(ShowIconProperty);
        set => SetValue(ShowIconProperty, value);
    }

    public static readonly DependencyProperty ShowMinimizeButtonProperty =
        DependencyProperty.Register(nameof(ShowMinimizeButton), typeof(bool), typeof(ChromelessWindow), new PropertyMetadata(true));
    public bool ShowMinimizeButton
    {
        get => (bool)GetValue(ShowMinimizeButtonProperty);
        set => SetValue(ShowMinimizeButtonProperty, value);
    }

    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(ChromelessWindow), new PropertyMetadata(default(CornerRadius)));
    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    public static readonly DependencyProperty RightHeaderItemsSourceProperty =
        DependencyProperty.Register(nameof(RightHeaderItemsSource), typeof(IEnumerable), typeof(ChromelessWindow), new PropertyMetadata(null));
    public IEnumerable RightHeaderItemsSource
    {
        get => (IEnumerable)GetValue(RightHeaderItemsSourceProperty);
        set => SetValue(RightHeaderItemsSourceProperty, value);
    }

    public static readonly DependencyProperty TitleBarHeightProperty =
        DependencyProperty.Register(nameof(TitleBarHeight), typeof(double), typeof(ChromelessWindow), new PropertyMetadata(30d));
    public double TitleBarHeight
    {
        get => (double)GetValue(TitleBarHeightProperty);
        set => SetValue(TitleBarHeightProperty, value);
    }

    public static readonly DependencyProperty TitleBarBackgroundProperty =
        DependencyProperty.Register(nameof(TitleBarBackground), typeof(Brush), typeof(ChromelessWindow), new PropertyMetadata(SystemColors.ActiveCaptionBrush));
    public Brush TitleBarBackground
    {
        get => (Brush)GetValue(TitleBarBackgroundProperty);
        set => SetValue(TitleBarBackgroundProperty, value);
    }
}
