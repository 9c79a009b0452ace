/*
 * Hosts the general ledger posting view model in a window. The injected view model becomes the
 * DataContext before the XAML is built. Closing disposes both grids and asks MainViewModel to
 * refresh. A key handler keeps typed text from being processed further by the combo box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Microsoft.Extensions.DependencyInjection;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class GeneralLedgerPostWindow : CogBaseWindow
    {
        public GeneralLedgerPostWindow(GeneralLedgerPostViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }
        public GeneralLedgerPostWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosed(EventArgs e)
        {
            FundBalanceGrid.Dispose();
            TransactionsGrid.Dispose();
            MainViewModel.RefreshOnChildWindowClosed();
            base.OnClosed(e);
        }
        private void AcctControl_OnExitControl(object sender, EventArgs e)
        {
            (DataContext as GeneralLedgerPostViewModel)?.AddRemoveAdditionalFieldsFromAccount();
        }
        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Letters, numeric keypad operators, space and OEM punctuation are marked handled. So
            // is any key pressed with Shift alone, except Home, End, Left or Right, so Shift
            // selection moves still work.
            if (e.Key is >= Key.A and <= Key.Z or >= Key.Multiply and <= Key.Divide or Key.Space or Key.OemSemicolon or Key.OemPlus or Key.OemComma or Key.OemMinus or Key.OemPeriod or Key.OemQuestion or Key.OemTilde or Key.OemOpenBrackets or Key.OemPipe or Key.OemCloseBrackets or Key.OemQuotes or Key.OemBackslash || (Keyboard.Modifiers == ModifierKeys.Shift && e.Key is not Key.Home and not Key.End and not Key.Right and not Key.Left))
            {
                e.Handled = true;
            }
        }
    }
}
