/*
 * Turns IRS PDF templates into vendor output through four commands: it emails each vendor a filled
 * 1099 copy, packs a multi-page MI e-file PDF into a zip, and renders a 1096 either on its
 * template or on a blank page. Each command checks formType against the matching selected vendor
 * list (SelectedMiscVendors or SelectedNecVendors) and resolves a year-specific template under
 * FormsPath. It then imports template pages into a new Syncfusion PdfDocument, and
 * Generate1099Misc, Generate1099Nec or Generate1096 draw the content. The email and e-file
 * commands save _1099Entries once they succeed. Every command catches, logs and reports its own
 * exceptions, and its finally block clears the busy indicator.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Pdf;
using System.IO;
using System.IO.Compression;
using System.Windows;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using WahooORM;
using Microsoft.Win32;
using Syncfusion.Pdf.Tables;

namespace WelraBex.Modules.Payables;

public partial class Form1099ViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Emails each selected vendor a PDF built from the year's 1099 template and saves every copy
    /// under OutputPath first. formType picks the vendor list and the fill routine, and it is
    /// compared upper-cased, so "misc" also matches. A null formType throws at ToUpper and ends in
    /// the catch block.
    /// </summary>
    [RelayCommand]
    private async Task Email1099(string formType)
    {
        try
        {
            // An unset OutputPath opens the folder picker. A cancelled picker, or one that still
            // leaves OutputPath empty, ends the command with no message.
            if (string.IsNullOrEmpty(OutputPath))
            {
                if (!SelectFolder())
                {
                    return;
                }

                if (string.IsNullOrEmpty(OutputPath))
                {
                    return;
                }
            }

            // Writability is checked before any PDF is built, because every vendor copy is saved
            // into this folder before it is emailed.
            if (!IsDirectoryWritable(OutputPath, false))
            {
                WpfMessageBox.Show(WpfWindow,
                    "Your user account does not have permission to write to the selected output folder. Choose a different folder or contact your IT support and try again.",
                    "1099 Export", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                    MessageBoxOptions.None);
                return;
            }

            // pdfFile stays empty when formType is neither MISC nor NEC. File.Exists on an empty
            // path returns false, so such a call ends at the missing-template message below.
            string pdfFile=string.Empty;
            switch (formType.ToUpper())
            {
                case "MISC":
                    if (SelectedMiscVendors == null || SelectedMiscVendors.Count == 0)
                    {
                        WpfMessageBox.Show(WpfWindow, " No MISC vendors selected to email.", "No MISC Vendors Selected",
                             MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
                        return;
                    }

                    pdfFile =
                        Path.Combine(GaltezaLocalFilePaths.FormsPath, $"IRS 1099 Misc {SelectedYear}.pdf");
                    // Only 2022 has a fallback file. Any other year with no template of its own
                    // falls through to the missing-template check.
                    if (!File.Exists(pdfFile))
                    {
                        if (SelectedYear == 2022)
                        {
                            //2022 uses 2023 template
                            pdfFile =
                                Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS 1099 Misc 2023.pdf");
                        }
                    }
                    break;
                case "NEC":
                    if (SelectedNecVendors == null || SelectedNecVendors.Count == 0)
                    {
                        WpfMessageBox.Show(WpfWindow, " No NEC vendors selected to email.", "No Vendor Selected",
                             MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
                        return;
                    }
                    pdfFile =
                        Path.Combine(GaltezaLocalFilePaths.FormsPath, $"IRS 1099 Nec {SelectedYear}.pdf");
                    if (!File.Exists(pdfFile))
                    {
                        if (SelectedYear == 2022)
                        {
                            //2022 uses 2023 template
                            pdfFile =
                                Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS 1099 Nec 2023.pdf");
                        }
                    }
                    break;
            }
           
            // Reached with an empty path for an unknown formType, and with a missing path when a
            // year other than 2022 has no template.
            if (!File.Exists(pdfFile))
            {
                WpfMessageBox.Show(WpfWindow, "There is no 1099 template file available for the selected tax year.",
                    @"Missing 1099 Template"
                    , MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
                return;
            }

            // The profile table stays alive across the vendor loop because SaveEmailProfileAsync
            // receives it after each send, and the using disposes it when the method exits. The
            // user's profile is matched by the id in AppSettings.UsrEmailProfileForExportPaystubs,
            // and no match stops the command before any PDF is made.
            using var emailProfiles = await EmailController.GetEmailProfilesAsync(WahooConnection, StaticData.GaltezaUserId);
            SelectedEmailProfile =
                emailProfiles.Rows.FirstOrDefault(em => em.EmailProfileId.Equals(AppSettings.UsrEmailProfileForExportPaystubs));
            if (SelectedEmailProfile == null)
            {
                WpfMessageBox.Show(WpfWindow, @"No email profile was found for this user.", @"Missing Email Profile",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
                return;
            }

            using PdfLoadedDocument docTemplate = new(pdfFile, true);
            // The template's layout is checked by page count alone. Years before 2024 need exactly
            // six pages and 2024 onward exactly four, and any other count ends the command before
            // anything is emailed.
            if (SelectedYear < 2024)
            {
                if (docTemplate.Pages.Count != 6)
                {
                    WpfMessageBox.Show(WpfWindow, "Internal 1099 Form missing or not correct format.",
                        "Missing 1099 Form",
                        MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
                    return;
                }
            }
            else if (docTemplate.Pages.Count != 4)
            {
                WpfMessageBox.Show(WpfWindow, "Internal 1099 Form missing or not correct format.", "Missing 1099 Form",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
                return;
            }

            // The finally block clears this indicator on every exit, including the early returns
            // inside the vendor loops.
            ShowBusy("Emailing Vendor");
            switch (formType.ToUpper())
            {
                case "MISC":
                    if (SelectedMiscVendors != null)
                    {
                        foreach (var vendor in SelectedMiscVendors.Cast<VendorWithTotal>())
                        {
                            // Vendors flagged print-only are skipped entirely, so no PDF is
                            // written for them. Every other flag value goes on to PDF creation.
                            if (vendor.Vnd1099PrintEmailFlag == (int)EmailType.Print)
                            {
                                continue;
                            }
                            // Each vendor gets a separate Letter-size, zero-margin document, which
                            // is disposed at the end of its iteration.
                            using var doc = new PdfDocument();
                            doc.PageSettings.Margins.All = 0f;
                            doc.PageSettings.Size = PdfPageSize.Letter;                            
                            int pageIdx;
                            // The loop stops after the first page it fills. With a six-page
                            // template, index 0 is skipped, index 1 is imported and passed to
                            // Generate1099Misc, and the break ends the loop, so the vendor PDF
                            // holds that single page; a four-page template gives the same result.
                            // Indexes 2, 4 and 5 only matter if importing index 1 yields no
                            // PdfPage.
                            for (pageIdx = 0; pageIdx < docTemplate.Pages.Count; pageIdx++)
                            {
                                switch (pageIdx)
                                {
                                    case 0: //Page 1 copy A
                                        continue;
                                    case 4: //copy B for state filing
                                        continue;
                                }

                                if (pageIdx == 5) //Page 6 Copy C
                                {
                                    continue;
                                }

                                // ImportPage appends the page to doc before the index check below,
                                // so a page that reaches this line stays in the output even when
                                // it is then skipped unfilled.
                                if (doc.ImportPage(docTemplate, pageIdx) is not PdfPage importedPage) continue;
                                importedPage.Section.PageSettings.Size = PdfPageSize.Letter;
                                // Page index 2, if reached, remains in doc exactly as imported,
                                // with no vendor data drawn on it.
                                if (pageIdx == 2) //Page 3
                                {
                                    continue;
                                }

                                // A false result ends the whole command at once. Vendors already
                                // handled keep their saved files and sent emails, later vendors
                                // are not processed, _1099Entries is not updated and no completion
                                // message appears.
                                if (Generate1099Misc(importedPage, vendor, 0f, 0f) == false)
                                {
                                    return;
                                }

                                break;
                            }

                            // Example: vendor code ABC and year 2023 give ABC_1099_2023.PDF inside
                            // OutputPath. The form type is not part of the name, so MISC and NEC
                            // copies for one vendor and year get the same file name.
                            string strOutputFile = vendor.VndCode + "_1099_" + SelectedYear + ".PDF";
                            strOutputFile = Path.Combine(OutputPath, strOutputFile);
                            doc.Save(strOutputFile);
                            doc.Close(true);
                            // A vendor without an email address still gets the PDF on disk but no
                            // email.
                            if (!File.Exists(strOutputFile) || string.IsNullOrEmpty(vendor.VndEmail))
                            {
                                continue;
                            }

                            // Sends are spaced by DelayEmail seconds, and the wait happens before
                            // every email, including the first. A DelayEmail of zero means no
                            // pause.
                            await Task.Delay(DelayEmail * 1000);
                            await EmailHelper.SendEmailAsync("1099 for " + SelectedYear,
                                $"Greetings {vendor.VndName},{Environment.NewLine}{Environment.NewLine}" +
                                $"Please find your 1099 attached as a PDF. This email was automatically generated from WelraBex.{Environment.NewLine}{Environment.NewLine}" +
                                    "This message contains confidential information and is intended only for the " +
                                    "email recipient. If you are not the named addressee, you should not disseminate, " +
                                    "distribute or copy this email. Please notify the sender immediately if you have " +
                                    "received this email by mistake and delete this email from your system. Finally, " +
                                    "the recipient should check this email and any attachments for the presence of " +
                                    "viruses. Brightfield Systems accepts no liability for any damage caused by any " +
                                    "virus transmitted by this email."
                                , false, vendor.VndEmail, strOutputFile, SelectedEmailProfile);
                            // The selected profile is saved back through the profile table after
                            // each send rather than once at the end.
                            await EmailController.SaveEmailProfileAsync(emailProfiles,
                                SelectedEmailProfile);
                        }
                    }

                    break;
                
                // Follows the MISC flow step for step, using the NEC vendor list and
                // Generate1099Nec to fill the page.
                case "NEC":
                    if (SelectedNecVendors != null)
                    {
                        foreach (var vendor in SelectedNecVendors.Cast<VendorWithTotal>())
                        {
                            if (vendor.Vnd1099PrintEmailFlag == (int)EmailType.Print)
                            {
                                continue;
                            }

                            using var doc = new PdfDocument();
                            doc.PageSettings.Margins.All = 0f;
                            doc.PageSettings.Size = PdfPageSize.Letter;
                            // Page selection works as in the MISC loop: index 1 is normally the
                            // only page imported and filled.
                            for (var pageIdx = 0; pageIdx < docTemplate.Pages.Count; pageIdx++)
                            {
                                switch (pageIdx)
                                {
                                    case 0: //Page 1 copy A
                                        continue;
                                    case 4: //copy B for state filing
                                        continue;
                                }

                                if (pageIdx == 5) //Page 6 Copy C
                                {
                                    continue;
                                }

                                if (doc.ImportPage(docTemplate, pageIdx) is not PdfPage importedPage) continue;
                                importedPage.Section.PageSettings.Size = PdfPageSize.Letter;
                                if (pageIdx == 2) //Page 3
                                {
                                    continue;
                                }

                                // As with MISC, a false result abandons the remaining vendors and
                                // skips the entries update.
                                if (Generate1099Nec(importedPage, vendor, 0f, 0f) ==
                                    false)
                                {
                                    return;
                                }

                                break;
                            }

                            string strOutputFile = vendor.VndCode + "_1099_" + SelectedYear + ".PDF";
                            strOutputFile = Path.Combine(OutputPath, strOutputFile);
                            doc.Save(strOutputFile);
                            doc.Close(true);
                            if (!File.Exists(strOutputFile) || string.IsNullOrEmpty(vendor.VndEmail))
                            {
                                continue;
                            }

                            await Task.Delay(DelayEmail * 1000);
                            await EmailHelper.SendEmailAsync("1099 for " + SelectedYear,
                                $"Greetings {vendor.VndName},{Environment.NewLine}{Environment.NewLine}" +
                                $"Please find your 1099 attached as a PDF. This email was automatically generated from WelraBex.{Environment.NewLine}{Environment.NewLine}" +
                                    "This message contains confidential information and is intended only for the " +
                                    "email recipient. If you are not the named addressee, you should not disseminate, " +
                                    "distribute or copy this email. Please notify the sender immediately if you have " +
                                    "received this email by mistake and delete this email from your system. Finally, " +
                                    "the recipient should check this email and any attachments for the presence of " +
                                    "viruses. Brightfield Systems accepts no liability for any damage caused by any " +
                                    "virus transmitted by this email."
                                , false, vendor.VndEmail, strOutputFile, SelectedEmailProfile);
                            await EmailController.SaveEmailProfileAsync(emailProfiles,
                                SelectedEmailProfile);
                        }
                    }

                    break;
            }

            // Runs only if no fill routine returned false, and the entries are saved once for all
            // vendors. The message reports all emails sent even when vendors were skipped for the
            // print flag or a missing address.
            await _1099Entries.UpdateAsync();
            HideBusy();
            docTemplate.Close();
            WpfMessageBox.Show(WpfWindow,
                "All vendor 1099 " + formType + " Emails were sent.", @"Email Complete",
                MessageBoxButton.OK, MessageBoxImage.Information,
                MessageBoxResult.None, MessageBoxOptions.None);
        }
        catch (Exception ex)
        {
            // The indicator is hidden here and again in finally. The success path also calls
            // HideBusy() before its message, so repeated hide calls are expected.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue emailing 1099s.");
            WpfMessageBox.Show(WpfWindow, "There was an issue emailing 1099s.",
                @"Unable to Email 1099s", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy(true);
        }
    }
    

    /// <summary>
    /// Builds one PDF that holds a filled copy of template page 0 for every selected vendor of the
    /// form type, then zips it into a folder the user picks. Unlike the email command, print-only
    /// vendors are included, OutputPath is not used and the template's page count is not checked.
    /// </summary>
    [RelayCommand]
    private async Task GenerateMiEFileAsync(string formType)
    {
        try
        {
            string pdfFile = string.Empty;
            switch (formType.ToUpper())
            {
                case "MISC":
                    if (SelectedMiscVendors == null || SelectedMiscVendors.Count == 0)
                    {
                        WpfMessageBox.Show(WpfWindow, "No MISC vendors selected.",
                            "No MISC Vendors Selected", MessageBoxButton.OK, MessageBoxImage.Error,
                            MessageBoxResult.None, MessageBoxOptions.None);
                        return;
                    }

                    pdfFile =
                        Path.Combine(GaltezaLocalFilePaths.FormsPath, $"IRS 1099 Misc {SelectedYear}.pdf");
                    // Uses the same lookup as the email command, where only 2022 falls back to the
                    // 2023 file.
                    if (!File.Exists(pdfFile))
                    {
                        if (SelectedYear == 2022)
                        {
                            //2022 uses 2023 template
                            pdfFile =
                                Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS 1099 Misc 2023.pdf");
                        }
                    }

                    break;
                case "NEC":
                    if (SelectedNecVendors == null || SelectedNecVendors.Count == 0)
                    {
                        WpfMessageBox.Show(WpfWindow, "No NEC vendors selected.",
                            "No NEC Vendors Selected", MessageBoxButton.OK, MessageBoxImage.Error,
                            MessageBoxResult.None, MessageBoxOptions.None);
                        return;
                    }

                    pdfFile =
                        Path.Combine(GaltezaLocalFilePaths.FormsPath, $"IRS 1099 Nec {SelectedYear}.pdf");
                    if (!File.Exists(pdfFile))
                    {
                        if (SelectedYear == 2022)
                        {
                            //2022 uses 2023 template
                            pdfFile =
                                Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS 1099 Nec 2023.pdf");
                        }
                    }

                    break;
            }

            // Also stops an unrecognised formType, because pdfFile then stays empty.
            if (!File.Exists(pdfFile))
            {
                WpfMessageBox.Show(WpfWindow,
                    "There is no 1099 template file available for the selected tax year.",
                    "Missing 1099 Template", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                    MessageBoxOptions.None);
                return;
            }

            // The template is opened once, and page 0 is imported again for each vendor. The
            // output therefore has one page per vendor, in the order of the selected list.
            ShowBusy("Generating MI 1099 E-file");
            using PdfLoadedDocument docTemplate = new(pdfFile, true);
            using PdfDocument doc = new PdfDocument();
            doc.PageSettings.Margins.All = 0f;
            doc.PageSettings.Size = PdfPageSize.Letter;
            switch (formType.ToUpper())
            {
                case "MISC":
                    if (SelectedMiscVendors != null)
                    {
                        foreach (var vendor in SelectedMiscVendors.Cast<VendorWithTotal>())
                        {
                            // A vendor whose import yields no PdfPage is left out. The braced
                            // block below is only a scope, and it runs for every vendor that did
                            // get a page.
                            if (doc.ImportPage(docTemplate, 0) is not PdfPage importedPage) continue;
                            {
                                importedPage.Section.PageSettings.Size = PdfPageSize.Letter;
                                // A false result returns before anything is saved, so the temp
                                // folder is untouched and no zip is written.
                                if (Generate1099Misc(importedPage, vendor, 0f, 0f) == false)
                                {
                                    return;
                                }
                            }
                        }
                    }

                    break;
                case "NEC":
                    if (SelectedNecVendors != null)
                    {
                        foreach (var vendor in SelectedNecVendors.Cast<VendorWithTotal>())
                        {
                            if (doc.ImportPage(docTemplate, 0) is not PdfPage importedPage) continue;
                            {
                                importedPage.Section.PageSettings.Size = PdfPageSize.Letter;
                                if (Generate1099Nec(importedPage, vendor, 0f, 0f) == false)
                                {
                                    return;
                                }
                            }
                        }
                    }

                    break;
            }

            // The folder name is fixed, so every run reuses the same temp location.
            string eFileFolderPath = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, "1099Temp");
            // Any folder left by an earlier run is removed first, so only the new PDF is zipped.
            if (Directory.Exists(eFileFolderPath))
            {
                Directory.Delete(eFileFolderPath, true);
            }

            Directory.CreateDirectory(eFileFolderPath);
            // The name keeps formType as passed in, not upper-cased. For example, "Nec" and 2024
            // give "MI 1099 Nec 2024.pdf", and that is the entry name inside the zip.
            string eFilePdf = Path.Combine(eFileFolderPath, $"MI 1099 {formType} {SelectedYear}.pdf");
            // The PDF is saved before the folder dialog. Cancelling or hitting an unwritable
            // folder leaves it in the temp folder until the next run clears it.
            doc.Save(eFilePdf);
            docTemplate.Close();
            doc.Close();
            HideBusy();

            // ClientGuid ties this dialog to FileDialogGuids.Form1099, so Windows keeps its
            // last-used folder apart from the application's other dialogs.
            OpenFolderDialog dlg = new OpenFolderDialog
            {
                Title = "Choose the folder that you would like the E-file zip to save to.",
                ClientGuid = FileDialogGuids.Form1099
            };
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            string outputFileName = $"MI 1099 {formType} {SelectedYear}.zip";
            string strOutputFile = Path.Combine(dlg.FolderName, outputFileName);
            // Writability can only be checked here, once the dialog has supplied the target
            // folder.
            if (!IsDirectoryWritable(dlg.FolderName, false))
            {
                WpfMessageBox.Show(WpfWindow,
                    "Your user account does not have permission to write to the selected output folder. Choose a different folder or contact your IT support and try again.",
                    "1099 E-file", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                    MessageBoxOptions.None);
                return;
            }

            // An existing zip is deleted first, because creating the archive onto an existing file
            // fails. The prompt defaults to No, and No leaves both the old zip and the temp folder
            // as they are.
            if (File.Exists(strOutputFile))
            {
                var result = WpfMessageBox.Show(WpfWindow, "There is an existing MI 1099 E-file zip in that folder. " +
                                                           "Click yes to overwrite the existing E-file, or no to cancel.", "1099 E-file",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No, MessageBoxOptions.None, 0,
                    null);
                if (result == MessageBoxResult.No)
                {
                    return;
                }

                File.Delete(strOutputFile);
            }

            ShowBusy("Saving MI 1099 E-file");
            // The whole temp folder is archived, so the zip holds exactly what the folder contains
            // now: the PDF saved above. The folder is then removed.
            await ZipFile.CreateFromDirectoryAsync(eFileFolderPath, strOutputFile, CancellationToken.None);
            Directory.Delete(eFileFolderPath, true);
            // Entries are saved only after a successful zip. Cancelling the dialog or the
            // overwrite prompt returns before this point.
            await _1099Entries.UpdateAsync();

            HideBusy();
            WpfMessageBox.Show(WpfWindow, "The 1099 MI E-file zip was generated.", "E-file Generated",
                MessageBoxButton.OK, MessageBoxImage.Information,
                MessageBoxResult.None);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue generating the 1099 MI E-file.");
            WpfMessageBox.Show(WpfWindow, "There was an issue generating the 1099 MI E-file.", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    /// <summary>
    /// Draws a 1096 onto the year's template page and opens the result in the PDF viewer. The
    /// selected vendor list is only checked for being non-empty; this method itself does not read
    /// it afterward.
    /// </summary>
    [RelayCommand]
    private async Task Print1096Async(string formType)
    {
        try
        {            
            switch (formType.ToUpper())
            {
                case "MISC":
                    if (SelectedMiscVendors == null || SelectedMiscVendors.Count == 0)
                    {
                        WpfMessageBox.Show(WpfWindow, "No MISC vendors selected.",
                            "No MISC Vendor Selected", MessageBoxButton.OK, MessageBoxImage.Error,
                            MessageBoxResult.None, MessageBoxOptions.None);
                        return;
                    }

                    break;
                case "NEC":
                    if (SelectedNecVendors == null || SelectedNecVendors.Count == 0)
                    {
                        WpfMessageBox.Show(WpfWindow, "No NEC vendors selected.",
                            "No NEC Vendors Selected", MessageBoxButton.OK, MessageBoxImage.Error,
                            MessageBoxResult.None, MessageBoxOptions.None);
                        return;
                    }

                    break;
            }

            // When SelectedYear has no file, the generic IRS 1096 Template.pdf is used and
            // isPrevYear is set. That switches to the Generate1096 call that also passes the year
            // as text.
            var isPrevYear = false;
            var pdfFile = Path.Combine(GaltezaLocalFilePaths.FormsPath, $"IRS 1096 {SelectedYear}.pdf");
            if (!File.Exists(pdfFile))
            {
                pdfFile = Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS 1096 Template.pdf");
                isPrevYear = true;
                if (!File.Exists(pdfFile))
                {
                    WpfMessageBox.Show(WpfWindow, "There is no 1096 template file available for the selected tax year.",
                        "Missing 1096 Template", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                        MessageBoxOptions.None);
                    return;
                }
            }

            // The try block has no HideBusy call, so the finally block clears the indicator once
            // the background work has finished.
            ShowBusy("Generating 1096 Form to Print");
            // PDF building, saving and the viewer call all run on a thread-pool thread, so
            // Generate1096 and StartCogPdfViewer run off the UI thread.
            await Task.Run(() =>
            {
                using PdfDocument doc = new();
                doc.PageSettings.Size = PdfPageSize.Letter;
                doc.PageSettings.Margins.All = 0f;
                // The random name gives each print a new temp file instead of reusing a fixed
                // name.
                string tempPdfFile = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath,
                    Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".pdf");
                using PdfLoadedDocument document = new(pdfFile, true);
                // If the page cannot be imported, or Generate1096 returns false below, the lambda
                // returns without saving or showing anything, and the user gets no message.
                if (doc.ImportPage(document, 0) is not PdfPage page)
                {
                    return;
                }

                if (isPrevYear)
                {
                    if (Generate1096(page, 0f, 0f, formType, SelectedYear.ToString()) == false)
                    {
                        return;
                    }
                }
                else
                {
                    if (Generate1096(page, 0f, 0f, formType) == false)
                    {
                        return;
                    }
                }

                // Reached only after Generate1096 succeeds on the imported template page.
                doc.Save(tempPdfFile);
                document.Close();
                doc.Close();
                StartCogPdfViewer viewer = new StartCogPdfViewer(tempPdfFile, null, "1096.pdf");
                viewer.DisplayPdf();
            });
        }
        catch (Exception ex)
        {
            // Exceptions thrown inside Task.Run surface here through the await.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue printing 1096.");
            WpfMessageBox.Show(WpfWindow, "There was an issue printing 1096.",
                "Unable to Print 1096", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy(true);
        }
    }
    
    /// <summary>
    /// Works like Print1096Async, except that Generate1096 draws on a blank page instead of an
    /// imported template page, so the output holds only what Generate1096 draws. The template file
    /// is looked up only to set isPrevYear and is never opened.
    /// </summary>
    [RelayCommand]
    private async Task Print1096OverlayAsync(string formType)
    {
        try
        {
            switch (formType.ToUpper())
            {
                case "MISC":
                    if (SelectedMiscVendors == null || SelectedMiscVendors.Count == 0)
                    {
                        WpfMessageBox.Show(WpfWindow, "No MISC vendors selected.",
                            "No MISC Vendors Selected", MessageBoxButton.OK, MessageBoxImage.Error,
                            MessageBoxResult.None, MessageBoxOptions.None);
                        return;
                    }

                    break;
                case "NEC":
                    if (SelectedNecVendors == null || SelectedNecVendors.Count == 0)
                    {
                        WpfMessageBox.Show(WpfWindow, "No NEC vendors selected.",
                            "No NEC Vendors Selected", MessageBoxButton.OK, MessageBoxImage.Error,
                            MessageBoxResult.None, MessageBoxOptions.None);
                        return;
                    }

                    break;
            }

            // isPrevYear is the only thing the template lookup decides here. A missing generic
            // template still stops the command, even though its content is never used.
            var isPrevYear = false;
            var pdfFile = Path.Combine(GaltezaLocalFilePaths.FormsPath, $"IRS 1096 {SelectedYear}.pdf");
            if (!File.Exists(pdfFile))
            {
                pdfFile = Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS 1096 Template.pdf");
                isPrevYear = true;
                if (!File.Exists(pdfFile))
                {
                    WpfMessageBox.Show(WpfWindow, "There is no 1096 template file available for the selected tax year.",
                        "Missing 1096 Template", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                        MessageBoxOptions.None);
                    return;
                }
            }

            ShowBusy("Generating 1096 Overlay to Print");
            await Task.Run(() =>
            {
                using PdfDocument doc = new();
                doc.PageSettings.Size = PdfPageSize.Letter;
                doc.PageSettings.Margins.All = 0f;
                string tempPdfFile = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath,
                    Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".pdf");
                // Both branches add a blank page with zero margins. They differ only in their
                // Generate1096 arguments: with the generic template they pass -15 and -17 instead
                // of 0 in the two numeric arguments, and null where Print1096Async passes the
                // year.
                PdfPage page;
                if (isPrevYear)
                {
                    page = doc.Pages.Add();
                    page.Section.PageSettings.SetMargins(0f);
                    // As in Print1096Async, a false result skips saving and viewing without any
                    // message.
                    if (Generate1096(page, -15, -17, formType, null) == false)
                    {
                        return;
                    } 
                    
                }
                else
                {
                    page = doc.Pages.Add();
                    page.Section.PageSettings.SetMargins(0f);
                    if (Generate1096(page, 0f, 0f, formType) == false)
                    {
                        return;
                    }
                }
                
                // The saved file keeps its random name in the temp path and is not deleted
                // afterward by this method.
                doc.Save(tempPdfFile);
                doc.Close();
                StartCogPdfViewer viewer = new StartCogPdfViewer(tempPdfFile, null, "1096Overlay.pdf");
                viewer.DisplayPdf();
            });
        }
        catch (Exception ex)
        {
            // Errors from the background lambda, including failures to save or open the viewer,
            // are reported here.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue printing the 1096 overlay.");
            WpfMessageBox.Show(WpfWindow, "There was an issue printing the 1096 overlay.",
                "Unable to print 1096 Overlay", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy(true);
        }
    }
}
