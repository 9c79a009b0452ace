/*
 * Lets the user pick debit and credit GL accounts. OK passes their AutoIncrementIDs to whichever
 * supported view model is the DataContext for validation, and it closes with a true dialog result
 * only if that passes. Cancel closes with false.
 */
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Controls.AccountControls;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Customers
{
    /// <summary>
    /// Interaction logic for CashReceiptingAccountsWindow.xaml
    /// </summary>
    public partial class CashReceiptingAccountsWindow : CogBaseWindow
    {
        public CashReceiptingAccountsWindow() : base(null)
        {
            InitializeComponent();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // A failed check keeps the dialog open. If the DataContext is of another type, the
            // cast gives null and ?? true lets this check pass.
            if (!((DataContext as CashReceiptingViewModel)?.ValidateAccountsById((DebitAcctControl.DataRecord as GLAccts)?.AutoIncrementID,
                (CreditAcctControl.DataRecord as GLAccts)?.AutoIncrementID, false) ?? true))
            {
                return;
            }
            if (!((DataContext as InvoicePostViewModel)?.ValidateAccountsById((DebitAcctControl.DataRecord as GLAccts)?.AutoIncrementID,
                (CreditAcctControl.DataRecord as GLAccts)?.AutoIncrementID, false) ?? true))
            {
                return;
            }

            DialogResult = true;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
