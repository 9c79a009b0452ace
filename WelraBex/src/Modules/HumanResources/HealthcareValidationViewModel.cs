/*
 * Checks the entered TCC and the selected form, asks the user for an output folder, and then hands
 * these to a HealthCareReportViewModel resolved from the application's service container, which
 * generates the ACA communication test files. A busy indicator is shown at the start and hidden
 * after each validation warning, cancelled dialog, success or caught error. Exceptions are logged
 * when a logger was supplied and are also shown to the user in a message box.
 */
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using CogUiFramework.CogUiBase.WpfMessageBox;
using WelraBex.Modules.HumanResources;
using Syncfusion.ExcelChartToImageConverter;
using Syncfusion.Windows.Controls.Input;

namespace WelraBex.Modules.HumanResources;

public partial class HealthcareValidationViewModel : GaltezaBaseViewModel
{
    [ObservableProperty]
    private string? _customerTcc;

    [ObservableProperty]
    private int _selectedForm;

    protected readonly ILogger<HealthcareValidationViewModel> _logger;

    /// <summary>
    /// This constructor chains to the parameterless one; without a logger, _logger stays null,
    /// which the null-conditional call in the error path tolerates.
    /// </summary>
    public HealthcareValidationViewModel(ILogger<HealthcareValidationViewModel> logger) : this()
    {
        _logger = logger;
    }

    public HealthcareValidationViewModel()
    {

    }

    [RelayCommand]
    private async Task GenerateTestFileAsync()
    {
        try
        {
            ShowBusy("Generating Test File");
            // The checks run in order (missing TCC, wrong length, no form), and each one shows a
            // warning and stops before any folder dialog opens.
            if (string.IsNullOrEmpty(CustomerTcc) is true)
            {
                WpfMessageBox.Show(WpfWindow, "Please enter your TCC Number from the IRS.", "TCC Number Missing", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return;
            }
            if (CustomerTcc.Length != 5)
            {
                WpfMessageBox.Show(WpfWindow, "TCC Number must be five characters long.", "TCC Number Issue", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return;
            }
            if (SelectedForm == ReportingFormType.NotSelected)
            {
                WpfMessageBox.Show(WpfWindow, "Please select which form you plan to submit.", "No Form Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return;
            }

            OpenFolderDialog folderBrowserDialog = new()
            {
                Title = "Please choose the folder that you would like the ACA communication test files to save to.",
                ClientGuid = Galteza.Data.Common.FileDialogGuids.HealthcareReport
            };

            bool? dialogResult = folderBrowserDialog.ShowDialog();
            // A null result is reported as a failure to set the location, while false means the
            // user cancelled, which ends without a message.
            if (dialogResult is null)
            {
                WpfMessageBox.Show(WpfWindow, "Unable to set save location", "Save Location Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return;
            }
            if (dialogResult is false)
            {
                HideBusy(false);
                return;
            }

            // The configured dialog object itself, not just a folder path, is handed to the report
            // view model along with the form choice.
            if (App.GetIoC().GetService(typeof(HealthCareReportViewModel)) is not HealthCareReportViewModel reportViewModel) return;
            reportViewModel.SelectedForm = SelectedForm;
            reportViewModel.FolderBrowserDialog = folderBrowserDialog;
            // The run is flagged as a test, and the report year is fixed at 2024 rather than taken
            // from anything on this window.
            reportViewModel.IsTest = true;
            reportViewModel.SelectedReportYear = 2024;
            await reportViewModel.GenerateAcaTestEfiles(CustomerTcc);
            WpfMessageBox.Show(WpfWindow, $"ACA communication test file creation complete", "Test Files Created", MessageBoxButton.OK, MessageBoxImage.Information);
            HideBusy(false);

        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue generating the ACA communication test files.", []);
            WpfMessageBox.Show(WpfWindow, "There was an issue generating the ACA communication test files.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }
}
