/*
 * Disposes the CogDataGrids in the group editor when the window closes, and picks tree templates
 * for report nodes. OnClosed searches each item container's Expander children and the Grid content
 * inside them, and it runs before base.OnClosed. The selector gives level 0 nodes the section
 * template and deeper nodes the detail template.
 */
using Syncfusion.UI.Xaml.TreeView;
using Syncfusion.UI.Xaml.TreeView.Engine;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelraBex.Modules.Security;

/// <summary>
/// Interaction logic for EditGroupWindow.xaml
/// </summary>
public partial class EditGroupWindow
{
    public EditGroupWindow(EditGroupViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public EditGroupWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Iterate through all the Expanders...
        for (int i = 0; i < ItemControl.Items.Count; i++)
        {
            // ContainerFromIndex returns null for items that have no generated container, and
            // those items are skipped.
            var container = ItemControl.ItemContainerGenerator.ContainerFromIndex(i);
            if (container == null) continue;

            // Only direct visual children of the container are checked, and only CogDataGrids that
            // sit directly in the Expander's Grid are disposed.
            for (int j = 0; j < VisualTreeHelper.GetChildrenCount(container); j++)
            {
                var expander = VisualTreeHelper.GetChild(container, j) as Expander;
                if (expander == null) continue;

                // Each Expander contains a Grid
                var grid = expander.Content as Grid;
                if (grid == null) continue;

                foreach (var child in grid.Children)
                {
                    // CogDataGrids are nested inside the grid
                    var dataGrid = child as CogUiFramework.CogUiBase.CogDataGrid;
                    if (dataGrid != null)
                    {
                        // Now properly dispose of the grid
                        dataGrid.Dispose();
                    }
                }
            }
        }
        base.OnClosed(e);
    }
}

public class ReportGroupSecurityItemTemplateSelector : DataTemplateSelector
{
    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        if (item is not TreeViewNode node)
            return null;

        // FindResource searches upward from the container and throws if the key is missing. A
        // container that is not a FrameworkElement yields null.
        return (container as FrameworkElement)?
            .FindResource(
                node.Level == 0
                    ? "ReportSectionsTemplate"
                    : "ReportDetailTemplate") as DataTemplate;
    }
}
