/*
 * A modal dialog that collects an image password and passes it to the caller's view model. The
 * view model arrives through Tag and becomes the DataContext on load. Save copies the text and
 * returns true, and Cancel returns false.
 */
using DravelorReportViewer.ViewModel;
using System.Windows;

namespace DravelorReportViewer.Views
{
    /// <summary>
    /// Interaction logic for ImagePasswordDialog.xaml
    /// </summary>
    public partial class ImagePasswordDialog : Window
    {
        public ImagePasswordDialog()
        {
            InitializeComponent();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ReportViewerViewModel;
            // If Tag held no ReportViewerViewModel, the password is dropped but the dialog still
            // returns true.
            if (viewModel != null)
                viewModel.ImagePasswordBoxPassText = imagepwd.Password;
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Tag is read only here, so the caller must set it before showing the dialog.
            this.DataContext = Tag as ReportViewerViewModel;
            imagepwd.Focus();
        }
    }
}
