/*
 * A modal yes/no prompt that accepts only when the user types the word YES, in any letter case.
 * The caller sets its title and prompt through SetTitleAndPromptText after construction, then
 * reads DialogResult.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System;
using System.Windows;

namespace WelraBex.Modules.SharedView;
/// <summary>
/// Interaction logic for ConfirmationDialog.xaml
/// </summary>
public partial class ConfirmationDialog : CogBaseWindow
{
    public ConfirmationDialog() : base(null)
    {
        DataContext = this;
        InitializeComponent();
    }
   
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // Any other text, including an empty box, gives false, so the dialog closes without
        // confirming.
        DialogResult = string.Equals(ResponseTextBox.Text, "YES", StringComparison.OrdinalIgnoreCase);
    }
    private void Button_ClickCancel(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }

    public void SetTitleAndPromptText(string ptitle, string pprompt)
    {
        Title = ptitle;
        PromptText.Text = pprompt;
    }
}
