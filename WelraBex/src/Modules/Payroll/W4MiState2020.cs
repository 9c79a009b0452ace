/*
 * Adds the Michigan withholding fields to the shared W4TemplateViewModel and checks them before a
 * save. Create appends four DynamicWpfItem entries whose BindingPath strings point at
 * CurrentEmployee and CurrentDeduction on the view model. It then sets the title and year and
 * clears the deduction values just loaded, so it must run after PrepareW4Data has filled those two
 * properties. SaveW4Async calls Verify, which must return true before either table is written.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Common;
using WelraBex.Common;
using System;
using System.Collections.ObjectModel;

namespace WelraBex.Modules.Payroll;

public class W4MiState2020(W4TemplateViewModel tvm) : IW4Layout
{
    readonly W4TemplateViewModel _vm = tvm;
    public void Create()
    {
        _vm.DynamicWpfItems.Add(new DynamicWpfItem()
        {
            HeaderText = "Driver's License Number Box 4",
            WpfType = DynamicWpfTypes.Text,
            BindingPath = "CurrentEmployee.LicNbr",
        });
        _vm.DynamicWpfItems.Add(new DynamicWpfItem()
        {
            HeaderText = "Number of exemptions Box 6",
            WpfType = DynamicWpfTypes.Integer,
            BindingPath = "CurrentDeduction.Param1",
        });
        // All three decimal-digit settings are 0 here, unlike the New York and Wisconsin amounts,
        // so this amount is set up for whole dollars only.
        _vm.DynamicWpfItems.Add(new DynamicWpfItem()
        {
            HeaderText = "Additional amount Box 7",
            WpfType = DynamicWpfTypes.Currency,
            BindingPath = "CurrentDeduction.Param2",
            MinimumCurrencyDecimalDigits = 0,
            MaximumCurrencyDecimalDigits = 0,
            NumberCurrencyDecimalDigits = 0,
        });
        // The picked Tag is written to SParam1, either "Exempt" or a single space. The empty
        // string that Create stores matches neither tag, so no choice is shown at first.
        _vm.DynamicWpfItems.Add(new DynamicWpfItem()
        {
            HeaderText = "Exempt from withholding",
            WpfType = DynamicWpfTypes.ComboBox,
            ItemList = new ObservableCollection<ComboItem>(
                new ComboItem[] {
                            new() { Tag = "Exempt", Text = @"Claim Exempt" },
                    new() { Tag = " ", Text = " " }
                }),
            BindingPath = "CurrentDeduction.SParam1",
            SelectedValuePath = "Tag",
            DisplayMemberPath = "Text",
        });
        _vm.W4Title = "Michigan W4 Form for " + _vm.CurrentEmployee?.FullName;
        _vm.W4Year = DateTime.Now.Year;
        // This overwrites the values just read from the row, so each edit starts from zero rather
        // than from the saved figures. Param3 to Param5 are zeroed too, though no field here binds
        // them.
        if (_vm.CurrentDeduction is not null)
        {
            _vm.CurrentDeduction.Param1 = 0.0M;
            _vm.CurrentDeduction.Param2 = 0.0M;
            _vm.CurrentDeduction.Param3 = 0.0M;
            _vm.CurrentDeduction.Param4 = 0.0M;
            _vm.CurrentDeduction.Param5 = 0.0M;
            _vm.CurrentDeduction.SParam1 = string.Empty;
        }
        if (_vm.CurrentEmployee is not null)
        {
            _vm.CurrentEmployee.StateW4Year = DateTime.Now.Year;
        }
    }
    /// <summary>
    /// Checks run in order and stop at the first failure, after showing its message. Because Create
    /// sets Param1 to 0, only a null there fails. A null or empty license number fails as well.
    /// </summary>
    public bool Verify()
    {
        if (_vm.CurrentDeduction?.Param1 == null)
        {
            WpfMessageBox.Show(
                       _vm.WpfWindow,
                       "Enter exemptions",
                       "W4 Validate",
                       System.Windows.MessageBoxButton.OK,
                       System.Windows.MessageBoxImage.Information);
            return false;
        }
        if (string.IsNullOrEmpty(_vm.CurrentEmployee?.LicNbr))
        {
            WpfMessageBox.Show(
                      _vm.WpfWindow,
                      "Enter Drivers License",
                      "W4 Validate",
                      System.Windows.MessageBoxButton.OK,
                      System.Windows.MessageBoxImage.Information);
            return false;
        }
        return true;
    }
}
