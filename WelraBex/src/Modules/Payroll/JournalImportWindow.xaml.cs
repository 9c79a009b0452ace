/*
 * Journal import dialog with no view model; the confirm button closes it with DialogResult true
 * and cancel with false, for a caller that opened it with ShowDialog.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using WelraBex.Common;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// Interaction logic for JournalImportWindow.xaml
/// </summary>
public partial class JournalImportWindow
{
    public JournalImportWindow() : base(null)
    {
        InitializeComponent();
    }

    private void Button_Click(object? sender, RoutedEventArgs e) {
        DialogResult = true;
        Close();
    }

    private void ButtonCancel_Click(object? sender, RoutedEventArgs e) {
        DialogResult = false;
        Close();
    }
}
