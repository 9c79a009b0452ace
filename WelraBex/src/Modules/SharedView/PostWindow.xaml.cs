/*
 * Hosts a view-model-backed window with two grids. Closing it releases both grids and refreshes
 * the main view. Combo boxes are blocked from receiving typed letters and punctuation.
 */
#region

using System;
using System.Windows;
using System.Windows.Input;
using CogUiFramework.CogUiBase.CogWindow;

#endregion

namespace WelraBex.Modules.SharedView
{
    /// <summary>
    ///     Interaction logic for PostWindow.xaml
    /// </summary>
    public partial class PostWindow
    {
        public PostWindow(PostViewModel vm) : base(vm)
        {
            // DataContext is assigned before InitializeComponent so bindings in the markup resolve
            // when it loads.
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// No DataContext is set here, so bindings stay empty unless it is assigned elsewhere.
        /// </summary>
        public PostWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Both grids are disposed before the main view model refreshes and the base close
            // runs.
            FundBalanceGrid.Dispose();
            TransactionsGrid.Dispose();
            MainViewModel.RefreshOnChildWindowClosed();
            
            base.OnClosed(e);
        }

        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Because && binds tighter than ||, the final clause applies only when Shift alone is
            // held: Shift+Left passes through, while Shift+D5 is swallowed. Unshifted digits are
            // not listed, so they still reach the combo box.
            if (e.Key >= Key.A && e.Key <= Key.Z ||
                e.Key >= Key.Multiply && e.Key <= Key.Divide ||
                e.Key == Key.Space ||
                e.Key == Key.OemSemicolon ||
                e.Key == Key.OemPlus ||
                e.Key == Key.OemComma ||
                e.Key == Key.OemMinus ||
                e.Key == Key.OemPeriod ||
                e.Key == Key.OemQuestion ||
                e.Key == Key.OemTilde ||
                e.Key == Key.OemOpenBrackets ||
                e.Key == Key.OemPipe ||
                e.Key == Key.OemCloseBrackets ||
                e.Key == Key.OemQuotes ||
                e.Key == Key.OemBackslash ||
                Keyboard.Modifiers == ModifierKeys.Shift && e.Key != Key.Home && e.Key != Key.End && e.Key != Key.Right &&
                e.Key != Key.Left)
                e.Handled = true;
        }
    }
}
