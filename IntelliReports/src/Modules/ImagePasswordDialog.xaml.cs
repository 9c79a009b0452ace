/*
 * Collects an image password from the user and hands it to the IntelliReportsViewModel that the
 * caller puts in Tag. Window_Loaded makes that model the DataContext and focuses the password box.
 * Save copies the password into the model, when there is one, and closes with true. Cancel closes
 * with false.
 */
namespace IntelliReports.Modules;

using System.Windows;

using CogUiFramework.CogUiBase.CogWindow;

/// <summary>
/// Interaction logic for ImagePasswordDialog.xaml.
/// </summary>
public partial class ImagePasswordDialog
{
    public ImagePasswordDialog()
        : base(null)
    {
        this.InitializeComponent();
    }

    private void btnSave_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is IntelliReportsViewModel vm)
        {
            vm.ImagePasswordBoxPassText = this.imagepwd.Password;
        }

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
        this.DataContext = this.Tag as IntelliReportsViewModel;

        this.imagepwd.Focus();
    }
}
