/*
 * Runs four commands of the 1099 view model: two print commands, a recalculation that rebuilds the
 * Irs1099 rows from the selected vendors, and a save that builds one PDF per vendor and sends it
 * to the document window over IPC. Each command first reloads the shared _1099Entries table with a
 * SQL query limited to SelectedYear and the chosen form type, so later lookups in that table only
 * see rows for that year and form type. Every command shows a busy indicator, hides it again in a
 * finally block, and reports any exception by logging it and showing an error box. The
 * recalculation saves all of its deletes and inserts with one UpdateAsync call per form type. The
 * save writes temporary files and deletes them in its finally block.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using WahooORM;
using DocRefType = Galteza.Data.Enums.DocumentRefTypes;

namespace WelraBex.Modules.Payables;

public partial class Form1099ViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Reloads the 1099 rows for the year and form type, then runs Print1099WithForms on a
    /// thread-pool thread so the window stays responsive while it works.
    /// </summary>
    [RelayCommand]
    private async Task Print1099Async(string formType)
    {
        try
        {
            this.ShowBusy($"Generating 1099 Forms to Print");
            // formType must be an Irs1099Type member name or a numeric string, because Enum.Parse
            // with no ignore-case argument is case-sensitive. Any other value throws here, before
            // any query runs, and the user sees the error box.
            var formTypeInt = (int)Enum.Parse(typeof(Irs1099Type), formType);
            var sqlRead = $"SELECT * FROM {nameof(Irs1099)} WHERE Year = {SelectedYear} AND FormType = {formTypeInt}";
            await _1099Entries.PrepareWahooQueryAndReadResults(sqlRead);
            
            // The await on the table read finishes on the calling context first. Only the print
            // routine itself is moved off that thread.
            await Task.Run(() => Print1099WithForms(formType));
        }
        catch (Exception ex)
        {
            // The busy overlay is dropped before the error box is shown so the dialog is not
            // hidden behind it. The finally block repeats the call, which covers the success path.
            this.HideBusy(true);
            _logger?.LogError(ex, "There was an issue printing 1099 forms.");
            WpfMessageBox.Show(this.WpfWindow, "There was an issue printing 1099 forms.", "Unable to Print 1099s", MessageBoxButton.OK, MessageBoxImage.Error, exception:ex);
        }
        finally
        {
            this.HideBusy(true);
        }
    }
    /// <summary>
    /// Follows the same steps as Print1099Async. The only difference is that the loaded rows go to
    /// Print1099Overlay instead.
    /// </summary>
    [RelayCommand]
    private async Task Print1099OverlayAsync(string formType)
    {
        try
        {
            this.ShowBusy($"Generating 1099 Forms to Print");
            var formTypeInt = (int)Enum.Parse(typeof(Irs1099Type), formType);
            var sqlRead = $"SELECT * FROM {nameof(Irs1099)} WHERE Year = {SelectedYear} AND FormType = {formTypeInt}";
            await _1099Entries.PrepareWahooQueryAndReadResults(sqlRead);
            
            await Task.Run(() => Print1099Overlay(formType));
        }
        catch (Exception ex)
        {
            this.HideBusy(true);
            _logger?.LogError(ex, "There was an issue printing 1099 overlay.");
            WpfMessageBox.Show(this.WpfWindow, "There was an issue printing 1099 overlay.", "Unable to Print 1099 Overlay", MessageBoxButton.OK, MessageBoxImage.Error, exception:ex);
        }
        finally
        {
            this.HideBusy(true);
        }
    }
    /// <summary>
    /// For each selected vendor of the given form type, this removes any existing row for that
    /// vendor and year and builds a new one from the organization settings and the vendor's data
    /// and year total. All changes for the form type are saved together by one UpdateAsync after
    /// the loop. If the user cancels the overwrite warning, the method returns before UpdateAsync,
    /// so this call persists none of the changes made so far.
    /// </summary>
    [RelayCommand]
    private async Task Recalculate1099ForYearAsync(string formType)
    {
        try
        {
            // The year is checked before the busy indicator is shown. A missing year therefore
            // only shows this box, and no query is run.
            if (SelectedYear == null)
            {
                WpfMessageBox.Show(this.WpfWindow, "No year selected.", "No Year Selected", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }
            this.ShowBusy($"Recalculating 1099 {formType} entries");
            var formTypeInt = (int)Enum.Parse(typeof(Irs1099Type), formType);
            var sqlRead = $"SELECT * FROM {nameof(Irs1099)} WHERE Year = {SelectedYear} AND FormType = {formTypeInt}";
            await _1099Entries.PrepareWahooQueryAndReadResults(sqlRead);
            
            // Form types other than Misc and Nec, and an empty vendor selection, both skip every
            // change. They still reach the success message below.
            switch (formTypeInt)
            {
                case (int)Irs1099Type.Misc:
                    if (SelectedMiscVendors != null && SelectedMiscVendors.Count > 0)
                    {
                        bool firstTime = true;
                        foreach (VendorWithTotal vendor in SelectedMiscVendors)
                        {
                            // The table was loaded with the same year and form type, so this
                            // lookup in effect matches on VendFileId alone. FirstOrDefault picks
                            // one row, so if a vendor has duplicate rows, only the first is
                            // deleted.
                            var exist1099 = _1099Entries.Rows.FirstOrDefault(rw =>
                                ((rw.FormType == formTypeInt)
                                 && (rw.Year == SelectedYear)
                                 && (rw.VendFileId == vendor.VendFileId)));
                            if (exist1099 != null)
                            {
                                // firstTime stays true until a user-modified row is found, so the
                                // warning appears at most once per run. Example: for vendors A
                                // (not modified), B (modified) and C (modified), the prompt
                                // appears at B and not again at C.
                                if (firstTime && exist1099.UserModified)
                                {
                                    // The busy overlay is hidden so the warning can be answered,
                                    // and shown again only after the user chooses OK.
                                    this.HideBusy(false);
                                    if (WpfMessageBox.Show(this.WpfWindow,
                                            $"There are existing 1099 {formType} user entered values in {SelectedYear} that will be overwritten by this utility.",
                                            $"1099 {formType} Entries will be overwritten", MessageBoxButton.OKCancel,
                                            MessageBoxImage.Warning, MessageBoxResult.OK) != MessageBoxResult.OK)
                                        return;
                                    firstTime = false;
                                    this.ShowBusy($"Recalculating 1099 {formType} entries");
                                }
                                // The row is deleted and a new one is built instead of editing the
                                // old one. This resets every field, including UserModified,
                                // Corrected and Void.
                                _1099Entries.DeleteRow(exist1099);
                            }
                            var newEntry = _1099Entries.NewRow(true);
                            newEntry.UserModified = false;
                            newEntry.FormType = formTypeInt;
                            newEntry.Corrected = false;
                            newEntry.Void = false;
                            newEntry.VendFileId = vendor.VendFileId;
                            // SelectedYear was checked for null above, so the current-year
                            // fallback is never used on this path.
                            newEntry.Year = SelectedYear ?? DateTime.Now.Year;
                            // Payer fields come from the organization settings, with null turned
                            // into an empty string. The suite number is the one payer field left
                            // nullable.
                            newEntry.PayerName = AppSettings.OrgLegalName ?? string.Empty;
                            newEntry.PayerStreetAddr = AppSettings.OrgAddressLine1 ?? string.Empty;
                            newEntry.PayerSuiteNo = AppSettings.OrgAddressLine2;
                            newEntry.PayerCity = AppSettings.OrgCity ?? string.Empty;
                            newEntry.PayerState = AppSettings.OrgState ?? string.Empty;
                            newEntry.PayerCountry = AppSettings.OrgCountry ?? string.Empty;
                            newEntry.PayerZip = AppSettings.OrgZip ?? string.Empty;
                            newEntry.PayerPhone = AppSettings.OrgMainPhone ?? string.Empty;
                            // The vendor's 1099 name is used when it is non-empty; otherwise the
                            // plain vendor name is used, or an empty string if that is null.
                            newEntry.RecipientName = !string.IsNullOrEmpty(vendor.Vnd1099Name)
                                ? vendor.Vnd1099Name
                                : (vendor.VndName ?? string.Empty);
                            // The separate 1099 address is used only when the flag is set and
                            // true; a null or false flag uses the main vendor address. In both
                            // branches the recipient country is copied from the payer country, not
                            // taken from the vendor.
                            if (vendor.UseVnd1099AddrFlag != null && vendor.UseVnd1099AddrFlag.Value)
                            {
                                newEntry.RecipientStreetAddr =vendor.Vnd1099Addr1 ?? string.Empty;
                                newEntry.RecipientAptNo = vendor.Vnd1099Addr2;
                                newEntry.RecipientCity = vendor.Vnd1099City ?? string.Empty;
                                newEntry.RecipientState = vendor.Vnd1099State ?? string.Empty;
                                newEntry.RecipientCountry = newEntry.PayerCountry;
                                newEntry.RecipientZip = vendor.Vnd1099Zip ?? string.Empty;
                            }
                            else
                            {
                                newEntry.RecipientStreetAddr = vendor.VndAddr1 ?? string.Empty;
                                newEntry.RecipientAptNo = vendor.VndAddr2;
                                newEntry.RecipientCity = vendor.VndCity ?? string.Empty;
                                newEntry.RecipientState = vendor.VndState ?? string.Empty;
                                newEntry.RecipientCountry = newEntry.PayerCountry;
                                newEntry.RecipientZip = vendor.VndZip ?? string.Empty;
                            }
                            newEntry.PayerTIN = AppSettings.OrgEmployerIdNumber.ToEin() ?? string.Empty;
                            // The federal ID is parsed as an int and then formatted with the
                            // vendor's mask, so it must hold only digits once FixSsn has been
                            // applied. An empty value leaves the TIN empty; a non-numeric value throws, and the
                            // whole recalculation lands in the catch block with nothing saved.
                            newEntry.RecipientTIN = string.IsNullOrEmpty(vendor.VndFederalIDNbr.FixSsn()) ? string.Empty : string.Format($"{{0:{vendor.TaxTypeFormatMask}}}", int.Parse(vendor.VndFederalIDNbr.FixSsn()));
                            // The vendor's box number decides which single amount field gets the
                            // year total. Boxes with no case here, such as 7, 13 and 14, leave
                            // every amount empty. FedIncomeTax is not nullable, so a null total is
                            // stored as 0 there.
                            switch (vendor.Vnd1099BoxNbr)
                            {
                                case 1:
                                    newEntry.Rents = vendor.YearTotal;
                                    break;
                                case 2:
                                    newEntry.Royalties = vendor.YearTotal;
                                    break;
                                case 3:
                                    newEntry.OtherIncome = vendor.YearTotal;
                                    break;
                                case 4:
                                    newEntry.FedIncomeTax = vendor.YearTotal ?? 0.0M;
                                    break;
                                case 5:
                                    newEntry.FishingBoatProceeds = vendor.YearTotal;
                                    break;
                                case 6:
                                    newEntry.MedicalAndHealthCarePayments = vendor.YearTotal;
                                    break;
                                case 8:
                                    newEntry.PaymentsInLieu = vendor.YearTotal;
                                    break;
                                case 9:
                                    newEntry.CropInsurance = vendor.YearTotal;
                                    break;
                                case 10:
                                    newEntry.AttorneyPayments = vendor.YearTotal;
                                    break;
                                case 11:
                                    newEntry.FishResale = vendor.YearTotal;
                                    break;
                                case 12:
                                    newEntry.Section409Deferrals = vendor.YearTotal;
                                    break;
                                case 15:
                                    newEntry.DeferredComp = vendor.YearTotal;
                                    break;
                            }
                        }                       
                        // This runs once after the loop, so every delete and insert for the
                        // selection is saved in one call.
                        await _1099Entries.UpdateAsync();
                    }
                    break;
                // Builds rows the same way as the Misc branch; only the box-to-field mapping below
                // is different.
                case (int)Irs1099Type.Nec:
                    if (SelectedNecVendors != null && SelectedNecVendors.Count > 0)
                    {
                        bool firstTime = true;
                        foreach (VendorWithTotal vendor in SelectedNecVendors)
                        {
                            var exist1099 = _1099Entries.Rows.FirstOrDefault(rw =>
                                ((rw.FormType == formTypeInt)
                                 && (rw.Year == SelectedYear)
                                 && (rw.VendFileId == vendor.VendFileId)));
                            if (exist1099 != null)
                            {
                                if (firstTime && exist1099.UserModified)
                                {
                                    this.HideBusy(false);
                                    if (WpfMessageBox.Show(this.WpfWindow,
                                            $"There are existing 1099 {formType} user entered values in {SelectedYear} that will be overwritten by this utility.",
                                            $"1099 {formType} Entries will be overwritten", MessageBoxButton.OKCancel,
                                            MessageBoxImage.Warning, MessageBoxResult.OK) != MessageBoxResult.OK)
                                        return;
                                    firstTime = false;
                                    this.ShowBusy($"Recalculating 1099 {formType} entries");
                                }
                                _1099Entries.DeleteRow(exist1099);
                            }
                            var newEntry = _1099Entries.NewRow(true);
                            newEntry.UserModified = false;
                            newEntry.FormType = formTypeInt;
                            newEntry.Corrected = false;
                            newEntry.Void = false;
                            newEntry.VendFileId = vendor.VendFileId;
                            newEntry.Year = SelectedYear ?? DateTime.Now.Year;
                            newEntry.PayerName = AppSettings.OrgLegalName ?? string.Empty;
                            newEntry.PayerStreetAddr = AppSettings.OrgAddressLine1 ?? string.Empty;
                            newEntry.PayerSuiteNo = AppSettings.OrgAddressLine2;
                            newEntry.PayerCity = AppSettings.OrgCity ?? string.Empty;
                            newEntry.PayerState = AppSettings.OrgState ?? string.Empty;
                            newEntry.PayerCountry = AppSettings.OrgCountry ?? string.Empty;
                            newEntry.PayerZip = AppSettings.OrgZip ?? string.Empty;
                            newEntry.PayerPhone = AppSettings.OrgMainPhone ?? string.Empty;
                            newEntry.RecipientName = !string.IsNullOrEmpty(vendor.Vnd1099Name)
                                ? vendor.Vnd1099Name
                                : (vendor.VndName ?? string.Empty);
                            if (vendor.UseVnd1099AddrFlag.HasValue && vendor.UseVnd1099AddrFlag.Value)
                            {
                                newEntry.RecipientStreetAddr = vendor.Vnd1099Addr1 ?? string.Empty;
                                newEntry.RecipientAptNo = vendor.Vnd1099Addr2;
                                newEntry.RecipientCity = vendor.Vnd1099City ?? string.Empty;
                                newEntry.RecipientState = vendor.Vnd1099State ?? string.Empty;
                                newEntry.RecipientCountry = newEntry.PayerCountry;
                                newEntry.RecipientZip = vendor.Vnd1099Zip ?? string.Empty;
                            }
                            else
                            {
                                newEntry.RecipientStreetAddr = vendor.VndAddr1 ?? string.Empty;
                                newEntry.RecipientAptNo = vendor.VndAddr2;
                                newEntry.RecipientCity = vendor.VndCity ?? string.Empty;
                                newEntry.RecipientState = vendor.VndState ?? string.Empty;
                                newEntry.RecipientCountry = newEntry.PayerCountry;
                                newEntry.RecipientZip = vendor.VndZip ?? string.Empty;
                            }
                            newEntry.PayerTIN = AppSettings.OrgEmployerIdNumber.ToEin() ?? string.Empty;
                            newEntry.RecipientTIN = string.IsNullOrEmpty(vendor.VndFederalIDNbr.FixSsn()) ? string.Empty : string.Format($"{{0:{vendor.TaxTypeFormatMask}}}", int.Parse(vendor.VndFederalIDNbr.FixSsn()));
                            // For NEC, box 2 stores a flag rather than an amount: it is true when
                            // the total is 5000 or more. Example: 5000.00 gives true, 4999.99
                            // gives false, and a null total also gives false. Any box without a
                            // case, including 1 or an unset box, puts the total into
                            // NonEmployeeComp.
                            switch (vendor.Vnd1099BoxNbr)
                            {
                                case 2:
                                    newEntry.DirectSalesOverLimit = vendor.YearTotal >= 5000.0M;
                                    break;  
                                case 3:
                                    newEntry.ExcessGoldenParachutePayments = vendor.YearTotal;
                                    break;
                                case 4:
                                    newEntry.FedIncomeTax = vendor.YearTotal ?? 0.0M;
                                    break;
                                default:
                                    newEntry.NonEmployeeComp = vendor.YearTotal;
                                    break;
                            }
                        }                       
                        await _1099Entries.UpdateAsync();
                    }
                    break;
            }
            // The success box is shown even when no vendors were selected. LoadVendorsAsync then
            // refreshes the vendor lists so the new totals and rows are visible.
            this.HideBusy(false);
            WpfMessageBox.Show(this.WpfWindow, $"1099 {formType} entries successfully created for {SelectedYear}.", $"1099 {formType} Entries Created", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
            await LoadVendorsAsync();
        }
        catch (Exception ex)
        {
            this.HideBusy(true);
            _logger?.LogError(ex, "There was an issue recalculating 1099 entries.");
            WpfMessageBox.Show(this.WpfWindow, "There was an issue recalculating 1099 entries.", "Unable to Recalculate 1099s", MessageBoxButton.OK, MessageBoxImage.Error, exception:ex);
        }
        finally
        {
            this.HideBusy(true);
        }
    }
    /// <summary>
    /// Builds one PDF per selected vendor from the form template for the year, saves it to the temp
    /// folder, and asks the document window to add it under Payables. Before adding, it deletes any
    /// earlier document for the same vendor, form type and year.
    /// </summary>
    [RelayCommand]
    private async Task Save1099SToDocumentManagement(string formType)
    {
        // The list is declared outside the try block so the finally block can delete every file
        // written, even after an error or an early return.
        var tempFilesToCleanup = new List<string>();
        try
        {
            if (SelectedYear == null)
            {
                WpfMessageBox.Show(this.WpfWindow, "No year selected.", "No Year Selected", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            this.ShowBusy($"Saving 1099s to Document Management");
            var formTypeInt = (int)Enum.Parse(typeof(Irs1099Type), formType);
            var sqlRead1099 = $"SELECT * FROM {nameof(Irs1099)} WHERE Year = {SelectedYear} AND FormType = {formTypeInt}";
            await _1099Entries.PrepareWahooQueryAndReadResults(sqlRead1099);

            // This table holds the existing Payables links dated at year end. The vendor loop
            // searches it to find an earlier upload that should be replaced.
            var docLinksTable = new WahooTable<DocumentLinks>();
            WahooTableConfiguration(docLinksTable);

            // December 31 of the selected year is used as the effective date of every filed 1099.
            // For example, 2024 gives 2024-12-31. The query formats it as invariant
            // year-month-day.
            var lastDay = new DateTime(SelectedYear ?? DateTime.Now.Year, 12, 31);
            await docLinksTable.PrepareWahooQueryAndReadResults(
                $"SELECT * FROM {nameof(DocumentLinks)} " +
                $"WHERE CategoryId={(int)DocumentCategoryIds.Payables} AND EffDate='{lastDay.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'");

            string filePath;
            IEnumerable selectedVendors;
            // The upper-cased type drives both the template choice and the file names. For
            // example, Nec becomes NEC in the output file name.
            var upperFormType = formType.ToUpper();
            switch (upperFormType)
            {
                case "MISC":
                    if (SelectedMiscVendors == null || SelectedMiscVendors.Count == 0)
                    {
                        this.HideBusy(false);
                        WpfMessageBox.Show(WpfWindow, "No MISC vendors selected to save to Document Management.",
                            "No MISC Vendors Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    selectedVendors = SelectedMiscVendors;
                    // The template is looked up by form type and year. A missing file falls back
                    // to another file only for 2022; every other year must have its own file.
                    filePath = Path.Combine(GaltezaLocalFilePaths.FormsPath, $"IRS 1099 Misc {SelectedYear}.pdf");
                    if (!File.Exists(filePath) && SelectedYear == 2022) // Hard-coding this for now as the 2023 form is the same as 2022
                        filePath = Path.Combine(GaltezaLocalFilePaths.FormsPath, $"IRS 1099 Misc 2023.pdf");
                    break;
                case "NEC":
                    if (SelectedNecVendors == null || SelectedNecVendors.Count == 0)
                    {
                        this.HideBusy(false);
                        WpfMessageBox.Show(WpfWindow, "No NEC vendors selected to save to Document Management.",
                            "No NEC Vendors Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    selectedVendors = SelectedNecVendors;
                    filePath = Path.Combine(GaltezaLocalFilePaths.FormsPath, $"IRS 1099 Nec {SelectedYear}.pdf");
                    if (!File.Exists(filePath) && SelectedYear == 2022) // Hard-coding this for now as the 2023 form is the same as 2022
                        filePath = Path.Combine(GaltezaLocalFilePaths.FormsPath, $"IRS 1099 Nec 2023.pdf");
                    break;
                // A form type other than MISC or NEC returns without any message. The finally
                // block still hides the busy indicator.
                default:
                    return;
            }

            
            using (var docTemplate = new PdfLoadedDocument(filePath, true) )
            {
                // Templates for years before 2024 must have six pages, and from 2024 on they must
                // have four. For example, a 2023 template with four pages stops the save with the
                // error box below.
                var pagesPerVendor = SelectedYear < 2024 ? 6 : 4;
                if (docTemplate.Pages.Count != pagesPerVendor)
                {
                    this.HideBusy(false);
                    WpfMessageBox.Show(WpfWindow, "Internal 1099 Form missing or not correct format.",
                        "Missing 1099 Form", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                
                
                foreach (VendorWithTotal vendor in selectedVendors)
                {
                    using var doc = new PdfDocument();
                    doc.PageSettings.Margins.All = 0.0f;
                    doc.PageSettings.Size = PdfPageSize.Letter;
                    for (int i = 0; i < docTemplate.Pages.Count; i++)
                    {
                        bool ignorePage;
                        // Pages 0, 2, 4 and 5 are skipped, so with either page count only template
                        // pages 1 and 3 are copied. Each vendor's PDF therefore has exactly two
                        // pages.
                        switch (i)
                        {
                            case 0:
                            case 2:
                            case 4:
                            case 5:
                                ignorePage = true;
                                break;
                            default:
                                ignorePage = false;
                                break;
                        }

                        if (!ignorePage)
                        {
                            // The imported page is filled in only if it is a PdfPage. Any other
                            // result is skipped and no data is drawn on it.
                            if (doc.ImportPage(docTemplate, i) is PdfPage pdfPage)
                            {
                                pdfPage.Section.PageSettings.Size = PdfPageSize.Letter;

                                // A false result from the generator ends the whole save with no
                                // success message. Files already sent for earlier vendors stay in
                                // document management, and every temp file written so far is
                                // deleted in the finally block.
                                if (upperFormType == "MISC" &&
                                    !Generate1099Misc(pdfPage, vendor, 0f, 0f))
                                    return;
                                
                                if (upperFormType == "NEC" &&
                                    !Generate1099Nec(pdfPage, vendor, 0f, 0f))
                                    return;
                            }

                        }
                    }

                    // Example: vendor code ACME, form NEC and year 2024 give
                    // ACME_1099_NEC_2024.PDF in the local temp folder. A second run for the same
                    // vendor overwrites that file.
                    var strOutputFile = $"{vendor.VndCode}_1099_{upperFormType}_{SelectedYear}.PDF";
                    strOutputFile = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, strOutputFile);
                    doc.Save(strOutputFile);
                    doc.Close(true);

                    // If saving produced no file, this vendor is skipped and no IPC calls are made
                    // for it.
                    if (!File.Exists(strOutputFile))
                        continue;
                    
                    tempFilesToCleanup.Add(strOutputFile);

                    // An earlier upload is recognized by source AP, a vendor reference type, the
                    // vendor id in RefInt1, the form type in RefInt2, the Payables category and an
                    // effective date in the same year.
                    var existingDoc = docLinksTable.Rows.FirstOrDefault(rw =>
                        (rw.Soe.Equals("AP")
                         && (rw.RefType1 == (byte?)DocRefType.Vendor)
                         && (rw.RefInt1 == vendor.VendFileId)
                         && (rw.RefInt2 == formTypeInt)
                         && (rw.CategoryId == (int?)DocumentCategoryIds.Payables)
                         && (rw.EffDate?.Year == lastDay.Year)));

                    if (existingDoc != null)
                    {
                        // The delete is sent and followed by a fixed two-second wait before the
                        // add. With the wait after every add, a vendor that already has a document
                        // costs at least four seconds; for example, five such vendors take at
                        // least twenty seconds.
                        await SendCallIpcToDocumentWindow(new DocumentDataForIpc
                        {
                            Command = DocumentCommands.Delete,
                            RefInt1 = existingDoc.DocumentFileId
                        });
                        await Task.Delay(2000);
                    }

                    // The description joins the vendor code and the temp file path with a comma.
                    // UserCanDelete is true only when this add replaces an earlier document.
                    var docData = new DocumentDataForIpc
                    {
                        Command = DocumentCommands.Add,
                        LinkDescription = $"{vendor.VndCode},{strOutputFile}",
                        Soe = "AP",
                        RefType1 = (byte)DocRefType.Vendor,
                        RefInt1 = vendor.VendFileId,
                        RefInt2 = formTypeInt,
                        CategoryId = (int)DocumentCategoryIds.Payables,
                        EffDate = lastDay,
                        UserCanDelete = existingDoc != null
                    };

                    await SendCallIpcToDocumentWindow(docData);
                    await Task.Delay(2000);
                }

                // The success box is shown only after every selected vendor has been processed
                // without an early return.
                this.HideBusy(false);
                WpfMessageBox.Show(WpfWindow, "Selected 1099s saved to Document Management.", "Success",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        catch (Exception ex)
        {
            this.HideBusy(true);
            _logger?.LogError(ex, "An error occurred while saving 1099s to document management.");
            WpfMessageBox.Show(WpfWindow, "An error occurred while saving 1099s to Document Management.", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            // Each temp file is deleted separately. A failed delete is logged as a warning and
            // does not stop the remaining files from being removed.
            foreach (var tempFile in tempFilesToCleanup)
            {
                try
                {
                    if (File.Exists(tempFile))
                        File.Delete(tempFile);
                }
                catch (Exception ex)
                {
                    _logger?.LogWarning(ex, "Unable to delete temporary 1099 file: {FilePath}", tempFile);
                }
            }

            this.HideBusy(true);
        }
    }
}
