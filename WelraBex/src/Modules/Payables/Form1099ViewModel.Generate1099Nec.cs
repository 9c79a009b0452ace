/*
 * Fills one 1099-NEC form for a single vendor by printing text at fixed positions on a PDF page
 * that the caller has already made. It looks up the vendor's stored NEC entry for the selected
 * year, and a missing entry stops the form. For years 2026 and later, every field comes from that
 * stored entry row. For earlier years, payer data comes from AppSettings and recipient data and
 * the amount come from the VendorWithTotal record. All text is drawn by one
 * CogPdfTextOverlayElement in 8-point bold Helvetica, and the method reports success or failure
 * through its bool result instead of throwing.
 */
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System;
using System.Collections.Generic;
using WahooORM;
using SysDrawing = System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;


namespace WelraBex.Modules.Payables
{
    public partial class Form1099ViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Draws the form at offset (baseX, baseY), so the same layout can be placed anywhere on
        /// the page. Each rectangle except the mask adds these offsets. It returns true once every
        /// field is printed, and false when the vendor is null, the entry is missing or any step
        /// throws.
        /// </summary>
        private bool Generate1099Nec(PdfPage page, VendorWithTotal vendor, float baseX, float baseY)
        {

            // Any exception from lookup, parsing or PDF drawing goes to the catch below, so a bad
            // field never escapes to the caller.
            try
            {
                if (vendor == null) return false;

                // Takes the first row that matches vendor, year and the NEC form type. If there
                // are duplicate rows, later ones are ignored.
                var nec_rw = _1099Entries.Rows.FirstOrDefault(rw => rw.VendFileId == vendor.VendFileId && rw.Year == SelectedYear && rw.FormType == (int)Irs1099Type.Nec);

                if (nec_rw == null)
                {
                    // The user sees why the form was skipped. The caller only gets false, the same
                    // result as for a null vendor or an exception.
                    WpfMessageBox.Show(WpfWindow, $"The 1099 NEC entry for Vendor {vendor.VndCode} is missing. " +
                        $"You must create the 1099 NEC entries for all selected NEC vendors in {SelectedYear}", "No 1099 NEC Entry Found",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // A null SelectedYear fails this comparison, so it falls to the older layout
                // below.
                if (SelectedYear >= 2026)
                {
                    // Mask

                    var payer = new CogPdfTextOverlayElement()
                    {
                        Font = new PdfStandardFont(PdfFontFamily.Helvetica, 8, PdfFontStyle.Bold)
                    };

                    // Prints a single space at absolute page coordinates, not offset by
                    // baseX/baseY, so it lands at the same spot whatever the form's position.
                    payer.PrintText(page, " ", new SysDrawing::RectangleF(5, 5, 114, 17), PdfTextAlignment.Center);

                    // Payer

                    payer.PrintText(page, nec_rw.PayerName, new SysDrawing::RectangleF(baseX + 53, baseY + 55, 240, 14), PdfTextAlignment.Left);
                    // The suite number shares the street row further right, at X offset 215.
                    payer.PrintText(page, nec_rw.PayerStreetAddr, new SysDrawing::RectangleF(baseX + 53, baseY + 80, 240, 14), PdfTextAlignment.Left);
                    payer.PrintText(page, nec_rw.PayerSuiteNo, new SysDrawing::RectangleF(baseX + 215, baseY + 80, 240, 14), PdfTextAlignment.Left);
                    payer.PrintText(page, nec_rw.PayerCity, new SysDrawing::RectangleF(baseX + 53, baseY + 105, 240, 14), PdfTextAlignment.Left);
                    // FixPhone's result is parsed as a number and re-formatted, so 5551234567
                    // prints as "(555)123-4567". Shorter values get zeros padded on the left. A
                    // phone that does not parse throws and ends in the catch, returning false.
                    payer.PrintText(page, Convert.ToInt64(nec_rw.PayerPhone.FixPhone()).ToString("(000)000-0000"), new SysDrawing::RectangleF(baseX + 215, baseY + 105, 240, 14), PdfTextAlignment.Left);
                    payer.PrintText(page, nec_rw.PayerState, new SysDrawing::RectangleF(baseX + 53, baseY + 130, 240, 14), PdfTextAlignment.Left);
                    payer.PrintText(page, nec_rw.PayerCountry, new SysDrawing::RectangleF(baseX + 180, baseY + 130, 240, 14), PdfTextAlignment.Left);
                    payer.PrintText(page, nec_rw.PayerZip, new SysDrawing::RectangleF(baseX + 215, baseY + 130, 240, 14), PdfTextAlignment.Left);

                    // Only the payer TIN is run through ToEin. The recipient TIN on the next line
                    // prints exactly as stored.
                    payer.PrintText(page, nec_rw.PayerTIN.ToEin(), new SysDrawing::RectangleF(baseX + 53, baseY + 165, 117, 14), PdfTextAlignment.Center);
                    payer.PrintText(page, nec_rw.RecipientTIN, new SysDrawing::RectangleF(baseX + 176, baseY + 165, 117, 14), PdfTextAlignment.Center);

                    // Recipient
                    payer.PrintText(page, nec_rw.RecipientName, new SysDrawing::RectangleF(baseX + 53, baseY + 195, 240, 25), PdfTextAlignment.Left);
                    payer.PrintText(page, nec_rw.RecipientStreetAddr, new SysDrawing::RectangleF(baseX + 53, baseY + 225, 240, 14), PdfTextAlignment.Left);
                    payer.PrintText(page, nec_rw.RecipientAptNo, new SysDrawing::RectangleF(baseX + 255, baseY + 225, 240, 14), PdfTextAlignment.Left);
                    payer.PrintText(page, nec_rw.RecipientCity, new SysDrawing::RectangleF(baseX + 53, baseY + 250, 240, 14), PdfTextAlignment.Left);
                    payer.PrintText(page, nec_rw.RecipientState, new SysDrawing::RectangleF(baseX + 53, baseY + 275, 240, 14), PdfTextAlignment.Left);
                    payer.PrintText(page, nec_rw.RecipientCountry, new SysDrawing::RectangleF(baseX + 180, baseY + 275, 240, 14), PdfTextAlignment.Left);
                    payer.PrintText(page, nec_rw.RecipientZip, new SysDrawing::RectangleF(baseX + 215, baseY + 275, 240, 14), PdfTextAlignment.Left);

                    // Account Number
                    if (!string.IsNullOrEmpty(nec_rw.AccountNumber))
                    {
                        // The account number is printed only when present, centered in a narrower
                        // box than the address fields.
                        payer.PrintText(page, nec_rw.AccountNumber, new SysDrawing::RectangleF(baseX + 53, baseY + 345, 198, 14), PdfTextAlignment.Center);
                    }

                    // Tax Year
                    if (nec_rw.Year > 2023)
                    {
                        // Years after 2023 print all four digits in a 34-wide box. Earlier years
                        // print only the last two digits, so 2023 becomes "23", in a 17-wide box
                        // that ends at the same right edge (415+34 = 432+17).
                        payer.PrintText(page, $"{nec_rw.Year}", new SysDrawing::RectangleF(baseX + 415, baseY + 93, 34, 14), PdfTextAlignment.Center);
                    }
                    else
                    {
                        payer.PrintText(page, $"{nec_rw.Year}".Substring(2), new SysDrawing::RectangleF(baseX + 432, baseY + 93, 17, 14), PdfTextAlignment.Center);
                    }

                    // Boxes
                    if (nec_rw.NonEmployeeComp.GetValueOrDefault() != 0)
                        payer.PrintText(page, nec_rw.NonEmployeeComp!.DecimalToStringForPdf(true), new SysDrawing::RectangleF(baseX + 310, baseY + 130, 188, 14), PdfTextAlignment.Right);

                    if (nec_rw.CashTips.GetValueOrDefault() != 0)
                        payer.PrintText(page, nec_rw.CashTips!.DecimalToStringForPdf(true), new SysDrawing::RectangleF(baseX + 290, baseY + 165, 99, 14), PdfTextAlignment.Right);

                    // The two Ttoc codes are zero-padded to three digits, so 7 prints as "007". A
                    // null prints an empty string.
                    payer.PrintText(page, nec_rw.Ttoc?.ToString("D3") ?? "", new SysDrawing::RectangleF(baseX + 375, baseY + 165, 49.5f, 14), PdfTextAlignment.Right);
                    payer.PrintText(page, nec_rw.Ttoc2?.ToString("D3") ?? "", new SysDrawing::RectangleF(baseX + 430, baseY + 165, 49.5f, 14), PdfTextAlignment.Right);

                    if (nec_rw.OvertimeComp.GetValueOrDefault() != 0)
                        payer.PrintText(page, nec_rw.OvertimeComp!.DecimalToStringForPdf(true), new SysDrawing::RectangleF(baseX + 306, baseY + 200, 188, 14), PdfTextAlignment.Right);


                    // A null flag counts as unchecked, and only true draws the X mark.
                    if (nec_rw.DirectSalesOverLimit ?? false)
                        payer.PrintText(page, "X", new SysDrawing::RectangleF(baseX + 480, baseY + 223, 14, 14), PdfTextAlignment.Center);


                    if (nec_rw.ExcessGoldenParachutePayments.GetValueOrDefault() != 0)
                        payer.PrintText(page, nec_rw.ExcessGoldenParachutePayments!.DecimalToStringForPdf(true), new SysDrawing::RectangleF(baseX + 306, baseY + 275, 188, 14), PdfTextAlignment.Right);


                    // Federal withholding uses the DecimalToStringForPdf overload that takes an
                    // explicit "F2" format, unlike the other amounts.
                    if (nec_rw.FedIncomeTax != 0) //Federal Income Tax Withheld
                        payer.PrintText(page, nec_rw.FedIncomeTax.DecimalToStringForPdf("F2", true), new SysDrawing::RectangleF(baseX + 306, baseY + 310, 188, 14), PdfTextAlignment.Right);

                    // State Info

                    if (nec_rw.StateTaxWithheld != 0)
                        payer.PrintText(page, nec_rw.StateTaxWithheld!.DecimalToStringForPdf(true), new SysDrawing::RectangleF(baseX + 290, baseY + 335, 99, 14), PdfTextAlignment.Right);

                    // State numbers are printed even when the matching withholding or income is
                    // zero. The second state row sits 12 units below the first (335 vs 347).
                    payer.PrintText(page, nec_rw.StateNumber, new SysDrawing::RectangleF(baseX + 376, baseY + 335, 120, 14), PdfTextAlignment.Center);

                    if (nec_rw.StateIncome != 0)
                        payer.PrintText(page, nec_rw.StateIncome!.DecimalToStringForPdf(true), new SysDrawing::RectangleF(baseX + 505, baseY + 335, 69, 14), PdfTextAlignment.Right);

                    if (nec_rw.StateTaxWithheld2 != 0)
                        payer.PrintText(page, nec_rw.StateTaxWithheld2!.DecimalToStringForPdf(true), new SysDrawing::RectangleF(baseX + 290, baseY + 347, 99, 14), PdfTextAlignment.Right);

                    payer.PrintText(page, nec_rw.StateNumber2, new SysDrawing::RectangleF(baseX + 376, baseY + 347, 120, 14), PdfTextAlignment.Center);

                    if (nec_rw.StateIncome2 != 0)
                        payer.PrintText(page, nec_rw.StateIncome2!.DecimalToStringForPdf(true), new SysDrawing::RectangleF(baseX + 505, baseY + 347, 69, 14), PdfTextAlignment.Right);

                    // The Void and Corrected marks sit in the form's top band, at Y offset 22,
                    // side by side.
                    if (nec_rw.Void)
                        payer.PrintText(page, "X", new SysDrawing::RectangleF(baseX + 185, baseY + 22, 14, 14), PdfTextAlignment.Center);

                    if (nec_rw.Corrected)
                        payer.PrintText(page, "X", new SysDrawing::RectangleF(baseX + 243, baseY + 22, 14, 14), PdfTextAlignment.Center);


                }
                else
                {

                    // Mask

                    var payer = new CogPdfTextOverlayElement()
                    {
                        Font = new PdfStandardFont(PdfFontFamily.Helvetica, 8, PdfFontStyle.Bold)
                    };

                    payer.PrintText(page, " ", new SysDrawing::RectangleF(5, 5, 114, 17), PdfTextAlignment.Center);

                    // Payer

                    payer.PrintText(page, AppSettings.OrgLegalName, new SysDrawing::RectangleF(baseX + 53, baseY + 51, 240, 14), PdfTextAlignment.Left);
                    // BuildAddressLines yields a variable number of lines. Each printed line is
                    // guarded by a length check, so a short address never indexes past the array.
                    var addrLines = StringExtensions.BuildAddressLines(AppSettings.OrgAddressLine1, AppSettings.OrgAddressLine2, AppSettings.OrgCity, AppSettings.OrgState, AppSettings.OrgZip);
                    if (addrLines.Length > 0) payer.PrintText(page, addrLines[0], new SysDrawing::RectangleF(baseX + 53, baseY + 62, 240, 14), PdfTextAlignment.Left);
                    if (addrLines.Length > 1) payer.PrintText(page, addrLines[1], new SysDrawing::RectangleF(baseX + 53, baseY + 73, 240, 14), PdfTextAlignment.Left);
                    // The phone goes on the row after the last address line. With three lines it
                    // lands at offset 95. With one or two lines it lands at 84, and with only one
                    // line the 73 row stays blank.
                    if (addrLines.Length > 2)
                    {
                        payer.PrintText(page, addrLines[2], new SysDrawing::RectangleF(baseX + 53, baseY + 84, 240, 14), PdfTextAlignment.Left);
                        payer.PrintText(page, Convert.ToInt64(AppSettings.OrgMainPhone.FixPhone()).ToString("(000)000-0000"), new SysDrawing::RectangleF(baseX + 53, baseY + 95, 240, 14), PdfTextAlignment.Left);
                    }
                    else
                        payer.PrintText(page, Convert.ToInt64(AppSettings.OrgMainPhone.FixPhone()).ToString("(000)000-0000"), new SysDrawing::RectangleF(baseX + 53, baseY + 84, 240, 14), PdfTextAlignment.Left);

                    // Recipient
                    string recipientName = string.IsNullOrEmpty(vendor.Vnd1099Name) ? vendor.VndName : vendor.Vnd1099Name;
                    // The 25-high box lets a long name wrap onto a second line. The name is the
                    // vendor's 1099 name when set, otherwise its regular name.
                    payer.PrintText(page, recipientName, new SysDrawing::RectangleF(baseX + 53, baseY + 142, 240, 25), PdfTextAlignment.Left);

                    // Only an explicit true selects the 1099 address. A null flag uses the regular
                    // vendor address.
                    var recipAddrLines = vendor.UseVnd1099AddrFlag == true
                      ? StringExtensions.BuildAddressLines(vendor.Vnd1099Addr1, vendor.Vnd1099Addr2, vendor.Vnd1099City, vendor.Vnd1099State, vendor.Vnd1099Zip)
                      : StringExtensions.BuildAddressLines(vendor.VndAddr1, vendor.VndAddr2, vendor.VndCity, vendor.VndState, vendor.VndZip);
                    string? recipLine2;
                    // An empty line array yields an empty string rather than throwing.
                    string recipLine1 = recipAddrLines.FirstOrDefault(string.Empty);
                    if (recipAddrLines.Length > 2)
                    {
                        // With three or more lines, the first two are joined on one row and the
                        // third goes on the next: "A", "B", "C" prints as "A, B" and "C". Any
                        // lines after the third are not printed.
                        recipLine1 = (recipLine1 ?? string.Empty) + ", " + recipAddrLines[1];
                        recipLine2 = recipAddrLines[2];
                    }
                    else
                    {
                        // With two or fewer address lines the second one is printed as is, and
                        // the second row is left blank when BuildAddressLines returns fewer
                        // than two lines.
                        recipLine2 = recipAddrLines.Length > 1 ? recipAddrLines[1] : string.Empty;
                    }
                    payer.PrintText(page, recipLine1, new SysDrawing::RectangleF(baseX + 53, baseY + 177, 240, 14), PdfTextAlignment.Left);
                    payer.PrintText(page, recipLine2, new SysDrawing::RectangleF(baseX + 53, baseY + 202, 240, 14), PdfTextAlignment.Left);

                    // The payer TIN here comes from AppSettings, while the newer layout uses the
                    // stored entry.
                    payer.PrintText(page, AppSettings.OrgEmployerIdNumber.ToEin(), new SysDrawing::RectangleF(baseX + 53, baseY + 117, 117, 14), PdfTextAlignment.Center);
                    if (!string.IsNullOrEmpty(vendor.VndFederalIDNbr))
                    {
                        // The cleaned number is parsed as an int and then laid out by the vendor's
                        // TaxTypeFormatMask through a composite format string. If FixSsn gives
                        // null or text that is not digits, int.Parse throws and the catch handles
                        // it.
                        payer.PrintText(page, string.Format("{0:" + vendor.TaxTypeFormatMask + "}", int.Parse(vendor.VndFederalIDNbr.FixSsn() ?? string.Empty)), new SysDrawing::RectangleF(baseX + 176, baseY + 117, 117, 14), PdfTextAlignment.Center);
                    }

                    // Tax Year
                    if (SelectedYear > 2023)
                    {
                        // A null SelectedYear fails the check above and reaches the two-digit
                        // branch, where the null-conditional passes null text instead of throwing.
                        payer.PrintText(page, SelectedYear?.ToString(), new SysDrawing::RectangleF(baseX + 415, baseY + 93, 34, 14), PdfTextAlignment.Center);
                    }
                    else
                    {
                        payer.PrintText(page, SelectedYear?.ToString().Substring(2), new SysDrawing::RectangleF(baseX + 432, baseY + 93, 17, 14), PdfTextAlignment.Center);
                    }

                    // In this layout the vendor's YearTotal is the only amount printed on the
                    // form.
                    payer.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(true), new SysDrawing::RectangleF(baseX + 306, baseY + 117, 188, 14), PdfTextAlignment.Right);

                    // State Info

                    if (!string.IsNullOrEmpty(AppSettings.OrgStateIdNumber))
                    {
                        // State details are printed only when the organization has a state ID. The
                        // same YearTotal is then repeated as state income.
                        payer.PrintText(page, AppSettings.OrgStateIdNumber, new SysDrawing::RectangleF(baseX + 376, baseY + 214, 120, 14), PdfTextAlignment.Center);
                        payer.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(true), new SysDrawing::RectangleF(baseX + 505, baseY + 214, 69, 14), PdfTextAlignment.Right);
                    }
                }
                // Reached only after every PrintText call for the chosen layout has completed.
                return true;
            }
            catch (Exception ex)
            {
                // Clears the busy state before the modal error dialog appears.
                HideBusy(true);
                // The vendor code is logged with the exception, so the failing vendor can be found
                // when many forms are generated.
                if (_logger != null) _logger.LogError(ex, "There was an issue generating the 1099 NEC form for vendor {VendorCode}.", vendor?.VndCode);
                WpfMessageBox.Show(WpfWindow, "There was an issue generating the 1099 NEC form.", "Unable to Generate 1099 NEC", 
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
                // The exception is shown to the user and logged, then swallowed, so the caller
                // sees the same false as for a missing entry.
                return false;
            }

        }
    }
}
