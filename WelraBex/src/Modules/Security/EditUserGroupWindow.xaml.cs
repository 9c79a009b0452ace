/*
 * Hosts the user group editor with an EditUserViewModel as its DataContext. It also selects report
 * tree templates by node depth: level 0 nodes get the section template and deeper nodes get the
 * detail template.
 */
using Syncfusion.UI.Xaml.TreeView;
using Syncfusion.UI.Xaml.TreeView.Engine;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.Security;

/// <summary>
/// Interaction logic for EditUserGroupWindow.xaml
/// </summary>
public partial class EditUserGroupWindow
{
    public EditUserGroupWindow(EditUserViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public EditUserGroupWindow()
    {
        InitializeComponent();
    }
}

public class ReportSecurityItemTemplateSelector : DataTemplateSelector
{
    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        // Items that are not tree nodes get no template.
        if (item is not TreeViewNode node)
            return null;

        return (container as FrameworkElement)?
            .FindResource(
                node.Level == 0
                    ? "ReportSectionsTemplate"
                    : "ReportDetailTemplate") as DataTemplate;
    }
}
