using System;
using System.Collections.Generic;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.Windows.Controls.Input; 
using System.Linq;
using CogUiFramework.CogUiBase.WpfMessageBox;
using WelraBex.Common;
using Syncfusion.SfSkinManager;

namespace WelraBex.Modules.GeneralLedger
{
    /// <summary>
    /// Dialog window for entry of new fund number and description to use as a template for financial statement creation when adding new funds.
    /// </summary>
    public partial class FundDuplicateWindow : CogBaseWindow
    {
        /// <summary>
        /// Gets the fund number entered
        /// </summary>
        public string NewFundNumber { get; set; }

        /// <summary>
        /// Gets the fund description entered
        /// </summary>
        public string NewFundDescription { get; set; }

        /// <summary>
        /// Gets the list of existing funds for validation
        /// </summary>
        public List<string> ExistingFunds { get; set; }

        /// <summary>
        /// Gets the maximum length of the fund number from systemVariables table
        /// </summary>
        public int MaxFundNumLength { get; set; }

        /// <summary>
        /// Undefined constructor for XAML generation in Visual Studio
        /// </summary>
        public FundDuplicateWindow() : base(null)
        {
            // The window is its own DataContext, and the base receives null because no view model
            // is used.
            DataContext = this;
            this.InitializeComponent();
        }

        /// <summary>
        /// Submit button to do the duplication
        /// </summary>
        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            string newFund = NewFund.Text;
            string description = NewDescription.Text;

            // Checks run in order and stop at the first failure, so the user sees one message at a
            // time. IsNullOrEmpty lets an all-space entry through to the later checks.
            if (string.IsNullOrEmpty(newFund))
            {
                WpfMessageBox.Show(this, "Please enter the fund number you wish to create.", "No Fund Number Entered", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if(!Validators.IsValidCode(newFund))
            {
                WpfMessageBox.Show(this, $"The fund number contains an invalid character." + Environment.NewLine + "Please make sure that the fund number does not contain either an apostrophe (') or a double quote (\").", "Invalid Character", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Contains is an exact, case-sensitive match, so a number differing only in case
            // passes. A null ExistingFunds skips the duplicate check.
            if(ExistingFunds?.Contains(newFund) == true)
            {
                WpfMessageBox.Show(this, "The entered fund number is already in use. Enter an unused fund number and try again.", "Fund Number In Use", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // MaxFundNumLength defaults to zero if never set, and then every non-empty fund number
            // is rejected as too long.
            if(newFund.Length > MaxFundNumLength)
            {
                WpfMessageBox.Show(this, $"The entered fund number is longer than the maximum fund length of {MaxFundNumLength} characters. Enter shorter fund number and try again.", "Fund Number Too Long", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrEmpty(description))
            {
                WpfMessageBox.Show(this, "Please enter a description for the fund you wish to create.", "No Description Entered", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The properties are assigned only after every check passes, so callers read them only
            // when DialogResult is true.
            NewFundNumber = newFund;
            NewFundDescription = description;
            // Setting DialogResult closes the dialog and returns true from ShowDialog.
            DialogResult = true;
        }

        /// <summary>
        /// Cancel closes the dialog with a NO result
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
