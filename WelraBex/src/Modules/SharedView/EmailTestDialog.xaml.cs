/*
 * Collects a recipient address for a test email, pre-filling the box from a string placed in Tag
 * before the window loads. After OK the caller reads RecipientAddress, which Cancel leaves at its
 * earlier value.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;

namespace WelraBex.Modules.SharedView;

public partial class EmailTestDialog : CogBaseWindow
{
    public string RecipientAddress { get; set; } = string.Empty;

    public EmailTestDialog() : base(null)
    {
        InitializeComponent();
        DataContext = this;
    }

    private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        RecipientAddress = RecipientAddressBox.Text;
        Close();
    }

    private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void EmailTestDialog_OnLoaded(object sender, RoutedEventArgs e)
    {
        if (Tag is string tag)
        {
            RecipientAddressBox.Text = tag;
        }
    }
}
