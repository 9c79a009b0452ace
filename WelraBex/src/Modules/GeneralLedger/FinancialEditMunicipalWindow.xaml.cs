/*
 * Code-behind for a budget-editing window that takes its view model as its data context and passes
 * grid selection changes and tab or category index changes on to that view model. A key filter on
 * the text boxes keeps their text parseable as a decimal. When the window closes, its grids are
 * disposed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Modules.Accounting;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Controls.Input;


namespace WelraBex.Modules.GeneralLedger
{
    public partial class FinancialEditMunicipalWindow : CogBaseWindow
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, which is why every handler calls
        /// it with ?.
        /// </summary>
        protected readonly FinancialEditMunicipalViewModel FinancialEditVm;
        public decimal CurrentValue
        {
            get;
            set;
        }

        /// <summary>
        /// DataContext is assigned before InitializeComponent, so XAML bindings can find the view
        /// model as the markup loads.
        /// </summary>
        public FinancialEditMunicipalWindow(FinancialEditMunicipalViewModel vm) : base(vm)
        {
            DataContext = vm;
            FinancialEditVm = vm;
            InitializeComponent();
        }

        public FinancialEditMunicipalWindow()
        {

            InitializeComponent();

        }


        private void budgetgrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            FinancialEditVm?.SelectionChanged(sender, e);
        }

        /// <summary>
        /// Each keystroke is checked against the text it would produce: with "12" and the caret at
        /// the end, typing "a" gives "12a", TryParse fails and the key is blocked.
        /// </summary>
        private void SfTextBoxExt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allow * and -
            if (string.Equals(e.Text, "*", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(e.Text, "-", StringComparison.OrdinalIgnoreCase))
            {
                // A lone "-" would fail TryParse, so it is let through to allow a leading minus
                // sign.
                e.Handled = false;
                return;
            }

            // Senders that are not SfTextBoxExt boxes are not filtered.
            if (sender is not SfTextBoxExt textBox)
            {
                e.Handled = false;
                return;
            }

            // Build the new text as if the input were applied
            var newText = textBox.Text.Insert(textBox.SelectionStart, e.Text);

            // Block anything that cannot ultimately form a valid Decimal
            e.Handled = !decimal.TryParse(newText, out _);
        }


        private void glacctcategoreis_SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FinancialEditVm?.ResetLineitem();
        }

        private void budgettabs_SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FinancialEditVm?.ResetButtonText();
        }

        /// <summary>
        /// The eight grids are disposed before the base close handling runs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            budgetgrid.Dispose();
            adjustmentgrid.Dispose();

            assetgrid.Dispose();
            assetlinegrid.Dispose();
            equitygrid.Dispose();
            equitylinegrid.Dispose();
            liabilitesgrid.Dispose();
            liabiliteslinegrid.Dispose();
            

            base.OnClosed(e);
        }
    }
}
