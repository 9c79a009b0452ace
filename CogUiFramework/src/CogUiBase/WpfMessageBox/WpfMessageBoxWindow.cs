/*
 * Builds the whole box in code inside the constructor. The button kind becomes a list of results
 * with one button each, and the button row, the optional check box and the exception expander are
 * docked at the bottom of a DockPanel while the icon and text fill the rest. Result starts as the
 * close answer, so a window closed by any route has one. A click or a timer tick calls Answer,
 * which marks the window answered, sets Result and closes it. The Closing handler writes the close
 * answer only when no Answer came first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace CogUiFramework.CogUiBase.WpfMessageBox;

/// <summary>
/// The window WpfMessageBox shows: icon and text, the exception's details in an expander, an
/// optional "do not show again" check box, and the buttons.
/// </summary>
internal class WpfMessageBoxWindow : Window
{
    /// <summary>
    /// Answer given when the window closes through its close box or Alt+F4 instead of through
    /// Answer.
    /// </summary>
    private readonly MessageBoxResult _closeResult;
    private readonly CheckBox? _suppressCheckBox;
    /// <summary>
    /// Set before Close in Answer, because Close raises Closing, which would otherwise overwrite
    /// the chosen result with the close answer.
    /// </summary>
    private bool _answered;

    public MessageBoxResult Result { get; private set; }

    public WpfMessageBoxWindow(Window? owner, string text, string caption, MessageBoxButton button,
        MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options, int timeout,
        Exception? exception, bool showInTaskbar)
    {
        Title = caption ?? string.Empty;
        SizeToContent = SizeToContent.WidthAndHeight;
        ResizeMode = ResizeMode.NoResize;
        ShowInTaskbar = showInTaskbar;
        // These bounds limit SizeToContent; long text wraps within the 720 width.
        MinWidth = 300;
        MaxWidth = 720;

        // Only a window that has been shown can own another.
        if (owner is not null && new WindowInteropHelper(owner).Handle != IntPtr.Zero)
        {
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        else
        {
            // An owner whose handle is still zero is not made Owner, and the box centres on the
            // screen instead.
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        // RightToLeft flips the whole window, the button order included.
        if (options.HasFlag(MessageBoxOptions.RtlReading))
            FlowDirection = FlowDirection.RightToLeft;
        if (options.HasFlag(MessageBoxOptions.DefaultDesktopOnly) || options.HasFlag(MessageBoxOptions.ServiceNotification))
            Topmost = true;

        // A value that names no button set gives an empty list, so no buttons are built.
        var buttons = ButtonsFor(button);
        // Closing the box without a button answers Cancel where Cancel is offered, OK for a lone
        // OK, and otherwise the default result, as a timeout does.
        _closeResult = buttons.Contains(MessageBoxResult.Cancel) ? MessageBoxResult.Cancel
            : buttons.SequenceEqual(new[] { MessageBoxResult.OK }) ? MessageBoxResult.OK
            : defaultResult;
        // For example, YesNo with default No answers No if the window is closed through its close
        // box, and YesNoCancel answers Cancel whatever the default is.
        Result = _closeResult;

        var panel = new DockPanel { Margin = new Thickness(12), LastChildFill = true };

        var buttonPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 12, 0, 0)
        };
        // The default button is defaultResult when it is offered, else the first button. For
        // example, OKCancel with default Yes makes OK the default. An empty list gives None, which
        // matches no button.
        var defaultButton = buttons.Contains(defaultResult) ? defaultResult : buttons.FirstOrDefault();
        foreach (var result in buttons)
        {
            var b = new Button
            {
                Content = LabelFor(result),
                MinWidth = 80,
                Margin = new Thickness(6, 0, 0, 0),
                Padding = new Thickness(8, 2, 8, 2),
                IsDefault = result == defaultButton,
                // Escape answers Cancel, or the only button of a one-button box.
                IsCancel = result == MessageBoxResult.Cancel || buttons.Count == 1
            };
            // Each foreach pass has its own result variable, so each lambda answers its own
            // button's value.
            b.Click += (_, _) => Answer(result);
            // Focus is given once the window has loaded, so keyboard input starts on the default
            // button.
            if (b.IsDefault)
                Loaded += (_, _) => b.Focus();
            buttonPanel.Children.Add(b);
        }
        // Children docked to the bottom stack upward in the order added: buttons lowest, then the
        // check box, then details. The body, added last, fills what is left because LastChildFill
        // is true.
        DockPanel.SetDock(buttonPanel, Dock.Bottom);
        panel.Children.Add(buttonPanel);

        // The suppress flag sits above the MessageBoxOptions bits, so it travels in the same value.
        if (((int)options & (int)MessageBoxOptionsExt.ShowSuppressOption) != 0)
        {
            _suppressCheckBox = new CheckBox { Content = "Do not show this message again", Margin = new Thickness(0, 12, 0, 0) };
            DockPanel.SetDock(_suppressCheckBox, Dock.Bottom);
            panel.Children.Add(_suppressCheckBox);
        }

        if (exception is not null)
        {
            // The Expander starts collapsed, and the text box shows the exception's full ToString
            // text, scrolling past 240 pixels.
            var details = new Expander
            {
                Header = "Details",
                Margin = new Thickness(0, 12, 0, 0),
                Content = new TextBox
                {
                    Text = exception.ToString(),
                    IsReadOnly = true,
                    TextWrapping = TextWrapping.Wrap,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    MaxHeight = 240,
                    MaxWidth = 680
                }
            };
            DockPanel.SetDock(details, Dock.Bottom);
            panel.Children.Add(details);
        }

        var body = new DockPanel();
        var image = ImageFor(icon);
        if (image is not null)
        {
            var picture = new Image
            {
                Source = image,
                Width = 32,
                Height = 32,
                Margin = new Thickness(0, 0, 12, 0),
                VerticalAlignment = VerticalAlignment.Top
            };
            DockPanel.SetDock(picture, Dock.Left);
            body.Children.Add(picture);
        }
        body.Children.Add(new TextBlock
        {
            Text = text ?? string.Empty,
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center,
            TextAlignment = options.HasFlag(MessageBoxOptions.RightAlign) ? TextAlignment.Right : TextAlignment.Left
        });
        panel.Children.Add(body);

        Content = panel;

        if (timeout > 0)
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeout) };
            timer.Tick += (_, _) =>
            {
                timer.Stop();
                // A timeout answers defaultResult itself, not the close answer. For example,
                // YesNoCancel with default Yes times out with Yes but answers Cancel when closed.
                Answer(defaultResult);
            };
            // The countdown starts when the window loads, not when it is constructed.
            Loaded += (_, _) => timer.Start();
            // Stopping on Closed keeps a later tick from answering a window that is already
            // closed.
            Closed += (_, _) => timer.Stop();
        }

        Closing += (_, _) =>
        {
            if (!_answered) SetResult(_closeResult);
        };
    }

    private void Answer(MessageBoxResult result)
    {
        _answered = true;
        SetResult(result);
        Close();
    }

    private void SetResult(MessageBoxResult result)
    {
        // When the check box is ticked, the DoNotShowAgain bit is ORed onto the answer, so OK
        // comes back as OK with that bit set and no longer equals plain OK.
        Result = _suppressCheckBox?.IsChecked == true
            ? (MessageBoxResult)((int)result | (int)MessageBoxResultExt.DoNotShowAgain)
            : result;
    }

    /// <summary>
    /// A value that names no button set (callers pass (MessageBoxButton)(-1)) shows no buttons;
    /// such a box closes by its timeout or its close box.
    /// </summary>
    private static IReadOnlyList<MessageBoxResult> ButtonsFor(MessageBoxButton button) => button switch
    {
        MessageBoxButton.OK => new[] { MessageBoxResult.OK },
        MessageBoxButton.OKCancel => new[] { MessageBoxResult.OK, MessageBoxResult.Cancel },
        MessageBoxButton.AbortRetryIgnore => new[] { MessageBoxResult.Abort, MessageBoxResult.Retry, MessageBoxResult.Ignore },
        MessageBoxButton.YesNoCancel => new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel },
        MessageBoxButton.YesNo => new[] { MessageBoxResult.Yes, MessageBoxResult.No },
        MessageBoxButton.RetryCancel => new[] { MessageBoxResult.Retry, MessageBoxResult.Cancel },
        MessageBoxButton.CancelTryContinue => new[] { MessageBoxResult.Cancel, MessageBoxResult.TryAgain, MessageBoxResult.Continue },
        _ => Array.Empty<MessageBoxResult>()
    };

    /// <summary>
    /// An underscore marks the next letter as the access key (Alt+Y and so on). OK and Cancel have
    /// none, since Enter and Escape reach them through IsDefault and IsCancel.
    /// </summary>
    private static string LabelFor(MessageBoxResult result) => result switch
    {
        MessageBoxResult.OK => "OK",
        MessageBoxResult.Cancel => "Cancel",
        MessageBoxResult.Yes => "_Yes",
        MessageBoxResult.No => "_No",
        MessageBoxResult.Abort => "_Abort",
        MessageBoxResult.Retry => "_Retry",
        MessageBoxResult.Ignore => "_Ignore",
        MessageBoxResult.TryAgain => "_Try Again",
        MessageBoxResult.Continue => "_Continue",
        _ => result.ToString()
    };

    /// <summary>
    /// Error and Stop share Hand's value, Warning shares Exclamation's and Information shares
    /// Asterisk's, so these arms cover them too. None gives null, and no picture is added.
    /// </summary>
    private static ImageSource? ImageFor(MessageBoxImage icon) => icon switch
    {
        MessageBoxImage.Hand => System.Drawing.SystemIcons.Hand.ToImageSource(),
        MessageBoxImage.Question => System.Drawing.SystemIcons.Question.ToImageSource(),
        MessageBoxImage.Exclamation => System.Drawing.SystemIcons.Exclamation.ToImageSource(),
        MessageBoxImage.Asterisk => System.Drawing.SystemIcons.Asterisk.ToImageSource(),
        _ => null
    };
}
