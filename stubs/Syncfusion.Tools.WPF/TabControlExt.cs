// Stand-ins for Syncfusion.Windows.Tools.Controls.TabControlExt, TabItemExt and
// SelectedItemChangedEventArgs (Syncfusion.Tools.WPF): WPF's TabControl and TabItem. A selection
// change raises SelectedItemChangedEvent (old and new tab) and SelectedIndexChanged (with the
// dependency-property change arguments of the index).
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls;

public class SelectedItemChangedEventArgs : EventArgs
{
    public SelectedItemChangedEventArgs(object oldSelectedItem, object newSelectedItem)
    {
        OldSelectedItem = oldSelectedItem;
        NewSelectedItem = newSelectedItem;
    }

    public object OldSelectedItem { get; }
    public object NewSelectedItem { get; }
}

public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

public class TabControlExt : TabControl
{
    private int _lastIndex = -1;

    public event SelectedItemChangedEventHandler SelectedItemChangedEvent;

    /// <summary>Raised after SelectedIndex changed, with the old and new index.</summary>
    public event PropertyChangedCallback SelectedIndexChanged;

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);
        // Selection changes of controls inside a tab bubble up as the same routed event.
        if (!ReferenceEquals(e.OriginalSource, this))
            return;
        var oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
        var newItem = e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
        SelectedItemChangedEvent?.Invoke(this, new SelectedItemChangedEventArgs(oldItem, newItem));
        if (_lastIndex != SelectedIndex)
        {
            var args = new DependencyPropertyChangedEventArgs(SelectedIndexProperty, _lastIndex, SelectedIndex);
            _lastIndex = SelectedIndex;
            SelectedIndexChanged?.Invoke(this, args);
        }
    }
}

public class TabItemExt : TabItem
{
}

public class ComboBoxAdv : ComboBox
{
    public static readonly DependencyProperty DefaultTextProperty =
        DependencyProperty.Register(nameof(DefaultText), typeof(string), typeof(ComboBoxAdv), new PropertyMetadata(string.Empty));

    /// <summary>Shown as the tooltip-free placeholder while nothing is selected.</summary>
    public string DefaultText
    {
        get => (string)GetValue(DefaultTextProperty);
        set => SetValue(DefaultTextProperty, value);
    }
}

public class ToolBarAdv : ToolBar
{
}

/// <summary>Shows each item of ItemsSource as a card in a wrapping panel.</summary>
public class CardView : ListBox
{
    public CardView()
    {
        ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
        ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
    }
}
