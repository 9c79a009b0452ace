/*
 * Adds the Wisconsin withholding fields to the shared W4TemplateViewModel and checks them before a
 * save. Create appends a marital-status choice, an exemption count, an extra amount and an exempt
 * choice, each bound by path to CurrentEmployee or CurrentDeduction. It then sets the title and
 * year and clears the loaded values. For that reason it runs only after PrepareW4Data has filled
 * those properties. SaveW4Async writes the tables only when Verify returns true.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Common;
using WelraBex.Common;
using System;
using System.Collections.ObjectModel;

namespace WelraBex.Modules.Payroll;

public class W4WiState2020(W4TemplateViewModel tvm) : IW4Layout
{
    readonly W4TemplateViewModel _vm = tvm;
    public void Create()
    {
        // The Tag of the chosen entry (S, M or W) is stored in StateMaritalStatus, and the Text is
        // only what the user sees.
        _vm.DynamicWpfItems.Add(new DynamicWpfItem()
        {
            HeaderText = "Marital status",
            WpfType = DynamicWpfTypes.ComboBox,
            ItemList = new ObservableCollection<ComboItem>(
                new ComboItem[] {
                            new() { Tag = "S", Text = "Single" },
                            new() { Tag = "M", Text = "Married"},
                    new() { Tag = "W", Text = "Married, but withhold at higher Single rate" }
                }),
            BindingPath = "CurrentEmployee.StateMaritalStatus",
            SelectedValuePath = "Tag",
            DisplayMemberPath = "Text",
        });
        _vm.DynamicWpfItems.Add(new DynamicWpfItem()
        {
            HeaderText = "Number of exemptions Line 1(d)",
            WpfType = DynamicWpfTypes.Integer,
            BindingPath = "CurrentDeduction.Param1",
        });
        // No decimal-digit settings are set, so this amount uses the default currency format of
        // DynamicWpfItem.
        _vm.DynamicWpfItems.Add(new DynamicWpfItem()
        {
            HeaderText = "Additional amount Line 2",
            WpfType = DynamicWpfTypes.Currency,
            BindingPath = "CurrentDeduction.Param2",
        });
        // SParam1 receives "Exempt" or a single space. The empty string written by Create matches
        // neither tag, so nothing is selected at first.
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
        _vm.W4Title = "Wisconsin W4 Form for " + _vm.CurrentEmployee?.FullName;
        _vm.W4Year = DateTime.Now.Year;
        // The loaded figures are replaced with zeros and empty text, so each edit starts blank
        // rather than from the saved values.
        if (_vm.CurrentDeduction is not null)
        {
            _vm.CurrentDeduction.Param1 = 0.0M;
            _vm.CurrentDeduction.Param2 = 0.0M;
            _vm.CurrentDeduction.Param3 = 0.0M;
            _vm.CurrentDeduction.Param4 = 0.0M;
            _vm.CurrentDeduction.Param5 = 0.0M;
            _vm.CurrentDeduction.SParam1 = string.Empty;
        }
        // Besides stamping the current year, this blanks the marital status, so Verify rejects the
        // form until one of the three tags is picked.
        if (_vm.CurrentEmployee is not null)
        {
            _vm.CurrentEmployee.StateW4Year = DateTime.Now.Year;
            _vm.CurrentEmployee.StateMaritalStatus = string.Empty;
        }
    }
    /// <summary>
    /// Marital status is checked before the exemption count, and only the first failure is
    /// reported. A Param1 of 0 passes; only null fails.
    /// </summary>
    public bool Verify()
    {
        if (string.IsNullOrEmpty(_vm.CurrentEmployee?.StateMaritalStatus))
        {
            WpfMessageBox.Show(
                      _vm.WpfWindow,
                      "Enter a marital status",
                      "W4 Validate",
                      System.Windows.MessageBoxButton.OK,
                      System.Windows.MessageBoxImage.Information);
            return false;
        }
        if (_vm.CurrentDeduction?.Param1 == null)
        {
            WpfMessageBox.Show(
                       _vm.WpfWindow,
                       "Enter number exemptions 1(d)",
                       "W4 Validate",
                       System.Windows.MessageBoxButton.OK,
                       System.Windows.MessageBoxImage.Information);
            return false;
        }
        return true;
    }
}
