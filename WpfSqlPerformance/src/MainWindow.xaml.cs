using System.Data.SqlClient;
using System.Windows;

namespace WpfSqlPerformance
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: shows the connection and opens ConnectionSettings to
    /// change it.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The connection ConnectionSettings edits in place.
        /// </summary>
        public SqlConnectionStringBuilder ConnectionStringBuilder { get; } = new();

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowConnection();
        }

        private void btnConnectionSettings_Click(object sender, RoutedEventArgs e)
        {
            var settings = new ConnectionSettings { Owner = this, ConnectionStringBuilder = ConnectionStringBuilder };
            settings.ShowDialog();
            // Test Connection also writes into the builder, so the window shows it after any close.
            ShowConnection();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ShowConnection()
        {
            txtServer.Text = ConnectionStringBuilder.DataSource;
            txtDatabase.Text = ConnectionStringBuilder.InitialCatalog;
            txtUserName.Text = ConnectionStringBuilder.UserID;
        }
    }
}
