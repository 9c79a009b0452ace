/*
 * Lets a user edit a username and password, which are seeded from and written back to the two
 * public properties.
 */
using System.Windows;

namespace WpfClientPrep;

/// <summary>
/// Interaction logic for AdvancedSettings.xaml
/// </summary>
public partial class AdvancedSettings : Window
{
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;

    public AdvancedSettings()
    {
        InitializeComponent();
    }

    private void ButtonClickCancel(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Only Save copies the fields back, so after Cancel the properties keep the values they had
    /// before the dialog was shown.
    /// </summary>
    private void ButtonClickSave(object sender, RoutedEventArgs e)
    {
        Username = txtUserName.Text;
        Password = txtPassword.Password;
        Close();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        txtPassword.Password = Password;
        txtUserName.Text = Username;
    }
}
