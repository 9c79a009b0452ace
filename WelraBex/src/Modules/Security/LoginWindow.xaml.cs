/*
 * Login window code-behind: it binds the given view model as DataContext and lets the user drag
 * the window by pressing on its grid.
 */
using System.Windows.Input;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Security;

public partial class LoginWindow : CogBaseWindow
{
    public LoginWindow(LoginViewModel vm) : base(vm)
    {
        DataContext = vm;

        InitializeComponent();
    }

    public LoginWindow()
    {
        InitializeComponent();
    }

    private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }

}
