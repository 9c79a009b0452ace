using System;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules
{
    /// <summary>
    /// Interaction logic for GaltezaPortalConfigWindow.xaml
    /// </summary>
    public partial class GaltezaPortalConfigWindow : Window
    {
        public GaltezaPortalConfigWindow()
        {
            InitializeComponent();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            string portalAddress = this.PortalAddressTextBox.Text;
            // Empty, non-numeric or out-of-range text is not a valid identifier; fields start
            // empty, so OK before typing an identifier does nothing.
            int databaseId;
            if (!int.TryParse(this.DatabaseIdTextBox.Text, out databaseId))
            {
                return;
            }
        }

        /// <summary>
        /// Clears both fields on every load.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.PortalAddressTextBox.Text = string.Empty;
            this.DatabaseIdTextBox.Text = string.Empty;
        }
    }
}
