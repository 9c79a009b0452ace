/*
 * Fills the form from App.AppSettings, the registry's ODBC data source lists, the SQL alias and
 * the BDE path, and writes those back when Save is clicked. Load works in layers: settings first,
 * then an existing DSN of the same name overwrites them, then the alias supplies the server if it
 * is still empty. Save writes the DSN, then the alias, then the BDE settings, then the alias name
 * into the app settings. Remove and Test work on the DSN name typed in the form. Test uses
 * _username and _password, which Load seeds and the Advanced dialog replaces.
 */
using System.Data.Odbc;
using System.Windows;
using Microsoft.Win32;

namespace WpfClientPrep;

/// <summary>
/// Interaction logic for MainWindow.xaml: shows the client's DSN, SQL alias and BDE settings and
/// writes them back on Save.
/// </summary>
public partial class MainWindow : Window
{
    private const string Caption = "Client Setup and Configuration";

    /// <summary>
    /// WOW6432NODE keys are used beside the plain ones on a 64-bit Windows, as App's driver check
    /// does.
    /// </summary>
    private static readonly bool Is64Bit = Environment.Is64BitOperatingSystem;

    /// <summary>SQL login used by Test when the DSN is not a trusted connection.</summary>
    private string _username = string.Empty;
    /// <summary>
    /// Nothing loads this from settings, so it stays empty until the Advanced dialog returns a
    /// value.
    /// </summary>
    private string _password = string.Empty;

    public MainWindow()
    {
        InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        var settings = App.AppSettings;
        // ProductName doubles as the DSN name. With no AppSettings, every box starts empty.
        txtDsnName.Text = settings?.ProductName ?? string.Empty;
        txtDatabase.Text = settings?.DataBaseName ?? string.Empty;
        txtAliasName.Text = settings?.AliasName ?? string.Empty;
        _username = settings?.DataBaseUser ?? string.Empty;
        // Trusted is the default unless an existing DSN says otherwise.
        chkTrusted.IsChecked = true;

        // One exception skips every later read. For example, a failed driver lookup leaves the
        // server and BDE path blank, but the boxes filled above keep their values.
        try
        {
            cbDriver.ItemsSource = OdbcManager.GetInstalledDrivers(Is64Bit);
            // The app's driver is only a first choice; a driver named by an existing DSN replaces
            // it below.
            cbDriver.SelectedItem = App.OdbcDriverName;

            // An existing DSN of this name fills the form, a user DSN before a system one.
            var dsnName = txtDsnName.Text;
            var isUserDsn = IsListed(dsnName, Registry.CurrentUser);
            if (isUserDsn || IsListed(dsnName, Registry.LocalMachine))
            {
                OdbcManager.ReadOdbcDsn(dsnName, out var description, out var server, out var driverName,
                    out var trustedConnection, out var database, Is64Bit, isUserDsn);
                txtDescription.Text = description;
                txtServer.Text = server;
                // An empty database in the DSN keeps the name taken from settings.
                txtDatabase.Text = string.IsNullOrEmpty(database) ? txtDatabase.Text : database;
                chkTrusted.IsChecked = trustedConnection;
                // Remove reads this box to pick the hive, so it follows where the DSN was found.
                chkUserDsn.IsChecked = isUserDsn;
                if (!string.IsNullOrEmpty(driverName))
                    cbDriver.SelectedItem = driverName;
            }

            // With no DSN to read the server from, the alias gives it.
            if (string.IsNullOrEmpty(txtServer.Text) && !string.IsNullOrEmpty(txtAliasName.Text) &&
                SqlAliasManager.GetAliasDetail(txtAliasName.Text, out _, out _, out var serverAndPort))
            {
                txtServer.Text = serverAndPort;
            }

            txtBdeConfigFile.Text = BdeSettingsManager.BdeGetPath();
        }
        catch (Exception ex)
        {
            App.LogError(ex);
            MessageBox.Show("The current settings could not be read. The current Windows user may not have sufficient privileges." +
                Environment.NewLine + App.GetShortExceptionString(ex), Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// DsnExists throws when the hive has no data source list yet, as for a user who never had a
    /// user DSN: that is read as not listed.
    /// </summary>
    private static bool IsListed(string dsnName, RegistryKey rootKey)
    {
        if (string.IsNullOrEmpty(dsnName))
            return false;

        // The key is opened only to test that it exists, and using disposes it. When it is
        // missing, DsnExists is never called.
        using var list = rootKey.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources");
        return list is not null && OdbcManager.DsnExists(dsnName, rootKey);
    }

    private void btnAdvanced_Click(object sender, RoutedEventArgs e)
    {
        // The dialog starts from the current login. Its ShowDialog result is not checked, so its
        // Username and Password are taken however it closes.
        var advanced = new AdvancedSettings { Owner = this, Username = _username, Password = _password };
        advanced.ShowDialog();
        _username = advanced.Username;
        _password = advanced.Password;
    }

    private void btnSave_Click(object sender, RoutedEventArgs e)
    {
        var dsnName = txtDsnName.Text.Trim();
        var server = txtServer.Text.Trim();
        // The pattern both requires a selected driver and binds it as driverName.
        if (string.IsNullOrEmpty(dsnName) || string.IsNullOrEmpty(server) || cbDriver.SelectedItem is not string driverName)
        {
            MessageBox.Show("Please fill in the DSN name, the server and the ODBC driver.", Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        try
        {
            // The DSN is written first. If this throws, the alias, the BDE settings and the app
            // settings are left as they were.
            OdbcManager.CreateDsn(dsnName, txtDescription.Text, server, driverName, chkTrusted.IsChecked == true,
                txtDatabase.Text.Trim(), Is64Bit, chkUserDsn.IsChecked == true);

            // The alias is pointed at the same server the DSN uses.
            if (!string.IsNullOrEmpty(txtAliasName.Text.Trim()))
                SqlAliasManager.SetAliasDetail(txtAliasName.Text.Trim(), server, Is64Bit);

            // BDE is written only when a config path is given: the path first, then the config
            // with its net dir and database type.
            if (!string.IsNullOrEmpty(txtBdeConfigFile.Text.Trim()))
            {
                BdeSettingsManager.BdeSetPath(txtBdeConfigFile.Text.Trim(), Is64Bit);
                BdeSettingsManager.BDESetConfig(txtBdeConfigFile.Text.Trim(), txtBdeNetDir.Text.Trim(), txtBdeDbType.Text.Trim());
            }

            // Only the alias name is stored back into the app settings; the DSN name and database
            // are not.
            if (App.AppSettings is not null)
            {
                App.AppSettings.AliasName = txtAliasName.Text.Trim();
                App.AppSettings.SaveAppSettings();
            }

            MessageBox.Show("The client settings were saved.", Caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            App.LogError(ex);
            MessageBox.Show("The client settings could not be saved. Please run this program as an administrator and try again." +
                Environment.NewLine + App.GetShortExceptionString(ex), Caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void btnRemove_Click(object sender, RoutedEventArgs e)
    {
        var dsnName = txtDsnName.Text.Trim();
        if (string.IsNullOrEmpty(dsnName))
            return;

        // Any answer but Yes leaves the DSN in place.
        if (MessageBox.Show($"Remove the data source '{dsnName}'?", Caption, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            return;

        try
        {
            // The checkbox can be changed by hand, so the hive searched may differ from where Load
            // found the DSN.
            var rootKey = chkUserDsn.IsChecked == true ? Registry.CurrentUser : Registry.LocalMachine;
            OdbcManager.RemoveDsn(dsnName, rootKey, Is64Bit);

            // RemoveDsn swallows its errors, so the list is asked again.
            var removed = !IsListed(dsnName, rootKey);
            MessageBox.Show(removed ? $"The data source '{dsnName}' was removed." : $"The data source '{dsnName}' could not be removed.",
                Caption, MessageBoxButton.OK, removed ? MessageBoxImage.Information : MessageBoxImage.Warning);
        }
        catch (Exception ex)
        {
            App.LogError(ex);
            MessageBox.Show(App.GetShortExceptionString(ex), Caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void btnTest_Click(object sender, RoutedEventArgs e)
    {
        // Only the DSN name goes into the string, so the test uses the DSN as stored in the
        // registry, not unsaved edits to the server or database.
        var connection = new OdbcConnectionStringBuilder { Dsn = txtDsnName.Text.Trim() };
        if (chkTrusted.IsChecked != true)
        {
            // These are empty strings if neither the settings nor the Advanced dialog supplied a
            // login.
            connection["UID"] = _username;
            connection["PWD"] = _password;
        }

        try
        {
            // The using block closes the connection as soon as Open succeeds.
            using var odbc = new OdbcConnection(connection.ConnectionString);
            odbc.Open();
            MessageBox.Show("Connection successful.", Caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            App.LogError(ex);
            MessageBox.Show("There was an issue testing the connection." + Environment.NewLine + App.GetShortExceptionString(ex),
                Caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
        // Closing keeps nothing that was not saved.
        Close();
    }
}
