using System.Windows;

using CogUiFramework.CogUiBase.CogWindow;

namespace IntelliReports.Modules;

/// <summary>
/// Asks for the name of a new saved parameter set. The caller sets Tag and DataContext to the
/// viewer's IntelliReportsViewModel; the name goes to its SavedParameterName.
/// </summary>
public partial class SaveReportParameters : CogBaseWindow
{
    public SaveReportParameters()
    {
        InitializeComponent();
    }

    private void btnSave_Click(object sender, RoutedEventArgs e)
    {
        // An empty name is not saved; the dialog stays open.
        if (string.IsNullOrWhiteSpace(savedparamsettxtbox.Text))
        {
            savedparamsettxtbox.Focus();
            return;
        }

        DialogResult = true;
        Close();
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        if (Tag is IntelliReportsViewModel vm)
            DataContext = vm;

        savedparamsettxtbox.Focus();
    }
}
