/*
 * Code-behind for the payables posting window. It hands the view model to the base window and uses
 * it as DataContext. It sends the first focus to an account control and filters keystrokes in
 * combo boxes. Amount edits recalculate totals on the view model, and closing disposes the grid
 * and refreshes the main view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Controls.AccountControls;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Payables {
    public partial class PayablesPostWindow : CogBaseWindow {
        /// <summary>
        /// DataContext is set before InitializeComponent so bindings resolve against the view model
        /// as the XAML loads.
        /// </summary>
        public PayablesPostWindow(PayablesPostViewModel vm) : base(vm) {
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// No DataContext is set here, so the value-changed handlers below do nothing until one is
        /// assigned.
        /// </summary>
        public PayablesPostWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// Base OnClosed runs last, after the grid is disposed and the main view model is asked to
        /// refresh.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            TransactionsGrid.Dispose();
            MainViewModel.RefreshOnChildWindowClosed();

            base.OnClosed(e);
        }
        // Overrides the default focus to goto the account control
        protected override void FocusControlOnLoaded(object sender, RoutedEventArgs e) {
            // A GaltezaAccountControl takes focus through CogSetFocus and skips the base focusing.
            if (sender is not UIElement originalSender) return;

            switch (originalSender) {
                case GaltezaAccountControl galtezaCombo: galtezaCombo.CogSetFocus(); return;
            }

            base.FocusControlOnLoaded(sender, e);
        }

        /// <summary>
        /// Ctrl+Home passes, but Ctrl+C or the letter A is swallowed, so typing cannot edit or
        /// search the combo text.
        /// </summary>
        private void ComboBox_KeyDown(object sender, KeyEventArgs e) {
            if (Keyboard.Modifiers == ModifierKeys.Control &&
                e.Key is not (Key.End or Key.Home or Key.Left or Key.Right))
                e.Handled = true;

            if (e.Key is >= Key.A and <= Key.Z or >= Key.Multiply and <= Key.Divide or Key.Space) e.Handled = true;

            if (e.Key is >= Key.OemSemicolon and <= Key.OemTilde
                or >= Key.OemOpenBrackets and <= Key.OemQuotes or Key.OemBackslash)
                e.Handled = true;
        }

        private void CogCurrencyTextBox_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (DataContext is PayablesPostViewModel vm) vm.UpdateTotals();
        }

        private void Amount_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if(DataContext is not PayablesPostViewModel vm) return;

            // Only a keyboard-focused editor triggers the discount recalculation, so programmatic
            // amount updates change totals only.
            if(d is FrameworkElement {IsKeyboardFocused: true} fe) {
                if(vm.CurrentItem is PayablesPostInvoice invoice) {
                    invoice.UpdateDiscountAmount();
                }
            }
            vm.UpdateTotals();
        }
    }
}
