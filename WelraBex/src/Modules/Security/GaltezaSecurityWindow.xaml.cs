/*
 * Window that hosts the security view model and decides whether its admin flag is set. The bool
 * constructor sets the flag directly. Otherwise the Loaded handler looks for the Tag strings
 * "admin" or "nousers". Each admin path also makes this window the application's MainWindow.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Security;

public partial class GaltezaSecurityWindow : CogBaseWindow
{


    public readonly GaltezaSecurityViewModel GaltezaSecurityViewModel;
    public GaltezaSecurityWindow(GaltezaSecurityViewModel vm) : base(vm)
    {
        DataContext = vm;

        GaltezaSecurityViewModel = vm;

        InitializeComponent();
    }

    /// <summary>
    /// No view model is created here, so the field stays null; this is why the later null checks
    /// exist.
    /// </summary>
    public GaltezaSecurityWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chains to the view model constructor with a new view model, so the admin flag can be set on it.
    /// </summary>
    public GaltezaSecurityWindow(bool admin):this(new GaltezaSecurityViewModel())
    {
        if (admin && GaltezaSecurityViewModel != null)
        {
            GaltezaSecurityViewModel.IsAdminLoggedIn = true;
        }

        Application.Current.MainWindow = this;

    }

    public GaltezaSecurityWindow(int userCount):this(new GaltezaSecurityViewModel())
    {
        // As an int, this Tag matches neither string check in BaseWindow_Loaded.
        Tag = userCount;
    }

    private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        if (Tag is null)
        {
            return;
        }

        // Tag as string gives null for a non-string Tag, so only string tags can enter these
        // branches.
        if ((Tag as string) == "admin")
        {
            if (GaltezaSecurityViewModel != null)
            {
                GaltezaSecurityViewModel.IsAdminLoggedIn = true;
            }

            Application.Current.MainWindow = this;
        }


        if ((Tag as string) == "nousers")
        {
            if (GaltezaSecurityViewModel != null)
            {
                GaltezaSecurityViewModel.IsAdminLoggedIn = true;
            }

            Application.Current.MainWindow = this;

        }
    }
}
