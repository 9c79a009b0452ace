/*
 * Code-behind for the add-user dialog: one constructor binds AddUserViewModel as its data context,
 * and both put keyboard focus in the user-name box.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows.Controls;

namespace WelraBex.Modules.Security
{
    public partial class AddUserWindow : CogBaseWindow
    {

        public AddUserWindow(AddUserViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
            unameTxtBox.Focus();
        }

        public AddUserWindow()
        {
            InitializeComponent();
            unameTxtBox.Focus();
        }

    }
}
