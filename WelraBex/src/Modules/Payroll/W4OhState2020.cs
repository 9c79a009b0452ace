/*
 * Defines the Ohio state W4 form. Create appends text fields for the school district name and
 * number, an integer exemption count, a currency additional amount and a five-reason exemption
 * choice. It then clears every deduction parameter it uses and stamps StateW4Year. Verify checks
 * the exemption count, the district name and the district number in that order and reports the
 * first missing one in a message box.
 */
using System.Linq;
using CogUiFramework.CogUiBase.WpfMessageBox;

namespace WelraBex.Modules.Payroll;

public class W4OhState2020(W4TemplateViewModel tvm) : IW4Layout
{
    private readonly W4TemplateViewModel _vm = tvm;

    public void Create()
    {
        // The district fields are free text in SParam2 and SParam3. These items set no
        // MaxTextLength, so no length limit is applied.
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "School district of residence", WpfType = DynamicWpfTypes.Text, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.SParam2)}"});
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "School district number", WpfType = DynamicWpfTypes.Text, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.SParam3)}"});
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Number of exemptions Line 4", WpfType = DynamicWpfTypes.Integer, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param1)}"});
        _vm.DynamicWpfItems.Add(new DynamicWpfItem{HeaderText = "Additional amount Line 5", WpfType = DynamicWpfTypes.Currency, BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.Param2)}"});
        // The blank option comes first and stores a single space. Each reason stores Exempt1 to
        // Exempt5 in SParam1; for example, the military spouse reason stores Exempt4.
        _vm.DynamicWpfItems.Add(new DynamicWpfItem
        {
            HeaderText = "Exempt from withholding",
            WpfType = DynamicWpfTypes.ComboBox,
            ItemList =
            [
                new ComboItem { Tag = " ", Text = " " },
                new ComboItem { Tag = "Exempt1", Text = "I am a full-year resident of Indiana, Kentucky, Michigan, Pennsylvania, or West Virginia." },
                new ComboItem { Tag = "Exempt2", Text = "I am a resident military servicemember who is stationed outside Ohio on active duty military orders." },
                new ComboItem { Tag = "Exempt3", Text = "I am a nonresident military servicemember who is stationed in Ohio due to military orders." },
                new ComboItem { Tag = "Exempt4", Text = "I am a nonresident civilian spouse of a military servicemember present in Ohio solely due to my spouse’s military orders." },
                new ComboItem { Tag = "Exempt5", Text = "I am exempt from Ohio withholding under R.C. 5747.06(A)(1) through (6)." }
            ],
            BindingPath = $"{nameof(W4TemplateViewModel.CurrentDeduction)}.{nameof(_vm.CurrentDeduction.SParam1)}",
            SelectedValuePath = "Tag",
            DisplayMemberPath = "Text"
        });

        _vm.W4Title = $@"Ohio W4 Form for {_vm.CurrentEmployee?.FullName}";
        _vm.W4Year = DateTime.Now.Year;
        // Unlike the other forms, this one clears SParam2 and SParam3 too, so both district fields
        // start empty and must be typed before Verify passes.
        if (_vm.CurrentDeduction != null)
        {
            _vm.CurrentDeduction.Param1 = 0;
            _vm.CurrentDeduction.Param2 = 0;
            _vm.CurrentDeduction.Param3 = 0;
            _vm.CurrentDeduction.Param4 = 0;
            _vm.CurrentDeduction.Param5 = 0;
            _vm.CurrentDeduction.SParam1 = string.Empty;
            _vm.CurrentDeduction.SParam2 = string.Empty;
            _vm.CurrentDeduction.SParam3 = string.Empty;
        }

        if (_vm.CurrentEmployee != null)
        {
            _vm.CurrentEmployee.StateW4Year = DateTime.Now.Year;
        }
    }

    public bool Verify()
    {
        // A null CurrentDeduction fails here, which protects the property reads that follow.
        if (_vm.CurrentDeduction?.Param1 == null)
        {
            WpfMessageBox.Show(_vm.WpfWindow, @"Enter exemptions", @"W4 Validate");
            return false;
        }

        if (string.IsNullOrEmpty(_vm.CurrentDeduction.SParam2))
        {
            WpfMessageBox.Show(_vm.WpfWindow, @"Please Enter the School district of residence", @"W4 Validate");
            return false;
        }

        // IsNullOrEmpty does not trim, so a value made only of spaces passes both district checks.
        if (string.IsNullOrEmpty(_vm.CurrentDeduction.SParam3))
        {
            WpfMessageBox.Show(_vm.WpfWindow, @"Please Enter the School district number", @"W4 Validate");
            return false;
        }
        return true;
    }
}
