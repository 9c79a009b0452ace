/*
 * Code-behind: the view-model constructor passes vm to the base, tags the window with the employee
 * selection mode and binds it.
 */
using WelraBex.Common;

namespace WelraBex.Modules.Payroll
{
    public partial class TimeCardPermissionsWindow
    {
        public TimeCardPermissionsWindow(TimeCardPermissionsViewModel vm) : base(vm)
        {
            Tag = SelectionModes.Employee;
            DataContext = vm;
            InitializeComponent();
        }

        public TimeCardPermissionsWindow()
        {
            InitializeComponent();
        }
    }
}
