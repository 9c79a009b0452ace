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
            // Convert.ToInt32 throws FormatException for empty or non-numeric text and
            // OverflowException beyond Int32 range; fields start empty, so OK before typing an
            // identifier throws.
            int databaseId = Convert.ToInt32(this.DatabaseIdTextBox.Text);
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
