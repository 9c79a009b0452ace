// Stand-in for Stimulsoft.Report.Viewer.StiWpfViewerControl, the WPF report viewer.
// Shows the report plainly: each rendered page's enabled text components ({Name} replaced by the
// dictionary variable of that name) and the tables of the registered data; with ShowBookmarks a
// list of those tables on the left.
using System.Data;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Stimulsoft.Report.Components;

namespace Stimulsoft.Report.Viewer;

public class StiWpfViewerControl : UserControl
{
    public static readonly DependencyProperty ReportProperty = DependencyProperty.Register(
        nameof(Report), typeof(StiReport), typeof(StiWpfViewerControl),
        new PropertyMetadata(null, (d, _) => ((StiWpfViewerControl)d).ShowReport()));

    public static readonly DependencyProperty ShowBookmarksProperty = DependencyProperty.Register(
        nameof(ShowBookmarks), typeof(bool), typeof(StiWpfViewerControl),
        new PropertyMetadata(false, (d, _) => ((StiWpfViewerControl)d).ShowReport()));

    public StiReport? Report
    {
        get => (StiReport?)GetValue(ReportProperty);
        set => SetValue(ReportProperty, value);
    }

    public bool ShowBookmarks
    {
        get => (bool)GetValue(ShowBookmarksProperty);
        set => SetValue(ShowBookmarksProperty, value);
    }

    /// <summary>Renders the report again and shows it.</summary>
    public void Refresh() => ShowReport();

    private void ShowReport()
    {
        var report = Report;
        if (report == null)
        {
            Content = null;
            return;
        }

        report.Render();

        var body = new StackPanel { Margin = new Thickness(8) };
        body.Children.Add(new TextBlock { Text = report.ReportName, FontSize = 18, Margin = new Thickness(0, 0, 0, 8) });

        foreach (var page in report.RenderedPages)
        {
            if (!page.Enabled) continue;
            foreach (var component in page.GetComponentsList())
            {
                if (component is StiSimpleText text && text.Enabled && !IsInsideDisabled(page, text))
                    body.Children.Add(new TextBlock { Text = Fill(report, text.Text), TextWrapping = TextWrapping.Wrap });
            }
        }

        // Unlike Stimulsoft's bookmark tree, this pane lists the registered data tables; selecting
        // one scrolls to its header.
        var bookmarks = new ListBox { MinWidth = 150 };
        foreach (var dataSet in report.DataStore.Values)
        {
            foreach (DataTable table in dataSet.Tables)
            {
                var header = new TextBlock { Text = $"{table.TableName} ({table.Rows.Count})", FontWeight = FontWeights.Bold, Margin = new Thickness(0, 8, 0, 2) };
                body.Children.Add(header);
                // Every registered table is shown whole, whether or not a component uses it,
                // unlike the Stimulsoft viewer.
                body.Children.Add(new DataGrid { ItemsSource = table.DefaultView, IsReadOnly = true, AutoGenerateColumns = true });
                bookmarks.Items.Add(new ListBoxItem { Content = table.TableName, Tag = header });
            }
        }
        bookmarks.SelectionChanged += (_, _) => ((bookmarks.SelectedItem as ListBoxItem)?.Tag as FrameworkElement)?.BringIntoView();

        var dock = new DockPanel();
        if (ShowBookmarks)
        {
            DockPanel.SetDock(bookmarks, Dock.Left);
            dock.Children.Add(bookmarks);
        }
        dock.Children.Add(new ScrollViewer { Content = body, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });
        Content = dock;
    }

    private static bool IsInsideDisabled(StiContainer container, StiComponent target)
    {
        foreach (StiComponent c in container.Components)
        {
            if (c == target) return false;
            if (c is StiContainer inner && inner.GetComponentsList().Contains(target))
                return !inner.Enabled || IsInsideDisabled(inner, target);
        }
        return false;
    }

    /// <summary>
    /// Only {Name} placeholders naming a dictionary variable are filled, and other brace text stays
    /// as written; Stimulsoft evaluates full expressions in braces.
    /// </summary>
    private static string Fill(StiReport report, string text) =>
        Regex.Replace(text, @"\{(\w+)\}", m => report.Dictionary.Variables[m.Groups[1].Value]?.Value ?? m.Value);
}
