/*
 * A dialog window that edits a caller-supplied SqlConnectionStringBuilder through an embedded
 * ConnStringBuilder control. The caller sets ConnectionStringBuilder before showing the window. On
 * Loaded, its server, user, password and database are copied into the control, and the Test and
 * Done buttons copy the control's values back into that same builder object. Done then sets
 * DialogResult to true, so a caller using ShowDialog reads the edited builder only after a true
 * result.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace WpfSqlPerformance
{
    /// <summary>
    /// Interaction logic for ConnectionSettings.xaml
    /// </summary>
    public partial class ConnectionSettings
    {
        /// <summary>
        /// The builder is edited in place, so the caller sees every change through its own
        /// reference. Test and Done both dereference it, so it must be set before either is
        /// clicked.
        /// </summary>
        public SqlConnectionStringBuilder ConnectionStringBuilder { get; set; }

        public ConnectionSettings()
        {
            InitializeComponent();
        }

        private void TestConnectionBtn_Click(object sender, RoutedEventArgs e)
        {
            // The values are written into the shared builder before testing, so a test alone
            // already changes the caller's builder, even if the dialog is then dismissed without
            // Done.
            ConnectionStringBuilder.DataSource = connStringBuilderControl.ServerName;
            ConnectionStringBuilder.UserID = connStringBuilderControl.SqlUserName;
            ConnectionStringBuilder.Password = connStringBuilderControl.SqlPassword;
            ConnectionStringBuilder.InitialCatalog = connStringBuilderControl.DatabaseName;

            StringBuilder exc = new StringBuilder();
            using (SqlConnection conn = new SqlConnection(ConnectionStringBuilder.ConnectionString))
            {
                SqlCommand comm = new SqlCommand("sp_help", conn);
                try
                {
                    // Only opening the connection is exercised; a successful open is treated as
                    // success.
                    comm.Connection.Open();
                }
                catch (SqlException sqlExc)
                {
                    // Each SqlError carried by the exception is appended with its index, message,
                    // line number, source and procedure. Exceptions other than SqlException are
                    // not caught here.
                    for (int i = 0; i < sqlExc.Errors.Count; i++)
                    {
                        exc.Append(
                            "Index #" + i.ToString() + Environment.NewLine +
                            "Message: " + sqlExc.Errors[i].Message + Environment.NewLine +
                            "LineNumber: " + sqlExc.Errors[i].LineNumber.ToString() + Environment.NewLine +
                            "Source: " + sqlExc.Errors[i].Source + Environment.NewLine +
                            "Procedure: " + sqlExc.Errors[i].Procedure + Environment.NewLine);
                    }

                    MessageBox.Show(exc.ToString());
                    return;
                }

                MessageBox.Show("Connection was successful");
            }

        }

        // Handles the initial loading of the UI
        // populate from connection string builder property 
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With no builder supplied, the control keeps whatever values it already has.
            if (ConnectionStringBuilder == null)
                return;

            connStringBuilderControl.ServerName     = ConnectionStringBuilder.DataSource;
            connStringBuilderControl.SqlUserName    = ConnectionStringBuilder.UserID;
            connStringBuilderControl.SqlPassword    = ConnectionStringBuilder.Password;
            connStringBuilderControl.DatabaseName   = ConnectionStringBuilder.InitialCatalog;
        }

        // Handles the Done button event
        private void DoneBtn_Click(object sender, RoutedEventArgs e)
        {
            ConnectionStringBuilder.DataSource     = connStringBuilderControl.ServerName;
            ConnectionStringBuilder.UserID         = connStringBuilderControl.SqlUserName;
            ConnectionStringBuilder.Password       = connStringBuilderControl.SqlPassword;
            ConnectionStringBuilder.InitialCatalog = connStringBuilderControl.DatabaseName;
            // Setting DialogResult reports success to ShowDialog; the values have already been
            // copied back before this point.
            DialogResult = true;
            Close();
        }
    }
}
