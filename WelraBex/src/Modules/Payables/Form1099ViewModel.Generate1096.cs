/*
 * Overlays a 1096 summary onto an existing PDF page, placing each text box at a fixed offset from
 * a base point. It prints the organization's name, address, contact, phone, fax, email and EIN
 * from AppSettings, plus the count of selected vendors for the MISC or NEC type. Amounts come from
 * summing the 1099 entry rows that match each selected vendor, SelectedYear and the form type. It
 * returns true once everything is drawn. It returns false when the needed vendor list is null,
 * when an entry is missing (after a message), or when any exception is caught (after hiding the
 * busy state, logging and showing a message).
 */
using WahooORM;
using Galteza.Data;
using CommunityToolkit.Mvvm.Input;
using WelraBex.Common.Pdf;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Galteza.Data.Extensions;
using WelraBex.Common;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace WelraBex.Modules.Payables;

public partial class Form1099ViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Every box except the one at (5, 5) is positioned relative to baseX and baseY. A non-empty
    /// prevYear replaces the title and date block with a large red year marker.
    /// </summary>
    bool Generate1096(PdfPage page, float baseX, float baseY, string formType, string prevYear = null)
    {
        try
        {
            // && binds tighter than ||, so each form type checks only its own list; any other
            // formType passes this check.
            if (formType == "MISC" && SelectedMiscVendors == null ||
            formType == "NEC" && SelectedNecVendors == null)
                return false;

            CogPdfTextOverlayElement txtOverlay = new()
            {
                Font = new PdfStandardFont(PdfFontFamily.Helvetica, 8, PdfFontStyle.Bold),
            };

            //Filer's name and TIN area
            txtOverlay.PrintText(page, " ", new RectangleF(5, 5, 114, 17), PdfTextAlignment.Center);
            string[] addr = StringExtensions.BuildAddressLines(AppSettings.OrgAddressLine1, AppSettings.OrgAddressLine2, AppSettings.OrgCity, AppSettings.OrgState, AppSettings.OrgZip);
            // Falls back to an empty string when BuildAddressLines returns no lines.
            string add1 = addr.FirstOrDefault(string.Empty);
            string add2;
            // With three or more lines, the first two are joined on the first printed line and the
            // third goes on the second, so lines A, B, C print as "A, B" and "C". With fewer than
            // two lines, addr[1] throws and the catch aborts the form.
            if (addr.Length > 2)
            {
                add1 = $"{add1}, {addr[1]}";
                add2 = addr[2];
            }
            else
                add2 = addr[1];

            txtOverlay.PrintText(page, add1, new RectangleF(baseX + 53, baseY + 142, 310, 25), PdfTextAlignment.Left);
            txtOverlay.PrintText(page, add2, new RectangleF(baseX + 53, baseY + 177, 310, 14), PdfTextAlignment.Left);

            txtOverlay.PrintText(page, AppSettings.OrgLegalName, new RectangleF(baseX + 53, baseY + 110, 310, 14), PdfTextAlignment.Left);
            txtOverlay.PrintText(page, AppSettings.OrgContactName, new RectangleF(baseX + 53, baseY + 202, 195, 14), PdfTextAlignment.Left);
            // Convert.ToInt64 throws on an empty or non-numeric phone or a non-numeric fax, which
            // also aborts the whole form through the catch; an empty fax prints blank.
            txtOverlay.PrintText(page, Convert.ToInt64(AppSettings.OrgMainPhone.FixPhone()).ToString("(000)000-0000"), new RectangleF(baseX + 255, baseY + 202, 145, 14), PdfTextAlignment.Left);
            txtOverlay.PrintText(page, AppSettings.OrgEmail, new RectangleF(baseX + 53, baseY + 225, 195, 14), PdfTextAlignment.Left);
            txtOverlay.PrintText(page, string.IsNullOrWhiteSpace(AppSettings.OrgFax) ? string.Empty : Convert.ToInt64(AppSettings.OrgFax.FixPhone()).ToString("(000)000-0000"), new RectangleF(baseX + 255, baseY + 225, 145, 14), PdfTextAlignment.Left);

            txtOverlay.PrintText(page, AppSettings.OrgEmployerIdNumber.ToEin(), new RectangleF(baseX + 53, baseY + 250, 95, 14), PdfTextAlignment.Center);
            // The null-conditional operator passes null text when the list is null; the guard
            // above prevents that for MISC and NEC.
            txtOverlay.PrintText(page, formType == "MISC" ? SelectedMiscVendors?.Count.ToString() : SelectedNecVendors?.Count.ToString(), new RectangleF(baseX + 255, baseY + 250, 80, 14), PdfTextAlignment.Center);

            decimal _totFedIncomeTax = 0;
            decimal _totAmtRptd = 0;

            switch (formType)
            { 
                case "MISC":
                    if (SelectedMiscVendors != null)
                    {
                        foreach (VendorWithTotal vendor in SelectedMiscVendors)
                        {
                            // Only the first row matching vendor, year and form type is used, so
                            // any later duplicate rows add nothing to the totals.
                            var irs = _1099Entries.Rows.FirstOrDefault(rw => rw.VendFileId == vendor.VendFileId && rw.Year == SelectedYear && rw.FormType == (int)Irs1099Type.Misc);
                            if (irs == null)
                            {
                                // Text drawn above stays on the page even though false is
                                // returned.
                                WpfMessageBox.Show(this.WpfWindow, $"The 1099 MISC entry for Vendor {vendor.VndCode} is missing. " +
                                    $"You must create the 1099 MISC entries for all selected MISC vendors in {SelectedYear}", "No 1099 MISC Entry Found",
                                    icon: System.Windows.MessageBoxImage.Error);
                                return false;
                            }

                            // The MISC reported amount sums eight nullable fields, with null
                            // counting as zero. For example, Rents 1000, Royalties null and
                            // OtherIncome 250 add 1250. FedIncomeTax is added without a null
                            // fallback.
                            _totAmtRptd += irs.Rents ?? 0;
                            _totAmtRptd += irs.Royalties ?? 0;
                            _totAmtRptd += irs.OtherIncome ?? 0;
                            _totAmtRptd += irs.FishingBoatProceeds ?? 0;
                            _totAmtRptd += irs.MedicalAndHealthCarePayments ?? 0;
                            _totAmtRptd += irs.PaymentsInLieu ?? 0;
                            _totAmtRptd += irs.CropInsurance ?? 0;
                            _totAmtRptd += irs.FishResale ?? 0;
                            _totFedIncomeTax += irs.FedIncomeTax;
                        }
                    }
                    break;
                case "NEC":
                    if (SelectedNecVendors != null)
                    {
                        foreach (VendorWithTotal vendor in SelectedNecVendors)
                        {
                            var irs = _1099Entries.Rows.FirstOrDefault(rw => rw.VendFileId == vendor.VendFileId && rw.Year == SelectedYear && rw.FormType == (int)Irs1099Type.Nec);
                            if (irs == null)
                            {
                                WpfMessageBox.Show(this.WpfWindow, $"The 1099 NEC entry for Vendor {vendor.VndCode} is missing. " +
                                    $"You must create the 1099 NEC entries for all selected NEC vendors in {SelectedYear}", "No 1099 NEC Entry Found",
                                    icon: System.Windows.MessageBoxImage.Error);
                                return false;
                            }

                            // For NEC, only NonEmployeeComp counts toward the reported amount.
                            _totAmtRptd += irs.NonEmployeeComp ?? 0;
                            _totFedIncomeTax += irs.FedIncomeTax;
                        }
                    }
                    break;
            }

            // "0.00" adds no thousands separator, so 12345.5 prints as "12345.50".
            txtOverlay.PrintText(page, _totFedIncomeTax.ToString("0.00"), new RectangleF(baseX + 350, baseY + 250, 86, 14), PdfTextAlignment.Right);
            txtOverlay.PrintText(page, _totAmtRptd.ToString("0.00"), new RectangleF(baseX + 450, baseY + 250, 123, 14), PdfTextAlignment.Right);

            // Marks the checkbox for the form type; any other formType leaves both boxes empty.
            switch (formType)
            {
                case "MISC":
                    txtOverlay.PrintText(page, "X", new RectangleF(baseX + 121, baseY + 343, 13, 13), PdfTextAlignment.Center);
                    break;
                case "NEC":
                    txtOverlay.PrintText(page, "X", new RectangleF(baseX + 152, baseY + 343, 13, 13), PdfTextAlignment.Center);
                    break;
            }

            // A null or empty prevYear fills the signer's title and today's date instead of the
            // year marker.
            if(string.IsNullOrEmpty(prevYear))
            {
                txtOverlay.PrintText(page, AppSettings.OrgContactTitle, new RectangleF(baseX + 373, baseY + 461, 99, 13), PdfTextAlignment.Left);
                // The month is unpadded and the day is padded to two digits.
                txtOverlay.PrintText(page, DateTime.Now.ToString("M/dd/yyyy"), new RectangleF(baseX + 497, baseY + 461, 70, 13), PdfTextAlignment.Left);
            }
            else
            {
                // Font and brush are changed only after all other text is printed, so only the
                // marker uses them.
                txtOverlay.Font = new PdfStandardFont(PdfFontFamily.Helvetica, 20, PdfFontStyle.Bold);
                txtOverlay.Brush = new PdfSolidBrush(System.Drawing.Color.Red);
                // Prints the last two characters of prevYear; a one-character value throws and is
                // handled by the catch.
                txtOverlay.PrintText(page, prevYear[^2..], new RectangleF(baseX + 540, baseY + 58, 30, 35), PdfTextAlignment.Left);
            }

            return true;
        }
        catch (Exception ex)
        {
            // Clears the busy indicator before the modal error message is shown.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue generating the 1096 form.");
            WpfMessageBox.Show(this.WpfWindow, $"There was an issue generating the 1096 form.", $"Unable to Generate 1096", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxOptions.None, 0, ex);

            return false;
        }
    }
}
