/*
 * Defines a local W4 form whose title comes from the deduction's DeductionInfo.PRSParam1Title
 * rather than from a fixed place name. Create appends five field descriptors: exemptions, percent
 * working, resident status, an additional amount and the exempt choice. It then resets the numeric
 * parameters and SParam1 and stamps LocalW4Year. Verify checks the entries in order and stops at
 * the first missing one, and it requires the percent only for residents.
 */
using System.Linq;
using CogUiFramework.CogUiBase.WpfMessageBox;

// ReSharper disable InconsistentNaming
namespace WelraBex.Modules.Payroll;

public class W4LocalA(W4TemplateViewModel tvm) : IW4Layout
{
    private readonly W4TemplateViewModel _vm = tvm;

    public void Create()
    {
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Number of exemptions", WpfType = DynamicWpfTypes.Integer, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param1)}"});
        // The tags are decimal values that the combo writes straight into Param2. A stored value
        // shows as selected only when it equals a tag, so the 0 set by Create leaves no percent
        // chosen.
        _vm.DynamicWpfItems.Add(new DynamicWpfItem
        {
            HeaderText = "Percent working",
            WpfType = DynamicWpfTypes.ComboBox,
            ItemList =
            [
                new ComboItem { Tag = 25m, Text = "25" },
                new ComboItem { Tag = 40m, Text = "40" },
                new ComboItem { Tag = 60m, Text = "60" },
                new ComboItem { Tag = 80m, Text = "80" },
                new ComboItem { Tag = 100m, Text = "100" }
            ],
            BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param2)}",
            SelectedValuePath = "Tag",
            DisplayMemberPath = "Text"
        });
        // Resident status lives in SParam2, which Create does not reset, so a previously saved
        // status is kept.
        _vm.DynamicWpfItems.Add(new DynamicWpfItem
        {
            HeaderText = "Resident Status",
            WpfType = DynamicWpfTypes.ComboBox,
            ItemList =
            [
                new ComboItem { Tag = "resident", Text = "Resident" },
                new ComboItem { Tag = "nonresident", Text = "Non Resident" }
            ],
            BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.SParam2)}",
            SelectedValuePath = "Tag",
            DisplayMemberPath = "Text"
        });
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Additional amount withheld", WpfType = DynamicWpfTypes.Currency, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param3)}"});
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

        // A null at either link of the chain yields an empty prefix rather than an exception, so
        // the title then begins with " W4 Form for" followed by the name.
        _vm.W4Title = $@"{_vm.CurrentDeduction?.DeductionInfo?.PRSParam1Title} W4 Form for {_vm.CurrentEmployee?.FullName}";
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
        if (_vm.CurrentEmployee != null)
        {
            _vm.CurrentEmployee.LocalW4Year = DateTime.Now.Year;
        }
    }

    public bool Verify()
    {
        if (_vm.CurrentDeduction?.Param1 == null)
        {
            WpfMessageBox.Show(_vm.WpfWindow, @"Enter exemptions", @"W4 Validate");
            return false;
        }
        // Resident status must hold one of the two tags; an empty or null SParam2 stops here.
        if (string.IsNullOrEmpty(_vm.CurrentDeduction.SParam2))
        {
            WpfMessageBox.Show(_vm.WpfWindow, @"Select Resident Status", @"W4 Validate");
            return false;
        }

        // Percent working matters only for residents. A resident with Param2 still at 0 fails, a
        // nonresident with 0 passes, and any of 25 to 100 satisfies a resident.
        if (_vm.CurrentDeduction.SParam2 == "resident" && _vm.CurrentDeduction.Param2 == 0)
        {
            WpfMessageBox.Show(_vm.WpfWindow, @"Select Percentage Worked", @"W4 Validate");
            return false;
        }
        return true;
    }
}
