using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Common;
using System;
using System.Threading.Tasks;

namespace WelraBex.Modules.Tools
{
    /// <summary>
    /// ViewModel for the ApplyLicenseWindow — product activation dialog.
    /// Prompts the user for an activation code and activates the software license.
    /// </summary>
    public partial class ApplyLicenseViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Generates the bindable ActivationCode property. It starts empty rather than null, so
        /// activation never receives null before the user types.
        /// </summary>
        [ObservableProperty]
        private string _activationCode = string.Empty;

        /// <summary>
        /// Activates the license with the entered code.
        /// Closes the window on success; leaves the window open on failure so the user can retry.
        /// </summary>
        [RelayCommand]
        private async Task ActivateDeviceProductAsync()
        {
            // The code is passed exactly as entered. A false result leaves the window open with
            // the entry intact so the user can retry.
            var result = await LicenseHelpers.ActivateLicense(ActivationCode, WpfWindow, WahooConnection);
            if (result)
                WpfWindow.Close();
        }

        /// <summary>
        /// Closes without attempting activation.
        /// </summary>
        [RelayCommand]
        private void Cancel() => WpfWindow.Close();
    }
}
