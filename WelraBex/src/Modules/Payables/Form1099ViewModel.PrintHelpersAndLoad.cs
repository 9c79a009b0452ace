/*
 * Builds printable 1099 PDFs for the selected NEC or MISC vendors, and loads and checks the data
 * this screen needs. The overlay method draws vendor data at fixed offsets onto blank letter
 * pages, three NEC or two MISC per page; the other method copies every page of a per-year IRS
 * template for each vendor not flagged for email. Both methods save to a random temp file, open it
 * in the PDF viewer, and then await _1099Entries.UpdateAsync. Both read the shared
 * SelectedNecVendors and SelectedMiscVendors collections, report problems through message boxes on
 * WpfWindow, and call HideBusy on failure. OnLoadedAsync requires every payer setting before it
 * fills YearList, and closes the window if one is missing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Parsing;
using TaxIdType = Galteza.Data.Enums.TaxIdTypes;

namespace WelraBex.Modules.Payables
{
    public partial class Form1099ViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Only "NEC" and "MISC" draw anything; any other formType still saves and shows a single
        /// blank page titled "1099Overlay.pdf". If a Generate1099 call returns false, the method
        /// returns inside the using block, so the document is disposed without being saved or
        /// shown.
        /// </summary>
        private async Task Print1099Overlay(string formType)
        {
            try
            {
                // Margins are set to zero on the document and again on each section, so the
                // offsets passed to Generate1099Nec and Generate1099Misc are not shifted by a page
                // margin.
                using (PdfDocument doc = new PdfDocument())
                {
                    //Create margin of 0 for the PDFs when created
                    doc.PageSettings.Margins.All = 0;
                    //Create the default paper size for a 1099
                    doc.PageSettings.Size = PdfPageSize.Letter;
                    //add a page to the PDF document
                    PdfPage page1 = doc.Pages.Add();
                    //Create a new template with the desired page size imported into the PDF template document
                    page1.Section.PageSettings.Size = PdfPageSize.Letter;
                    page1.Section.PageSettings.SetMargins(0);

                    string reportTitle = "1099Overlay.pdf";
                    // reportTitle keeps its "1099Overlay.pdf" default only when formType matches
                    // neither case.
                    switch (formType)
                    {
                        case "NEC":
                            if (SelectedNecVendors == null || SelectedNecVendors.Count == 0)
                            {
                                WpfMessageBox.Show(WpfWindow, " No NEC vendors selected.", "No NEC Vendors Selected",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                                return;
                            }

                            // i % 3 picks the slot on the current page: the first offset is always
                            // -17, and the second is 0, 264 or 527. For example, 7 vendors fill
                            // pages one and two with three each, and vendor 6 goes in the top slot
                            // of page three.
                            for (int i = 0; i < SelectedNecVendors.Count; i++)
                            {
                                switch (i % 3)
                                {
                                    case 0:
                                        // The "as" cast yields null for an item that is not a
                                        // VendorWithTotal, and that null is passed on to
                                        // Generate1099Nec unchanged.
                                        if (!Generate1099Nec(page1, SelectedNecVendors[i] as VendorWithTotal, -17, 0))
                                        {
                                            return;
                                        }

                                        break;
                                    case 1:
                                        if (!Generate1099Nec(page1, SelectedNecVendors[i] as VendorWithTotal, -17,
                                                264))
                                        {
                                            return;
                                        }

                                        break;
                                    case 2:
                                        if (!Generate1099Nec(page1, SelectedNecVendors[i] as VendorWithTotal, -17,
                                                527))
                                        {
                                            return;
                                        }

                                        // A new page is added only after the third slot is filled
                                        // and only if another vendor remains, so 6 vendors give
                                        // exactly 2 pages with no blank page at the end.
                                        if (i + 1 < SelectedNecVendors.Count)
                                        {
                                            page1 = doc.Pages.Add();
                                            //Create a new template with the desired page size imported into the PDF template document
                                            page1.Section.PageSettings.Size = PdfPageSize.Letter;
                                            page1.Section.PageSettings.SetMargins(0);
                                        }

                                        break;
                                }
                            }

                            reportTitle = "1099NEC.pdf";

                            break;
                        case "MISC":
                            if (SelectedMiscVendors == null || SelectedMiscVendors.Count == 0)
                            {
                                WpfMessageBox.Show(WpfWindow, " No MISC vendors selected.", "No MISC Vendors Selected",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                                return;
                            }

                            // MISC fits two per page, with a first offset of -17 and a second
                            // offset of -2 for the top slot or 393 for the bottom slot. For
                            // example, 5 vendors give 3 pages, and the last page has only its top
                            // slot filled.
                            for (int i = 0; i < SelectedMiscVendors.Count; i++)
                            {
                                switch (i % 2)
                                {
                                    case 0:
                                        if (!Generate1099Misc(page1, SelectedMiscVendors[i] as VendorWithTotal, -17,
                                                -2))
                                        {
                                            return;
                                        }

                                        break;
                                    case 1:
                                        if (!Generate1099Misc(page1, SelectedMiscVendors[i] as VendorWithTotal, -17,
                                                393))
                                        {
                                            return;
                                        }

                                        // As with NEC, a page is added only when a vendor is still
                                        // waiting for a slot, so no trailing empty page is
                                        // created.
                                        if (i + 1 < SelectedMiscVendors.Count)
                                        {
                                            page1 = doc.Pages.Add();
                                            //Create a new template with the desired page size imported into the PDF template document
                                            page1.Section.PageSettings.Size = PdfPageSize.Letter;
                                            page1.Section.PageSettings.SetMargins(0);
                                        }

                                        break;
                                }
                            }

                            reportTitle = "1099MISC.pdf";
                            break;
                    }

                    // GetRandomFileName returns a name with a random extension, so the extension
                    // is stripped and ".pdf" is appended. This gives each print its own file in
                    // the local temp folder.
                    string fileName = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath,
                        Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".pdf");

                    // The file is saved to disk before the viewer is created, because the viewer
                    // is given only the file path.
                    doc.Save(fileName);
                    doc.Close();

                    var viewer = new StartCogPdfViewer(fileName, reportName: reportTitle);
                    viewer.DisplayPdf();

                    // This runs only when drawing, saving and displaying all succeeded, since
                    // every early return and any exception skips it.
                    await _1099Entries.UpdateAsync();
                }
            }
            catch (Exception ex)
            {
                // This method never calls ShowBusy itself, so hiding the busy indicator here
                // covers a caller that showed it. The exception is logged and also passed to the
                // message box.
                HideBusy();

                _logger?.LogError(ex, "There was an issue printing 1099s.");

                WpfMessageBox.Show(WpfWindow, "There was an issue printing 1099s.", "Unable to Print 1099s",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            }
        }

        /// <summary>
        /// Unlike the overlay, this fills the real IRS form pages. A vendor whose
        /// Vnd1099PrintEmailFlag equals EmailType.Email is left out of the printed file.
        /// </summary>
        private async Task Print1099WithForms(string formType)
        {
            try
            {
                // For an unknown formType this stays empty, so the File.Exists check further down
                // fails and shows the missing-template message.
                string task1096TemplateFile = string.Empty;
                string reportTitle = "1099";
                switch (formType)
                {
                    case "NEC":
                        if (SelectedNecVendors == null || SelectedNecVendors.Count == 0)
                        {
                            WpfMessageBox.Show(WpfWindow, "No NEC vendors selected.", "No NEC Vendors Selected",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            return;
                        }

                        // The template is looked up by form type and SelectedYear, for example
                        // "IRS 1099 Nec " followed by the year, in the forms folder.
                        task1096TemplateFile = Path.Combine(GaltezaLocalFilePaths.FormsPath,
                            $"IRS 1099 Nec {SelectedYear}.pdf");
                        reportTitle = "1099 NEC";

                        // The fallback applies to 2022 only. For any other year with no file, the
                        // missing path is kept and rejected at the shared check below.
                        if (!File.Exists(task1096TemplateFile))
                        {
                            if (SelectedYear == 2022)
                            {
                                //We are using the 2023 model if we do not have a 2022 template
                                task1096TemplateFile = Path.Combine(GaltezaLocalFilePaths.FormsPath,
                                    $"IRS 1099 Nec 2023.pdf");
                            }
                        }

                        break;
                    case "MISC":
                        if (SelectedMiscVendors == null || SelectedMiscVendors.Count == 0)
                        {
                            WpfMessageBox.Show(WpfWindow, "No MISC vendors selected.", "No MISC Vendors Selected",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            return;
                        }

                        task1096TemplateFile = Path.Combine(GaltezaLocalFilePaths.FormsPath,
                            $"IRS 1099 Misc {SelectedYear}.pdf");
                        reportTitle = "1099 MISC";

                        // This is the same 2022-only fallback as NEC, here for the MISC template
                        // name.
                        if (!File.Exists(task1096TemplateFile))
                        {
                            {
                                if (SelectedYear == 2022)
                                {
                                    //We are using the 2023 model if we do not have a 2022 template
                                    task1096TemplateFile = Path.Combine(GaltezaLocalFilePaths.FormsPath,
                                        $"IRS 1099 Misc 2023.pdf");
                                }
                            }
                        }

                        break;
                }

                // This single check covers a missing year template, a failed fallback and an
                // unknown formType.
                if (!File.Exists(task1096TemplateFile))
                {
                    WpfMessageBox.Show(WpfWindow, "There is no 1099 template file available for the selected tax year.",
                        "Missing 1099 Template",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                using (PdfLoadedDocument docTemplate = new PdfLoadedDocument(task1096TemplateFile, true))
                {
                    using (PdfDocument doc = new PdfDocument())
                    {
                        //Create margin of 0 for the PDFs when created
                        doc.PageSettings.Margins.All = 0;
                        //Create the default paper size for a 1099
                        doc.PageSettings.Size = PdfPageSize.Letter;

                        switch (formType)
                        {
                            case "NEC":
                                if (SelectedNecVendors != null)
                                {
                                    // Cast throws if any selected item is not a VendorWithTotal,
                                    // and that lands in the catch below. If every vendor is
                                    // flagged for email, no pages are imported at all.
                                    foreach (VendorWithTotal vend in SelectedNecVendors.Cast<VendorWithTotal>()
                                                 .Where(v => v.Vnd1099PrintEmailFlag != (int)EmailType.Email))
                                    {
                                        // Every template page is imported once per vendor; for
                                        // example, a 6-page template with 3 printable vendors
                                        // yields 18 pages. An imported page that is not a PdfPage
                                        // is still added, but it is neither resized nor drawn on.
                                        for (int i = 0; i < docTemplate.Pages.Count; i++)
                                        {
                                            //Add pages
                                            if (doc.ImportPage(docTemplate, i) is PdfPage p)
                                            {
                                                //Create a new template with the desired page size imported into the PDF template document
                                                p.Section.PageSettings.Size = PdfPageSize.Letter;

                                                // Zero-based pages 2 and 5 of each vendor's copy are
                                                // kept exactly as they are in the template. Every
                                                // other page gets this vendor's data drawn at offset
                                                // 0, 0.
                                                switch (i)
                                                {
                                                    case 2:
                                                        break;
                                                    case 5:
                                                        break;
                                                    default:
                                                        if (!Generate1099Nec(p, vend, 0, 0))
                                                        {
                                                            // A failed draw returns out of both using blocks, so
                                                            // nothing is saved or shown and both documents are
                                                            // disposed.
                                                            return;
                                                        }

                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }

                                break;
                            case "MISC":
                                if (SelectedMiscVendors != null)
                                {
                                    foreach (VendorWithTotal vend in SelectedMiscVendors.Cast<VendorWithTotal>()
                                                 .Where(v => v.Vnd1099PrintEmailFlag != (int)EmailType.Email))
                                    {
                                        // This follows the same per-vendor, per-page copy as NEC,
                                        // drawing with Generate1099Misc instead.
                                        for (int i = 0; i < docTemplate.Pages.Count; i++)
                                        {
                                            //Add pages
                                            if (doc.ImportPage(docTemplate, i) is PdfPage p)
                                            {
                                                //Create a new template with the desired page size imported into the PDF template document
                                                p.Section.PageSettings.Size = PdfPageSize.Letter;

                                                switch (i)
                                                {
                                                    case 2:
                                                        break;
                                                    case 5:
                                                        break;
                                                    default:
                                                        if (!Generate1099Misc(p, vend, 0, 0))
                                                        {
                                                            return;
                                                        }

                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }

                                break;
                        }


                        // The file gets a random name in the temp folder as in the overlay path.
                        // The output document is saved before either document is closed.
                        string fileName = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath,
                            Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".pdf");

                        doc.Save(fileName);
                        docTemplate.Close();
                        doc.Close();

                        var viewer = new StartCogPdfViewer(fileName, reportName: reportTitle);
                        viewer.DisplayPdf();

                        // This is reached only after the viewer has been started; a failed draw or
                        // an exception skips it.
                        await _1099Entries.UpdateAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                HideBusy();

                _logger?.LogError(ex, "There was an issue printing 1099s.");

                WpfMessageBox.Show(WpfWindow, "There was an issue printing 1099s.", "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            }
        }

        /// <summary>
        /// The null-conditional calls skip any collection that is not set. A failure is only
        /// logged, so the user sees no message.
        /// </summary>
        private void ResetVendorGrid()
        {
            try
            {
                MiscVendorList?.Clear();
                NecVendorList?.Clear();

                SelectedMiscVendors?.Clear();
                SelectedNecVendors?.Clear();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue resetting the vendor grid.");
            }
        }

        /// <summary>
        /// Returns true only when the user confirms a folder. OutputPath changes only in that case,
        /// so a cancel keeps the previous value.
        /// </summary>
        private bool SelectFolder()
        {
            try
            {
                // ClientGuid lets the dialog keep its remembered location separately for this use.
                OpenFolderDialog dlg = new OpenFolderDialog()
                {
                    Title = "Choose the folder that you would like the 1099s to save to.",
                    ClientGuid = FileDialogGuids.Form1099
                };

                if (dlg.ShowDialog() != true)
                {
                    return false;
                }

                OutputPath = dlg.FolderName;
                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue selecting the output folder.");

                WpfMessageBox.Show(WpfWindow, "There was an issue selecting the output folder.",
                    "Folder Selection Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
                return false;
            }
        }

        /// <summary>
        /// Returns true when the vendor fails a check, and false only when every check passes. The
        /// checks run in order and stop at the first failure, so only one error is reported at a
        /// time. An exception also returns true, after its own message.
        /// </summary>
        private bool ValidateVendor(VendorWithTotal vendor)
        {
            try
            {
                string errorText = string.Empty;

                // Each break leaves showError as true, which triggers the message below. Only
                // running past every check reaches the assignment that sets it to false.
                bool showError = true;
                //This is done to give the IF statements a once block scope
                //This is not a loop (e.g. do not add loop controls to statement
                while (showError)
                {
                    //Check if our TIN Type is out of range
                    if (!string.IsNullOrEmpty(vendor.VndFederalIDNbr))
                    {
                        // The tax type is checked only when a federal ID is present. The allowed
                        // range is every integer from the Ein value through the Ssn value
                        // inclusive, so it depends on how that enum is ordered.
                        if (vendor.TaxIdType is < (int)TaxIdType.Ein or > (int)TaxIdType.Ssn)
                        {
                            errorText = " Tax type is invalid. Tax type should be either EIN, SSN, or ITIN.";
                            break;
                        }
                    }

                    //Determine which fields we should check if they are populated
                    if (vendor.UseVnd1099AddrFlag == true)
                    {
                        if (string.IsNullOrEmpty(vendor.Vnd1099Name))
                        {
                            errorText = " missing vendor name.";
                            break;
                        }

                        if (string.IsNullOrEmpty(vendor.Vnd1099Addr1))
                        {
                            errorText = " missing vendor address.";
                            break;
                        }

                        if (string.IsNullOrEmpty(vendor.Vnd1099City))
                        {
                            errorText = " missing vendor city.";
                            break;
                        }

                        if (string.IsNullOrEmpty(vendor.Vnd1099State))
                        {
                            errorText = " missing vendor state.";
                            break;
                        }

                        if (string.IsNullOrEmpty(vendor.Vnd1099Zip))
                        {
                            errorText = " missing vendor zip code.";
                            break;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(vendor.VndName))
                        {
                            errorText = " missing vendor name.";
                            break;
                        }

                        if (string.IsNullOrEmpty(vendor.VndAddr1))
                        {
                            errorText = " missing vendor address.";
                            break;
                        }

                        if (string.IsNullOrEmpty(vendor.VndCity))
                        {
                            errorText = " missing vendor city.";
                            break;
                        }

                        if (string.IsNullOrEmpty(vendor.VndState))
                        {
                            errorText = " missing vendor state.";
                            break;
                        }

                        if (string.IsNullOrEmpty(vendor.VndZip))
                        {
                            errorText = " missing vendor zip code.";
                            break;
                        }
                    }

                    // A box number is required only for vendors that are not marked Use1099Nec.
                    if (vendor.Vnd1099BoxNbr == null && !vendor.Use1099Nec)
                    {
                        errorText = " 1099 box number is not specified.";
                        break;
                    }


                    if (!string.IsNullOrEmpty(vendor.VndFederalIDNbr))
                    {
                        // The ID must be exactly nine characters and every one must satisfy
                        // char.IsNumber. For example, "12-3456789" fails because of the dash,
                        // while "123456789" passes.
                        if (!vendor.VndFederalIDNbr.All(char.IsNumber) || vendor.VndFederalIDNbr.Length != 9)
                        {
                            errorText =
                                " federal tax id is not in the correct format. Make sure the tax id is numbers only and 9 characters.";
                            break;
                        }
                    }

                    showError = false;
                }

                if (showError)
                {
                    HideBusy();

                    // Each errorText starts with a space, so the message reads like "The error is
                    // missing vendor city.".
                    WpfMessageBox.Show(WpfWindow,
                        $"Vendor {vendor.VndCode} has an error in a required field to E-file the 1099s.{Environment.NewLine}The error is{errorText}{Environment.NewLine}Fix this error before generating the 1099s.",
                        "Payer Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }

                return showError;
            }
            catch (Exception ex)
            {
                HideBusy();

                // The null-conditional logs a null code if vendor itself is null; a null vendor
                // throws inside the try and ends up here.
                _logger?.LogError(ex, "There was an issue validating vendor {VendorCode}.", vendor?.VndCode);

                WpfMessageBox.Show(WpfWindow, "There was an issue validating vendor information.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
                return true;
            }
        }
        
        /// <summary>
        /// Shows the busy indicator, runs the base load, configures both tables and refreshes
        /// rights before checking the payer settings. A missing setting or any exception closes the
        /// window; otherwise YearList is filled.
        /// </summary>
        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                ShowBusy("Loading 1099 Vendor Information");
                await base.OnLoadedAsync(passed);

                WahooTableConfiguration(VendTable);
                WahooTableConfiguration(_1099Entries);

                RefreshUserSecurityRights(MenuId.Form1099);

                //Confirm we have everything we need to run the report
                string errorText = string.Empty;
                bool showError = true;
                //This is done to give the IF statements a once block scope
                //This is not a loop (e.g. do not add loop controls to statement
                while (showError)
                {
                    // The payer settings are checked in a fixed order, and only the first missing
                    // one is named in the message.
                    if (string.IsNullOrEmpty(AppSettings.OrgEmployerIdNumber))
                    {
                        showError = true;
                        errorText = "payer EIN";
                        break;
                    }

                    if (string.IsNullOrEmpty(AppSettings.OrgAddressLine1))
                    {
                        showError = true;
                        errorText = "payer address";
                        break;
                    }

                    if (string.IsNullOrEmpty(AppSettings.OrgContactName))
                    {
                        showError = true;
                        errorText = "payer business name";
                        break;
                    }

                    if (string.IsNullOrEmpty(AppSettings.OrgCity))
                    {
                        showError = true;
                        errorText = "payer city";
                        break;
                    }

                    if (string.IsNullOrEmpty(AppSettings.OrgState))
                    {
                        showError = true;
                        errorText = "payer state";
                        break;
                    }

                    if (string.IsNullOrEmpty(AppSettings.OrgZip))
                    {
                        showError = true;
                        errorText = "payer zip";
                        break;
                    }

                    showError = false;
                }

                if (showError)
                {
                    HideBusy(false);

                    WpfMessageBox.Show(WpfWindow,
                        $"Your Organization is missing a required field. The missing field is {errorText}. Make sure all the organization settings are entered correctly.",
                        "Payer Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);

                    // IsLoadedCompleted is set before the window closes, on both this path and the
                    // exception path.
                    IsLoadedCompleted = true;
                    WpfWindow.Close();

                    return;
                }

                // The list runs from 12 years back through next year, 14 entries in all. Each year
                // is inserted at index 0, so the newest comes first: for a current year Y, the
                // list reads Y+1, Y, and so on down to Y-12.
                int thisYear = DateTime.Now.Year - 12;
                while (thisYear <= (DateTime.Now.Year + 1))
                {
                    YearList.Insert(0, thisYear);
                    thisYear++;
                }
            }
            catch (Exception ex)
            {
                HideBusy();

                _logger?.LogError(ex, "Unable to load 1099 Forms.");

                WpfMessageBox.Show(WpfWindow, "Unable to load 1099 Forms.", "Load Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);

                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
            finally
            {
                // This runs on every exit, including the early return and the catch, so HideBusy
                // is also called after those paths have already hidden the busy indicator.
                HideBusy();
            }
        }
    }
}
