// Stand-ins for the Syncfusion ribbon (Syncfusion.Tools.WPF): Ribbon is a TabControl of RibbonTabs,
// a RibbonBar a headed group of items, the ribbon buttons and editors are WPF's own controls, and
// RibbonWindow is a ChromelessWindow. The backstage is an empty item list with its button.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.Windows.Shared;

namespace Syncfusion.Windows.Tools.Controls;

public enum SizeForm
{
    Small,
    Medium,
    Large
}

public class Ribbon : TabControl
{
    private int _lastIndex = -1;

    public Ribbon()
    {
        BackStage = new BackStage();
        BackStageButton = new Button { Content = "File" };
    }

    public BackStage BackStage { get; set; }

    public Button BackStageButton { get; }

    /// <summary>Raised after SelectedIndex changed, with the old and new index.</summary>
    public event PropertyChangedCallback SelectedIndexChanged;

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);
        if (!ReferenceEquals(e.OriginalSource, this) || _lastIndex == SelectedIndex)
            return;
        var args = new DependencyPropertyChangedEventArgs(SelectedIndexProperty, _lastIndex, SelectedIndex);
        _lastIndex = SelectedIndex;
        SelectedIndexChanged?.Invoke(this, args);
    }
}

public class BackStage : ItemsControl
{
}

[System.Windows.Markup.ContentProperty(nameof(Items))]
public class RibbonTab : TabItem
{
    /// <summary>The tab's caption is its header.</summary>
    public string Caption
    {
        get => Header as string;
        set => Header = value;
    }

    public static readonly DependencyProperty IsCheckedProperty =
        DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(RibbonTab), new PropertyMetadata(false, (d, e) => ((RibbonTab)d).IsSelected = (bool)e.NewValue));
    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    private readonly ItemsControl _bars;

    public RibbonTab()
    {
        // Bars stand side by side, as on a ribbon.
        var panel = new FrameworkElementFactory(typeof(StackPanel));
        panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
        _bars = new ItemsControl { ItemsPanel = new ItemsPanelTemplate(panel) };
        Content = _bars;
    }

    /// <summary>The bars on this tab.</summary>
    public ItemCollection Items => _bars.Items;
}

public class RibbonBar : HeaderedItemsControl
{
    public RibbonBar()
    {
        var panel = new FrameworkElementFactory(typeof(StackPanel));
        panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
        ItemsPanel = new ItemsPanelTemplate(panel);
    }

    /// <summary>
    /// Only stored: no launcher button is drawn here, whereas in Syncfusion it shows the bar's
    /// launcher button beside its header.
    /// </summary>
    public bool IsLauncherButtonVisible { get; set; }
}

public class RibbonButton : ButtonAdv
{
    public static readonly DependencyProperty SizeFormProperty =
        DependencyProperty.Register(nameof(SizeForm), typeof(SizeForm), typeof(RibbonButton),
            new PropertyMetadata(SizeForm.Large, (d, e) => ((RibbonButton)d).SizeMode = (SizeForm)e.NewValue switch
            {
                SizeForm.Large => SizeMode.Large,
                SizeForm.Small => SizeMode.Small,
                _ => SizeMode.Normal
            }));
    public SizeForm SizeForm
    {
        get => (SizeForm)GetValue(SizeFormProperty);
        set => SetValue(SizeFormProperty, value);
    }
}

public class RibbonCheckBox : CheckBox
{
}

public class RibbonRadioButton : RadioButton
{
}

public class RibbonTextBox : TextBox
{
}

public class RibbonComboBox : ComboBox
{
}

public class RibbonWindow : ChromelessWindow
{
    /// <summary>
    /// Only stored: no help button appears here, whereas in Syncfusion it shows a help button in
    /// the ribbon window's title area.
    /// </summary>
    public static readonly DependencyProperty ShowHelpButtonProperty =
        DependencyProperty.Register(nameof(ShowHelpButton), typeof(bool), typeof(RibbonWindow), new PropertyMetadata(true));
    public bool ShowHelpButton
    {
        get => (bool)GetValue(ShowHelpButtonProperty);
        set => SetValue(ShowHelpButtonProperty, value);
    }
}
