/*
 * A modal prompt bound to the report viewer's view model: Save closes it with DialogResult true,
 * while Cancel just closes it, so ShowDialog returns false.
 */
using System.Windows;
using DravelorReportViewer.ViewModel;

namespace DravelorReportViewer.Views
{
    /// <summary>
    /// Interaction logic for SaveReportParameters.xaml
    /// </summary>
    public partial class SaveReportParameters : Window
    {
        public SaveReportParameters()
        {
            InitializeComponent();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Tag is read only at load time, so the caller must set it before showing the window;
            // any other type leaves DataContext null.
            DataContext = Tag as ReportViewerViewModel;
            savedparamsettxtbox.Focus();
        }
    }
}
