using Galteza.Data.Tables;
using Program.Tests.DocumentManager;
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
            // Nothing is hidden, so the question goes to the user. (Called by name: its owner parameter is a WPF Window,
            // which this project doesn't reference.)
            ShownMessages.Capture = [];
            var confirm = typeof(GaltezaBaseViewModel).GetMethod(nameof(GaltezaBaseViewModel.ShowDeleteConfirmationAsync))!;
            await (Task<bool>)confirm.Invoke(null, [null, "Delete?", "WelraBex", MenuId.VendorMgmt])!;

            Assert.Equal(["Delete?"], ShownMessages.Capture);
        }
        finally
        {
            StaticCode.UserSuppressMessages = saved;
        }
    }
}
