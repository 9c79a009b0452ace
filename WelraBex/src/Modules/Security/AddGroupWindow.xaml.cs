/*
 * Code-behind for the add-group dialog: one constructor binds AddGroupViewModel as its data
 * context, and both put keyboard focus in the group-name box.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows.Controls;

namespace WelraBex.Modules.Security
{
    public partial class AddGroupWindow : CogBaseWindow
    {

        public AddGroupWindow(AddGroupViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
            gnameTxtBox.Focus();

        }

        public AddGroupWindow()
        {
            InitializeComponent();
            gnameTxtBox.Focus();
        }

    }
}
