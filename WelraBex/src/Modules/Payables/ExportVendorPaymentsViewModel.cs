/*
 * Loads accounts-payable payment ledger lines for a date range and shows them as one entry per
 * vendor, effective date, journal, payment type and check number. It then turns a selection of
 * those entries into per-vendor payment receipt PDFs. LoadPaymentsAsync fills PaymentsTable and
 * DisplayPayments, and ExportSelectedPaymentsAsync maps each selected entry back to its ledger
 * rows and hands them to saving, emailing, viewing or Document Management. Each of those paths
 * builds its PDFs through GenerateVendorCheckPdf, which writes into PdfFolder, so a folder is
 * chosen or restored from the INI file before anything is exported. OnLoadedAsync configures both
 * tables before any query runs, and ProgressValue, MaxProgress and IsGenerating are progress state
 * shared by every export path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using MimeKit;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Graphics;
using WahooORM;
using SoeRefType = Galteza.Data.Enums.DocumentRefTypes;

namespace WelraBex.Modules.Payables;

public partial class ExportVendorPaymentsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Chains to the parameterless constructor first, so the start date default is set before the
    /// logger is stored.
    /// </summary>
    public ExportVendorPaymentsViewModel(
        ILogger<ExportVendorPaymentsViewModel> logger)
        : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// Holds every ledger row from the last load; the export command filters it again to recover
    /// the rows behind each selected display group.
    /// </summary>
    public WahooTable<PaymentTrans> PaymentsTable { get; } = new();

    /// <summary>
    /// One summarized entry per distinct vendor code, effective date, journal number, payment type
    /// and check number; replaced by a new collection on each load.
    /// </summary>
    [ObservableProperty] private ObservableCollection<PaymentGroup> _displayPayments = [];

    /// <summary>
    /// Bound to the view's selection, so it holds plain objects; the export command casts each item
    /// to PaymentGroup, and an item of any other type makes that cast throw.
    /// </summary>
    public ObservableCollection<object> SelectedPaymentGroups { get; } = [];

    /// <summary>
    /// Used when no logger is supplied, which leaves _logger null; every log call uses ?. and is
    /// skipped in that case.
    /// </summary>
    public ExportVendorPaymentsViewModel()
    {
        // The range starts at the fiscal year start, while EndDate stays null, which leaves the
        // load open-ended on the upper side.
        StartDate = StaticData.SysFiscalYearStartDate;
    }

    [ObservableProperty]
    private DateTime? _startDate;

    [ObservableProperty]
    private DateTime? _endDate;

    /// <summary>
    /// ProgressValue counts up toward MaxProgress in units that each export path sets itself; the
    /// export command zeroes both when it ends.
    /// </summary>
    [ObservableProperty]
    private double _progressValue;

    [ObservableProperty]
    private double _maxProgress;

    [ObservableProperty]
    private bool _isGenerating;

    /// <summary>
    /// Target folder for every generated PDF; written to the user's INI settings when chosen and
    /// read back in OnLoadedAsync.
    /// </summary>
    [ObservableProperty]
    private string? _pdfFolder;

    /// <summary>
    /// Seconds to wait after each vendor email; zero means no pause between sends.
    /// </summary>
    [ObservableProperty]
    private int _emailDelay;

    /// <summary>
    /// Lets the user pick PdfFolder; the export command also calls it directly when no folder is
    /// set and then checks PdfFolder again to see whether the user cancelled.
    /// </summary>
    [ RelayCommand ]
    private void ChoosePdfFolder()
    {
        try
        {
            ShowBusy("Choosing output folder for PDFs");
            // ClientGuid gives this dialog its own remembered state in Windows, separate from
            // other folder dialogs in the app.
            var folderDlg = new OpenFolderDialog
            {
                Title = "Choose the folder to save payment PDFs to",
                ClientGuid = FileDialogGuids.ExportVendorPayments,
                Multiselect = false,
            };

            // Opens at the current folder when one is set; otherwise the dialog picks its own
            // start location.
            if (!string.IsNullOrEmpty(PdfFolder))
            {
                folderDlg.InitialDirectory = PdfFolder;
            }

            // ShowDialog returns false or null when the user cancels; both leave PdfFolder and the
            // INI value unchanged, and finally still hides the busy indicator.
            if (folderDlg.ShowDialog(WpfWindow) != true)
            {
                return;
            }

            PdfFolder = folderDlg.FolderName;

            // Writing the choice to the shared INI file lets the next OnLoadedAsync restore it.
            GaltezaIni.IniWriteValue(IniUserSettingsSection, IniVendorCheckPathKey, PdfFolder);
        }
        catch (Exception ex)
        {
            // Errors are logged and shown, not rethrown, so the export command only learns the
            // outcome by reading PdfFolder afterwards.
            _logger?.LogError(ex, "There was an issue choosing the folder to save payment PDFs to.");
            WpfMessageBox.Show(
                WpfWindow,
                "There was an issue choosing the folder to save payment PDFs to.",
                "Unable to choose the output folder",
                ex);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// IncludeCancelCommand makes the toolkit generate a cancel command next to
    /// ExportSelectedPaymentsCommand that signals ct; the command parameter picks the export
    /// action.
    /// </summary>
    [RelayCommand(IncludeCancelCommand = true)]
    private async Task ExportSelectedPaymentsAsync(object param, CancellationToken ct)
    {
        try
        {
            ExportVendorPaymentsAction action;
            // The view must pass an ExportVendorPaymentsAction value as the parameter; anything
            // else, null included, is thrown and reaches the general catch below as an error
            // message.
            if (param is ExportVendorPaymentsAction a)
            {
                action = a;
            }
            else
            {
                throw new Exception($"Parameter for {nameof(ExportSelectedPaymentsCommand)} must be a member of the {nameof(ExportVendorPaymentsAction)} enum. Value: {param}");
            }

            // Returning here still runs the finally block, which only resets progress state that
            // is already idle.
            if (SelectedPaymentGroups.Count == 0)
            {
                WpfMessageBox.Show(
                    WpfWindow,
                    "No vendor payments are selected.",
                    "No Vendor Payments Selected",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            // ChoosePdfFolder swallows its own errors and a cancelled dialog, so PdfFolder is
            // checked again afterwards to decide whether to continue.
            if (string.IsNullOrEmpty(PdfFolder))
            {
                ChoosePdfFolder();
                if (string.IsNullOrEmpty(PdfFolder))
                {
                    return;
                }
            }

            ProgressValue = 0;
            // IsGenerating is set only after the checks above, so the warning paths never switch
            // it on.
            IsGenerating = true;
            var selectedPayments = SelectedPaymentGroups.Cast<PaymentGroup>().ToList();
            var expPayments = new List<PaymentTrans>();
            // Each selected group is matched back to its ledger rows on the same five fields used
            // to build DisplayPayments, but text fields are compared ignoring case. A group shown
            // as 150 built from rows of 100 and 50 yields both rows here.
            foreach (var paymentGroup in selectedPayments)
            {
                var amtRows =
                    PaymentsTable.Rows.Where(
                        rw => string.Equals(rw.VndCode, paymentGroup.VndCode, StringComparison.OrdinalIgnoreCase) &&
                              rw.EffDate == paymentGroup.EffDate &&
                              rw.JrnlNbr == paymentGroup.JrnlNbr &&
                              string.Equals(rw.PaymentType, paymentGroup.PaymentType, StringComparison.OrdinalIgnoreCase) &&
                              string.Equals(rw.CheckNbr, paymentGroup.CheckNbr, StringComparison.OrdinalIgnoreCase));

                expPayments.AddRange(amtRows);
            }

            // Each action receives the full row list rather than the groups; every path regroups
            // the rows by vendor itself.
            switch (action)
            {
                case ExportVendorPaymentsAction.Save:
                {
                    // Progress is counted in ledger rows: each vendor PDF advances ProgressValue
                    // by its row count, so after the last group it equals MaxProgress.
                    MaxProgress = expPayments.Count;
                    // Rows without a VendFileId are grouped by vendor code instead, so each vendor
                    // gets its own PDF. The header comes from the first row of each group.
                    foreach (var vndGroup in expPayments.GroupBy(g => (g.VendFileId, g.VendFileId.HasValue ? null : g.VndCode)))
                    {
                        var vndTransList = vndGroup.ToList();
                        var vnd = vndGroup.FirstOrDefault();
                        // Header details come from the group's first row; a missing code or name
                        // becomes an empty string, and a missing history ID becomes 0 in the file
                        // name.
                        string? checkVndCode = vnd?.VndCode;
                        string? checkVndName = vnd?.VndName;
                        int? checkVendHistId = vnd?.VendHistID;
                        // The address is followed by a newline, then optional phone and fax lines
                        // in the (###) ###-#### form that GetFormattedPhoneNbr produces when the
                        // number parses.
                        string checkAddr = vnd?.VndAddr1.BuildAddressForDisplay(vnd.VndAddr2, vnd.VndCity, vnd.VndState, vnd.VndZip) + Environment.NewLine;
                        if (!string.IsNullOrEmpty(vnd?.VndPhone))
                        {
                            checkAddr += $"Ph: {GetFormattedPhoneNbr(vnd.VndPhone)} " + Environment.NewLine;
                        }

                        if (!string.IsNullOrEmpty(vnd?.VndFax))
                        {
                            checkAddr += $"Fax: {GetFormattedPhoneNbr(vnd.VndFax)}";
                        }

                        // The returned path is not needed for saving; GenerateVendorCheckPdf shows
                        // its own error and returns an empty path on failure, so one failed vendor
                        // does not stop the loop.
                        _ = await GenerateVendorCheckPdf(checkVndCode ?? string.Empty, checkVndName ?? string.Empty, checkAddr, checkVendHistId ?? 0, vndTransList);
                        ProgressValue += vndTransList.Count;
                    }

                    // Shown once the loop finishes, including when individual PDFs reported their
                    // own errors.
                    WpfMessageBox.Show(
                        WpfWindow,
                        $"Generated vendor payment PDFs and saved them to {PdfFolder}.",
                        "Generated Vendor Payments",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);

                    break;
                }

                case ExportVendorPaymentsAction.Email:
                {
                    // EmailPaymentsAsync and SavePaymentsToDocManagementAsync rethrow cancellation
                    // from ct so it reaches the filtered catch below; their other errors are
                    // handled inside them.
                    await EmailPaymentsAsync(expPayments, ct);
                    break;
                }

                case ExportVendorPaymentsAction.View:
                {
                    // ViewPayments takes no token, so cancelling has no effect on it.
                    await ViewPayments(expPayments);
                    break;
                }

                case ExportVendorPaymentsAction.DocManagement:
                {
                    await SavePaymentsToDocManagementAsync(expPayments, ct);
                    break;
                }

                default:
                    throw new Exception($"Invalid export action: {action}");
            }
        }
        catch (OperationCanceledException oce) when (oce.CancellationToken == ct && ct.IsCancellationRequested)
        {
            // Only cancellation raised for this command's own token ends the export quietly; an
            // OperationCanceledException from any other source falls through to the error handler.
            return;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue exporting the selected vendor payments.");
            WpfMessageBox.Show(
                WpfWindow,
                "There was an issue exporting the selected vendor payments.",
                "Unable to Export Selected Vendor Payments",
                ex);
        }
        finally
        {
            // Runs on every exit, including early returns and cancellation, so the progress bar
            // and IsGenerating end idle.
            IsGenerating = false;
            ProgressValue = 0;
            MaxProgress = 0;
        }
    }

    [RelayCommand]
    private async Task LoadPaymentsAsync()
    {
        try
        {
            // Comparing nullable dates gives false when either is null, so only a start strictly
            // after a set end date is rejected.
            if (StartDate > EndDate)
            {
                WpfMessageBox.Show(
                    WpfWindow,
                    "The end date must be on or after the start date.",
                    "Invalid Date Range",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            ShowBusy("Loading Vendor Payments");
            // COALESCE prefers the current vendor file for code, contact and address fields but
            // the history record for the name. The inner join to the AP INV line with the same
            // control number keeps only payments that have one and gives one result row per
            // payment and invoice line pair. The discount join is optional, so DscAmount can be
            // null, and InvAmount negates the invoice line amount. An unset date adds no clause
            // because an interpolated null renders as empty text; set dates are written as
            // yyyyMMdd literals, and #VOID- descriptions are excluded.
            string sql = "SELECT COALESCE(vf.VndCode, vfh.VndCode) AS VndCode, " +
                         "COALESCE(vfh.VndName, vf.VndName) AS VndName, " +
                         "COALESCE(vf.VndEmail, vfh.VndEmail) AS VndEmail, " +
                         "COALESCE(vf.VndAddr1, vfh.VndAddr1) AS VndAddr1, " +
                         "COALESCE(vf.VndAddr2, vfh.VndAddr2) AS VndAddr2, " +
                         "COALESCE(vf.VndCity, vfh.VndCity) AS VndCity, " +
                         "COALESCE(vf.VndState, vfh.VndState) AS VndState, " +
                         "COALESCE(vf.VndZip, vfh.VndZip) AS VndZip, " +
                         "COALESCE(vf.VndPhone, vfh.VndPhone) AS VndPhone, " +
                         "COALESCE(vf.VndFax, vfh.VndFax) AS VndFax, " +
                         "vf.VendFileId, vfh.VendHistID, glt.CheckNbr, glt.VoucherNbr, glt.JrnlNbr, glt.Amount, glt.Description, glt.InvoiceNbr, " +
                         "glt.InvoiceDate, glt.EffDate, glt.SOEControlNbr, (0 - glti.Amount) AS InvAmount, gltd.Amount AS DscAmount " +
                         "FROM GLTrans AS glt " +
                         "LEFT JOIN VendFileHistory AS vfh ON glt.TicketNbr = vfh.VendHistID " +
                         "LEFT JOIN VendFile AS vf ON vfh.VendFileId = vf.VendFileId " +
                         "JOIN GLTrans AS glti ON glti.SOEControlNbr = glt.SOEControlNbr AND glti.SOE = 'AP' AND glti.SOEType = 'INV' " +
                         "LEFT JOIN GLTrans AS gltd ON gltd.SOEControlNbr = glt.SOEControlNbr AND gltd.SOE = 'AP' AND gltd.SOEType = 'DSC' " +
                         $"WHERE glt.SOE = 'AP' AND glt.SOEType = 'PAY' {(StartDate is null ? null : $"AND glt.EffDate >= '{StartDate:yyyyMMdd}'")}" +
                         $"{(EndDate is null ? null : $" AND glt.EffDate <= '{EndDate:yyyyMMdd}' ")} " +
                         "AND COALESCE(glt.Description, '') NOT LIKE '#VOID-%' " +
                         "ORDER BY COALESCE(vf.VndCode, vfh.VndCode), glt.EffDate, glt.JrnlNbr, glt.JrnlLine";

            // Notifications stay suppressed while rows are read and PaymentType is filled in, and
            // are switched back on before DisplayPayments is built from the finished rows.
            PaymentsTable.Rows.SuppressChangeNotifications = true;
            await PaymentsTable.PrepareWahooQueryAndReadResults(sql);
            foreach (var row in PaymentsTable.Rows)
            {
                // PaymentType is derived only from CheckNbr: the text ACH or EFTP in any case
                // becomes that type, and every other value, null included, is treated as a paper
                // check.
                if (string.Equals(row.CheckNbr, "ACH", StringComparison.OrdinalIgnoreCase))
                {
                    row.PaymentType = "ACH";
                }
                else if (string.Equals(row.CheckNbr, "EFTP", StringComparison.OrdinalIgnoreCase))
                {
                    row.PaymentType = "EFTP";
                }
                else
                {
                    row.PaymentType = "Check";
                }
            }

            PaymentsTable.Rows.SuppressChangeNotifications = false;
            // Grouping on an anonymous type compares strings with case, unlike the
            // case-insensitive match in the export command. Amount sums the group's rows, so rows
            // of 100 and 50 give 150, and the first row supplies check number, name and email.
            DisplayPayments = PaymentsTable.Rows.GroupBy(rw => new {rw.VndCode, rw.EffDate, rw.JrnlNbr, rw.PaymentType, rw.CheckNbr})
                                           .Select(rw => new PaymentGroup
                                           {
                                               Amount = rw.Sum(x => x.Amount),
                                               CheckNbr = rw.Select(x => x.CheckNbr).FirstOrDefault(),
                                               VndCode = rw.Key.VndCode,
                                               VndName = rw.Select(x => x.VndName).FirstOrDefault(),
                                               VndEmail = rw.Select(x => x.VndEmail).FirstOrDefault(),
                                               EffDate = rw.Key.EffDate,
                                               PaymentType = rw.Key.PaymentType,
                                               JrnlNbr = rw.Key.JrnlNbr,
                                           })
                                           .ToObservableCollection();
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an issue loading vendor payments for the date range.");
            WpfMessageBox.Show(
                WpfWindow,
                "There was an issue loading vendor payments for the date range.",
                "Unable to Load Vendor Payments",
                ex);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Emails one receipt PDF per vendor code to the address on that vendor's first valid row,
    /// using the email profile chosen in settings; vendors without a valid address are left out
    /// once the user agrees.
    /// </summary>
    private async Task EmailPaymentsAsync(List<PaymentTrans> payments, CancellationToken ct)
    {
        try
        {
            using var emailProfiles = await EmailController.GetEmailProfilesAsync(WahooConnection, StaticData.GaltezaUserId);
            // The profile is looked up by the ID stored in app settings among the current user's
            // profiles; with no match nothing is generated or sent.
            var emailProfile = emailProfiles.Rows.FirstOrDefault(rw => rw.EmailProfileId == AppSettings.UsrEmailProfileForExportVendorPayments);
            if (emailProfile is null)
            {
                WpfMessageBox.Show(
                    WpfWindow,
                    $"Choose an email profile for vendor checks in Settings > Messaging.",
                    "No Vendor Payment Email Profile Selected",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            // Invalid-address rows are grouped by vendor, so rmCnt counts vendors, not rows: three
            // such rows belonging to two vendors give 2.
            var removeList = payments.Where(wh => !IsValidEmailAddress(wh.VndEmail)).GroupBy(g => g.VndCode);
            var rmCnt = removeList.Count();
            if (rmCnt > 0)
            {
                var response = WpfMessageBox.Show(
                    WpfWindow,
                    $"{rmCnt} vendors do not have valid email addresses and will be skipped. Do you want to continue?",
                    WpfWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning,
                    MessageBoxResult.Yes);
                // Any answer but Yes ends the run before any PDF is generated or email sent.
                if (response != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // Validity is checked per row, so a vendor with only some rows carrying a valid
            // address still gets an email covering just those rows.
            var paymentsByVendor = payments.Where(wh => IsValidEmailAddress(wh.VndEmail)).GroupBy(t => t.VndCode ?? string.Empty);
            MaxProgress = payments.Count - rmCnt;

            foreach (var paymentGroup in paymentsByVendor)
            {
                // Checked once per vendor; cancellation also reaches the attachment, send and
                // delay calls through ct.
                ct.ThrowIfCancellationRequested();
                var transactionsList = paymentGroup.ToList();
                var vnd = transactionsList.FirstOrDefault();
                string? checkVndName = vnd?.VndName;
                int? checkVendHistId = vnd?.VendHistID;
                string checkAddr = vnd?.VndAddr1.BuildAddressForDisplay(vnd.VndAddr2, vnd.VndCity, vnd.VndState, vnd.VndZip) + Environment.NewLine;
                if (!string.IsNullOrEmpty(vnd?.VndPhone))
                {
                    checkAddr += $"Ph: {GetFormattedPhoneNbr(vnd.VndPhone)} " + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(vnd?.VndFax))
                {
                    checkAddr += $"Fax: {GetFormattedPhoneNbr(vnd.VndFax)}";
                }

                // The PDF is written to PdfFolder first and then read back from disk as the
                // attachment.
                var filePath = await GenerateVendorCheckPdf(paymentGroup.Key, checkVndName ?? string.Empty, checkAddr, checkVendHistId ?? 0, transactionsList);

                // The first row's address is valid because invalid rows were filtered out above;
                // the greeting uses the first non-empty vendor name and leaves it out when there
                // is none.
                var vndEmailAddr = transactionsList.FirstOrDefault()?.VndEmail;
                var vndName = transactionsList.FirstOrDefault(fd => !string.IsNullOrEmpty(fd.VndName))?.VndName;
                var msgBody = new BodyBuilder
                {
                    TextBody = $"Greetings{(string.IsNullOrEmpty(vndName) ? "" : " " + vndName)},{Environment.NewLine}{Environment.NewLine}" +
                               $"We have processed your payment(s), please find the receipt attached as {paymentGroup.Key} Receipt.pdf .{Environment.NewLine}{Environment.NewLine}" +
                               $"This email was automatically generated from {StaticData.Branding.ApplicationNameShort}."
                };

                // The stream is disposed by await using once the attachment has been added and the
                // message sent.
                var fs = new FileStream(filePath, FileMode.Open);
                await using (fs)
                {
                    // The attachment is named after the vendor code, matching the file name given
                    // in the body text.
                    await msgBody.Attachments.AddAsync(paymentGroup.Key + " Receipt.pdf", fs, ct);
                    // The subject carries the org name when one is set and the latest effective
                    // date among the vendor's rows in MMddyyyy form.
                    await EmailHelper.SendEmailAsync(
                        $"{(string.IsNullOrEmpty(AppSettings.OrgName) ? "" : " " + AppSettings.OrgName + " - ")}Payments for {transactionsList.Max(m => m.EffDate):MMddyyyy}",
                        msgBody,
                        vndEmailAddr,
                        emailProfile,
                        false,
                        "",
                        ct);
                    // Progress here counts one step per vendor emailed.
                    ProgressValue++;

                    //Having an issue sending emails fast enough where they are actually received. 
                    // This delay is an attempt to fix it.
                    await Task.Delay(TimeSpan.FromSeconds(EmailDelay), ct);
                }
            }

            // Reached only when every vendor was processed; SaveEmailProfileAsync is given the
            // loaded profiles and the one that was used.
            await EmailController.SaveEmailProfileAsync(emailProfiles, emailProfile);
            WpfMessageBox.Show(
                WpfWindow,
                "Sent emails.",
                "Export Vendor Payments",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
        catch (OperationCanceledException oce) when (oce.CancellationToken == ct && ct.IsCancellationRequested)
        {
            // Rethrown so the export command's cancellation filter handles it; every other error
            // is reported here and swallowed, so the caller returns normally.
            throw;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue emailing vendor payments.");
            WpfMessageBox.Show(
                WpfWindow,
                "There was an issue emailing vendor payments.",
                "Unable to Email Vendor Payments",
                ex);
        }
    }

    /// <summary>
    /// NotNullWhen(true) tells nullable analysis that address is non-null after a true result; null
    /// or empty text is rejected before MimeKit parsing.
    /// </summary>
    internal static bool IsValidEmailAddress([NotNullWhen(true)] string? address)
    {
        return !string.IsNullOrEmpty(address) && MailboxAddress.TryParse(address, out _);
    }

    /// <summary>
    /// For each vendor code, generates the receipt PDF and asks the document window over IPC to
    /// file it under the vendor in the GL batch category, first deleting a document already linked
    /// to the same vendor, date and code.
    /// </summary>
    private async Task SavePaymentsToDocManagementAsync(List<PaymentTrans> payments, CancellationToken ct)
    {
        try
        {
            ShowBusy("Adding payment to Document Management");
            using var docLinksTable = new WahooTable<DocumentLinks>();
            this.WahooTableConfiguration(docLinksTable);

            ct.ThrowIfCancellationRequested();
            // Loads all existing GL batch links that reference a vendor in either reference slot
            // once, before the loop, so every lookup below works on this snapshot.
            await docLinksTable.PrepareWahooQueryAndReadResults($"SELECT RefType1, RefInt1, RefType2, RefInt2, DocumentFileId, EffDate, LinkDescription FROM {nameof(DocumentLinks)} WHERE CategoryId={(int)BuildInDocumentCategoryIds.GlBatch} AND (RefType1 = {(byte)SoeRefType.Vendor} OR RefType2 = {(byte)SoeRefType.Vendor})");
            foreach (var vndGroup in payments.GroupBy(t => t.VndCode ?? string.Empty))
            {
                var vndTransList = vndGroup.ToList();
                // The vendor ID is the first non-null VendFileId in the group, so rows without a
                // vendor file do not hide one that exists.
                var vndId = vndTransList.FirstOrDefault(fd => fd.VendFileId.HasValue)?.VendFileId;

                ct.ThrowIfCancellationRequested();
                // The header row is the first one carrying that ID; when no row has an ID, vndId
                // is null and the first row with a null VendFileId is used.
                var vnd = vndGroup.FirstOrDefault(rw => rw.VendFileId == vndId);
                string? checkVndName = vnd?.VndName;
                int? checkVendHistId = vnd?.VendHistID;
                string checkAddr = vnd?.VndAddr1.BuildAddressForDisplay(vnd.VndAddr2, vnd.VndCity, vnd.VndState, vnd.VndZip) + Environment.NewLine;
                if (!string.IsNullOrEmpty(vnd?.VndPhone))
                {
                    checkAddr += $"Ph: {GetFormattedPhoneNbr(vnd.VndPhone)} " + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(vnd?.VndFax))
                {
                    checkAddr += $"Fax: {GetFormattedPhoneNbr(vnd.VndFax)}";
                }

                var checkFile = await GenerateVendorCheckPdf(vndGroup.Key, checkVndName ?? string.Empty, checkAddr, checkVendHistId ?? 0, vndGroup);
                // The link date is the first row's effective date with the time dropped, the same
                // way existing link dates are compared.
                var checkDate = vndTransList.FirstOrDefault()?.EffDate.Date;
                // && binds tighter than ||, so the vendor ID may sit in either slot, while the
                // date and a case-insensitive match of LinkDescription to the vendor code must
                // both hold.
                var docLink = docLinksTable.Rows.FirstOrDefault(fd => (fd.RefType1 == (int)SoeRefType.Vendor && fd.RefInt1 == vndId || fd.RefType2 == (int)SoeRefType.Vendor && fd.RefInt2 == vndId) && fd.EffDate.GetValueOrDefault().Date == checkDate && string.Equals(fd.LinkDescription, vndGroup.Key, StringComparison.OrdinalIgnoreCase));
                if (docLink is not null)
                {
                    ct.ThrowIfCancellationRequested();
                    // When a document is already linked, its file is deleted before the new one
                    // is added, and the add moves the vendor's link onto the new file.
                    await SendCallIpcToDocumentWindow(
                        new DocumentDataForIpc
                        {
                            Command = DocumentCommands.Delete,
                            RefInt1 = docLink.DocumentFileId,
                        });
                }

                ct.ThrowIfCancellationRequested();
                // Pauses of 1.5 and 3 seconds sit around the add call; both honour ct, so
                // cancelling ends the wait.
                await Task.Delay(1500, ct);
                // LinkDescription packs the vendor code and the PDF path, comma separated;
                // UserCanDelete is true only when an earlier document was replaced.
                await SendCallIpcToDocumentWindow(
                    new DocumentDataForIpc
                    {
                        Command = DocumentCommands.AddDocument,
                        LinkDescription = $"{vndGroup.Key},{checkFile}",
                        Soe = SoeType.Accounts_Payable,
                        RefType1 = (int)SoeRefType.Vendor,
                        RefInt1 = vndId,
                        CategoryId = (int)BuildInDocumentCategoryIds.GlBatch,
                        EffDate = checkDate,
                        UserCanDelete = docLink is not null,
                    });

                await Task.Delay(3000, ct);
                ProgressValue += vndTransList.Count;
            }

            WpfMessageBox.Show(
                WpfWindow,
                "Saved payments to Document Management.",
                "Export Vendor Payments",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
        catch (OperationCanceledException oce) when (oce.CancellationToken == ct && ct.IsCancellationRequested)
        {
            throw;
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an issue adding the vendor payment to Document Management.");
            WpfMessageBox.Show(
                WpfWindow,
                "There was an issue adding the vendor payment to Document Management.",
                "Unable to Add to Document Management",
                ex);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Generates one PDF per vendor code into PdfFolder, merges them in order into a temporary file
    /// and opens that file in the PDF viewer.
    /// </summary>
    private async Task ViewPayments(List<PaymentTrans> payments)
    {
        try
        {
            ShowBusy("Loading payments pdf");
            // MaxProgress counts only rows whose PaymentType is exactly Check.
            MaxProgress = payments.Count(c => c.PaymentType == "Check");

            var checkPaths = new List<string>();
            foreach (var paymentGroup in payments.GroupBy(t => t.VndCode ?? string.Empty))
            {
                var transactionsList = paymentGroup.ToList();
                var vnd = transactionsList.FirstOrDefault();
                string? checkVndName = vnd?.VndName;
                int? checkVendHistId = vnd?.VendHistID;
                string checkAddr = vnd?.VndAddr1.BuildAddressForDisplay(vnd.VndAddr2, vnd.VndCity, vnd.VndState, vnd.VndZip) + Environment.NewLine;
                if (!string.IsNullOrEmpty(vnd?.VndPhone))
                {
                    checkAddr += $"Ph: {GetFormattedPhoneNbr(vnd.VndPhone)} " + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(vnd?.VndFax))
                {
                    checkAddr += $"Fax: {GetFormattedPhoneNbr(vnd.VndFax)}";
                }

                var checkPath = await GenerateVendorCheckPdf(paymentGroup.Key, checkVndName ?? string.Empty, checkAddr, checkVendHistId ?? 0, transactionsList);
                checkPaths.Add(checkPath);
                ProgressValue += transactionsList.Count;
            }

            // Path.GetRandomFileName returns a name with a random extension, so the extension is
            // stripped and .pdf added, inside the local temp folder.
            var outPath = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".pdf");
            var list = checkPaths.ToArray();
            // The merged document is saved to outPath inside the using block, so it is disposed
            // before the viewer opens the file.
            using (var outputDocument = PdfDocument.Merge(list, new PdfMergeOptions {OptimizeResources = true}))
            {
                outputDocument.Save(outPath);
            }

            new StartCogPdfViewer(outPath, null, "Export Vendor Payments").DisplayPdf();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue viewing the selected vendor payments.");
            WpfMessageBox.Show(
                WpfWindow,
                "There was an issue viewing the selected vendor payments.",
                "Unable to View Selected Vendor Payments",
                ex);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// PaymentsTable and _graphicsTable are configured here, before any load or PDF build queries
    /// them, and the saved folder is restored from the INI file when present.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            ShowBusy("Loading Export Vendor Payments");
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.ExportVendorPayments);
            WahooTableConfiguration(PaymentsTable);
            var path = GaltezaIni.IniReadValue(IniUserSettingsSection, IniVendorCheckPathKey);
            if (!string.IsNullOrEmpty(path))
            {
                PdfFolder = path;
            }

            WahooTableConfiguration(_graphicsTable);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Export Vendor Payments.");
            WpfMessageBox.Show(
                WpfWindow,
                "Unable to load Export Vendor Payments.",
                "Load Error",
                ex);

            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Strips dashes, parentheses and spaces, then formats the digits with the pattern after the
    /// colon: 555-123-4567 and (555) 123 4567 both become (555) 123-4567 with a leading space from
    /// the format. Text that does not parse as a long, such as one with letters or dots, is
    /// returned unchanged.
    /// </summary>
    private static string GetFormattedPhoneNbr(
        string phoneNbr)
    {
        try
        {
            var phoneNbrStripped = phoneNbr.Replace("-", string.Empty);
            phoneNbrStripped = phoneNbrStripped.Replace("(", string.Empty);
            phoneNbrStripped = phoneNbrStripped.Replace(")", string.Empty);
            phoneNbrStripped = phoneNbrStripped.Replace(" " + string.Empty, "");

            return $"{long.Parse(phoneNbrStripped): (###) ###-####}";
        }
        catch
        {
            return phoneNbr;
        }
    }

    /// <summary>
    /// Scales by the smaller of the two bound-to-actual ratios so the image fits inside the bounds
    /// with its aspect kept: a 400 by 200 image in 100 by 100 bounds gets ratios 0.5 and 0.25, so
    /// it becomes 100 by 50.
    /// </summary>
    private static System.Drawing.SizeF GetScaledImageSize(
        float boundsWidth,
        float boundsHeight,
        float actualWidth,
        float actualHeight)
    {
        var heightRatio = boundsHeight / actualHeight;
        var widthRatio = boundsWidth / actualWidth;
        var ratio = Math.Min(heightRatio, widthRatio);
        return new System.Drawing.SizeF(actualWidth * ratio, actualHeight * ratio);
    }

    /// <summary>
    /// Lays out a letter-size receipt with logo, organization name and address across the top,
    /// vendor name and address below, then a grid of payment lines with a totals row, and saves it
    /// into PdfFolder. Returns the saved path, or an empty string after logging and showing the
    /// error.
    /// </summary>
    private async Task<string> GenerateVendorCheckPdf(
        string vndCode,
        string vndName,
        string vndAddress,
        int vndHistId,
        IEnumerable<PaymentTrans> chkTransactions)
    {
        try
        {
            ShowBusy("Generating vendor payments for " + vndCode);
            var vendorNameFont = new PdfTrueTypeFont(new System.Drawing.Font("Arial", 18, System.Drawing.FontStyle.Bold), true);
            var tableFont = new PdfTrueTypeFont(new System.Drawing.Font("Arial", 8), true) {};
            var summaryFont = new PdfTrueTypeFont(new System.Drawing.Font("Arial", 8, System.Drawing.FontStyle.Bold), true);
            var finePrintFont = new PdfTrueTypeFont(new System.Drawing.Font("Arial", 6), true);

            // Create a new PDF document.
            var document = new PdfDocument();
            document.PageSettings.Size = PdfPageSize.Letter;
            document.PageSettings.SetMargins(30, 20, 20, 20);

            // Add a page to the document.
            var page = document.Pages.Add();
            var graphics = page.Graphics;
            // The logo comes from the first row of the Graphics query, run on every call; with no
            // row or no image bytes the page is drawn without a logo.
            await _graphicsTable.PrepareWahooQueryAndReadResults("select * from Graphics where ImageCategory = 8");
            var imageByte = _graphicsTable.Rows.FirstOrDefault()?.Graphic;
            var imgStream = imageByte is null ? null : new MemoryStream(imageByte);
            var bitmap = imgStream is null ? null : new PdfBitmap(imgStream);
            if (bitmap is not null)
            {
                // The logo is scaled to fit a 100-point square at the top-left corner, leaving
                // room for the organization name drawn from x 110.
                var imgSize = GetScaledImageSize(100, 100, bitmap.Width, bitmap.Height);

                var location = new System.Drawing.PointF(0, 0);
                graphics.DrawImage(bitmap, location, imgSize);
            }

            var orgNameFont = new PdfTrueTypeFont(new System.Drawing.Font("Arial", 20, System.Drawing.FontStyle.Bold));
            var orgBounds = new System.Drawing.RectangleF(110, 0, 215, 120);
            graphics.DrawString(AppSettings.OrgName, orgNameFont, PdfBrushes.Black, orgBounds);
            var orgAddr = string.Empty;
            if (!string.IsNullOrEmpty(AppSettings.OrgName))
            {
                // The organization name appears both as the large heading and as the first line of
                // the address block at x 350.
                orgAddr += AppSettings.OrgName + Environment.NewLine;
            }

            orgAddr += AppSettings.OrgAddressLine1.BuildAddressForDisplay(AppSettings.OrgAddressLine2, AppSettings.OrgCity, AppSettings.OrgState, AppSettings.OrgZip) + Environment.NewLine;
            if (!string.IsNullOrEmpty(AppSettings.OrgMainPhone))
            {
                orgAddr += $"Ph: {GetFormattedPhoneNbr(AppSettings.OrgMainPhone)}" + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(AppSettings.OrgFax))
            {
                orgAddr += $"Fax: {GetFormattedPhoneNbr(AppSettings.OrgFax)}";
            }

            var orgAddrBounds = new System.Drawing.RectangleF(350, 0, 215, 120);
            page.Graphics.DrawString(orgAddr, tableFont, PdfBrushes.Black, orgAddrBounds);

            var vndNameBounds = new System.Drawing.RectangleF(0, 105, 700, 30);
            // Fixed positions stack the header: vendor name at y 105, its address at y 135 and the
            // grid from y 200.
            graphics.DrawString(vndName ?? "", vendorNameFont, PdfBrushes.Black, vndNameBounds);

            var vndAddrBounds = new System.Drawing.RectangleF(0, 135, 400, 100);
            graphics.DrawString(vndAddress, tableFont, PdfBrushes.Black, vndAddrBounds);

            var dt = new System.Data.DataTable();
            dt.Columns.Add("Invoice Number");
            dt.Columns.Add("Invoice Date");
            dt.Columns.Add("Invoice Amount");
            dt.Columns.Add("Discount Amount");
            dt.Columns.Add("Type");
            dt.Columns.Add("Check Number");
            dt.Columns.Add("Payment Date");
            dt.Columns.Add("Payment Amount");
            dt.Columns.Add("Balance Owed");

            // Rows are regrouped per payment line, and rows whose SOEControlNbr / 100 is equal are
            // merged together; amounts are summed, and summing nullable values treats a missing
            // discount as zero.
            var groupedAmt =
                chkTransactions.GroupBy(rw => new {rw.VndCode, rw.EffDate, rw.JrnlNbr, rw.PaymentType, rw.CheckNbr, SoeControlGroup = rw.SOEControlNbr / 100})
                    .Select(rw => new PaymentTrans
                    {
                        Amount = rw.Sum(x => x.Amount),
                        CheckNbr = rw.Select(x => x.CheckNbr).FirstOrDefault(),
                        DscAmount = rw.Sum(x => x.DscAmount),
                        InvAmount = rw.Sum(x => x.InvAmount),
                        InvoiceDate = rw.Select(x => x.InvoiceDate).FirstOrDefault(),
                        InvoiceNbr = rw.Select(x => x.InvoiceNbr).FirstOrDefault(),
                        VndCode = rw.Key.VndCode,
                        VndName = rw.Select(x => x.VndName).FirstOrDefault(),
                        VndEmail = rw.Select(x => x.VndEmail).FirstOrDefault(),
                        EffDate = rw.Key.EffDate,
                        PaymentType = rw.Key.PaymentType,
                        JrnlNbr = rw.Key.JrnlNbr,
                    }).ToArray();

            var totAmt = groupedAmt.Sum(rw => rw.Amount) ?? 0;
            var totDsc = groupedAmt.Sum(rw => rw.DscAmount) ?? 0;
            var totInv = groupedAmt.Sum(rw => rw.InvAmount) ?? 0;

            foreach (var item in groupedAmt)
            {
                // Balance Owed per line is invoice amount less discount less payment, so 500, 10
                // and 490 give zero; the check number is shown only for Check rows, so ACH and
                // EFTP lines leave it blank.
                dt.Rows.Add(item.InvoiceNbr, ($"{item.InvoiceDate:d}"), $"{item.InvAmount:C}", $"{item.DscAmount:C}", item.PaymentType,
                    string.Equals(item.PaymentType, "Check", StringComparison.OrdinalIgnoreCase) ? item.CheckNbr : string.Empty, ($"{item.EffDate:d}"), $"{item.Amount:C}",
                    $"{item.InvAmount - item.DscAmount - item.Amount:C}");
            }

            var paddings = new PdfPaddings(3, 3, 2, 2);
            //Create PDF grid. 
            var pdfGrid = new PdfGrid
            {
                Style =
                {
                    CellPadding = paddings,
                    Font = tableFont,
                },
                AllowRowBreakAcrossPages = false,
                DataSource = dt,
                RepeatHeader = true,
            };
            // The grid style comes from a numeric app setting cast to Syncfusion's built-in style
            // enum.
            pdfGrid.ApplyBuiltinStyle((PdfGridBuiltinStyle) AppSettings.SysPoGridStyle);

            // The extra row after the data rows carries totals: labels in the Check Number and
            // Payment Amount columns, values in the Payment Date and Balance Owed columns.
            var summRow = pdfGrid.Rows.Add();
            summRow.Cells[5].Value = "Total Payment: ";
            // Rounding is away from zero, so a midpoint such as 0.125 shows as 0.13 rather than
            // the default to-even result of 0.12.
            summRow.Cells[6].Value = $"{Math.Round(totAmt, 2, MidpointRounding.AwayFromZero):C}";
            summRow.Cells[7].Value = "Balance Owed: ";
            summRow.Cells[8].Value = $"{Math.Round(totInv - totDsc - totAmt, 2, MidpointRounding.AwayFromZero):C}";
            summRow.Cells[5].Style.Font = summaryFont;
            summRow.Cells[7].Style.Font = summaryFont;

            var alignRightFormat = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Top);
            var alignLeftFormat = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Top);

            // Columns 2, 3, 7 and 8 are the invoice, discount, payment and balance amounts,
            // right-aligned so currency values line up.
            pdfGrid.Columns[2].Format = alignRightFormat;
            pdfGrid.Columns[3].Format = alignRightFormat;
            pdfGrid.Columns[7].Format = alignRightFormat;
            pdfGrid.Columns[8].Format = alignRightFormat;

            summRow.Cells[5].StringFormat = alignRightFormat;
            summRow.Cells[6].StringFormat = alignRightFormat;
            summRow.Cells[7].StringFormat = alignLeftFormat;

            //Draw the grid to the page of PDF document.
            pdfGrid.Draw(page, new System.Drawing.PointF(0, 200));
            // The footer is drawn at a fixed y of 700 on the first page, with the local time and
            // the current user's name.
            page.Graphics.DrawString($"Prepared on {DateTime.Now} by {StaticData.GaltezaUserFullName} using {StaticData.Branding.ApplicationNameShort}", finePrintFont, PdfBrushes.Black, new System.Drawing.PointF(10, 700));

            // The file name is vendor code, history ID and today's date in MMddyyyy, so the same
            // vendor and history ID on the same day give the same path; a null PdfFolder yields a
            // path relative to the working directory.
            var filePath = Path.Combine($"{PdfFolder ?? string.Empty}", $"{vndCode}_{vndHistId}_{DateTime.Now:MMddyyyy}.pdf");

            document.Save(filePath);
            // Clears the busy indicator set at the start of this method before control returns to
            // the caller.
            HideBusy();
            return filePath;
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an issue generating the vendor payment PDF.");
            WpfMessageBox.Show(
                WpfWindow,
                "There was an issue generating the vendor payment PDF.",
                "Unable to Generate Vendor Payment PDF",
                ex);

            // Callers receive an empty path on failure rather than an exception.
            return string.Empty;
        }
    }

    /// <summary>
    /// Null when the parameterless constructor is used.
    /// </summary>
    private readonly ILogger<ExportVendorPaymentsViewModel>? _logger;

    /// <summary>
    /// Reused by every PDF build to read the logo; configured in OnLoadedAsync.
    /// </summary>
    private readonly WahooTable<Graphics> _graphicsTable = new();
    private const string IniUserSettingsSection = "USERSETTINGS";
    private const string IniVendorCheckPathKey = "VendorChecksExportPath";

    /// <summary>
    /// Static, so all instances share one reader and writer for the global settings INI file that
    /// holds the PDF folder.
    /// </summary>
    private static readonly IniFile GaltezaIni = new(GaltezaLocalFilePaths.GlobalSettingsIniFilePath);
}
