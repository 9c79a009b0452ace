/*
 * Defines the Illinois state W4 form. Create appends four field descriptors bound to
 * CurrentDeduction: two integer allowance counts, an additional currency amount and the exempt
 * choice. It then zeroes the deduction parameters and stamps StateW4Year with the current year.
 * Verify requires both allowance counts to be present before it reports success.
 */
using System.Linq;
using CogUiFramework.CogUiBase.WpfMessageBox;

namespace WelraBex.Modules.Payroll;

public class W4IlState2020(W4TemplateViewModel tvm) : IW4Layout
{
    private readonly W4TemplateViewModel _vm = tvm;

    public void Create()
    {
        // Param1 and Param2 are edited as integers and Param3 as currency; AddControl picks the
        // control from WpfType.
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Number of basic allowances 1", WpfType = DynamicWpfTypes.Integer, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param1)}"});
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Number of additional allowances 2", WpfType = DynamicWpfTypes.Integer, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param2)}"});
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Additional amount 3", WpfType = DynamicWpfTypes.Currency, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param3)}"});
        _vm.DynamicWpfItems.Add(new DynamicWpfItem
        {
            HeaderText = "Exempt from withholding",
            WpfType = DynamicWpfTypes.ComboBox,
            ItemList =
            [
                new ComboItem { Tag = "Exempt", Text = "Claim Exempt" },
                new ComboItem { Tag = " ", Text = " " }
            ],
            BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.SParam1)}",
            SelectedValuePath = "Tag",
            DisplayMemberPath = "Text"
        });

        _vm.W4Title = $@"Illinois W4 Form for {_vm.CurrentEmployee?.FullName}";
        _vm.W4Year = DateTime.Now.Year;
        if (_vm.CurrentDeduction != null)
        {
            _vm.CurrentDeduction.Param1 = 0;
            _vm.CurrentDeduction.Param2 = 0;
            _vm.CurrentDeduction.Param3 = 0;
            _vm.CurrentDeduction.Param4 = 0;
            _vm.CurrentDeduction.Param5 = 0;
            _vm.CurrentDeduction.SParam1 = string.Empty;
        }

        // Only the state form year is updated here; the marital status and the federal fields are
        // left as they are.
        if (_vm.CurrentEmployee != null)
        {
            _vm.CurrentEmployee.StateW4Year = DateTime.Now.Year;
        }
    }

    public bool Verify()
    {
        // The null-conditional makes this check fail when CurrentDeduction itself is null, which
        // also guards the dereference below. A zero, as left by Create, passes.
        if (_vm.CurrentDeduction?.Param1 == null)
        {
            WpfMessageBox.Show(_vm.WpfWindow, @"Enter basic allowances", @"W4 Validate");
            return false;
        }
        // Only a null Param2 is rejected, so zero additional allowances is accepted.
        if (_vm.CurrentDeduction.Param2 == null)
        {
            WpfMessageBox.Show(_vm.WpfWindow, @"Enter additional allowances", @"W4 Validate");
            return false;
        }

        return true;
    }
}
