/*
 * Code-behind for the invoice posting window. It shares its view model with the base window and
 * the XAML bindings. When the window closes, it disposes the transactions grid and asks the main
 * view model to refresh. It stops most text keys from reaching a ComboBox. Choosing a customer
 * sets the invoice due date from that customer's days before due. Changing the invoice date copies
 * the new date into the current item's EffDate.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Tables;
using System;
using System.Windows;
using System.Windows.Input;

namespace WelraBex.Modules.Customers
{
    /// <summary>
    /// Interaction logic for InvoicePostWindow.xaml
    /// </summary>
    public partial class InvoicePostWindow : CogBaseWindow
    {
        public InvoicePostWindow(InvoicePostViewModel vm) : base(vm)
        {
            // DataContext is set before InitializeComponent, so bindings in the XAML find the view
            // model while they are being created.
            DataContext = vm;
            InitializeComponent();
        }
        /// <summary>
        /// Without a view model the DataContext stays unset, so the handlers below skip their work.
        /// </summary>
        public InvoicePostWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The grid is disposed and the main view refreshes before the base close handling
            // runs.
            TransactionsGrid.Dispose();
            MainViewModel.RefreshOnChildWindowClosed();

            base.OnClosed(e);
        }

        // Block letters, spaces and symbols in the ComboBox; digits and plain navigation pass through.
        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Key.Multiply through Key.Divide are the numeric keypad operator keys, so the keypad
            // decimal point is blocked too.
            bool isTextKey = (e.Key >= Key.A && e.Key <= Key.Z) ||
                             (e.Key >= Key.Multiply && e.Key <= Key.Divide) ||
                             e.Key == Key.Space ||
                             e.Key == Key.OemSemicolon || e.Key == Key.OemPlus ||
                             e.Key == Key.OemComma || e.Key == Key.OemMinus ||
                             e.Key == Key.OemPeriod || e.Key == Key.OemQuestion ||
                             e.Key == Key.OemTilde || e.Key == Key.OemOpenBrackets ||
                             e.Key == Key.OemPipe || e.Key == Key.OemCloseBrackets ||
                             e.Key == Key.OemQuotes || e.Key == Key.OemBackslash;
            // With Shift held, only the caret keys (Home/End/Left/Right) are allowed
            bool isShiftedNonCaretKey = Keyboard.Modifiers == ModifierKeys.Shift &&
                                        !(e.Key == Key.End || e.Key == Key.Home ||
                                          e.Key == Key.Left || e.Key == Key.Right);
            // Marking the event handled keeps the key from the ComboBox. For example, Shift+Tab is
            // blocked while Shift+Left passes; Ctrl+Shift combinations are not checked.
            if (isTextKey || isShiftedNonCaretKey)
                e.Handled = true;
        }

        private void SfMultiColumnDropDownControl_SelectionChanged(object sender, Syncfusion.UI.Xaml.Grid.SelectionChangedEventArgs e)
        {
            if (DataContext is InvoicePostViewModel vm)
            {
                // If nothing is selected, or the item is not a Customers row, null is passed on as
                // the days before due.
                vm.UpdateInvoiceDueDate((e.SelectedItem as Galteza.Data.Tables.Customers)?.DaysBeforeDue);
            }
        }

        private void InvoiceDate_DateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is InvoicePostViewModel vm)
            {
                if (e.NewValue is DateTime newDate)
                {
                    // If there is no current item, nothing is assigned.
                    vm.CurrentItem?.EffDate = newDate;
                }
            }
        }
    }
}
