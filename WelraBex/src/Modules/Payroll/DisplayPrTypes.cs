/*
 * Extends a PRTypes row with UI flags driven by a W2 line id. Each handled id either re-enables
 * and shows the controls, or forces fixed tax, comp-time, default and bank values and hides those
 * controls. The generated observable properties notify bindings when W2LineIdChanges sets them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Payroll
{
    public partial class DisplayPrTypes : PRTypes
    {
        public override void W2LineIdChanges(int? value)
        {
            // Values other than null and 1 to 4 match no case and leave every flag as it was.
            switch (value)
            {
                // Null and 1 only re-show and re-enable controls. Taxable, CompTimeFlag,
                // AllowComptime, IsDefault and BankType keep whatever values an earlier case set.
                case null:
                case 1:
                    TaxableEditable = true;
                    CompCheckboxesVisible = true;
                    DefaultCheckboxVisible = true;
                    BankHeaderVisible = true;
                    break;

                // Cases 2 and 4 make identical changes and force Taxable to true. Case 3 differs
                // only in forcing it to false.
                case 2:
                    Taxable = true;
                    TaxableEditable = false;
                    CompTimeFlag = false;
                    AllowComptime = false;
                    AllowExtraFlag = false;
                    CompCheckboxesVisible = false;
                    IsDefault = false;
                    DefaultCheckboxVisible = false;
                    BankHeaderVisible = false;
                    BankType = string.Empty;
                    break;

                case 3:
                    Taxable = false;
                    TaxableEditable = false;
                    CompTimeFlag = false;
                    AllowComptime = false;
                    AllowExtraFlag = false;
                    CompCheckboxesVisible = false;
                    IsDefault = false;
                    DefaultCheckboxVisible = false;
                    BankHeaderVisible = false;
                    BankType = string.Empty;
                    break;

                case 4:
                    Taxable = true;
                    TaxableEditable = false;
                    CompTimeFlag = false;
                    AllowComptime = false;
                    AllowExtraFlag = false;
                    CompCheckboxesVisible = false;
                    IsDefault = false;
                    DefaultCheckboxVisible = false;
                    BankHeaderVisible = false;
                    BankType = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// These start as true to match the null/1 state, so a new instance shows every control
        /// before any id is applied.
        /// </summary>
        [ObservableProperty]
        private bool _taxableEditable = true;

        [ObservableProperty]
        private bool _compCheckboxesVisible = true;

        [ObservableProperty]
        private bool _defaultCheckboxVisible = true;

        [ObservableProperty]
        private bool _bankHeaderVisible = true;
    }
}
