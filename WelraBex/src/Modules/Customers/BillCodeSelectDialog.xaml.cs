/*
 * Modal picker for a billing code. The caller fills the dropdown through SetBillcodeList, shows
 * the dialog, and then reads SelectedBillCode when the dialog result is true.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Customers;

public partial class BillcodeSelectDialog : CogBaseWindow
{
    public SynchronizedObservableCollection<BillingCodes> BillCodes { get; set; }
    public BillingCodes SelectedBillCode { get; set; }

    public BillcodeSelectDialog() : base(null)
    {
        DataContext = this;
        InitializeComponent();
    }

    private void Apply_Click(object sender, RoutedEventArgs e)
    {
        // The cast yields null when nothing is selected, so a true result can still come with a
        // null SelectedBillCode.
        SelectedBillCode = BillCodeDropdown.SelectedItem as BillingCodes;
        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
    
    /// <summary>
    /// The dropdown reads from the same collection the caller passes in, so this must be called
    /// before the dialog is shown.
    /// </summary>
    public void SetBillcodeList(SynchronizedObservableCollection<BillingCodes> pBillCodes)
    {
        BillCodes = pBillCodes;
        BillCodeDropdown.ItemsSource = BillCodes;
    }
}
