using System.Collections.Generic;
using Microsoft.Data.SqlClient;

namespace WpfDatabasePrep
{
    public partial class DatabasePrep
    {
        private const string AppConfigName = "Application.Config";

        public DatabasePrep()
        {
            InitializeComponent();

            // Loaded reads the file; a missing file closes the window there.
            AppSettings = new XmlApplicationSettings(AppConfigName);

            // The base Prepare starts from; the form's values are laid over it there.
            SqlConnectionString = new SqlConnectionStringBuilder();

            // Keys as the encryption switches read them; indices 0/1/2 as Loaded selects them.
            cbEncryption.ItemsSource = new List<ComboItems>
            {
                new("False", "Optional"),
                new("True", "Mandatory"),
                new("Strict", "Strict"),
            };

            // Choosing this entry searches the network for servers (cbServerName_SelectionChanged).
            ServerNames.Add(new ComboItems("getlist", "<Browse for more...>"));
            cbServerName.ItemsSource = ServerNames;
        }
    }
}
