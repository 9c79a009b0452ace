// Stand-in for Syncfusion.Windows.Controls.Layout.SfAccordion (Syncfusion.Tools.WPF): an
// ItemsControl that shows each item in an Expander, one open at a time.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Controls.Layout;

public class SfAccordion : ItemsControl, IDisposable
{
    /// <summary>
    /// Items get WPF Expanders as containers here, whereas Syncfusion's accordion wraps them in
    /// SfAccordionItem.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride() => new Expander();

    protected override bool IsItemItsOwnContainerOverride(object item) => item is Expander;

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);
        if (element is Expander expander)
        {
            expander.Expanded -= OnExpanded;
            expander.Expanded += OnExpanded;
            if (!ReferenceEquals(expander, item))
            {
                expander.Header = item is HeaderedContentControl headered ? headered.Header : item;
                expander.Content = item is HeaderedContentControl h ? h.Content : item;
            }
        }
    }

    private void OnExpanded(object sender, RoutedEventArgs e)
    {
        foreach (var item in Items)
        {
            if (ItemContainerGenerator.ContainerFromItem(item) is Expander other && !ReferenceEquals(other, sender))
                other.IsExpanded = false;
        }
    }

    public void Dispose()
    {
        foreach (var item in Items)
        {
            if (ItemContainerGenerator.ContainerFromItem(item) is Expander expander)
                expander.Expanded -= OnExpanded;
        }
    }
}
