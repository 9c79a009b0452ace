// Stand-in for the Stimulsoft WPF report designer (StiReport.DesignV2WithWpf).
// A plain window over the report's dictionary variables: names, values and descriptions can be
// edited, added or removed, and Save writes the report back to its file.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Report.Design;

/// <summary>
/// Unlike Stimulsoft's designer, which edits whole report layouts, this window edits only
/// dictionary variables, on a copy that replaces the report's list when Save is clicked.
/// </summary>
internal class StiWpfDesignerWindow : Window
{
    public StiWpfDesignerWindow(StiReport report)
    {
        Title = "Report Designer - " + report.ReportName;
        Width = 900;
        Height = 600;

        var variables = new ObservableCollection<StiVariable>(report.Dictionary.Variables);
        var grid = new DataGrid { ItemsSource = variables, AutoGenerateColumns = false, CanUserAddRows = true, CanUserDeleteRows = true };
        grid.Columns.Add(new DataGridTextColumn { Header = "Name", Binding = new System.Windows.Data.Binding(nameof(StiVariable.Name)) });
        grid.Columns.Add(new DataGridTextColumn { Header = "Value", Width = new DataGridLength(1, DataGridLengthUnitType.Star),
            Binding = new System.Windows.Data.Binding(nameof(StiVariable.Value)) });
        grid.Columns.Add(new DataGridTextColumn { Header = "Description", Binding = new System.Windows.Data.Binding(nameof(StiVariable.Description)) });

        var save = new Button { Content = "Save", Width = 80, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
        save.Click += (_, _) =>
        {
            report.Dictionary.Variables.Clear();
            foreach (var v in variables)
                report.Dictionary.Variables.Add(v);
            if (!string.IsNullOrEmpty(report.ReportFile))
                report.Save(report.ReportFile);
        };

        var dock = new DockPanel();
        DockPanel.SetDock(save, Dock.Bottom);
        dock.Children.Add(save);
        dock.Children.Add(grid);
        Content = dock;
    }
}
