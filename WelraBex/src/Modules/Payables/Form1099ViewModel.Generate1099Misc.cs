/*
 * Prints one vendor's 1099-MISC values as text onto an existing PDF page and reports success as a
 * bool, plus a static check of whether a directory accepts new files. The generator first requires
 * a stored 1099 MISC entry for the vendor and the selected year. Years from 2026 take every payer,
 * recipient, box and state value from that stored entry. Earlier years build the form from
 * application settings and the vendor record, and place the year total in a single box chosen by
 * the vendor's box number. Every position is an offset from baseX/baseY, so the caller decides
 * where on the page the form lands.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System.Drawing;
using System.IO;
using System.Windows;


namespace WelraBex.Modules.Payables;

public partial class Form1099ViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Returns false when the vendor is null, when its entry is missing, or when any drawing step
    /// throws; true only after every field for the chosen year branch has been printed. baseX and
    /// baseY shift every field box except the blank one drawn at the page's top-left corner.
    /// </summary>
    bool Generate1099Misc(PdfPage page, VendorWithTotal? vendor, float baseX, float baseY)
    {
        try
        {
            // A null vendor fails quietly with no message box, unlike the missing-entry case
            // below.
            if (vendor == null)
            {
                return false;
            }

            // The lookup runs before the year branch, so the pre-2026 layout also fails without an
            // entry even though it never reads rowVendor. Matching needs vendor id, SelectedYear
            // and the Misc form type together; when several rows match, FirstOrDefault takes the
            // first one.
            var rowVendor = _1099Entries.Rows.FirstOrDefault(rw => rw.VendFileId == vendor.VendFileId && rw.Year == SelectedYear && rw.FormType == (int)Irs1099Type.Misc);
            if (rowVendor == null)
            {
                WpfMessageBox.Show(WpfWindow, $"The 1099 MISC entry for Vendor {vendor.VndCode} is missing. You must create 1099 MISC entries for all selected MISC vendors in {SelectedYear}",
                    "No 1099 MISC Entry Found",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            CogPdfTextOverlayElement? pdfElement;

            // The threshold decides the whole data source: 2026 and later print the stored entry
            // verbatim, and anything earlier derives values from settings and vendor totals.
            if (SelectedYear >= 2026)
            {
                // Both branches build the same bold 8-point Helvetica element; each PrintText call
                // names its own rectangle, and the calls in this listing pass no font.
                pdfElement = new CogPdfTextOverlayElement
                {
                    Font = new PdfStandardFont(PdfFontFamily.Helvetica, 8f, PdfFontStyle.Bold),
                };

                // A single space in a fixed rectangle at absolute page coordinates, not offset by
                // baseX/baseY.
                pdfElement.PrintText(page, " ", new RectangleF(5, 5, 114, 17), PdfTextAlignment.Center);

                pdfElement.PrintText(page, rowVendor.PayerName, new RectangleF(baseX + 53, baseY + 55, 240, 14));
                pdfElement.PrintText(page, rowVendor.PayerStreetAddr, new RectangleF(baseX + 53, baseY + 80, 240, 14));
                pdfElement.PrintText(page, rowVendor.PayerSuiteNo, new RectangleF(baseX + 215, baseY + 80, 240, 14));
                pdfElement.PrintText(page, rowVendor.PayerCity, new RectangleF(baseX + 53, baseY + 105, 240, 14));
                // The cleaned phone is parsed as a 64-bit number and laid into the mask, e.g.
                // 5551234567 becomes "(555)123-4567". Text that is not purely numeric makes
                // Convert.ToInt64 throw, which lands in the catch block and fails the whole form.
                pdfElement.PrintText(page, Convert.ToInt64(rowVendor.PayerPhone.FixPhone()).ToString("(000)000-0000"), new RectangleF(baseX + 215, baseY + 105, 240, 14));
                pdfElement.PrintText(page, rowVendor.PayerState, new RectangleF(baseX + 53, baseY + 130, 240, 14));
                pdfElement.PrintText(page, rowVendor.PayerCountry, new RectangleF(baseX + 180, baseY + 130, 240, 14));
                pdfElement.PrintText(page, rowVendor.PayerZip, new RectangleF(baseX + 215, baseY + 130, 240, 14));

                // The payer TIN goes through ToEin, while the recipient TIN on the next line is
                // printed exactly as stored.
                pdfElement.PrintText(page, rowVendor.PayerTIN.ToEin(), new RectangleF(baseX + 53, baseY + 160, 117, 14), PdfTextAlignment.Center);
                pdfElement.PrintText(page, rowVendor.RecipientTIN, new RectangleF(baseX + 176, baseY + 160, 117, 14), PdfTextAlignment.Center);
                pdfElement.PrintText(page, rowVendor.RecipientName, new RectangleF(baseX + 53, baseY + 190, 240, 25));
                pdfElement.PrintText(page, rowVendor.RecipientStreetAddr, new RectangleF(baseX + 53, baseY + 225, 240, 14));
                pdfElement.PrintText(page, rowVendor.RecipientAptNo, new RectangleF(baseX + 255, baseY + 225, 240, 14));
                pdfElement.PrintText(page, rowVendor.RecipientCity, new RectangleF(baseX + 53, baseY + 250, 240, 14));
                pdfElement.PrintText(page, rowVendor.RecipientState, new RectangleF(baseX + 53, baseY + 275, 240, 14));
                pdfElement.PrintText(page, rowVendor.RecipientCountry, new RectangleF(baseX + 180, baseY + 275, 240, 14));
                pdfElement.PrintText(page, rowVendor.RecipientZip, new RectangleF(baseX + 215, baseY + 275, 240, 14));

                // The account number is skipped when null or empty rather than printing an empty
                // centered box.
                if (!string.IsNullOrEmpty(rowVendor.AccountNumber))
                {
                    pdfElement.PrintText(page, rowVendor.AccountNumber, new RectangleF(baseX + 53, baseY + 345, 198, 14), PdfTextAlignment.Center);
                }

                // FATCA is compared with true, so both false and null leave the box unmarked.
                if (rowVendor.FATCA == true)
                {
                    pdfElement.PrintText(page, "X", new RectangleF(baseX + 265, baseY + 307, 10, 14), PdfTextAlignment.Center);
                }

                // Years after 2023 print all four digits in a 34-point box; otherwise only the
                // last two digits (2023 gives "23") go into a narrower 17-point box further right.
                if (rowVendor.Year > 2023)
                {
                    pdfElement.PrintText(page, rowVendor.Year.ToString(), new RectangleF(baseX + 415, baseY + 93, 34, 14), PdfTextAlignment.Center);
                }
                else
                {
                    pdfElement.PrintText(page, rowVendor.Year.ToString().Substring(2), new RectangleF(baseX + 432, baseY + 93, 17, 14), PdfTextAlignment.Center);
                }

                pdfElement.PrintText(page, rowVendor.Rents.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 58, 82, 14), PdfTextAlignment.Right);
                pdfElement.PrintText(page, rowVendor.Royalties.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 94, 82, 14), PdfTextAlignment.Right);
                pdfElement.PrintText(page, rowVendor.OtherIncome.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 130, 82, 14), PdfTextAlignment.Right);
                // Federal income tax is the only amount here passed an explicit "F2" format; the
                // other amounts use the helper's default formatting.
                pdfElement.PrintText(page, rowVendor.FedIncomeTax.DecimalToStringForPdf("F2"), new RectangleF(baseX + 407, baseY + 130, 82, 14), PdfTextAlignment.Right);
                pdfElement.PrintText(page, rowVendor.FishingBoatProceeds.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 160, 82, 14), PdfTextAlignment.Right);
                pdfElement.PrintText(page, rowVendor.MedicalAndHealthCarePayments.DecimalToStringForPdf(), new RectangleF(baseX + 407, baseY + 160, 82, 14), PdfTextAlignment.Right);

                if (rowVendor.DirectSalesOverLimit == true)
                {
                    pdfElement.PrintText(page, "X", new RectangleF(baseX + 381, baseY + 197, 10, 14), PdfTextAlignment.Center);
                }

                pdfElement.PrintText(page, rowVendor.PaymentsInLieu.DecimalToStringForPdf(), new RectangleF(baseX + 407, baseY + 195, 82, 14), PdfTextAlignment.Right);
                pdfElement.PrintText(page, rowVendor.CropInsurance.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 227, 82, 14), PdfTextAlignment.Right);
                pdfElement.PrintText(page, rowVendor.AttorneyPayments.DecimalToStringForPdf(), new RectangleF(baseX + 407, baseY + 227, 82, 14), PdfTextAlignment.Right);
                pdfElement.PrintText(page, rowVendor.FishResale.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 250, 82, 14), PdfTextAlignment.Right);
                pdfElement.PrintText(page, rowVendor.Section409Deferrals.DecimalToStringForPdf(), new RectangleF(baseX + 407, baseY + 250, 82, 14), PdfTextAlignment.Right);
                // A null CashTips counts as 0 through GetValueOrDefault, so the box stays blank
                // for both null and zero.
                if (rowVendor.CashTips.GetValueOrDefault() != 0)
                {
                    pdfElement.PrintText(page, rowVendor.CashTips.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 275, 82, 14), PdfTextAlignment.Right);
                }

                // The code is zero-padded to three digits, e.g. 7 prints "007"; a null value
                // prints an empty string.
                pdfElement.PrintText(page, rowVendor.Ttoc?.ToString("D3") ?? "", new RectangleF(baseX + 350, baseY + 275, 82, 14), PdfTextAlignment.Right);
                pdfElement.PrintText(page, rowVendor.Ttoc2?.ToString("D3") ?? "", new RectangleF(baseX + 407, baseY + 275, 82, 14), PdfTextAlignment.Right);
                pdfElement.PrintText(page, rowVendor.OvertimeComp.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 310, 82, 14), PdfTextAlignment.Right);
                pdfElement.PrintText(page, rowVendor.DeferredComp.DecimalToStringForPdf(), new RectangleF(baseX + 407, baseY + 310, 82, 14), PdfTextAlignment.Right);

                // Zero state amounts are left blank, but the state number beside them prints
                // unconditionally. The second state row repeats this layout 12 points lower.
                if (rowVendor.StateTaxWithheld != 0)
                {
                    pdfElement.PrintText(page, rowVendor.StateTaxWithheld.DecimalToStringForPdf(), new RectangleF(baseX + 290, baseY + 335, 99, 14), PdfTextAlignment.Right);
                }
                pdfElement.PrintText(page, rowVendor.StateNumber, new RectangleF(baseX + 376, baseY + 335, 120, 14), PdfTextAlignment.Center);
                if (rowVendor.StateIncome != 0)
                {
                    pdfElement.PrintText(page, rowVendor.StateIncome.DecimalToStringForPdf(), new RectangleF(baseX + 505, baseY + 335, 69, 14), PdfTextAlignment.Right);
                }

                if (rowVendor.StateTaxWithheld2 != 0)
                {
                    pdfElement.PrintText(page, rowVendor.StateTaxWithheld2.DecimalToStringForPdf(), new RectangleF(baseX + 290, baseY + 347, 99, 14), PdfTextAlignment.Right);
                }
                pdfElement.PrintText(page, rowVendor.StateNumber2, new RectangleF(baseX + 376, baseY + 347, 120, 14), PdfTextAlignment.Center);
                if (rowVendor.StateIncome2 != 0)
                {
                    pdfElement.PrintText(page, rowVendor.StateIncome2.DecimalToStringForPdf(), new RectangleF(baseX + 505, baseY + 347, 69, 14), PdfTextAlignment.Right);
                }

                // Void and Corrected each mark their own checkbox independently, so both can be
                // marked at once.
                if (rowVendor.Void)
                {
                    pdfElement.PrintText(page, "X", new RectangleF(baseX + 185, baseY + 23, 14, 14), PdfTextAlignment.Center);
                }
                if (rowVendor.Corrected)
                {
                    pdfElement.PrintText(page, "X", new RectangleF(baseX + 243, baseY + 23, 14, 14), PdfTextAlignment.Center);
                }
            }
            else
            {
                pdfElement = new CogPdfTextOverlayElement
                {
                    Font = new PdfStandardFont(PdfFontFamily.Helvetica, 8f, PdfFontStyle.Bold),
                };

                pdfElement.PrintText(page, " ", new RectangleF(5, 5, 114, 17), PdfTextAlignment.Center);

                // The pre-2026 layout takes payer details from AppSettings, not from the stored
                // entry, and stacks them in 14-point rows starting at baseY + 57.
                pdfElement.PrintText(page, AppSettings.OrgLegalName, new RectangleF(baseX + 54, baseY + 57, 238, 14));
                var addrValues = StringExtensions.BuildAddressLines(AppSettings.OrgAddressLine1, AppSettings.OrgAddressLine2, AppSettings.OrgCity, AppSettings.OrgState, AppSettings.OrgZip);
                // BuildAddressLines can return fewer than three lines, so each index is guarded
                // before use.
                if (addrValues.Length > 0)
                {
                    pdfElement.PrintText(page, addrValues[0], new RectangleF(baseX + 54, baseY + 71, 238, 14));
                }

                if (addrValues.Length > 1)
                {
                    pdfElement.PrintText(page, addrValues[1], new RectangleF(baseX + 54, baseY + 85, 238, 14));
                }

                // The phone always goes on the row after the last address line: with three lines
                // it sits at baseY + 113, and with two or fewer it takes the third-line row at
                // baseY + 99. With zero or one line that leaves a blank row above it.
                if (addrValues.Length > 2)
                {
                    pdfElement.PrintText(page, addrValues[2], new RectangleF(baseX + 54, baseY + 99, 238, 14));
                    pdfElement.PrintText(page, Convert.ToInt64(AppSettings.OrgMainPhone.FixPhone()).ToString("(000)000-0000"), new RectangleF(baseX + 54, baseY + 113, 238, 14));
                }
                else
                {
                    pdfElement.PrintText(page, Convert.ToInt64(AppSettings.OrgMainPhone.FixPhone()).ToString("(000)000-0000"), new RectangleF(baseX + 54, baseY + 99, 238, 14));
                }

                // The vendor's 1099 name wins when non-empty; otherwise the regular vendor name is
                // printed.
                pdfElement.PrintText(page, (!string.IsNullOrEmpty(vendor.Vnd1099Name)) ? vendor.Vnd1099Name : vendor.VndName, new RectangleF(baseX + 54, baseY + 195, 238, 14));

                // 1099 Address
                if (vendor.UseVnd1099AddrFlag == true)
                {
                    var addrVals = StringExtensions.BuildAddressLines(vendor.Vnd1099Addr1, vendor.Vnd1099Addr2, vendor.Vnd1099City, vendor.Vnd1099State, vendor.Vnd1099Zip);

                    // With exactly two built lines only the first goes on the street row; with
                    // more than two, the first two are joined by a comma on one row. Zero or one
                    // line prints nothing there, and the city/state/zip row below is still printed
                    // from the raw fields.
                    switch (addrVals.Length)
                    {
                        case 2:
                            pdfElement.PrintText(page, addrVals[0], new RectangleF(baseX + 54, baseY + 233, 238, 14));
                            break;
                        case > 2:
                            pdfElement.PrintText(page, $"{addrVals[0]}, {addrVals[1]}", new RectangleF(baseX + 54, baseY + 233, 238, 14));
                            break;
                    }

                    // Built from the raw city, state and zip fields rather than from addrVals, so
                    // a blank city still prints ", " before the state.
                    pdfElement.PrintText(page, $"{vendor.Vnd1099City}, {vendor.Vnd1099State} {vendor.Vnd1099Zip}", new RectangleF(baseX + 54, baseY + 268, 238, 14));
                }
                else
                {
                    var addrVals = StringExtensions.BuildAddressLines(vendor.VndAddr1, vendor.VndAddr2, vendor.VndCity, vendor.VndState, vendor.VndZip);
                    switch (addrVals.Length)
                    {
                        case 2:
                            pdfElement.PrintText(page, addrVals[0], new RectangleF(baseX + 54, baseY + 233, 238, 14));
                            break;
                        case > 2:
                            pdfElement.PrintText(page, $"{addrVals[0]}, {addrVals[1]}", new RectangleF(baseX + 54, baseY + 233, 238, 14));
                            break;
                    }

                    pdfElement.PrintText(page, $"{vendor.VndCity}, {vendor.VndState} {vendor.VndZip}", new RectangleF(baseX + 54, baseY + 268, 238, 14));
                }

                // The organization's EIN from settings is the payer TIN in this layout.
                pdfElement.PrintText(page, AppSettings.OrgEmployerIdNumber.ToEin(), new RectangleF(baseX + 60, baseY + 149, 105, 14), PdfTextAlignment.Center);

                if (!string.IsNullOrEmpty(vendor.VndFederalIDNbr))
                {
                    // The cleaned ID is parsed as an int and rendered through the vendor's custom
                    // numeric mask; for example, a mask of "000-00-0000" turns 123456789 into
                    // "123-45-6789". A null cleaned value becomes an empty string, and int.Parse
                    // throws on it, which the catch block turns into a failed form.
                    pdfElement.PrintText(page, string.Format("{0:" + vendor.TaxTypeFormatMask + "}", int.Parse(vendor.VndFederalIDNbr.FixSsn() ?? string.Empty)),
                        new RectangleF(baseX + 183, baseY + 149, 105, 14), PdfTextAlignment.Center);
                }

                // A blank string printed in the account-number area, centered in a 180-point box.
                pdfElement.PrintText(page, " ", new RectangleF(baseX + 60, baseY + 338, 180, 14), PdfTextAlignment.Center);

                // Focus on 1099-MISC fields
                if (SelectedYear > 2023)
                {
                    // Same four-digit versus two-digit year rule as above, but driven by
                    // SelectedYear, and the four-digit box starts at baseX + 412 rather than 415.
                    pdfElement.PrintText(page, SelectedYear?.ToString(), new RectangleF(baseX + 412, baseY + 93, 34, 14), PdfTextAlignment.Center);
                }
                else
                {
                    pdfElement.PrintText(page, SelectedYear?.ToString().Substring(2), new RectangleF(baseX + 432, baseY + 93, 17, 14), PdfTextAlignment.Center);
                }

                // The whole year total goes into exactly one amount box picked by the vendor's box
                // number. Numbers 7 and 13 mark a checkbox instead of printing an amount. Any
                // value not listed, including 14 and null, places no amount box, and the state
                // total below is then the only place the total can appear.
                switch (vendor.Vnd1099BoxNbr)
                {
                    case 1:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 58, 82, 14), PdfTextAlignment.Right);
                        break;
                    case 2:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 94, 82, 14), PdfTextAlignment.Right);
                        break;
                    case 3:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 118, 82, 14), PdfTextAlignment.Right);
                        break;
                    case 4:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 407, baseY + 118, 82, 14), PdfTextAlignment.Right);
                        break;
                    case 5:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 166, 82, 14), PdfTextAlignment.Right);
                        break;
                    case 6:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 407, baseY + 166, 82, 14), PdfTextAlignment.Right);
                        break;
                    case 7:
                        pdfElement.PrintText(page, "X", new RectangleF(baseX + 378, baseY + 203, 10, 14), PdfTextAlignment.Center);
                        break;
                    case 8:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 407, baseY + 202, 82, 14), PdfTextAlignment.Right);
                        break;
                    case 9:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 238, 82, 14), PdfTextAlignment.Right);
                        break;
                    case 10:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 407, baseY + 238, 82, 14), PdfTextAlignment.Right);
                        break;
                    case 11:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 306, baseY + 274, 82, 14), PdfTextAlignment.Right);
                        break;
                    case 12:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 407, baseY + 274, 82, 14), PdfTextAlignment.Right);
                        break;
                    case 13:
                        pdfElement.PrintText(page, "X", new RectangleF(baseX + 267, baseY + 306, 10, 14), PdfTextAlignment.Center);
                        break;
                    case 15:
                        pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 407, baseY + 310, 82, 14), PdfTextAlignment.Right);
                        break;
                }

                // The state ID and a copy of the full year total are printed only when the
                // organization has a state ID configured.
                if (!string.IsNullOrEmpty(AppSettings.OrgStateIdNumber))
                {
                    pdfElement.PrintText(page, AppSettings.OrgStateIdNumber, new RectangleF(baseX + 407, baseY + 334, 82, 14), PdfTextAlignment.Center);
                    pdfElement.PrintText(page, vendor.YearTotal.DecimalToStringForPdf(), new RectangleF(baseX + 508, baseY + 334, 67, 14), PdfTextAlignment.Right);
                }
            }

            // Reached only after every PrintText call for the chosen branch has succeeded.
            return true;
        }
        catch (Exception ex)
        {
            // Any exception clears the busy indicator, is logged with the vendor code (null-safe,
            // since vendor may be null here), and is shown to the user with the exception attached
            // before returning false.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue generating the 1099 MISC form for vendor {VendorCode}.", vendor?.VndCode);
            WpfMessageBox.Show(WpfWindow, "There was an issue generating the 1099 MISC form.", "Unable to Generate 1099 MISC",
                 MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            return false;
        }
    }

    /// <summary>
    /// Probes writability by actually creating a file with a random name inside dirPath, rather
    /// than inspecting permissions.
    /// </summary>
    public static bool IsDirectoryWritable(string dirPath, bool throwIfFails = false)
    {
        try
        {
            // The tiny 1-byte buffer and DeleteOnClose make the probe file vanish as soon as the
            // using block disposes the stream, so a successful check leaves nothing behind.
            using (FileStream fs = File.Create(
                Path.Combine(
                    dirPath,
                    Path.GetRandomFileName()
                ),
                1,
                FileOptions.DeleteOnClose)
            )
            { }
            return true;
        }
        catch
        {
            // Any failure, such as a missing directory, denied access or a bad path, returns false
            // by default. With throwIfFails set, the original exception is rethrown with its stack
            // intact.
            if (throwIfFails)
                throw;
            else
                return false;
        }
    }
}
