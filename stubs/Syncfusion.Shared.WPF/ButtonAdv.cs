// Stand-in for Syncfusion.Windows.Tools.Controls.ButtonAdv (Syncfusion.Shared.WPF): a Button whose
// content is built from SmallIcon/LargeIcon and Label unless content is given directly.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.Windows.Tools.Controls;

public enum SizeMode
{
    Normal,
    Small,
    Large
}

public class ButtonAdv : Button
{
    public static readonly DependencyProperty LabelProperty =
        DependencyProperty.Register(nameof(Label), typeof(string), typeof(ButtonAdv), new PropertyMetadata(string.Empty, OnLookChanged));
    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public static readonly DependencyProperty SizeModeProperty =
        DependencyProperty.Register(nameof(SizeMode), typeof(SizeMode), typeof(ButtonAdv), new PropertyMetadata(SizeMode.Normal, OnLookChanged));
    public SizeMode SizeMode
    {
        get => (SizeMode)GetValue(SizeModeProperty);
        set => SetValue(SizeModeProperty, value);
    }

    public static readonly DependencyProperty SmallIconProperty =
        DependencyProperty.Register(nameof(SmallIcon), typeof(ImageSource), typeof(ButtonAdv), new PropertyMetadata(null, OnLookChanged));
    public ImageSource SmallIcon
    {
        get => (ImageSource)GetValue(SmallIconProperty);
        set => SetValue(SmallIconProperty, value);
    }

    public static readonly DependencyProperty LargeIconProperty =
        DependencyProperty.Register(nameof(LargeIcon), typeof(ImageSource), typeof(ButtonAdv), new PropertyMetadata(null, OnLookChanged));
    public ImageSource LargeIcon
    {
        get => (ImageSource)GetValue(LargeIconProperty);
        set => SetValue(LargeIconProperty, value);
    }

    private bool _builtContent;

    private static void OnLookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => ((ButtonAdv)d).BuildContent();

    /// <summary>
    /// Small shows the small icon only; Normal the small icon and the label side by side; Large the
    /// large icon above the label. Content set by the caller is left alone.
    /// </summary>
    private void BuildContent()
    {
        if (Content != null && !_builtContent)
            return;
        var panel = new StackPanel { Orientation = SizeMode == SizeMode.Large ? Orientation.Vertical : Orientation.Horizontal };
        var icon = SizeMode == SizeMode.Large ? LargeIcon ?? SmallIcon : SmallIcon;
        if (icon != null)
            panel.Children.Add(new Image { Source = icon, Width = SizeMode == SizeMode.Large ? 32 : 16, Height = SizeMode == SizeMode.Large ? 32 : 16, Margin = new Thickness(2) });
        if (SizeMode != SizeMode.Small || icon == null)
        {
            if (!string.IsNullOrEmpty(Label))
                panel.Children.Add(new TextBlock { Text = Label, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2) });
        }
        _builtContent = true;
        Content = panel;
    }
}
