// Stand-in for Syncfusion.Windows.Controls.Input.SfTextBoxExt (Syncfusion.SfInput.WPF): a TextBox
// with an auto-complete source. After PopupDelay a list of the source items whose text starts
// with what was typed drops down; picking one (or typing an item's text in full) sets
// SelectedItem and raises SelectedItemChanged.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Syncfusion.Windows.Controls.Input;

public class SfTextBoxExt : TextBox, IDisposable
{
    private readonly Popup _popup;
    private readonly ListBox _list;
    private readonly DispatcherTimer _timer;
    private bool _picking;

    public SfTextBoxExt()
    {
        _list = new ListBox { MaxHeight = 200 };
        _list.MouseUp += (_, _) => PickFromList();
        _list.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Enter)
                PickFromList();
        };
        _popup = new Popup { Child = _list, PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
        _timer = new DispatcherTimer();
        _timer.Tick += (_, _) =>
        {
            _timer.Stop();
            OpenSuggestions();
        };
    }

    public static readonly DependencyProperty AutoCompleteSourceProperty =
        DependencyProperty.Register(nameof(AutoCompleteSource), typeof(IEnumerable), typeof(SfTextBoxExt), new PropertyMetadata(null));
    public IEnumerable AutoCompleteSource
    {
        get => (IEnumerable)GetValue(AutoCompleteSourceProperty);
        set => SetValue(AutoCompleteSourceProperty, value);
    }

    public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(SfTextBoxExt),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemPropertyChanged));
    public object SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public TimeSpan PopupDelay { get; set; } = TimeSpan.FromMilliseconds(300);

    /// <summary>Raised after SelectedItem changed, with the old and new item.</summary>
    public event PropertyChangedCallback SelectedItemChanged;

    private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => ((SfTextBoxExt)d).SelectedItemChanged?.Invoke(d, e);

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        if (_picking || AutoCompleteSource == null)
            return;
        var exact = AutoCompleteSource.Cast<object>().FirstOrDefault(item => string.Equals(item?.ToString(), Text, StringComparison.CurrentCultureIgnoreCase));
        SelectedItem = exact;
        _timer.Stop();
        if (IsKeyboardFocusWithin && !string.IsNullOrEmpty(Text) && PopupDelay < TimeSpan.FromMinutes(1))
        {
            _timer.Interval = PopupDelay;
            _timer.Start();
        }
    }

    private void OpenSuggestions()
    {
        // Items are matched only by ToString() with a starts-with test, unlike Syncfusion, which
        // can match on a member named by SearchItemPath and by other suggestion modes such as
        // contains.
        var matches = AutoCompleteSource?.Cast<object>()
            .Where(item => item?.ToString()?.StartsWith(Text, StringComparison.CurrentCultureIgnoreCase) == true)
            .ToList();
        if (matches == null || matches.Count == 0)
        {
            _popup.IsOpen = false;
            return;
        }
        _list.ItemsSource = matches;
        _list.MinWidth = ActualWidth;
        _popup.IsOpen = true;
    }

    private void PickFromList()
    {
        if (_list.SelectedItem == null)
            return;
        _picking = true;
        Text = _list.SelectedItem.ToString();
        CaretIndex = Text.Length;
        _picking = false;
        SelectedItem = _list.SelectedItem;
        _popup.IsOpen = false;
    }

    public void Dispose()
    {
        _timer.Stop();
        _popup.IsOpen = false;
    }
}
