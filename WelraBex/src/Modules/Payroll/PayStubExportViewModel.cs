/*
 * Drives a WPF window that turns one payroll's results into per-employee pay stub PDFs, then
 * prints, emails or files those PDFs. OnLoadedAsync loads the payroll list, the user's email
 * profiles and the last output folder. CreateStubsAsync queries earnings, deductions, bank
 * balances and the company logo, and writes one PDF for each employee in the payroll into
 * OutputPath. Print, email and document-management commands only rebuild the same file name for
 * each selected employee and act on files that already exist, so stubs must be created first.
 * Progress flows through Progress<Tuple<string,double>> into ReportProgress, and OutputPath is
 * written back to the ini file whenever the user changes it.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Drawing;
using System.IO;
using System.Linq;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Xmp;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.SqlViews;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System.Windows.Input;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using DocumentLinkTableTypes = Galteza.Data.Enums.DocumentRefTypes;

namespace WelraBex.Modules.Payroll
{
    public partial class PayStubExportViewModel : GaltezaBaseViewModel
    {
        // this is the ini file that we use to save the output path (per TDN #11004)
        private static readonly IniFile GaltezaIniFile = new IniFile(GaltezaLocalFilePaths.GlobalSettingsIniFilePath);
        /// <summary>
        /// Section and key under which OutputPath is stored; read in OnLoadedAsync and written in
        /// OnOutputPathChanged.
        /// </summary>
        private const string IniSection = "PAYSTUBEXPORT";
        private const string IniPathKey = "PayStubExportPath";

        /// <summary>
        /// Filled in OnLoadedAsync with payrolls that have deduction history, newest first;
        /// CreatePayStubPdf reads its pay date and earnings dates from the row matching the
        /// selected id.
        /// </summary>
        [ObservableProperty] private WahooTable<PayrollInfo>? _payrollInfoTable;
        [ObservableProperty] private WahooTable<EmailProfiles>? _emailProfilesTable;
        /// <summary>
        /// Zero means no payroll is selected, and every command checks for it; the attribute
        /// re-raises SelectedPayrollName so the displayed name follows the id.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedFor(nameof(SelectedPayrollName))]
        private int _selectedPayrollId;

        /// <summary>
        /// Number of seconds EmailPayStubPdf waits after each email it sends; zero means no pause.
        /// </summary>
        [ObservableProperty] private int _delayEmail;
        /// <summary>
        /// Percentage in the 0 to 100 range that ReportProgress copies from each report; commands
        /// reset it to 0 before and after a run.
        /// </summary>
        [ObservableProperty] private double _currentProgress;
        [ObservableProperty] private string _outputPath;
        [ObservableProperty] private string _currentEmployee;
        [ObservableProperty] private bool _isRunning;
        /// <summary>
        /// Preselected in OnLoadedAsync from the user's saved setting and required before any email
        /// is sent.
        /// </summary>
        [ObservableProperty] private EmailProfiles? _selectedEmailProfile;
        [ObservableProperty] private bool _showDocManagementButton;
        /// <summary>
        /// Replaced at the end of each CreatePayStubPdf run with all rows of the exported payroll,
        /// sorted by employee number.
        /// </summary>
        [ObservableProperty] private SynchronizedObservableCollection<PRFileCheckDateAndNbr> _employeesToEmail =
            new SynchronizedObservableCollection<PRFileCheckDateAndNbr>();
        /// <summary>
        /// Items are typed as object, so each command checks or casts them to PRFileCheckDateAndNbr
        /// before use.
        /// </summary>
        [ObservableProperty] private ObservableCollection<object> _selectedEmployees =
            new ObservableCollection<object>();

        private readonly ILogger<PayStubExportViewModel>? _logger;
        /// <summary>
        /// Null until the first CreateStubsAsync call, which replaces it with a new linked source
        /// on every run; EmailStubsAsync does nothing unless it has been set.
        /// </summary>
        public CancellationTokenSource CancelToken;


        /// <summary>
        /// Returns an empty string when the table is not loaded yet or no row has the selected id,
        /// such as when the id is 0.
        /// </summary>
        public string SelectedPayrollName => PayrollInfoTable?.Rows.FirstOrDefault(pr => pr.PayrollID == SelectedPayrollId)
            ?.Description ?? string.Empty;

        /// <summary>
        /// Chains to the parameterless constructor so ShowDocManagementButton is set whichever
        /// constructor is used.
        /// </summary>
        public PayStubExportViewModel(ILogger<PayStubExportViewModel> logger) : this()
        {
            _logger = logger;
        }

        public PayStubExportViewModel()
        {
            // Read once at construction; toggling the setting later does not update the button.
            ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;
        }

        [RelayCommand(IncludeCancelCommand = true)]
        private async Task CreateStubsAsync(CancellationToken token)
        {
            // The token from the generated cancel command is linked into a fresh source, so
            // cancellation reaches this run through either; CancelAsync and the
            // unwritable-folder check in CreatePayStubPdf both cancel through CancelToken.
            CancelToken = CancellationTokenSource.CreateLinkedTokenSource(token);
            // From here on the run only observes the linked token, so a cancel from the generated
            // command or from CancelToken is seen by the same checks.
            token = CancelToken.Token;

            // confirm that the user has selected a payroll to create pay stubs for
            if (SelectedPayrollId == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Please select the payroll to export pay stubs for.", "No payroll selected");
                return;
            }

            // make sure the user has selected the destination folder for the pay stubs
            if (string.IsNullOrEmpty(OutputPath))
            {
                WpfMessageBox.Show(WpfWindow, "Please select the folder where you want the pay stubs saved.", "No folder selected");
                return;
            }

            // Cancellation inside CreatePayStubPdf usually returns normally instead of throwing,
            // so both outcomes are handled below by testing the token rather than by catching.
            try
            {
                IsRunning = true;
                ShowBusy("Creating pay stubs");
                // make sure the filters are all removed
                if (WpfWindow is PayStubExportWindow window)
                {
                    window.EmployeesDataGrid.ClearFilters();
                }

                // create the pay stub pdf(s)
                await CreatePayStubPdf(SelectedPayrollId, token, new Progress<Tuple<string, double>>(ReportProgress));
                // The token is cancelled either by the user or by CreatePayStubPdf when the folder
                // cannot be written, and both cases show the "cancelled by the user" message.
                if (!token.IsCancellationRequested)
                {
                    HideBusy(false);
                    WpfMessageBox.Show(WpfWindow, "The Create Pay Stub task for the selected payroll was completed successfully.", "Create Pay Stub Complete", MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
                else
                {
                    HideBusy();
                    CurrentProgress = 0;
                    CurrentEmployee = string.Empty;
                    IsRunning = false;
                    WpfMessageBox.Show(WpfWindow, "The Create Pay Stub task for the selected payroll was cancelled by the user.", "Create Pay Stub Incomplete", MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }

                // Reached after either branch, so IsRunning ends false on both normal completion
                // and a detected cancel.
                IsRunning = false;
            }
            catch (TaskCanceledException)
            {
                // Raised when the token is already cancelled as the background loop in
                // CreatePayStubPdf is started, since Task.Factory.StartNew then returns a
                // cancelled task.
                HideBusy();
                CurrentProgress = 0;
                CurrentEmployee = string.Empty;
                IsRunning = false;
                WpfMessageBox.Show(WpfWindow, "The Create Pay Stub task for the selected payroll was cancelled by the user.", "Create Pay Stub Incomplete", MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception e)
            {
                // Unexpected failures are logged with the exception and shown with its details in
                // the message box.
                HideBusy();
                _logger?.LogError(e, " An error occurred while creating pay stubs for the selected payroll.");
                WpfMessageBox.Show(WpfWindow, " An error occurred while creating pay stubs for the selected payroll.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, e);
            }
        }

        /// <summary>
        /// Asks for confirmation, then runs the generated cancel command, which cancels the token
        /// passed to CreateStubsAsync and, through the linked source, the run's own token.
        /// </summary>
        [RelayCommand]
        private void CancelCreateStubs()
        {
            // Any answer other than Yes leaves the running task untouched.
            var result = WpfMessageBox.Show(WpfWindow, "Are you sure you want to stop creating pay stubs for the selected payroll now?", "Pay Stub Exporter",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                CreateStubsCancelCommand.Execute(null);
            }
        }

        [RelayCommand]
        private async Task CancelAsync()
        {
            if (await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to stop emailing pay stubs for the selected payroll now?", "Pay Stub Exporter",
                MenuId.ExportPaystubs))
            {
                // Guards the case where no create run has happened yet, so there is no source to
                // cancel.
                if (CancelToken != null)
                {
                    // to cancel
                    await CancelToken.CancelAsync();
                }
            }
        }

        /// <summary>
        /// Lets the user pick the export folder, starting from the current OutputPath; assigning
        /// OutputPath triggers OnOutputPathChanged, which saves the choice to the ini file.
        /// </summary>
        [RelayCommand]
        private void SelectFolder()
        {
            // ClientGuid makes the dialog keep its own remembered state under the pay stub export
            // key.
            Microsoft.Win32.OpenFolderDialog dialog = new Microsoft.Win32.OpenFolderDialog()
            {
                Title = "Please choose the folder that you would like the pay stubs exported to.",
                InitialDirectory = OutputPath,
                ClientGuid = FileDialogGuids.PayStubExport
            };

            try
            {
                // Cancelling the dialog returns false or null and leaves OutputPath unchanged.
                if (dialog.ShowDialog() == true)
                {
                    OutputPath = dialog.FolderName;
                }
            }
            catch
            {
                // If showing the dialog throws with the stored initial folder, it is retried once
                // with no initial folder; an exception from the retry is not caught here.
                dialog.InitialDirectory = string.Empty;
                if (dialog.ShowDialog() == true)
                {
                    OutputPath = dialog.FolderName;
                }
            }
        }

        /// <summary>
        /// Runs synchronously despite its name: it merges the already created stub files of the
        /// selected employees into one temporary PDF and opens it in the viewer.
        /// </summary>
        [RelayCommand]
        private void PrintStubsAsync()
        {
            if (SelectedPayrollId == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Please select the payroll to export pay stubs for.", "No payroll selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // confirm that the user has selected one or more employees to create pay stubs for
            if (!SelectedEmployees.Any())
            {
                WpfMessageBox.Show(WpfWindow, "Please select the employees to print the pay stubs for.", "No Employees selected");
                return;
            }

            CurrentProgress = 0;
            CurrentEmployee = string.Empty;


            IProgress<Tuple<string, double>> progress = new Progress<Tuple<string, double>>(ReportProgress);

            // SelectedEmployees is known to be non-empty here, so the division is safe; for
            // example 4 selected employees give steps of 25.
            double progressIncrement = 100.0 / SelectedEmployees.Count;
            double progValue = progressIncrement;

            // initialize a PDF document
            PdfDocument pdfDocument = new PdfDocument
            {
                EnableMemoryOptimization = true
            };

            // Create an array for storing the documents/streams
            var fileArray = new Stream[SelectedEmployees.Count];

            // loop thru the employees to print the PayStub for each one
            for (int i = 0; i < SelectedEmployees.Count; i++)
            {
                // Items of another type leave their array slot null, and those slots are dropped
                // before the merge.
                if (SelectedEmployees[i] is not PRFileCheckDateAndNbr employee)
                {
                    continue;
                }

                // Open the input .pdf document (load)
                var strOutputFile = (employee.EmpNbr + "_" + employee.EffDate.Date.ToString("MMddyyyy").Trim() + "_" + SelectedPayrollId.ToString("D5").Trim() + ".PDF").Trim();
                // The name has the form EmpNbr_MMddyyyy_PayrollId.PDF, with the payroll id padded
                // to five digits (42 becomes 00042), the same form CreatePayStubPdf writes.
                if (!string.IsNullOrEmpty(OutputPath))
                {
                    strOutputFile = Path.Combine(OutputPath, strOutputFile).Trim();
                }


                // Progress is advanced before reporting, so the first report is already two steps
                // in.
                progValue+=progressIncrement;
                string msg = ("Emp Nbr: " + employee.EmpNbr + " - Pay Date: " + employee.EffDate.Date.ToString("MM/dd/yyyy").Trim() 
                              + " - Payroll ID: " + SelectedPayrollId.ToString("D5").Trim() + " ") +"...";

                // Progress<T> posts each report to the context it captured when it was created, so
                // ReportProgress runs there.
                progress.Report(new(msg, progValue));

                // An employee whose stub was never created, for example one with no earnings rows,
                // is skipped and leaves a null slot.
                if (File.Exists(strOutputFile))
                {

                    // The stream stays open through the merge and is disposed only after the
                    // merged document has been saved and closed.
                    fileArray[i] = File.OpenRead(strOutputFile);

                   
                }
            }

            // Streams files are loaded into the document object    
            PdfDocumentBase.Merge(pdfDocument, Array.FindAll(fileArray, fa => fa != null));

            // report to the user that the PDF is complete
            progress.Report(new(string.Empty, 100));

            // The merged output goes to a new randomly named file in the local temp folder, so
            // repeated prints never overwrite each other.
            string msPdfFile;

            // build the path of the file location based on the number from the database
            msPdfFile = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".pdf");

            //Save the pdf.
            pdfDocument.Save(msPdfFile);

            //Close the PDF document.
            pdfDocument.Close(true);

            // Null slots from skipped employees are passed over by the null-conditional call.
            foreach (Stream f in fileArray)
            {
                f?.Dispose();
            }

            // The viewer opens the temporary merged file with the window title shown.
            var viewer = new StartCogPdfViewer(msPdfFile, null, "Pay Stub Export");
            viewer.DisplayPdf();
        }

        /// <summary>
        /// Validates the profile, payroll and selection, then emails each selected employee's
        /// existing stub through EmailPayStubPdf.
        /// </summary>
        [RelayCommand(IncludeCancelCommand = true)]
        private async Task EmailStubsAsync(CancellationToken token)
        {
            // confirm that the user has selected the email user profile to send the emails
            if (SelectedEmailProfile == null)
            {
                WpfMessageBox.Show(WpfWindow, "Please select the email profile to be used when emailing pay stubs.", "No email user profile selected");
                return;
            }

            // Confirm the user has selected a payroll to export PayStubs for
            if (SelectedPayrollId == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Please select the payroll to export pay stubs for.", "No payroll selected");
                return;
            }
            // confirm that the user has selected one or more employees to create pay stubs for
            if (!SelectedEmployees.Any())
            {
                WpfMessageBox.Show(WpfWindow, "Please select the employees to email the pay stubs for.", "No Employees selected");
                return;
            }

            try
            {
                IsRunning = true;
                // CancelToken is only set by CreateStubsAsync, so emailing proceeds only after a
                // create run in this window; otherwise the command ends without sending or showing
                // a message.
                if (CancelToken != null)
                {
                    // ConfigureAwait(false) means the code after this await is not required to
                    // resume on the UI thread.
                    await EmailPayStubPdf(SelectedPayrollId, SelectedEmailProfile, token, new Progress<Tuple<string, double>>(ReportProgress)).ConfigureAwait(false);
                    // This checks the email command's own token, which the generated cancel
                    // command cancels.
                    if (!token.IsCancellationRequested)
                    {
                        WpfMessageBox.Show(WpfWindow, "The Email Pay Stub task for the selected payroll was completed successfully.", "Email Pay Stub Complete", MessageBoxButton.OK,
                            MessageBoxImage.Information);
                    }
                    else
                    {
                        // A cancel seen between employees ends EmailPayStubPdf normally, so the
                        // progress display is reset here.
                        CurrentProgress = 0;
                        CurrentEmployee = string.Empty;
                        IsRunning = false;
                        WpfMessageBox.Show(WpfWindow, "The Email Pay Stub task for the selected payroll was cancelled by the user.", "Email Pay Stub Incomplete", MessageBoxButton.OK,
                            MessageBoxImage.Information);
                    }
                }

                IsRunning = false;
            }
            catch (TaskCanceledException)
            {
                // Raised by the cancellable Task.Delay in EmailPayStubPdf when the token is
                // cancelled while waiting between emails.
                CurrentProgress = 0;
                CurrentEmployee = string.Empty;
                IsRunning = false;
                WpfMessageBox.Show(WpfWindow, "The Email Pay Stub task for the selected payroll was cancelled by the user.", "Email Pay Stub Incomplete", MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception e)
            {
                // Unexpected failures, such as a selected item that cannot be cast to
                // PRFileCheckDateAndNbr in EmailPayStubPdf, end up here.
                HideBusy();
                _logger?.LogError(e, " An error occurred while emailing pay stubs for the selected payroll.");
                WpfMessageBox.Show(WpfWindow, " An error occurred while emailing pay stubs for the selected payroll.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, e);
            }
        }

        /// <summary>
        /// Asks for confirmation, then runs the generated cancel command bound to the token of
        /// EmailStubsAsync.
        /// </summary>
        [RelayCommand]
        private void CancelEmailStubs()
        {
            var result = WpfMessageBox.Show(WpfWindow, "Are you sure you want to stop emailing pay stubs for the selected payroll now?", "Pay Stub Exporter",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                EmailStubsCancelCommand.Execute(null);
            }
        }

        /// <summary>
        /// For each selected employee whose stub file exists, replaces any pay stub link for this
        /// payroll in document management with a new link, using commands sent to the document
        /// window.
        /// </summary>
        [RelayCommand]
        private async Task SavePaystubsToDocumentManagement()
        {
            // confirm that the user has selected a payroll to create pay stubs for
            if (SelectedPayrollId == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Please select the payroll to export pay stubs for.", "No payroll selected");
                return;
            }

            // confirm that the user has selected one or more employees to create pay stubs for
            if (!SelectedEmployees.Any())
            {
                WpfMessageBox.Show(WpfWindow, "Please select the employees to print the pay stubs for.", "No employees selected");
                return;
            }

            // Only the first item is checked here; later items of another type are skipped inside
            // the loop.
            if (SelectedEmployees.FirstOrDefault() is not PRFileCheckDateAndNbr)
            {
                WpfMessageBox.Show(WpfWindow, "The format of the first pay stub is incorrect. Please try again.", "Pay stub format");
                return;
            }

            try
            {
                // read prfile for EmpNbr and PrFileId
                WahooTable<PrFile> empTable = new WahooTable<PrFile>();
                // Reads every employee number with its PrFileId so each stub can be linked to the
                // employee record.
                WahooTableConfiguration(empTable);
                await empTable.PrepareWahooQueryAndReadResults("SELECT EmpNbr, PrFileId FROM PrFile");

                // read the document links for the pay stubs of the selected payroll
                WahooTable<DocumentLinks> docLinksTable = new WahooTable<DocumentLinks>();
                WahooTableConfiguration(docLinksTable);
                // Limits links to the pay stub category that point at the selected payroll in the
                // second reference slot, so only this payroll's stubs are candidates for
                // replacement.
                await docLinksTable.PrepareWahooQueryAndReadResults($"SELECT RefType1, RefInt1, RefType2, RefInt2, DocumentFileId FROM DocumentLinks " +
                                                                    $"WHERE CategoryId={(int)DocumentCategories.PayrollPayStub} AND RefType2={(int)DocumentLinkTableTypes.PayrollInfo} AND RefInt2={SelectedPayrollId}");

                // The display is cleared before the loop so a previous run's values are not shown.
                CurrentProgress = 0;
                CurrentEmployee = string.Empty;

                IProgress<Tuple<string, double>> progress = new Progress<Tuple<string, double>>(ReportProgress);

                // SelectedEmployees is non-empty here, so the step is finite; 5 employees give 20
                // per employee.
                double progressIncrement = 100.0 / SelectedEmployees.Count;
                // Unlike the other loops this starts at zero and only grows after an employee is
                // handled, so each report shows progress before the current employee.
                double progValue = 0;

                foreach (var employee in SelectedEmployees)
                {
                    PRFileCheckDateAndNbr? payStub = employee as PRFileCheckDateAndNbr;
                    // Items of another type still advance the progress so the total can reach 100.
                    if (payStub == null)
                    {
                        progValue += progressIncrement;
                        continue;
                    }

                    // Open the input .pdf document (load)
                    string strOutputFile = (payStub.EmpNbr + "_" + payStub.EffDate.Date.ToString("MMddyyyy").Trim() + "_" + SelectedPayrollId.ToString("D5").Trim() + ".PDF").Trim();
                    // Builds the same EmpNbr_MMddyyyy_PayrollId.PDF name CreatePayStubPdf writes,
                    // in OutputPath when one is set.
                    if (!string.IsNullOrEmpty(OutputPath))
                    {
                        strOutputFile = Path.Combine(OutputPath, strOutputFile).Trim();
                    }

                    string msg = ("Emp Nbr: " + payStub.EmpNbr + " - Pay Date: " + payStub.EffDate.Date.ToString("MM/dd/yyyy").Trim() 
                                  + " - Payroll ID: " + SelectedPayrollId.ToString("D5").Trim() + " ") + "...";
                    progress.Report(new(msg, progValue));

                    // Only files that exist on disk are sent to document management.
                    if (!File.Exists(strOutputFile))
                    {
                        // pay stub was not created, so skip this one
                        progValue += progressIncrement;
                        continue;
                    }


                    // Matching ignores case; empId is null when no PrFile row has this employee
                    // number.
                    int? empId = empTable.Rows.FirstOrDefault(fd => fd.EmpNbr.Equals(payStub.EmpNbr, StringComparison.OrdinalIgnoreCase))?.PrFileId;

                    // check if the file has already been saved, to replace it
                    DocumentLinks? fileAlreadyLinked = docLinksTable.Rows.FirstOrDefault(fd => (fd.RefType1 == (int)DocumentLinkTableTypes.PrFile && fd.RefInt1 == empId) ||
                                                                                               (fd.RefType2 == (int)DocumentLinkTableTypes.PrFile && fd.RefInt2 == empId));

                    // A link counts as existing when the employee's PrFile id appears in either
                    // reference slot.
                    bool isReplacement = fileAlreadyLinked != null;
                    // The old link is deleted first, using its DocumentFileId, so a pay stub is
                    // not stored twice for the same payroll.
                    if (isReplacement)
                    {
                        // delete the existing PDF
                        var deleteIpc = new DocumentDataForIpc
                        {
                            Command = DocumentCommands.DeleteLink,
                            RefInt1 = fileAlreadyLinked?.DocumentFileId
                        };

                        // delete the link from document management
                        await SendCallIpcToDocumentWindow(deleteIpc, true);
                    }

                    // Together with the later 3 second pause, each employee takes at least 4.5
                    // seconds, so 10 employees take at least 45 seconds.
                    await Task.Delay(1500);

                    // create IPC command
                    var saveFileDocMgmt = new DocumentDataForIpc
                    {
                        Command = DocumentCommands.SaveLink,
                        LinkDescription = $"{payStub.EmpNbr},{strOutputFile}",
                        Soe = "PR",
                        RefType1 = (byte)DocumentLinkTableTypes.PrFile,
                        RefInt1 = empId,
                        RefType2 = (byte)DocumentLinkTableTypes.PayrollInfo,
                        RefInt2 = SelectedPayrollId,
                        CategoryId = (int)DocumentCategories.PayrollPayStub,
                        EffDate = payStub.EffDate.Date,
                        UserCanDelete = isReplacement
                    };

                    //send IPC command
                    await SendCallIpcToDocumentWindow(saveFileDocMgmt, true);

                    // A further wait after each save command before the next employee is handled.
                    await Task.Delay(3000);

                    // Advanced only after the employee is fully processed, so the final report of
                    // 100 follows the last employee.
                    progValue += progressIncrement;
                }

                // The final report sets the text to "Completed" and the bar to 100 whatever the
                // earlier steps summed to.
                progress.Report(new("Completed", 100));
            }
            catch (Exception e)
            {
                // Errors are logged and shown, and the loop stops at the first failing employee.
                _logger?.LogError(e, " An error occurred while saving pay stubs to document management.");
                WpfMessageBox.Show(WpfWindow, " An error occurred while saving pay stubs to document management. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, e);
            }
        }

        /// <summary>
        /// Always returns false and changes no state.
        /// </summary>
        public bool DoCancel()
        {
            return false;
        }

        /// <summary>
        /// Receives every progress report and splits it into the status text and the percentage
        /// shown in the window.
        /// </summary>
        private void ReportProgress(Tuple<string, double> progValue)
        {
            CurrentEmployee = progValue.Item1;
            CurrentProgress = progValue.Item2;
        }

        /// <summary>
        /// Sends each selected employee's stub to that employee's payroll email address through the
        /// chosen profile.
        /// </summary>
        private async Task EmailPayStubPdf(int selectedPayrollId, EmailProfiles emailProfile, CancellationToken ct, IProgress<Tuple<string, double>> progress)
        {
            // initialize the collection - via workaround https://stackoverflow.com/a/8227938
            var employeeRecordsToEmail = SelectedEmployees.Cast<PRFileCheckDateAndNbr>().ToWahooObservableCollection();

            CurrentProgress = 0;
            // The selection is known to be non-empty, so the step is finite; the first report
            // already shows one step.
            double progressIncrement = 100.0 / employeeRecordsToEmail.Count;
            double progValue = progressIncrement;

            foreach (var employee in employeeRecordsToEmail)
            {
                // Checked once per employee, so cancelling lets the current email and its delay
                // finish first; returning normally lets the caller pick the cancelled message by
                // testing the token.
                if (ct.IsCancellationRequested)
                {
                    IsRunning = false;
                    return;
                }
                string? recipient = employee.PayrollEmail;

                // Open the input .pdf document (load)
                string strOutputFile = (employee.EmpNbr + "_" + employee.EffDate.Date.ToString("MMddyyyy").Trim() + "_" + selectedPayrollId.ToString("D5").Trim() + ".PDF").Trim();
                if (!string.IsNullOrEmpty(OutputPath))
                {
                    strOutputFile = Path.Combine(OutputPath, strOutputFile).Trim();
                }

                string msg = ("Emp Nbr: " + employee.EmpNbr + " - Pay Date: " + employee.EffDate.Date.ToString("MM/dd/yyyy").Trim() 
                              + " - Payroll ID: " + selectedPayrollId.ToString("D5").Trim() + " ") + "...";

                progress.Report(new(msg, progValue));

                // Employees without a stub file or without a payroll email are skipped, and their
                // step is not added to the progress.
                if (File.Exists(strOutputFile) && !string.IsNullOrEmpty(recipient))
                {
                    // The subject and greeting use the pay date and the employee's full name, and
                    // the stub file path is passed as the attachment.
                    await EmailHelper.SendEmailAsync("Pay Stub for " + employee.EffDate.Date.ToString("MMddyyyy").Trim(), $"Greetings {employee.FullName},{Environment.NewLine}{Environment.NewLine}" +
                                                                                                                           $"Please find your pay stub attached as a PDF. This email was automatically generated from {ProductShortName}.{Environment.NewLine}{Environment.NewLine}" +
                                                                                                                           "This message contains confidential information and is intended only for the email recipient. If you are not the named addressee, you should not disseminate, distribute or copy this email. Please notify the sender immediately if you have received this email by mistake and delete this email from your system. Finally, the recipient should check this email and any attachments for the presence of viruses. Northwind Ledger Ltd. accepts no liability for any damage caused by any virus transmitted by this email.",
                        false, recipient, strOutputFile,  
                        emailProfile, false, cancellationToken:ct);

                    // The profile is saved through EmailController after each sent email.
                    await EmailController.SaveEmailProfileAsync(EmailProfilesTable, emailProfile);
                    // Passing the token makes a cancel during this wait throw
                    // TaskCanceledException, which EmailStubsAsync handles as a user cancel.
                    await Task.Delay(TimeSpan.FromSeconds(DelayEmail), ct);
                    progValue += progressIncrement;
                }
            }
        }

        /// <summary>
        /// Loads all data for the payroll, then on a background task writes one PDF per employee
        /// and finally publishes the payroll's rows as EmployeesToEmail.
        /// </summary>
        private async Task CreatePayStubPdf(int selectedPayrollId, CancellationToken ct, IProgress<Tuple<string, double>> progress)
        {
            // make sure the pay stubs can be written to the selected folder
            if (OutputPath == null || !IsDirectoryWritable(OutputPath))
            {
                // Reached when OutputPath is null or a test file cannot be created in it.
                WpfMessageBox.Show(WpfWindow, "Your user account does not have permission to write to the selected output folder. Please choose a different folder or contact your IT support and try again.", "Export Pay Stubs",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                // Cancelling the shared source makes CreateStubsAsync report the run as cancelled
                // after this method returns.
                if (CancelToken != null)
                {
                    await CancelToken.CancelAsync();
                }

                return;
            }

            // Shows a small nonzero value while the queries below run.
            progress.Report(new("Loading Data", 1));

            // The year of the pay date starts the year-to-date range; without a matching payroll
            // the current year is used.
            int? selectedPayrollYear = PayrollInfoTable?.Rows.FirstOrDefault(ss => ss.PayrollID.Equals(selectedPayrollId))?.PayDate.Date.Year;

            PayrollInfo? selectedPayroll = PayrollInfoTable?.Rows.FirstOrDefault(ss => ss.PayrollID.Equals(selectedPayrollId));
            // The earnings dates are used only for the "Earnings Period" header, with today's date
            // used when either is missing.
            var earningsEndDate = selectedPayroll?.HighEarningsEffDate;
            var earningsStartDate = selectedPayroll?.LowEarningsEffDate;

            // wahoo table query for Graphics
            using WahooTable<Galteza.Data.Tables.Graphics> graphicList = new WahooTable<Galteza.Data.Tables.Graphics>();
            WahooTableConfiguration(graphicList);
            // Only the first company image row is used as the logo.
            string strSqlString = "select * from Graphics where ImageCategory=" + (int)ImageCategories.Company;
            await graphicList.PrepareWahooQueryAndReadResults(strSqlString);

            // wahoo table query for Pr Types
            using var prTypesTable = new WahooTable<PRTypes>();
            WahooTableConfiguration(prTypesTable);
            strSqlString = "select * from PRTypes";
            await prTypesTable.PrepareWahooQueryAndReadResults(strSqlString);

            // wahoo table query for dedhist
            using var wahooDedHistTable = new WahooTable<DedHist>();
            WahooTableConfiguration(wahooDedHistTable);
            // Deduction history from January 1 of the payroll year through the pay date, with
            // dates written as yyyyMMdd in the invariant culture.
            strSqlString = "select * from dedhist " + " where EffDate <= '" + selectedPayroll?.PayDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'" + " and EffDate >='" + new DateTime(selectedPayrollYear ?? DateTime.Now.Year, 1, 1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                           "'" + " order by Empnbr";
            await wahooDedHistTable.PrepareWahooQueryAndReadResults(strSqlString);

            // wahoo table query for PrFileCheckDateAndNbr
            using WahooTable<PRFileCheckDateAndNbr> wahooPrFileTable = new WahooTable<PRFileCheckDateAndNbr>();
            WahooTableConfiguration(wahooPrFileTable);
            // One row per employee check in the payroll; these rows drive the loop that writes the
            // PDFs.
            strSqlString = "select * from PRFileCheckDateAndNbr" + " where PayrollID=" + selectedPayrollId;
            await wahooPrFileTable.PrepareWahooQueryAndReadResults(strSqlString);

            // wahoo table query for the bank history balances
            using var bankHistTable = new WahooTable<EarningsRecords>();
            WahooTableConfiguration(bankHistTable);
            // Each result row is one employee and bank code, with the summed amount stored in
            // CurrentHours and the bank's short name in Type, covering history up to the high
            // earnings date.
            strSqlString =
                "select sum(Amount) as CurrentHours, max(EmpNbr) as EmpNbr, max(BnkTypes.ShortName1) as Type from bankhist inner join BnkTypes on BnkTypes.BankCode=bankhist.BankCode where effdate <='" +
                selectedPayroll?.HighEarningsEffDate?.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'" + " group by EmpNbr, BankHist.BankCode";
            await bankHistTable.PrepareWahooQueryAndReadResults(strSqlString);

            // wahooDeductionTable query for dedtypes
            using var wahooDeductionsTable = new WahooTable<DedTypes>();
            WahooTableConfiguration(wahooDeductionsTable);
            strSqlString = "select * from DedTypes";
            await wahooDeductionsTable.PrepareWahooQueryAndReadResults(strSqlString);

            // wahooEarningsTable query for Earnings
            using WahooTable<GLTransPaidPRs> earningsTable = new WahooTable<GLTransPaidPRs>();
            WahooTableConfiguration(earningsTable);
            // Earnings lines for the same year-to-date range as the deductions; the rows for this
            // payroll are picked out later by Flag4.
            strSqlString = "select * from GLTransPaidPRs where PRPayDate<='" + selectedPayroll?.PayDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'" + " and PRPayDate >='" + new DateTime(selectedPayrollYear ?? DateTime.Now.Year, 1, 1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                           "'";
            await earningsTable.PrepareWahooQueryAndReadResults(strSqlString);

            // With no rows this divides by zero and gives infinity as a double, but the loop then
            // never reports it.
            double progressIncrement = 100.0 / wahooPrFileTable.Rows.Count;
            double progValue = progressIncrement;

            // Stays null and width 0 when there is no company image.
            PdfBitmap? pdfLogo = null;
            int pdfLogoWidth = 0;

            // get the logo from the database
            if (graphicList.Rows.Count != 0)
            {
                // get the image form the database table
                byte[]? bytes = graphicList.Rows[0].Graphic;
                // A null image column falls back to an empty stream.
                MemoryStream stream = (bytes is null) ? new MemoryStream() : new MemoryStream(bytes);
                pdfLogo = new PdfBitmap(stream);
                // set the starting size of the logo
                var logoStartingRatio = pdfLogo.Height / 40f;
                pdfLogoWidth = (int)(pdfLogo.Width / logoStartingRatio);
                // Narrow images are widened to at least 40; a 60 by 120 image gives a ratio of 3
                // and a width of 20, which is raised to 40.
                if (pdfLogoWidth < 40)
                {
                    pdfLogoWidth = 40;
                }
            }

            // The PDF work runs on a background task; if the token is already cancelled when it
            // starts, the task is cancelled and its await throws TaskCanceledException.
            await Task.Factory.StartNew(() =>
            {
                // create the necessary pay info pdfs for each employee in the collection
                foreach (var employee in wahooPrFileTable.Rows)
                {
                    // Returning ends the task normally, leaving the caller to notice the cancelled
                    // token.
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    // Advanced before reporting, so the first employee already shows two steps.
                    progValue += progressIncrement;

                    string msg = ("Emp Nbr: " + employee.EmpNbr + " - Pay Date: " + employee.EffDate.Date.ToString("MM/dd/yyyy").Trim() 
                                  + " - Payroll ID: " + selectedPayrollId.ToString("D5").Trim() + " ") +"...";

                    progress.Report(new(msg, progValue));

                    var strOutputFile = (employee.EmpNbr + "_" + employee.EffDate.Date.ToString("MMddyyyy").Trim() + "_" + selectedPayrollId.ToString("D5").Trim() + ".PDF").Trim();
                    // OutputPath was checked as writable at the start, so it is not null here.
                    strOutputFile = Path.Combine(OutputPath, strOutputFile).Trim();

                    var earnings = earningsTable.Rows.Where(emp => string.Equals(emp.EmpNbr, employee.EmpNbr)).ToList();
                    // Employees with no earnings rows in the range get no PDF, so the print, email
                    // and document commands later skip them.
                    if (earnings.Count == 0) continue;

                    var deductions = wahooDedHistTable.Rows.Where(emp => emp.EmpNbr.Equals(employee.EmpNbr));
                    // One row per hours type: current figures come from lines whose Flag4 equals
                    // the payroll id, and year-to-date figures from every line in range; Type is
                    // null when no PRTypes code matches.
                    var earningRecords = earnings.GroupBy(er => er.HrsType).Select(c1 => new EarningsRecords
                    {
                        Type = prTypesTable.Rows.FirstOrDefault(cc => cc.PRCode.Equals(c1.Key))?.ShortName1,
                        CurrentAmount = c1.Where(c => c.Flag4.Equals(selectedPayrollId)).Sum(c => c.Amount),
                        CurrentHours = c1.Where(c => c.Flag4.Equals(selectedPayrollId)).Sum(c => c.Qty),
                        YtdAmount = c1.Sum(c => c.Amount),
                        YtdHours = c1.Sum(c => c.Qty),
                    }).ToList();

                    // ytdEquipmentWages is the year-to-date sum of ExtraCurrency1 times Qty and
                    // equipmentWages is the same sum for this payroll only; both are subtracted
                    // from the earnings totals and net pay because their rows are already counted
                    // in the groups above.
                    decimal? ytdEquipmentWages = earnings.Sum(c => c.ExtraCurrency1 * c.Qty);
                    // Sum over nullable decimals skips nulls and returns 0 for no rows, so both
                    // totals are never null.
                    decimal? equipmentWages = earnings.Where(c => c.Flag4.Equals(selectedPayrollId)).Sum(c => c.ExtraCurrency1 * c.Qty);

                    // The informational row is added only when year-to-date equipment wages exceed
                    // 0.10.
                    if (ytdEquipmentWages.GetValueOrDefault(0) > 0.1M)
                    {
                        var equipmentWagesRecord = new EarningsRecords
                        {
                            Type = "Incentive Equipment Wages (included above)",
                            CurrentAmount = equipmentWages,
                            YtdAmount = ytdEquipmentWages,
                        };
                        earningRecords.Add(equipmentWagesRecord);
                    }

                    // One row per deduction code: the current amount comes from history rows of
                    // this payroll, the year-to-date amount from all rows in range.
                    var deductionRecords = deductions.GroupBy(er => er.DedCode).Select(c1 => new EarningsRecords
                    {
                        Type = wahooDeductionsTable.Rows.FirstOrDefault(cc => cc.DedCode.Equals(c1.Key))?.ShortName1,
                        CurrentAmount = c1.Where(c => c.PayrollID.Equals(selectedPayrollId)).Sum(c => c.Amount),
                        YtdAmount = c1.Sum(c => c.Amount)
                    }).ToList();

                    // Rows with no bank type are dropped; the culture-aware sort that follows sets
                    // the final order.
                    var bankHists = bankHistTable.Rows.Where(bnkHist => string.Equals(bnkHist.EmpNbr, employee.EmpNbr) && !string.IsNullOrEmpty(bnkHist.Type)).OrderBy(bnk => bnk.Type).ToList();
                    bankHists.Sort((x, y) => string.Compare(x.Type, y.Type, StringComparison.CurrentCulture));

                    // data table for Earnings, Benefits, Deductions
                    var earningsDataTable = new DataTable();

                    // These column names become the header row of the first grid.
                    earningsDataTable.Columns.Add("Earnings");
                    earningsDataTable.Columns.Add("Current Hours");
                    earningsDataTable.Columns.Add("Current Amount");
                    earningsDataTable.Columns.Add("YTD Hours");
                    earningsDataTable.Columns.Add("YTD Amount");

                    // data table for Taxes
                    var taxesTable = new DataTable();
                    // Deduction rows and their total fill the second grid.
                    taxesTable.Columns.Add("Deduction");
                    taxesTable.Columns.Add("Current Amount");
                    taxesTable.Columns.Add("YTD Amount");

                    var bankHistsTable = new DataTable();
                    // Bank balances fill the third grid, which is drawn only when this table has
                    // rows.
                    bankHistsTable.Columns.Add("Bank");
                    bankHistsTable.Columns.Add("Balance");

                    // add the earnings information - bank history
                    foreach (var er in bankHists)
                    {
                        // The bank query stored the balance in CurrentHours, so it is printed
                        // through the hours format.
                        bankHistsTable.Rows.Add(er.Type, er.DisplayCurrentHours);
                    }

                    // The totals row below subtracts equipment wages once, because the extra row
                    // repeats them; groups of 1,000.00 plus a 100.00 equipment row sum to 1,100.00
                    // and total 1,000.00.
                    earningRecords.Sort((x, y) => string.Compare(x.Type, y.Type, StringComparison.CurrentCulture));

                    // add the earnings information
                    foreach (var er in earningRecords)
                    {
                        // Each cell gets the formatted string, so the grid prints text as given.
                        earningsDataTable.Rows.Add(er.Type, er.DisplayCurrentHours, er.DisplayCurrentAmount, er.DisplayYtdHours, er.DisplayYtdAmount);
                    }


                    // add the totals to the Earnings data table
                    earningsDataTable.Rows.Add("Total Earnings", (earningRecords.Sum(ee => ee.CurrentHours)).DecimalToStringForPdf("N"),
                        (earningRecords.Sum(ee => ee.CurrentAmount) - equipmentWages).DecimalToStringForPdf(),
                        (earningRecords.Sum(ee => ee.YtdHours)).DecimalToStringForPdf("N"),
                        (earningRecords.Sum(ee => ee.YtdAmount) - ytdEquipmentWages).DecimalToStringForPdf());

                    // add the taxes information
                    deductionRecords.Sort((x, y) => string.Compare(x.Type, y.Type, StringComparison.CurrentCulture));

                    // add the taxes information to the Taxes data table
                    foreach (var ee in deductionRecords)
                    {
                        // Sorted by type name in the current culture before being added.
                        taxesTable.Rows.Add(ee.Type,
                            ee.DisplayCurrentAmount, ee.DisplayYtdAmount);
                    }

                    // Deduction totals are taken from the grouped records, so they match the rows
                    // above them.
                    taxesTable.Rows.Add("Total Deductions", (deductionRecords.Sum(ee => ee.CurrentAmount)).DecimalToStringForPdf(), (deductionRecords.Sum(ee => ee.YtdAmount)).DecimalToStringForPdf());

                    //Create a new PDF document
                    PdfDocument pdfDocument = new PdfDocument(PdfConformanceLevel.Pdf_A1A);

                    // Paginate with FitPage lets a grid that overflows continue on new pages; each
                    // Draw result supplies the page and bounds used to place the next item.
                    PdfGridLayoutFormat layoutFormat = new PdfGridLayoutFormat()
                    {
                        Break = PdfLayoutBreakType.FitPage,
                        Layout = PdfLayoutType.Paginate
                    };

                    //Set the creator tool name using xmp metadata 
                    XmpMetadata xmpMetadata = pdfDocument.DocumentInformation.XmpMetadata;
                    // CreateDate is also reused for the metadata dates and the "Prepared on"
                    // footer, so all of them agree.
                    BasicSchema xmp = xmpMetadata.BasicSchema;
                    xmpMetadata.PDFSchema.Producer = ProductShortName;
                    xmp.CreateDate = DateTime.Now;
                    xmp.BaseURL = new Uri("http://www.accounting-vendor.example/");
                    xmp.CreatorTool = ProductShortName;
                    xmp.MetadataDate = xmp.CreateDate;
                    xmp.ModifyDate = xmp.CreateDate;
                    // The label records the full name of the user who ran the export.
                    xmp.Label = StaticData.GaltezaUserFullName;

                    //Add a page to the document
                    PdfPage page = pdfDocument.Pages.Add();

                    //Create PDF graphics for a page
                    PdfGraphics graphics = page.Graphics;

                    //Set the standard fonts
                    PdfTrueTypeFont titleSubFont = new(new Font("Arial", 14, System.Drawing.FontStyle.Bold), true);
                    PdfTrueTypeFont normalFont = new(new Font("Arial", 9, System.Drawing.FontStyle.Regular), true);
                    // Light grey fill used for the employee box and the net pay box.
                    PdfBrush brush = new PdfSolidBrush(new PdfColor(245, 245, 245));

                    //Left alignment
                    PdfStringFormat leftAlignment = new PdfStringFormat()
                    {
                        WordWrap = PdfWordWrapType.Word,
                        LineLimit = true,
                        Alignment = PdfTextAlignment.Left
                    };

                    PdfStringFormat rightAlignment = new PdfStringFormat()
                    {
                        WordWrap = PdfWordWrapType.Word,
                        LineLimit = true,
                        Alignment = PdfTextAlignment.Right
                    };

                    //Add clients information
                    float pageWidth = page.GetClientSize().Width;
                    // pageHeight is used later to decide whether the net pay block still fits on
                    // the current page.
                    float pageHeight = page.GetClientSize().Height;

                    // add the header
                    RectangleF clientsInfo = new RectangleF(0, 0, 0, 0);
                    // The logo is drawn 40 points high at the top left, and the header text starts
                    // 5 points to its right; without a logo the text spans the full width.
                    if (graphicList.Rows.Count != 0)
                    {
                        graphics.DrawImage(pdfLogo, 0, 0, pdfLogoWidth, 40);
                        clientsInfo = new RectangleF(pdfLogoWidth + 5, clientsInfo.Bottom, pageWidth - (pdfLogoWidth + 5), 20);
                    }
                    else
                    {
                        clientsInfo = new RectangleF(0, clientsInfo.Bottom, pageWidth, 20);
                    }

                    PdfTextElement element = new PdfTextElement(AppSettings.OrgName, titleSubFont)
                    {
                        Brush = PdfBrushes.Black,
                        StringFormat = leftAlignment
                    };
                    // The organisation name and the right-aligned title share one rectangle, so
                    // they appear on the same line at opposite edges.
                    PdfLayoutResult info = element.Draw(page, clientsInfo);

                        element = new PdfTextElement("Earnings Statement", titleSubFont)
                        {
                            Brush = PdfBrushes.Black,
                            StringFormat = rightAlignment
                        };
                        element.Draw(page, clientsInfo);

                    // Each following header line is 11 points high and placed at the bottom of the
                    // line before it.
                    clientsInfo = new RectangleF(clientsInfo.Left, clientsInfo.Bottom, clientsInfo.Width, 11);
                    element = new PdfTextElement((AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2).Trim(), normalFont)
                    {
                        Brush = PdfBrushes.Black,
                        StringFormat = leftAlignment
                    };

                    element.Draw(page, clientsInfo);
                        element = new PdfTextElement("Pay Date: " + employee.EffDate.Date.ToString("MM/dd/yyyy"), normalFont)
                        {
                            Brush = PdfBrushes.Black,
                            StringFormat = rightAlignment
                        };
                        element.Draw(page, clientsInfo);

                    clientsInfo = new RectangleF(clientsInfo.Left, clientsInfo.Bottom, clientsInfo.Width, 11);
                    element = new PdfTextElement(AppSettings.OrgCity + " " + AppSettings.OrgState + " " + AppSettings.OrgZip, normalFont)
                    {
                        Brush = PdfBrushes.Black,
                        StringFormat = leftAlignment
                    };

                    element.Draw(page, clientsInfo);
                        element = new PdfTextElement("Earnings Period: " + (earningsStartDate ?? DateTime.Today).Date.ToString("MM/dd/yyyy") + " - " + (earningsEndDate ?? DateTime.Today).Date.ToString("MM/dd/yyyy"), normalFont)
                        {
                            Brush = PdfBrushes.Black,
                            StringFormat = rightAlignment
                        };
                        element.Draw(page, clientsInfo);

                    // The employee box starts 5 points below the header and is 55 points high.
                    var employeeBorder = new RectangleF(0, clientsInfo.Bottom + 5, pageWidth, 55);
                    graphics.DrawRectangle(brush, employeeBorder);

                    // add employee data
                    element = new PdfTextElement(employee.FullNameWithEmpNbr, titleSubFont) { Brush = PdfBrushes.Black };
                    // The returned bounds give the line on which the check number and rate are
                    // drawn.
                    PdfLayoutResult employeeInfo = element.Draw(page, new PointF(10, employeeBorder.Top + 8));


                    // With no check number the text is empty and has zero width, so the rate still
                    // sits at the right edge.
                    var checkNumberInfo = !string.IsNullOrEmpty(employee.CheckNbr) ? "Check Number " + employee.CheckNbr : string.Empty;
                    var currentRateInfo = "Rate " + employee.Rate.DecimalToStringForPdf(true);
                    var checkNumberTextWidth = titleSubFont.MeasureString(checkNumberInfo).Width;
                    var currentRateInfoWidth = titleSubFont.MeasureString(currentRateInfo).Width;
                    // Places check number and rate with 10 points between them and 10 from the
                    // right edge; on a 515 wide page with widths 150 and 80, the check number
                    // starts at 265 and the rate at 425.
                    var rightSideSpacing = pageWidth - checkNumberTextWidth - currentRateInfoWidth - 20;

                    graphics.DrawString(checkNumberInfo, titleSubFont, element.Brush, new PointF(rightSideSpacing, employeeInfo.Bounds.Y));
                    rightSideSpacing = pageWidth - currentRateInfoWidth - 10;
                    graphics.DrawString(currentRateInfo, titleSubFont, element.Brush, new PointF(rightSideSpacing, employeeInfo.Bounds.Y));

                    element = new PdfTextElement(employee.FullAddressForDisplay, normalFont);
                    // The address is drawn 7 points below the name line.
                    employeeInfo = element.Draw(page, new PointF(10, employeeInfo.Bounds.Bottom + 7));

                    // add the earning, deductions, and benefit table
                    PdfGrid grid = new PdfGrid
                    {
                        //Assign data source
                        DataSource = earningsDataTable
                    };

                    //Set the font for the grid cell contents.
                    grid.Style.Font = normalFont;

                    //Add cell padding.
                    grid.Style.CellPadding.All = 2f;

                    // Apply styles to grid
                    grid.ApplyBuiltinStyle(PdfGridBuiltinStyle.PlainTable1);

                    // The grid may run onto new pages, so the returned page and bounds replace the
                    // current ones.
                    var firstGridDrawResult = grid.Draw(page, new PointF(0, employeeInfo.Bounds.Bottom + 20), layoutFormat);
                    page = firstGridDrawResult.Page;
                    clientsInfo = firstGridDrawResult.Bounds;


                    // add the taxes table
                    PdfGrid grid2 = new PdfGrid
                    {
                        //Assign data source
                        DataSource = taxesTable
                    };

                    //Set the font for the grid cell contents.
                    grid2.Style.Font = normalFont;

                    //Add cell padding.
                    grid2.Style.CellPadding.All = 2f;

                    // Apply styles to grid
                    grid2.ApplyBuiltinStyle(PdfGridBuiltinStyle.PlainTable1);


                    // Placed 20 points below wherever the earnings grid ended, on that grid's last
                    // page.
                    var secondGridDrawResult = grid2.Draw(page, new PointF(5, clientsInfo.Bottom + 20), layoutFormat);
                    page = secondGridDrawResult.Page;
                    clientsInfo = secondGridDrawResult.Bounds;

                    // back accounts table
                    if (bankHistsTable.Rows.Count > 0)
                    {
                        // Only employees with bank balances get this third grid.
                        var radioNumberTable = new PdfGrid
                        {
                            DataSource = bankHistsTable
                        };

                        //Set the font for the grid cell contents.
                        radioNumberTable.Style.Font = normalFont;

                        //Add cell padding.
                        radioNumberTable.Style.CellPadding.All = 2f;

                        // Apply styles to grid
                        radioNumberTable.ApplyBuiltinStyle(PdfGridBuiltinStyle.PlainTable1);


                        var grid3DrawResult = radioNumberTable.Draw(page, new PointF(0, clientsInfo.Bottom + 20), layoutFormat);
                        page = grid3DrawResult.Page;
                        clientsInfo = grid3DrawResult.Bounds;
                    }


                    // make sure there is enough room for the bottom of the page
                    if (pageHeight < clientsInfo.Bottom + 20 + 20 + 11)
                    {
                        // just add a new page; the Net Pay and Prepared on will be printed on the new page
                        page = pdfDocument.Pages.Add();
                        // A new page is started when the bottom space needed, 20 gap plus a 20 net
                        // pay box plus 11 for the footer line, runs past pageHeight.
                        clientsInfo = new RectangleF(0, 0, 0, 0);
                    }

                    // add net pay
                    var netPayBorder = new RectangleF(0, clientsInfo.Bottom + 20, pageWidth, 20);
                    // Drawn on the current page, which may differ from the first page after grids
                    // paginate.
                    page.Graphics.DrawRectangle(brush, netPayBorder);

                    // Current net pay is earnings minus equipment wages minus deductions; 1,100.00
                    // earnings with 100.00 equipment wages and 250.00 deductions gives 750.00.
                    string netPayInfo = " Current Net Pay " + ((earningRecords.Sum(ee => ee.CurrentAmount) - equipmentWages) - deductionRecords.Sum(ee => ee.CurrentAmount)).DecimalToStringForPdf();

                    // Starts from year-to-date earnings less year-to-date deductions; the
                    // equipment wages are taken off when the text is built.
                    decimal? yTDNetPay = earningRecords.Sum(ee => ee.YtdAmount);
                    yTDNetPay -= deductionRecords.Sum(ee => ee.YtdAmount);

                    var netPayTable = new PdfTextElement(netPayInfo, titleSubFont)
                    {
                        StringFormat = leftAlignment
                    };

                    // Year-to-date net pay subtracts ytdEquipmentWages last, matching the year-to-date
                    // earnings total in the grid.
                    var ytdNetPay = new PdfTextElement("YTD Net Pay " + (yTDNetPay - ytdEquipmentWages).DecimalToStringForPdf() + " ", titleSubFont);
                    // Both texts use the same rectangle, one left-aligned and one right-aligned.
                    netPayTable.Draw(page, netPayBorder);
                    ytdNetPay.StringFormat = rightAlignment;
                    ytdNetPay.Draw(page, netPayBorder);

                    // A 6 point font for the footer line under the net pay box.
                    PdfTrueTypeFont microFont = new PdfTrueTypeFont(new Font("Arial", 6, System.Drawing.FontStyle.Regular), true);

                    // add who prepared the PDF
                    clientsInfo = new RectangleF(0, netPayBorder.Bottom + 2, pageWidth, 9);
                    // The timestamp is formatted with the current culture's default date and time
                    // format.
                    element = new PdfTextElement("Prepared on " + xmp.CreateDate + " using " + ProductShortName, microFont) { Brush = PdfBrushes.Black };
                    element.Draw(page, clientsInfo);

                    //Save and Close the PDF document.
                    pdfDocument.Save(strOutputFile);
                    // Saved under the EmpNbr_MMddyyyy_PayrollId.PDF name, overwriting any stub
                    // written by an earlier run.
                    pdfDocument.Close(true);
                }
            }, ct);

            // Clears the progress bar once all files are written.
            progress.Report(new(string.Empty, 0));
            // The list holds every row of the payroll, including employees skipped for having no
            // earnings.
            wahooPrFileTable.Rows.Sort(st => st, new EmployeeNumberCompare());
            EmployeesToEmail = wahooPrFileTable.Rows.ToWahooObservableCollection();
        }

        /// <summary>
        /// Tests write access by creating a randomly named file with a one-byte buffer that is
        /// deleted when closed; any failure returns false, or is rethrown when throwIfFails is
        /// true.
        /// </summary>
        public static bool IsDirectoryWritable(string dirPath, bool throwIfFails = false)
        {
            try
            {
                using (var fs = File.Create(
                           Path.Combine(
                               dirPath,
                               Path.GetRandomFileName()
                           ),
                           1,
                           FileOptions.DeleteOnClose)
                      )
                    return true;
            }
            catch
            {
                if (throwIfFails)
                    throw;
                return false;
            }
        }

        /// <summary>
        /// Loads security rights, the saved folder, the payroll list and the email profiles, and
        /// closes the window when any step fails.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                ShowBusy("Loading Export Pay Stubs");
                await base.OnLoadedAsync(passed);
                // The ini value is then assigned while OutputPath is still null, so
                // OnOutputPathChanged does not write it straight back.
                RefreshUserSecurityRights(MenuId.ExportPaystubs);

                // read the last used output folder
                OutputPath = GaltezaIniFile.IniReadValue(IniSection, IniPathKey);

                // The busy text changes once the saved folder has been read.
                ShowBusy("Loading Window");

                // load the payrolls that have deduction history
                PayrollInfoTable = new WahooTable<PayrollInfo>();
                WahooTableConfiguration(PayrollInfoTable);
                // Change notifications are suppressed during the bulk read and turned back on once
                // the rows are loaded.
                PayrollInfoTable.Rows.SuppressChangeNotifications = true;
                // Only payrolls with deduction history are offered, newest id first.
                await PayrollInfoTable.PrepareWahooQueryAndReadResults("SELECT PayrollID, PayDate, Description, HighEarningsEffDate, LowEarningsEffDate FROM PayrollInfo WHERE PayrollID IN (SELECT DISTINCT PayrollID FROM DedHist) ORDER BY PayrollID DESC");
                PayrollInfoTable.Rows.SuppressChangeNotifications = false;

                // load the email profiles of the user
                EmailProfilesTable = await EmailController.GetEmailProfilesAsync(WahooConnection, StaticData.GaltezaUserId);
                // Null when no profile matches the saved setting, which leaves emailing blocked
                // until the user picks one.
                SelectedEmailProfile = EmailProfilesTable.Rows.FirstOrDefault(em => em.EmailProfileId.Equals(AppSettings.UsrEmailProfileForExportPaystubs));
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Unable to load Export Pay Stubs.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Export Pay Stubs.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, e);
                // The load is marked complete before the window is closed after a failure.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
            finally
            {
                // Runs on success and on failure, after the window has been closed.
                HideBusy();
            }
        }

        private partial class EarningsRecords : ObservableObject
        {
            /// <summary>
            /// Holds both the grouped earnings and deduction rows and the bank balance query
            /// results, whose column aliases match EmpNbr, Type and CurrentHours.
            /// </summary>
            public string EmpNbr { get; set; }
            public string Type { get; set; }

            [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayCurrentAmount))]
            private decimal? _currentAmount;

            [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayCurrentHours))]
            private decimal? _currentHours;

            /// <summary>
            /// The display strings are formatted through DecimalToStringForPdf, with hours using
            /// the "N" format.
            /// </summary>
            public string DisplayCurrentAmount => CurrentAmount.DecimalToStringForPdf();

            public string DisplayCurrentHours => CurrentHours.DecimalToStringForPdf("N");

            [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayYtdAmount))]
            private decimal? _ytdAmount;

            [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayYtdHours))]
            private decimal? _ytdHours;

            public string DisplayYtdHours => YtdHours.DecimalToStringForPdf("N");
            public string DisplayYtdAmount => YtdAmount.DecimalToStringForPdf();
        }

        partial void OnOutputPathChanged(string? oldValue, string? newValue)
        {
            // do not attempt to write to the ini file when the dialog is loading.
            // only write to the ini file if the user makes a change to the SavePath value (i.e. oldValue != null).
            if (oldValue != null && !string.Equals(oldValue, newValue))
            {
                // A null path is stored as an empty string.
                GaltezaIniFile.IniWriteValue(IniSection, IniPathKey, newValue ?? string.Empty);
            }
        }
    }
}
