/*
 * Code-behind for the modal dialog shown when a call log contact that is still in use is deleted.
 * Its buttons set DialogResult to true or false and close. After a true result the caller reads
 * ReplacementContactId.
 */
using System.Windows;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;

namespace WelraBex.Modules.Customers;
/// <summary>
/// Interaction logic for CallLogContactDeleteWindow.xaml
/// </summary>
public partial class CallLogContactDeleteWindow
{
    public int? ReplacementContactId { get; set; }

    public CallLogContactDeleteWindow() : base(null)
    {
        InitializeComponent();
    }

    private void ButtonDelete_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
