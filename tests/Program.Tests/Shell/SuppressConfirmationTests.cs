using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Tables;
using WelraBex.Common;
using Xunit;

namespace Program.Tests.Shell;

public class SuppressConfirmationTests
{
    [Fact]
    public async Task DeleteConfirmation_WithNoSavedPreferences_AsksTheUser()
    {
        byte[] saved = StaticCode.UserSuppressMessages;
        StaticCode.UserSuppressMessages = null; // a NULL ConfirmationPreferences column, as the login stores it
        try
        {
            // Nothing is hidden, so the question goes to WpfMessageBox; its window can't be made where
            // WPF isn't installed (the test shim's PresentationFramework), which is how the ask shows here.
            // (Called by name: its owner parameter is a WPF Window, which this project doesn't reference.)
            var confirm = typeof(GaltezaBaseViewModel).GetMethod(nameof(GaltezaBaseViewModel.ShowDeleteConfirmationAsync))!;
            Exception asked = await Record.ExceptionAsync(() => (Task<bool>)confirm.Invoke(null, [null, "Delete?", "WelraBex", MenuId.VendorMgmt]));

            Assert.NotNull(asked);
            Assert.IsNotType<NullReferenceException>(asked);
            Assert.Contains(typeof(WpfMessageBox).FullName + ".ShowCore", asked.StackTrace);
        }
        finally
        {
            StaticCode.UserSuppressMessages = saved;
        }
    }
}
