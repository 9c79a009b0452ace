/*
 * Prepares a SQL Server instance for the application's databases. The window collects a server, an
 * authentication mode, an encryption option and extra connection keywords, and its buttons either
 * test a connection or run a fixed sequence of setup steps. The connect, test and prepare handlers
 * each build their own SqlConnectionStringBuilder from the current controls, and they copy the
 * extra keywords last so those override the controls. On load, the form is filled from the app
 * settings and an ini file, and the settings supply the database and user names that the prepare
 * step uses. Preparing checks that the configured database is attached, lists the matching
 * databases, detaches one of them, creates or resets logins and grants a server role, then removes
 * old users, adds users and adds role memberships in each database. Every step is a static helper
 * that opens its own connection and, on failure, shows the exception and returns false, which ends
 * the sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Microsoft.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WahooORM;
using Microsoft.Data.Sql;
using CogUiFramework.Services;

namespace WpfDatabasePrep
{
    /// <summary>
    /// Interaction logic for DatabasePrep.xaml
    /// </summary>
    public partial class DatabasePrep : Window
    {
        /// <summary>
        /// Base connection settings copied into the builder at the start of the prepare step; it
        /// must be non-null when Prepare is clicked, or reading its ConnectionString throws and the
        /// handler's outer catch reports the error.
        /// </summary>
        public SqlConnectionStringBuilder SqlConnectionString { get; set; }
        /// <summary>
        /// Server entries for cbServerName, filled by the server lookup; a plain List raises no
        /// change events, so the combo is pointed at it again after each fill.
        /// </summary>
        public List<ComboItems> ServerNames { get; } = [];
        /// <summary>
        /// Settings source read on load; it must be assigned before the window loads, because the
        /// Loaded handler calls LoadAppSettings on it.
        /// </summary>
        public XmlApplicationSettings AppSettings;
        /// <summary>
        /// Set to true when sp_databases lists the configured database name; nothing in this class
        /// sets it back to false, so it keeps its value across later Prepare clicks.
        /// </summary>
        private bool _isDatabaseAttached = false;
        private string _productName;
        /// <summary>
        /// _databaseName is the name looked for in the sp_databases result; _databaseUser serves as
        /// both a server login and the per-database user created by Prepare. Both are read from the
        /// app settings on load.
        /// </summary>
        private string _databaseName, _databaseUser;
        /// <summary>
        /// Bound to ProgressList during Prepare; each step appends a line, so the list shows how
        /// far the sequence got before any early return.
        /// </summary>
        public ObservableCollection<string> ProgressMessages = new();
        /// <summary>
        /// Databases that Prepare works through, filled by GetListOfArchiveDatabaseNames, with the
        /// detached database removed before the per-database loop.
        /// </summary>
        private SynchronizedObservableCollection<SqlDatabaseName> _sqlDatabaseNamesList;

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = Cursors.Wait; });

            Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);

            // Starts from an empty builder, so only the server, the certificate trust and the
            // keywords set below end up in the string.
            var conString = new SqlConnectionStringBuilder
            {
                DataSource = cbServerName.Text,
                TrustServerCertificate = cbTrustedServer.IsChecked == true

            };

            // Selection -1 and index 1 use SQL authentication; index 0 and any index above 1 use
            // integrated security.
            if (cbAuthentication.SelectedIndex == -1)
            {
                conString.IntegratedSecurity = false;
            }
            else if (cbAuthentication.SelectedIndex == 1)
            {
                conString.IntegratedSecurity = false;
            }
            else
            {
                conString.IntegratedSecurity = true;
            }

            // Login and password are set whatever the authentication choice; with index 0 the
            // login box holds the current Windows account filled in by
            // cbAuthentication_SelectionChanged.
            conString.UserID = cbLogin.Text;
            conString.Password = pbPassword.Password;
            // No selection means mandatory encryption, because true converts to Mandatory.
            // Otherwise the selected item's Key picks the option, and an unknown key or a
            // selection that is not a ComboItems keeps the builder's current value.
            if (cbEncryption.SelectedIndex == -1)
            {
                conString.Encrypt = true;
            }
            else
            {
                conString.Encrypt = (cbEncryption.SelectedItem as ComboItems)?.Key switch
                {
                    "False" => SqlConnectionEncryptOption.Optional,
                    "True" => SqlConnectionEncryptOption.Mandatory,
                    "Strict" => SqlConnectionEncryptOption.Strict,
                    _ => conString.Encrypt,
                };
            }

            try
            {
                var additionalParams = tbAdditionalParameters.Text;
                // Blank or whitespace-only text is skipped. Other text must parse as a connection
                // string, and a bad keyword or format throws into the catch below.
                if (!(string.IsNullOrEmpty(additionalParams)) && !(string.IsNullOrEmpty(additionalParams.Trim())))
                {
                    var paramCon = new SqlConnectionStringBuilder(additionalParams);
                    if (paramCon.Keys != null)
                    {
                        // Keys lists every keyword the builder knows, not only those in the text,
                        // so ShouldSerialize narrows the copy to the ones actually given; for
                        // example 'Connect Timeout=60;Application Name=Prep' copies just those two
                        // over the values set above.
                        foreach (var keyObject in paramCon.Keys)
                        {
                            if (keyObject is not string key) continue;
                            if(paramCon.ShouldSerialize(key))
                                conString[key] = paramCon[key];
                        }
                    }
                }

                // The using blocks dispose the connection and command even when Open or the query
                // throws.
                using (var connection = new SqlConnection(conString.ConnectionString)) 
                {
                    // Open throws for an unreachable server, a rejected login or a certificate
                    // problem, and the catch below reports it.
                    connection.Open();

                    using (var command = new SqlCommand("select @@version;", connection))
                    {
                        var returnValue = command.ExecuteScalar();

                        MessageBox.Show(conString.ConnectionString, "conn string");
                        // ExecuteScalar returns the first column of the first row, which here is
                        // the server's version text.
                        MessageBox.Show("Connection successful." + Environment.NewLine + returnValue, "Connection Success");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, opening or querying ends here, and nothing is
                // retried.
                MessageBox.Show("There was an issue testing the connection." + Environment.NewLine + ex.Message, "Connection Failed");
            }
        }

        /// <summary>
        /// Runs the whole preparation on the UI thread. It swaps the parameter tabs for the
        /// progress list, builds the connection string, then performs the steps in order and stops
        /// at the first one that fails, after showing a message and adding a progress line. Only
        /// the sp_databases read and the database-list query are awaited; the other helpers block,
        /// so DoEvents is called before each step to let its progress line render. The finally
        /// block restores the cursor on every exit, including the early returns.
        /// </summary>
        private async void btnPrepare_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Called from the UI thread, Invoke runs the delegate at once. Hiding the prepare
                // button keeps a second run from being started, because nothing here shows it
                // again.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    ParameterTabControl.Visibility = Visibility.Hidden;
                    BtnPrepare.Visibility = Visibility.Hidden;
                    ProgressList.Visibility = Visibility.Visible;
                    ProgressList.ItemsSource = ProgressMessages;
                    BtnDone.Visibility = Visibility.Visible;
                });
                // Lets the layout change draw before the blocking work begins.
                DoEvents();
                
                // Starts from SqlConnectionString and then overrides it from the form.
                // InitialCatalog is cleared so the connection opens in the login's default
                // database, and Authentication is reset so the combo's integrated-security choice
                // alone decides how the login is made.
                var conString = new SqlConnectionStringBuilder(SqlConnectionString.ConnectionString)
                {
                                        InitialCatalog = string.Empty,
                    Authentication = SqlAuthenticationMethod.NotSpecified,
                    HostNameInCertificate = tbHostName.Text,
                    TrustServerCertificate = cbTrustedServer.IsChecked == true,
                    DataSource = cbServerName.Text,
                };

                // Same index rule as in btnConnect_Click: -1 and 1 mean SQL authentication, and
                // any other index means integrated security.
                if (cbAuthentication.SelectedIndex == -1)
                {
                    conString.IntegratedSecurity = false;
                }
                else if (cbAuthentication.SelectedIndex == 1)
                {
                    conString.IntegratedSecurity = false;
                }
                else
                {
                    conString.IntegratedSecurity = true;
                }

                conString.UserID = cbLogin.Text;
                conString.Password = pbPassword.Password;
                if (cbEncryption.SelectedIndex == -1)
                {
                    conString.Encrypt = true;
                }
                else
                {
                    conString.Encrypt = (cbEncryption.SelectedItem as ComboItems)?.Key switch
                    {
                        "False" => SqlConnectionEncryptOption.Optional,
                        "True" => SqlConnectionEncryptOption.Mandatory,
                        "Strict" => SqlConnectionEncryptOption.Strict,
                        _ => conString.Encrypt,
                    };
                }

                // Keywords from the extra-parameters box are applied last and so override the
                // form's values; for example 'Encrypt=Strict' here replaces whatever the
                // encryption combo chose.
                var additionalParams = tbAdditionalParameters.Text;
                if (!string.IsNullOrEmpty(additionalParams.Trim()))
                {
                    var paramCon = new SqlConnectionStringBuilder(additionalParams);
                    if (paramCon.Keys != null)
                    {
                        foreach (var keyObject in paramCon.Keys)
                        {
                            if (keyObject is not string key) continue;
                            if (paramCon.ShouldSerialize(key))
                                conString[key] = paramCon[key];
                        }
                    }
                }

                // Each progress step appends a line, binds the list again and pumps the
                // dispatcher, so the line shows before the next blocking call.
                ProgressMessages.Add("Testing connection to server.");
                Application.Current.Dispatcher.Invoke(() => ProgressList.ItemsSource = ProgressMessages);
                DoEvents();

                // This check comes after the extra parameters are merged, so a Data Source given
                // there also passes it. An empty server stops the run before any connection is
                // made.
                if (String.IsNullOrEmpty(conString.DataSource))
                {
                    MessageBox.Show(" You must select a SQL server first.", "Client Setup and Configuration", MessageBoxButton.OK, MessageBoxImage.Warning);
                    Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
                    return;
                }

                // Check if database is current attached to server

                await using (var connection = new SqlConnection(conString.ConnectionString))
                {
                    // sp_databases returns one row per database with the name in its first column,
                    // which is compared case-insensitively with the configured name; reading stops
                    // at the first match.
                    var command = new SqlCommand("sp_databases", connection);
                    {
                        try
                        {
                            // Open sits inside the inner try, so a SqlException from the login or
                            // the network is shown and ends the run; other exception types go to
                            // the outer catch.
                            command.Connection?.Open();
                            
                            var reader = await command.ExecuteReaderAsync();
                            while (reader.Read())
                            {
                                if (String.Compare(reader[0].ToString(), _databaseName, StringComparison.OrdinalIgnoreCase) != 0) continue;
                                _isDatabaseAttached = true;
                                break;
                            }
                        }
                        catch (SqlException ex)
                        {
                            Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
                            MessageBox.Show(ex.Message);
                            ProgressMessages.Add(ex.Message);
                            return;
                        }

                        command.Connection?.Close();
                    }
                }

                // If database is not attached message and abort.
                if (!_isDatabaseAttached)
                {
                    // Without the configured database, nothing on the server is changed.
                    MessageBox.Show("No database is attached.", " No Database Attached ", MessageBoxButton.OK, MessageBoxImage.Error);
                    ProgressMessages.Add("No database is attached.");
                    return;
                }

                // Get list of databases to prepare.
                ProgressMessages.Add("Retrieving databases.");
                Application.Current.Dispatcher.Invoke(() => ProgressList.ItemsSource = ProgressMessages);
                DoEvents();

                // This await does not use ConfigureAwait(false), so the method resumes on the UI
                // thread. The list holds every database that matches the query's name filter, in
                // name order.
                _sqlDatabaseNamesList = await GetListOfArchiveDatabaseNames(new DirectSqlCalls(conString.ConnectionString));

                // Check for security database, and if it exists, detach it.
                var securityDatabase = _sqlDatabaseNamesList.FirstOrDefault(db => string.Compare(db.DatabaseName, "CogSecDB", StringComparison.OrdinalIgnoreCase) == 0);
                // The name match is case-insensitive. A matching database is detached before any
                // login or user is made, and a failed detach stops the run.
                if (securityDatabase != null)
                {
                    ProgressMessages.Add("Detaching unwanted databases.");
                    Application.Current.Dispatcher.Invoke(() => ProgressList.ItemsSource = ProgressMessages);
                    DoEvents();

                    if (DetachDatabase(conString.ConnectionString, "CogSecDB") == false)
                    {
                        MessageBox.Show("Unwanted database 'CogSecDB' could not be detached.", " Unable To Detach Database ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add("Unwanted database 'CogSecDB' could not be detached.");
                        return;
                    }

                    // Taking it out of the list keeps the per-database loop from trying to open
                    // the detached database.
                    _sqlDatabaseNamesList.Remove(securityDatabase);
                }

                // Add server logins.
                ProgressMessages.Add("Adding logins to server.");
                Application.Current.Dispatcher.Invoke(() => ProgressList.ItemsSource = ProgressMessages);
                DoEvents();

                // Three logins are created, or have their passwords reset if they already exist,
                // in this order; the first failure stops the run and leaves the later logins
                // untouched.
                if (CreateSqlLogins("CogAdmin", "<ADMIN_LOGIN_PASSWORD>", conString.ConnectionString) == false)
                {
                    MessageBox.Show("Server login 'CogAdmin' could not be added.", " Unable To Add Server Login ", MessageBoxButton.OK, MessageBoxImage.Error);
                    ProgressMessages.Add("Server login 'CogAdmin' could not be added.");
                    return;
                }

                if (CreateSqlLogins(_databaseUser, "<DATABASE_USER_PASSWORD>", conString.ConnectionString) == false)
                {
                    MessageBox.Show($"Server login '{_databaseUser}' could not be added.", " Unable To Add Server Login ", MessageBoxButton.OK, MessageBoxImage.Error);
                    ProgressMessages.Add($"Server login '{_databaseUser}' could not be added.");
                    return;
                }

                if (CreateSqlLogins("WebUser", "<WEB_USER_PASSWORD>", conString.ConnectionString) == false)
                {
                    MessageBox.Show("Server login 'Webuser' could not be added.", " Unable To Add Server Login ", MessageBoxButton.OK, MessageBoxImage.Error);
                    ProgressMessages.Add("Server login 'Webuser' could not be added.");
                    return;
                }

                // Add server roles.
                ProgressMessages.Add("Adding server roles.");
                Application.Current.Dispatcher.Invoke(() => ProgressList.ItemsSource = ProgressMessages);
                DoEvents();

                // sysadmin already exists as a server principal, so CreateSqlLoginRoles takes its
                // path that only runs ALTER SERVER ROLE ... ADD MEMBER.
                if (CreateSqlLoginRoles("sysadmin", "CogAdmin", conString.ConnectionString) == false)
                {
                    MessageBox.Show("Server role 'sysadmin' could not be assigned to CogAdmin.", " Unable To Add Server Role ", MessageBoxButton.OK, MessageBoxImage.Error);
                    ProgressMessages.Add("Server role 'sysadmin' could not be assigned to CogAdmin.");
                    return;
                }

                // Add users & roles for each database

                foreach (var database in _sqlDatabaseNamesList)
                {
                    //Remove unwanted users.
                    ProgressMessages.Add($"Removing unwanted users from {database.DatabaseName}.");
                    Application.Current.Dispatcher.Invoke(() => ProgressList.ItemsSource = ProgressMessages);
                    DoEvents();

                    // Drops the users CogUser1 through CogUser10, and schemas of the same names,
                    // in this database. DeleteUser uses IF EXISTS, so absent names count as
                    // success and only a real error stops the run.
                    for (var i = 1; i <= 10; i++)
                    {
                        string usernameToDelete = $"CogUser{i}";
                        if (DeleteUser(conString.ConnectionString, usernameToDelete, database.DatabaseName) == false)
                        {
                            MessageBox.Show($"Database user {usernameToDelete} could not be removed.", " Unable To Remove Database User ", MessageBoxButton.OK, MessageBoxImage.Error);
                            ProgressMessages.Add($"Database user {usernameToDelete} could not be removed.");
                            return;
                        }
                    }

                    // Add users.
                    ProgressMessages.Add($"Adding users to {database.DatabaseName}.");
                    Application.Current.Dispatcher.Invoke(() => ProgressList.ItemsSource = ProgressMessages);
                    DoEvents();

                    // Database users take the same names as their logins. If a user of that name
                    // already exists, CreateSqlUsers drops it and creates it again, mapped to the
                    // login.
                    if (CreateSqlUsers("CogAdmin", "CogAdmin", conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show("Database user CogAdmin could not be added.", " Unable To Add Database User ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add("Database user CogAdmin could not be created.");
                        return;
                    }

                    if (CreateSqlUsers("WebUser", "WebUser", conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show("Database user 'WebUser' could not be added.", " Unable To Add Database User ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add("Database user 'WebUser' could not be created.");
                        return;
                    }

                    if (CreateSqlUsers(_databaseUser, _databaseUser, conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show($"Database user {_databaseUser} could not be added.", " Unable To Add Database User ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add($"Database user {_databaseUser} could not be created.");
                        return;
                    }

                    // Add database roles.
                    if (CreateSqlUserRoles("db_datareader", "WebUser", conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show("Database role 'db_datareader' could not be assigned to WebUser.", " Unable To Add Database Role ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add("ServDatabaseer role 'db_datareader' could not be assigned to WebUser.");
                        return;
                    }

                    // After db_datareader, WebUser also gets the backup and write roles. The
                    // configured user then gets the same three, and the admin login gets db_owner
                    // plus the same three. Each grant is a separate sys.sp_addrolemember call on
                    // its own connection.
                    if (CreateSqlUserRoles("db_backupoperator", "WebUser", conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show("Database role 'db_backupoperator' could not be assigned to WebUser.", " Unable To Add Database Role ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add("Server role 'db_backupoperator' could not be assigned to WebUser.");
                        return;
                    }

                    if (CreateSqlUserRoles("db_datawriter", "WebUser", conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show("Database role 'db_datawriter' could not be assigned to WebUser.", " Unable To Add Database Role ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add("Database role 'db_datawriter' could not be assigned to WebUser.");
                        return;
                    }

                    if (CreateSqlUserRoles("db_datareader", _databaseUser, conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show($"Database role 'db_datareader' could not be assigned to {_databaseUser}.", " Unable To Add Database Role ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add($"Database role 'db_datareader' could not be assigned to {_databaseUser}.");
                        return;
                    }

                    if (CreateSqlUserRoles("db_backupoperator", _databaseUser, conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show($"Database role 'db_backupoperator' could not be assigned to {_databaseUser}.", " Unable To Add Database Role ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add($"Database role 'db_backupoperator' could not be assigned to {_databaseUser}.");
                        return;
                    }

                    if (CreateSqlUserRoles("db_datawriter", _databaseUser, conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show($"Database role 'db_datawriter' could not be assigned to {_databaseUser}.", " Unable To Add Database Role ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add($"Database role 'db_datawriter' could not be assigned to {_databaseUser}.");
                        return;
                    }

                    if (CreateSqlUserRoles("db_owner", "CogAdmin", conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show("Database role 'db_owner' could not be assigned to CogAdmin.", " Unable To Add Database Role ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add("Database role 'db_owner' could not be assigned to CogAdmin.");
                        return;
                    }

                    if (CreateSqlUserRoles("db_backupoperator", "CogAdmin", conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show("Database role 'db_backupoperator' could not be assigned to CogAdmin.", " Unable To Add Database Role ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add("Database role 'db_backupoperator' could not be assigned to CogAdmin.");
                        return;
                    }

                    if (CreateSqlUserRoles("db_datareader", "CogAdmin", conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show("Database role 'db_datareader' could not be assigned to CogAdmin.", " Unable To Add Database Role ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add("Database role 'db_datareader' could not be assigned to CogAdmin.");
                        return;
                    }

                    if (CreateSqlUserRoles("db_datawriter", "CogAdmin", conString.ConnectionString, database.DatabaseName) == false)
                    {
                        MessageBox.Show("Database role 'db_datawriter' could not be assigned to CogAdmin.", " Unable To Add Database Role ", MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressMessages.Add("Database role 'db_datawriter' could not be assigned to CogAdmin.");
                        return;
                    }
                }
                // All databases have been processed. The last line is added after this pump, so it
                // appears once the handler returns and the dispatcher is free.
                Application.Current.Dispatcher.Invoke(() => ProgressList.ItemsSource = ProgressMessages);
                DoEvents();

                ProgressMessages.Add("Preparation Successful.");
            }
            catch (Exception ex)
            {
                // Shows exceptions that the steps do not handle themselves, such as a null
                // SqlConnectionString or a non-SqlException from CreateSqlUsers; the progress list
                // keeps the lines added so far.
                MessageBox.Show(ex.Message, "Database Setup and Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every exit path, so the wait cursor does not stay after a failed or
                // early-ended run.
                Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
            }
        }

        /// <summary>
        /// Builds the same connection string as the connect handler, refuses an empty server, then
        /// checks the string with TestConnection, which runs sp_help on a new connection.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var conString = new SqlConnectionStringBuilder
                {
                    DataSource = cbServerName.Text,
                    TrustServerCertificate = cbTrustedServer.IsChecked == true,
                };

                if (cbAuthentication.SelectedIndex == -1)
                {
                    conString.IntegratedSecurity = false;
                }
                else if (cbAuthentication.SelectedIndex == 1)
                {
                    conString.IntegratedSecurity = false;
                }
                else
                {
                    conString.IntegratedSecurity = true;
                }

                conString.UserID = cbLogin.Text;
                conString.Password = pbPassword.Password;
                if (cbEncryption.SelectedIndex == -1)
                {
                    conString.Encrypt = true;
                }
                else
                {
                    conString.Encrypt = (cbEncryption.SelectedItem as ComboItems)?.Key switch {
                        "False" => SqlConnectionEncryptOption.Optional,
                        "True" => SqlConnectionEncryptOption.Mandatory,
                        "Strict" => SqlConnectionEncryptOption.Strict,
                        _ => conString.Encrypt,
                    };
                }

                var additionalParams = tbAdditionalParameters.Text;
                if (!(string.IsNullOrEmpty(additionalParams)) && !(string.IsNullOrEmpty(additionalParams.Trim())))
                {
                    var paramCon = new SqlConnectionStringBuilder(additionalParams);
                    if (paramCon.Keys != null)
                    {
                        foreach (var keyObject in paramCon.Keys)
                        {
                            if (keyObject is not string key) continue;
                            if (paramCon.ShouldSerialize(key))
                                conString[key] = paramCon[key];
                        }
                    }
                }

                if (String.IsNullOrEmpty(conString.DataSource))
                {
                    MessageBox.Show(" You must select a SQL server first.", "Database Setup and Configuration", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The && short-circuits, so a pass on the first call skips the second. When both
                // calls fail, message holds the error from the second attempt.
                if (!TestConnection(out _, conString.ConnectionString) &&
                    !TestConnection(out var message, conString.ConnectionString))
                {
                    MessageBox.Show(message, "Database Setup and Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                MessageBox.Show("SQL Server Passed the test.", "Database Setup and Configuration", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                // Parse errors in the extra parameters and non-SqlException failures from
                // TestConnection arrive here.
                MessageBox.Show("There was an issue testing the connection." + Environment.NewLine + ex.Message, "Connection Failed");
            }
        }

        /// <summary>
        /// Checks only that the extra-parameters text parses as a connection string; the builder is
        /// thrown away and no connection is opened. An unknown keyword or a malformed pair throws,
        /// while empty text passes.
        /// </summary>
        private void btnVerify_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                new SqlConnectionStringBuilder(tbAdditionalParameters.Text);
                MessageBox.Show("The Additional Parameters entered are valid.", "Additional Parameters Verified");
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "There was an issue while verifying the Additional Parameters." + Environment.NewLine + ex.Message,
                    "Connection Failed");
            }
        }

        /// <summary>
        /// Reads, through WahooTable, the names of the databases that match the fixed names and
        /// prefix in the query, and returns the table's Rows collection. ISNULL keeps every name
        /// non-null. ConfigureAwait(false) affects only the rest of this method, and the caller's
        /// own await still resumes on its own context.
        /// </summary>
        public static async Task<SynchronizedObservableCollection<SqlDatabaseName>> GetListOfArchiveDatabaseNames(ISqlInterfaceCalls connection)
        {
            var dbNameTable = new WahooTable<SqlDatabaseName>(connection);

            await dbNameTable.PrepareWahooQueryAndReadResults("SELECT ISNULL(Name, '') AS DatabaseName FROM Sys.Databases WHERE Name = 'COGMSDB' or Name = 'CogSecDB' OR Name LIKE 'GALTEZA%' ORDER BY Name", 0).ConfigureAwait(false);
            return dbNameTable.Rows;
        }

        /// <summary>
        /// Builds a connection builder from the GALTEZA.ini settings. The server name comes first,
        /// then selected keywords from BaseConnectionString, then any known keywords from
        /// OptionalParameters.
        /// </summary>
        public static SqlConnectionStringBuilder ReadConnectionStringFromIni(IniFile iniFile)
        {
            var con = new SqlConnectionStringBuilder
            {
                DataSource = iniFile.IniReadValue("PROGRAMSETTINGS", "SQLServerName"),
            };

            // Build connection string from existing settings.
            var baseConnectionString = iniFile.IniReadValue("PROGRAMSETTINGS", "BaseConnectionString");

            // Only a non-empty BaseConnectionString is parsed. It is split on ';' and each piece
            // on '='. A piece whose name matches none of the four cases is ignored, and so is the
            // empty piece left after a trailing ';'.
            if (String.Compare(baseConnectionString, string.Empty, StringComparison.OrdinalIgnoreCase) != 0)
            {
                var connectionStringArray = baseConnectionString.Split(';');
                foreach (var parameter in connectionStringArray)
                {
                    var array = parameter.Split('=');
                    switch (array[0])
                    {
                        case "Encrypt":
                            // Only 'True', in any case, maps to Mandatory; any other value,
                            // including 'Strict', maps to Optional.
                            con.Encrypt = String.Equals(array[1], "True", StringComparison.OrdinalIgnoreCase) ? SqlConnectionEncryptOption.Mandatory : SqlConnectionEncryptOption.Optional;
                            break;
                        case "Trust Server Certificate":
                            con.TrustServerCertificate = String.Equals(array[1], "true", StringComparison.OrdinalIgnoreCase);
                            break;
                        case "Host Name In Certificate":
                            con.HostNameInCertificate = array[1];
                            break;
                        case "Authentication":
                            // Only ActiveDirectoryDefault is kept as it is; any other value
                            // becomes SqlPassword.
                            con.Authentication = String.Equals(array[1], "ActiveDirectoryDefault", StringComparison.OrdinalIgnoreCase) ? SqlAuthenticationMethod.ActiveDirectoryDefault : SqlAuthenticationMethod.SqlPassword;
                            break;
                        default:
                            // ignored
                            break;
                    }
                }
            }

            // Add optional parameters if they exist.
            var additionalParam = iniFile.IniReadValue("PROGRAMSETTINGS", "OptionalParameters");
            // Optional parameters are applied after the base keywords, so a keyword found in both
            // takes the optional value. ContainsKey is true only for keywords the builder knows,
            // so unknown names are skipped without throwing.
            if (!string.IsNullOrEmpty(additionalParam))
            {
                var optional = additionalParam.Split(';');
                foreach (var parameter in optional)
                {
                    var array = parameter.Split('=');
                    if (con.ContainsKey(array[0]))
                    {
                        // The indexer converts the text to the keyword's type, so a bad value such
                        // as 'Connect Timeout=abc' throws to the caller.
                        con[array[0]] = array[1];
                    }
                }
            }
            return con;
        }

        /// <summary>
        /// Wraps a name as a bracketed SQL Server identifier, doubling each ']' so the name cannot
        /// close the bracket early; for example a]b becomes [a]]b], and null becomes [].
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Wraps text as a single-quoted SQL literal, doubling each quote; for example it's becomes
        /// 'it''s', and null becomes ''.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Creates a server login or, when a login of that name already exists, resets its password
        /// and turns off the expiration and policy checks. The login name cannot be passed as a
        /// query parameter in these statements, so the name and password are put into the text
        /// through QuoteIdentifier and QuoteLiteral. On any failure it shows the exception message
        /// and returns false.
        /// </summary>
        private static bool CreateSqlLogins(string loginName, string password, string conString)
        {
            try
            {
                using (var connection = new SqlConnection(conString))
                {
                    connection.Open();

                    using (var command = new SqlCommand())
                    {
                        command.Connection = connection;

                        var userName = string.Empty;

                        command.CommandText = "SELECT name from sys.server_principals where name = @loginName";
                        command.CommandType = CommandType.Text;
                        command.Parameters.Add("@loginName", SqlDbType.NVarChar, 128).Value = loginName;
                        using (var reader = command.ExecuteReader())
                        {
                            // Any row that comes back carries the queried name, and userName stays
                            // empty when no login matches.
                            while (reader.Read()) { userName = reader[0].ToString(); }
                            // The reader is closed before the command is reused, because the
                            // connection cannot run another command while a reader is open on it,
                            // unless multiple active result sets are turned on.
                            reader.Close();

                            // The existing-name test is case-insensitive, so a stored 'webuser'
                            // matches 'WebUser' and is altered instead of created.
                            command.CommandText = string.Equals(userName, loginName, StringComparison.OrdinalIgnoreCase) ? $@"ALTER LOGIN {QuoteIdentifier(loginName)} WITH PASSWORD=N{QuoteLiteral(password)}, DEFAULT_DATABASE=[master], DEFAULT_LANGUAGE=[us_english], CHECK_EXPIRATION=OFF, CHECK_POLICY=OFF" : 
                                $"CREATE LOGIN {QuoteIdentifier(loginName)} WITH PASSWORD = {QuoteLiteral(password)}, CHECK_EXPIRATION = OFF, CHECK_POLICY = OFF;";
                            command.CommandType = CommandType.Text;
                            // Runs the chosen CREATE or ALTER; any error raised by the server
                            // throws to the catch below.
                            command.ExecuteNonQuery();

                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Database Setup & Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Adds a member to a server role, first creating the role when no server principal has its
        /// name. Both names go into the statements through QuoteIdentifier. On any failure it shows
        /// the exception and returns false.
        /// </summary>
        private static bool CreateSqlLoginRoles(string roleName, string memberName, string conString)
        {
            try
            {
                using (var connection = new SqlConnection(conString))
                {
                    connection.Open();

                    using (SqlCommand command = new SqlCommand())
                    {
                        command.Connection = connection;

                        var loginName = string.Empty;

                        command.CommandText = "SELECT name FROM sys.server_principals WHERE name = @roleName";
                        command.CommandType = CommandType.Text;
                        command.Parameters.Add("@roleName", SqlDbType.NVarChar, 128).Value = roleName;
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read()) { loginName = reader[0].ToString(); }
                            reader.Close();

                            if (String.Equals(loginName, roleName, StringComparison.OrdinalIgnoreCase))
                            {
                                command.CommandText = $"ALTER SERVER ROLE {QuoteIdentifier(roleName)} ADD MEMBER {QuoteIdentifier(memberName)}";
                                command.CommandType = CommandType.Text;
                                command.ExecuteNonQuery();

                                return true;
                            }

                            // No principal was found, so a user-defined server role is created,
                            // and then the member is added with the same ALTER statement.
                            command.CommandText = $"CREATE SERVER ROLE {QuoteIdentifier(roleName)}";
                            command.CommandType = CommandType.Text;
                            command.ExecuteNonQuery();

                            using (SqlCommand cmd = new SqlCommand())
                            {
                                cmd.Connection = connection;

                                command.CommandText = $"ALTER SERVER ROLE {QuoteIdentifier(roleName)} ADD MEMBER {QuoteIdentifier(memberName)}";
                                command.CommandType = CommandType.Text;
                                command.ExecuteNonQuery();

                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Database Setup and Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Creates a database user mapped to a login inside the given database. On SQL error 15023
        /// it removes the existing user and any schema of the same name, then the while loop runs
        /// CREATE USER again. Any other SqlException, or a failure while removing the user, shows
        /// the message and returns false. An exception other than a SqlException from the first
        /// attempt leaves the method and reaches the caller's catch.
        /// </summary>
        private static bool CreateSqlUsers(string loginName, string userName, string conString, string databaseName)
        {
            while (true)
            {
                try
                {
                    using (var connection = new SqlConnection(conString))
                    {
                        connection.Open();
                        // ChangeDatabase makes CREATE USER run in the target database and not in
                        // the login's default one.
                        connection.ChangeDatabase(databaseName);

                        using (var command = new SqlCommand())
                        {
                            command.Connection = connection;

                            command.CommandText = "CREATE USER " + QuoteIdentifier(userName) + " FOR LOGIN " + QuoteIdentifier(loginName);
                            command.CommandType = CommandType.Text;
                            command.ExecuteNonQuery();

                            return true;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    if (ex.Number == 15023)
                    {
                        // User exists, but is not assigned to login.
                        try
                        {
                            var connection = new SqlConnection(conString);
                            connection.Open();
                            connection.ChangeDatabase(databaseName);

                            var command = new SqlCommand();
                            command.Connection = connection;

                            // Remove user schema.
                            try
                            {
                                // The schema with the user's name is dropped first because a user
                                // that owns a schema cannot be dropped. A failure here is ignored,
                                // so a missing schema does not block the user drop.
                                command.CommandText = "DROP SCHEMA " + QuoteIdentifier(userName);
                                command.CommandType = CommandType.Text;
                                command.ExecuteNonQuery();
                            }
                            catch
                            {
                                // ignored
                            }

                            // Remove user.
                            command.CommandText = "DROP USER " + QuoteIdentifier(userName);
                            command.CommandType = CommandType.Text;
                            // When this succeeds, control leaves the catch and the while loop
                            // tries CREATE USER again.
                            command.ExecuteNonQuery();
                        }
                        catch (Exception ex2)
                        {
                            MessageBox.Show(ex2.Message, "Database Setup & Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(ex.Message, "Database Setup & Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a member to a fixed or user-defined database role by calling sys.sp_addrolemember
        /// in the given database. The names go in as typed parameters, so they need no quoting. On
        /// any failure it shows the exception and returns false.
        /// </summary>
        private static bool CreateSqlUserRoles(string roleName, string memberName, string conString, string databaseName)
        {
            try
            {
                using (var connection = new SqlConnection(conString))
                {
                    connection.Open();
                    connection.ChangeDatabase(databaseName);

                    using (var command = new SqlCommand())
                    {
                        command.Connection = connection;

                        command.CommandText = "sys.sp_addrolemember";
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.Add("@rolename", SqlDbType.NVarChar, 128).Value = roleName;
                        command.Parameters.Add("@membername", SqlDbType.NVarChar, 128).Value = memberName;

                        command.ExecuteNonQuery();

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Database Setup and Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Removes a user and a schema of the same name from one database. The schema goes first
        /// because a user that owns a schema cannot be dropped, and IF EXISTS turns an absent
        /// schema or user into a no-op. It returns true unless an exception is thrown.
        /// </summary>
        private static bool DeleteUser(string conString, string usernameToDelete, string databaseName)
        {
            try
            {
                using (var connection = new SqlConnection(conString))
                {
                    connection.Open();
                    connection.ChangeDatabase(databaseName);

                    using (var command = new SqlCommand())
                    {
                        command.Connection = connection;

                        command.CommandText = "DROP SCHEMA IF EXISTS " + QuoteIdentifier(usernameToDelete);
                        command.CommandType = CommandType.Text;
                        command.ExecuteNonQuery();

                        command.CommandText = "DROP USER IF EXISTS " + QuoteIdentifier(usernameToDelete);
                        command.CommandType = CommandType.Text;
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Database Setup & Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Detaches a database from the server with sp_detach_db, passing the name as a parameter;
        /// the second argument is the procedure's skipchecks flag. On any failure, for example when
        /// the database is in use, it shows the exception and returns false.
        /// </summary>
        private static bool DetachDatabase(string conString, string databaseName)
        {
            try
            {
                using (var connection = new SqlConnection(conString))
                {
                    connection.Open();

                    using (var command = new SqlCommand())
                    {
                        command.Connection = connection;

                        command.CommandText = "EXEC sp_detach_db @dbname, 'true';";
                        command.CommandType = CommandType.Text;
                        command.Parameters.Add("@dbname", SqlDbType.NVarChar, 128).Value = databaseName;
                        command.ExecuteNonQuery();

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Database Setup & Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Pumps the dispatcher. Invoking an empty delegate at Background priority blocks until the
        /// queued higher-priority work, such as layout and rendering, has run, so changes made
        /// before the call appear on screen. When there is no current Application it does nothing.
        /// </summary>
        private static void DoEvents()
        {
            Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));

        }

        /// <summary>
        /// Acts only when the special entry whose Key is 'getlist' is selected: it then asks
        /// SqlDataSourceEnumerator for the visible SQL Server instances and loads them into the
        /// combo. Any other selection returns at once.
        /// </summary>
        private void cbServerName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbServerName.SelectedItem is not ComboItems {Key: "getlist"}) return;

            Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);

            // Clearing the selection first means the nested SelectionChanged this raises finds no
            // 'getlist' item and returns. Detaching ItemsSource makes the combo read the List
            // again when it is set below.
            cbServerName.SelectedIndex = -1;
            cbServerName.ItemsSource = null;

            // The lookup blocks until the network browse finishes, which is why the wait cursor is
            // set first.
            var dataTable = SqlDataSourceEnumerator.Instance.GetDataSources();

            foreach (DataRow row in dataTable.Rows)
            {
                // Column 0 is the server and column 1 the instance, giving for example
                // "HOST\INST", or "HOST" alone for a default instance, whose instance is empty.
                var serverName = string.IsNullOrEmpty(row[1].ToString()) ? row[0].ToString() : row[0] + @"\" + row[1];
                // Inserting at 0 puts each found server before the earlier entries, so the servers
                // end up in reverse lookup order and anything already in ServerNames stays after
                // them.
                ServerNames.Insert(0, new ComboItems(serverName, serverName));
            }

            cbServerName.ItemsSource = ServerNames;
            cbServerName.SelectedIndex = -1;
            Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
        }

        private void cbAuthentication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (cbAuthentication.SelectedIndex)
            {
                case -1:
                    break;
                case 0:
                    {
                        cbLogin.Text = $"{Environment.UserDomainName}\\{Environment.UserName}";
                        cbLogin.IsEnabled = false;
                        pbPassword.IsEnabled = false;
                        break;
                    }
                default:
                    {
                        cbLogin.Text = string.Empty;
                        cbLogin.IsEnabled = true;
                        pbPassword.Password = string.Empty;
                        pbPassword.IsEnabled = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Opens the connection and runs sp_help, returning true when both succeed. A SqlException
        /// gives false, with its message in errMessage, and other exceptions propagate to the
        /// caller. The window's cursor is saved and put back in finally, so it is reset whatever
        /// the outcome.
        /// </summary>
        private bool TestConnection(out string errMessage, string localConnectionString)
        {
            errMessage = string.Empty;

            using (var connection = new SqlConnection(localConnectionString))
            using (var command = new SqlCommand("sp_help", connection))
            {
                var cursor = Cursor;

                try
                {
                    Cursor = Cursors.Wait;

                    command.Connection.Open();
                    command.ExecuteNonQuery();
                    return true;
                }
                catch (SqlException ex)
                {
                    errMessage = ex.Message;
                    return false;
                }
                finally
                {
                    Cursor = cursor;
                }

            }
        }

        /// <summary>
        /// Loads app settings, then fills the form from GALTEZA.ini under the common application
        /// data folder. Fields whose keywords are missing in the file keep their defaults.
        /// </summary>
        private void ConnectionDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (AppSettings.LoadAppSettings() == false)
            {
                MessageBox.Show("Program cannot continue." + Environment.NewLine + "Missing application settings file.", "Database Prep", MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
            _databaseName = AppSettings.DataBaseName;
            _databaseUser = AppSettings.DataBaseUser;

            _productName = AppSettings.ProductName;

            // Set existing values.
            var iniFile = new IniFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"WelraBex\", "GALTEZA.ini"));
            // The ini file sits in a fixed folder under the machine-wide application data path.
            // The returned builder holds the server name plus whichever keywords the file
            // supplied.
            var con = ReadConnectionStringFromIni(iniFile);

            // Set server name.
            if (con.ShouldSerialize("Data Source"))
            {
                cbServerName.Text = con.DataSource;
            }

            // Set encryption setting.
            if (con.ShouldSerialize("Encrypt"))
            {
                // Maps the loaded option to a combo index: Mandatory is 1, Strict is 2, and
                // Optional or a missing Encrypt entry is 0.
                if (con.Encrypt.Equals(SqlConnectionEncryptOption.Mandatory))
                {
                    cbEncryption.SelectedIndex = 1;
                }
                else if (con.Encrypt.Equals(SqlConnectionEncryptOption.Strict))
                {
                    cbEncryption.SelectedIndex = 2;
                }
                else
                {
                    cbEncryption.SelectedIndex = 0;
                }
            }
            else
            {
                cbEncryption.SelectedIndex = 0;
            }

            // Set trust setting
            if (con.ShouldSerialize("Trust Server Certificate"))
            {
                cbTrustedServer.IsChecked = con.TrustServerCertificate;
            }

            // Set host name in certificate setting
            if (con.ShouldSerialize("Host Name In Certificate"))
            {
                tbHostName.Text = con.HostNameInCertificate;
            }

            // The raw OptionalParameters text goes into the extra-parameters box unchanged,
            // including keywords that ReadConnectionStringFromIni skipped, so the connect, test
            // and prepare handlers apply it again on top of the form values.
            var optional = iniFile.IniReadValue("PROGRAMSETTINGS", "OptionalParameters");
            tbAdditionalParameters.Text = optional;
        }
    }
}
