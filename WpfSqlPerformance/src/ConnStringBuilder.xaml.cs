/*
 * A user control for building a SQL Server connection string that uses SQL authentication: the
 * user picks a server instance, enters a login and password, and picks a database. All of its
 * state lives in dependency properties, so a host window can set and read ServerName, SqlUserName,
 * SqlPassword, DatabaseName and ConnectionString. The two drop-downs fill lazily through
 * SqlSupport: opening the server list enumerates instances, and opening the database list queries
 * the chosen server, but only once a password is set. Done writes ConnectionString and collapses
 * the control. Collapsing clears every input, and showing the control again with AddMode false
 * reloads the fields by parsing ConnectionString.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WpfSqlPerformance
{
    /// <summary>
    /// Connection String Builder is a Wpf UserControl that let's you
    /// Choose a Sql Instance to connect, select the database and
    /// generates connection string
    /// </summary>
    public partial class ConnStringBuilder
    {
        public ConnStringBuilder()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SqlNameDataSourceProperty =
            DependencyProperty.Register("SqlNameDataSource", typeof(List<SqlNames>),
                typeof(ConnStringBuilder), new PropertyMetadata(new List<SqlNames>()));

        /// <summary>
        /// Instances listed in the server combo box; the list is replaced each time that combo
        /// opens.
        /// </summary>
        public List<SqlNames> SqlNameDataSource
        {
            get => (List<SqlNames>)GetValue(SqlNameDataSourceProperty);
            set => SetValue(SqlNameDataSourceProperty, value);
        }


        public static readonly DependencyProperty ConnectionStringProperty =
            DependencyProperty.Register("ConnectionString", typeof(string),
                typeof(ConnStringBuilder), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Output of the control; it is written by GenerateConnectionString and parsed on Loaded
        /// and when the control is shown again in edit mode.
        /// </summary>
        public string ConnectionString
        {
            get => (string)GetValue(ConnectionStringProperty);
            set => SetValue(ConnectionStringProperty, value);
        }

        public static readonly DependencyProperty SqlUserNameProperty =
            DependencyProperty.Register("SqlUserName", typeof(string),
                typeof(ConnStringBuilder), new PropertyMetadata(string.Empty));

        public string SqlUserName
        {
            get => (string)GetValue(SqlUserNameProperty);
            set => SetValue(SqlUserNameProperty, value);
        }

        public static readonly DependencyProperty SqlPasswordProperty =
            DependencyProperty.Register("SqlPassword", typeof(string),
                typeof(ConnStringBuilder), new PropertyMetadata(string.Empty));

        public string SqlPassword
        {
            get => (string)GetValue(SqlPasswordProperty);
            set => SetValue(SqlPasswordProperty, value);
        }

        public static readonly DependencyProperty DatabaseNameProperty =
            DependencyProperty.Register("DatabaseName", typeof(string),
                typeof(ConnStringBuilder), new PropertyMetadata(string.Empty));

        public string DatabaseName
        {
            get => (string)GetValue(DatabaseNameProperty);
            set => SetValue(DatabaseNameProperty, value);
        }

        public static readonly DependencyProperty ServerNameProperty =
            DependencyProperty.Register("ServerName", typeof(string),
                typeof(ConnStringBuilder), new PropertyMetadata(string.Empty));

        public string ServerName
        {
            get => (string)GetValue(ServerNameProperty);
            set => SetValue(ServerNameProperty, value);
        }

        public static readonly DependencyProperty AddModeProperty =
            DependencyProperty.Register("AddMode", typeof(bool),
                typeof(ConnStringBuilder), new PropertyMetadata(true));

        /// <summary>
        /// True by default, meaning a newly shown control starts empty; when false, becoming
        /// visible reloads the fields from ConnectionString.
        /// </summary>
        public bool AddMode
        {
            get => (bool)GetValue(AddModeProperty);
            set => SetValue(AddModeProperty, value);
        }

        public static readonly DependencyProperty DatabaseNameDataSourceProperty =
            DependencyProperty.Register("DatabaseNameDataSource", typeof(List<string>),
                typeof(ConnStringBuilder), new PropertyMetadata(new List<string>()));

        public List<string> DatabaseNameDataSource
        {
            get => (List<string>)GetValue(DatabaseNameDataSourceProperty);
            set => SetValue(DatabaseNameDataSourceProperty, value);
        }


        /// <summary>
        /// Without a password no query is attempted and the previous list stays bound.
        /// GetDatabaseNames returns an empty list on any failure, so a wrong login just leaves the
        /// combo empty.
        /// </summary>
        private void comboBox1_DropDownOpened(object sender, EventArgs e)
        {
            if (SqlPassword == string.Empty)
                return;

            DatabaseNameDataSource =
                SqlSupport.GetDatabaseNames(ServerName, SqlUserName, SqlPassword);

            comboBox1.ItemsSource = DatabaseNameDataSource;
        }

        // Generate the connection string and set the output property
        public void GenerateConnectionString()
        {
            // IntegratedSecurity false forces the SQL login to be used, and the password is
            // embedded in the resulting string.
            ConnectionString = new SqlConnectionStringBuilder()
                               {
                                   DataSource        = ServerName,
                                   Password          = SqlPassword,
                                   UserID            = SqlUserName,
                                   InitialCatalog    = DatabaseName,
                                   IntegratedSecurity    = false,
                                    PersistSecurityInfo = true
                               }.ConnectionString;
        }

        /// <summary>
        /// Enumeration runs again on every open, so the list reflects the instances discoverable at
        /// that moment.
        /// </summary>
        private void comboBox_DropDownOpened(object sender, EventArgs e)
        {
            SqlNameDataSource = SqlSupport.EnumerateSqlServers();
            comboBox.ItemsSource = SqlNameDataSource;
        }

        /// <summary>
        /// Only the first added item is used; when the selection is cleared there are no added
        /// items, so DatabaseName keeps its last value.
        /// </summary>
        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
                DatabaseName = e.AddedItems[0] as string;
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so it is copied
        /// on every change; this copy is what enables the database drop-down.
        /// </summary>
        private void textBox_Copy_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SqlPassword = sqlpwdbox.Password;
        }

        private void userControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the same reload as edit mode, so a ConnectionString set by the host before
            // loading fills the fields.
            LoadDataFromConnectionString(ConnectionString);
        }

        // Load the UI state from previously saved connection string
        private void LoadDataFromConnectionString(string connstring)
        {
            // Empty or "N/A" skips parsing and keeps the current field values. A string such as
            // "Data Source=DB1;Initial Catalog=Sales;User ID=u;Password=p" sets the four fields.
            // The builder constructor throws on a malformed string.
            if (connstring != string.Empty && connstring != "N/A")
            {
                var csb = new SqlConnectionStringBuilder(connstring);
                DatabaseName = csb.InitialCatalog;
                ServerName   = csb.DataSource;
                SqlUserName  = csb.UserID;
                SqlPassword  = csb.Password;
                csb.IntegratedSecurity = false;
                csb.PersistSecurityInfo = true;
            }

            // The password has to be pushed back into the PasswordBox by hand because it cannot be
            // bound.
            sqlpwdbox.Password = SqlPassword;

            if (SqlPassword != string.Empty)
            {
                DatabaseNameDataSource =
                    SqlSupport.GetDatabaseNames(ServerName, SqlUserName, SqlPassword);

                comboBox1.ItemsSource = DatabaseNameDataSource;
            }

            // The match ignores case, so "sales" selects "Sales". If there is no match, or the
            // list is empty, the result is -1, which leaves the combo with no selection.
            var dbnameSelectedIndex = DatabaseNameDataSource.FindIndex(x => x.Equals(DatabaseName, StringComparison.OrdinalIgnoreCase));

            comboBox1.SelectedIndex = dbnameSelectedIndex;
        }

        private void btnTestConnection_Click(object sender, RoutedEventArgs e)
        {
            // Builds the same string as GenerateConnectionString without storing it, so testing
            // never changes ConnectionString.
            var connstr = new SqlConnectionStringBuilder()
                          {
                              DataSource     = ServerName,
                              Password       = SqlPassword,
                              UserID         = SqlUserName,
                              InitialCatalog = DatabaseName,
                              IntegratedSecurity = false,
                              PersistSecurityInfo = true
                          };
            try
            {
                var testconn = new SqlConnection(connstr.ConnectionString);
                testconn.Open();
                testconn.Close();
                MessageBox.Show("Test connection successful.", "Connection String Builder",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception exc)
            {
                // Any exception from building or opening the connection, such as a bad server name
                // or login, is shown as a stop message.
                MessageBox.Show(exc.Message, "Connection String Builder",
                    MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            // The string must be generated before collapsing, because collapsing fires
            // IsVisibleChanged, which clears every field that the string is built from.
            GenerateConnectionString();
            Visibility = System.Windows.Visibility.Collapsed;
        }


        private void userControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The branch depends on the control's own Visibility, not on the new IsVisible value.
            if (Visibility.Equals(Visibility.Collapsed))
            {
                ServerName     = string.Empty;
                DatabaseName   = string.Empty;
                SqlPassword    = string.Empty;
                SqlUserName    = string.Empty;
                // The lists are cleared in place and the database combo is detached, so no stale
                // names or selection remain when the control is shown again.
                DatabaseNameDataSource.Clear();
                SqlNameDataSource.Clear();
                sqlpwdbox.Clear();
                comboBox1.SelectedIndex = -1;
                comboBox1.ItemsSource = null;
            }
            else
            {
                // In edit mode, each showing restores the fields from the last generated or
                // host-supplied ConnectionString.
                if (AddMode == false)
                {
                    LoadDataFromConnectionString(ConnectionString);
                }
            }
        }
    }
}
