/*
 * Defines the federal W4 entry form as data. Create appends field descriptors to the view model's
 * DynamicWpfItems, each naming a control type and a binding path, and then blanks the employee and
 * deduction values those fields edit. The window's AddControl later turns each descriptor into a
 * bound control, so what the user enters lands directly on CurrentEmployee and CurrentDeduction.
 * Verify reports whether the entries are complete and requires only a marital status.
 */
using System.Linq;
using CogUiFramework.CogUiBase.WpfMessageBox;

namespace WelraBex.Modules.Payroll;

public class W4Federal2020(W4TemplateViewModel tvm) : IW4Layout
{
    private readonly W4TemplateViewModel _vm = tvm;

    public void Create()
    {
        // Items are appended in display order, and nothing here clears the list first. Binding
        // paths are built with nameof, which is evaluated at compile time, so a null
        // CurrentEmployee does not throw here. Each result is a path such as
        // CurrentEmployee.MaritalStatus that is resolved later against the view model. Choosing
        // Married writes its Tag M into MaritalStatus.
        _vm.DynamicWpfItems.Add(new DynamicWpfItem
        {
            HeaderText = "Step 1:(c) Marital Status",
            WpfType = DynamicWpfTypes.ComboBox,
            ItemList =
            [
                new ComboItem { Tag = "S", Text = "Single" },
                new ComboItem { Tag = "M", Text = "Married" },
                new ComboItem { Tag = "H", Text = "Head of Household" }
            ],
            BindingPath = $"{nameof(W4TemplateViewModel.CurrentEmployee)}.{nameof(_vm.CurrentEmployee.MaritalStatus)}",
            SelectedValuePath = "Tag",
            DisplayMemberPath = "Text"
        });
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Step 2:(c) Two Jobs", WpfType = DynamicWpfTypes.CheckBox, BindingPath = $"{nameof(W4TemplateViewModel.CurrentEmployee)}.{nameof(_vm.CurrentEmployee.W42CChecked)}"});
        // Form steps map to parameters out of numeric order: Step 3 goes to Param1, 4(a) to
        // Param5, 4(b) to Param3 and 4(c) to Param2.
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Step 3: Total", WpfType = DynamicWpfTypes.Currency, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param1)}"});
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Step 4:(a) Other Income", WpfType = DynamicWpfTypes.Currency, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param5)}"});
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Step 4:(b) Deductions", WpfType = DynamicWpfTypes.Currency, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param3)}"});
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Step 4:(c) Extra Witholding", WpfType = DynamicWpfTypes.Currency, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param2)}"});
        // The blank choice stores a single space, not an empty string, so after Create sets
        // SParam1 to empty, neither item shows as selected.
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

        _vm.W4Title = $@"IRS W4 Form for {_vm.CurrentEmployee?.FullName}";
        _vm.W4Year = DateTime.Now.Year;
        // Param4 is zeroed as well, though no field here binds to it.
        if (_vm.CurrentDeduction != null)
        {
            _vm.CurrentDeduction.Param1 = 0;
            _vm.CurrentDeduction.Param2 = 0;
            _vm.CurrentDeduction.Param3 = 0;
            _vm.CurrentDeduction.Param4 = 0;
            _vm.CurrentDeduction.Param5 = 0;
            _vm.CurrentDeduction.SParam1 = string.Empty;
        }
        if (_vm.CurrentEmployee != null)
        {
            // Clearing the marital status forces a fresh choice, since Verify rejects an empty
            // value.
            _vm.CurrentEmployee.MaritalStatus = string.Empty;
            _vm.CurrentEmployee.W42CChecked = false;
            _vm.CurrentEmployee.FedW4Year = DateTime.Now.Year;
        }
    }

    public bool Verify()
    {
        if (string.IsNullOrEmpty(_vm.CurrentEmployee?.MaritalStatus))
        {
            WpfMessageBox.Show(_vm.WpfWindow, @"Enter a marital status", @"W4 Validate");
            return false;
        }
        return true;
    }
}
