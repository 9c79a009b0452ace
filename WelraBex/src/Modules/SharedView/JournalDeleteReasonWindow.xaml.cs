/*
 * Asks for a reason before a journal is deleted, showing the journal's SOE, number and description
 * from a JrnlDscr passed in Tag. OK succeeds only with a non-empty reason, which the caller then
 * reads from DeleteReason.
 */
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Tables;
using System.Windows;

namespace WelraBex.Modules.SharedView;
/// <summary>
/// Interaction logic for JournalDeleteReasonWindow.xaml
/// </summary>
public partial class JournalDeleteReasonWindow : CogBaseWindow
{
    /// <summary>
    /// Gets the reason entered for deleting the journal
    /// </summary>
    public string? DeleteReason {get; set; }

    public JournalDeleteReasonWindow() : base(null)
    {
        DataContext = this;
        InitializeComponent();
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        DeleteReason = DeleteReasonTextBox.Text;

        // A whitespace-only reason passes this check; an empty box keeps the dialog open with
        // DialogResult unset.
        if (string.IsNullOrEmpty(DeleteReason))
            {
            WpfMessageBox.Show("You must enter a reason for deleting this journal.",
                "No Reason Given", MessageBoxButton.OK,
                MessageBoxImage.Exclamation);
            return;
        }

        DialogResult = true;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // Tag must be set before the window is shown; any other value leaves the summary fields
        // blank.
        JrnlDscr? item = this.Tag as JrnlDscr;
        if(item != null)
        {
            SoeTxt.Text = item.SOE;
            JournalNumTxt.Text = item.JrnlNbr.ToString();
            DescriptionTxt.Text = item.JrnlDescription;
        }
    }
}
