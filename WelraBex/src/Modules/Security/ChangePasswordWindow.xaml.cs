/*
 * Hosts the change-password view: the view-model constructor binds it as DataContext before
 * loading the XAML, and SetFocus moves focus to one of two named password boxes.
 */
using System.Windows.Controls;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Security;

/// <summary>
/// Interaction logic for ChangePasswordWindow.xaml
/// </summary>
public partial class ChangePasswordWindow : CogBaseWindow
{

   
    public ChangePasswordWindow(ChangePasswordViewModel vm) : base (vm)
    {
        this.DataContext = vm;
        InitializeComponent();
    }

    public ChangePasswordWindow() { InitializeComponent(); }

    public void SetFocus(string target)
    {
	    switch (target)
	    {
		    case@"ExistPwdBox":
			    ExistPwdBox.Focus();
			    break;
		    case@"NewPwdBox":
			    NewPwdBox.Focus();
			    break;
		    // Unknown names leave focus unchanged.
		    default:
			    break;
	    }
    }
}
