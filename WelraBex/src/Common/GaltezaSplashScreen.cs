using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelraBex.Common;

/// <summary>
/// The window shown while the program starts: the program's name and the latest start-up
/// message. CreateShell shows it, adds messages, and closes it with LoadComplete once the first
/// window exists.
/// </summary>
public class GaltezaSplashScreen : Window
{
    private readonly TextBlock _message;

    public GaltezaSplashScreen()
    {
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        ShowInTaskbar = false;
        Topmost = true;
        SizeToContent = SizeToContent.WidthAndHeight;
        MinWidth = 360;
        BorderThickness = new Thickness(1);
        BorderBrush = Brushes.Gray;

        _message = new TextBlock { Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Center };
        var panel = new StackPanel { Margin = new Thickness(24) };
        panel.Children.Add(new TextBlock
        {
            Text = SystemText.CaptionAppName,
            FontSize = 28,
            FontWeight = FontWeights.SemiBold,
            HorizontalAlignment = HorizontalAlignment.Center
        });
        panel.Children.Add(_message);
        Content = panel;
    }

    /// <summary>
    /// Shows a start-up step ("Loading", ...).
    /// </summary>
    public void AddMessage(string message)
    {
        Dispatcher.Invoke(() => _message.Text = message);
    }

    /// <summary>
    /// The first window is up: the splash screen closes.
    /// </summary>
    public void LoadComplete()
    {
        Dispatcher.Invoke(Close);
    }
}
