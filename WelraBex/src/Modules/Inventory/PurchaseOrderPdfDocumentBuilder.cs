/*
 * Writes every purchase order in a list into one Letter-size PDF file, with one or more pages per
 * order, using Syncfusion PDF. BuildPurchaseOrderPdf reads the logo bytes once, creates an empty
 * file and reopens it. For each header it calls GeneratePurchaseOrderPdf, saves the returned
 * document to memory and imports its pages. GeneratePurchaseOrderPdf picks a header template,
 * address blocks and row grouping from AppSettings.SysPoLayout, then draws a grid with two rows
 * per PO line, or three rows in layout 1. The grid is stored in _dataGrid before its cell-layout
 * handlers fire, because the handlers read rows and brushes from it; _resetBanding makes them
 * recolour all rows once per grid and is set back to true after each draw.
 */
using Galteza.Data;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;

using WelraBex.Common.Pdf;

using Syncfusion.Pdf;
using Syncfusion.Pdf.Barcode;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using WahooORM;

namespace WelraBex.Modules.Inventory;

public class PurchaseOrderPdfDocumentBuilder : PdfFormBuilderBase
{
    /// <summary>
    /// Query source for the logo image; after the query, its Rows hold the matching Graphics
    /// records.
    /// </summary>
    private readonly WahooTable<Galteza.Data.Tables.Graphics> _graphicsTable;
    /// <summary>
    /// Grid of the purchase order currently being drawn. GeneratePurchaseOrderPdf replaces it per
    /// order, and the layout handlers and DrawInventoryBarcode index into its rows.
    /// </summary>
    private          PdfGrid                              _dataGrid;
    /// <summary>
    /// While true, the next non-header end-cell event repaints the background of every row in
    /// _dataGrid; it is cleared on that event and set back to true after each grid draw.
    /// </summary>
    private          bool                                 _resetBanding;
    /// <summary>
    /// When true, lines with an inventory code get a Code 39 barcode in the first row's Description
    /// cell, and their description moves to the second row.
    /// </summary>
    private          bool                                 useInvBarcode;

    public PurchaseOrderPdfDocumentBuilder(ISqlInterfaceCalls wahooConnection, bool useInvBarcode = false)
    {
        this.useInvBarcode = useInvBarcode;
        _graphicsTable     = new WahooTable<Galteza.Data.Tables.Graphics>(wahooConnection);
        _dataGrid          = new();
        _resetBanding      = true;
    }

    /// <summary>
    /// Runs after each cell is laid out in layouts other than 1. On its first data-cell call it
    /// gives both rows of each PO line one colour, taken from the brushes on rows 0 and 1: rows 0-1
    /// get brush1, rows 2-3 brush2, rows 4-5 brush1 again. This makes alternating bands one line
    /// tall rather than one row tall.
    /// </summary>
    private void TwoRowBandingEndCellLayout(object sender, PdfGridEndCellLayoutEventArgs args)
    {
        if (args.IsHeaderRow is false)
        {
            var brush1 = _dataGrid.Rows[0].Cells[0].Style.BackgroundBrush;
            var brush2 = _dataGrid.Rows[1].Cells[0].Style.BackgroundBrush;
            if (_resetBanding)
            {
                _resetBanding = false;
                for (var ind = 0; ind < _dataGrid.Rows.Count; ind++)
                {
                    PdfBrush banding = null;

                    switch (ind % 4)
                    {
                        case 0:
                        case 1:
                            banding = brush1;
                            break;

                        case 2:
                        case 3:
                            banding = brush2;
                            break;
                    }

                    for (var cellInd = 0; cellInd < _dataGrid.Rows[ind].Cells.Count; cellInd++)
                    {
                        _dataGrid.Rows[ind].Cells[cellInd].Style.BackgroundBrush = banding;
                    }
                }
            }

            // The barcode goes only into column 1 (Description) of the first row of each pair.
            // That is an even RowIndex, the row that holds the inventory code in column 0.
            if (useInvBarcode is false || args.CellIndex != 1 || args.RowIndex % 2 != 0)
            {
                return;
            }

            DrawInventoryBarcode(args);
        }
    }

    /// <summary>
    /// Three-row version of the banding handler for layout 1. Each PO line takes three rows, so
    /// colours switch every three rows (index mod 6: 0-2 brush1, 3-5 brush2).
    /// </summary>
    private void ThreeRowBandingEndCellLayout(object sender, PdfGridEndCellLayoutEventArgs args)
    {
        if (args.IsHeaderRow is false)
        {
            var brush1 = _dataGrid.Rows[0].Cells[0].Style.BackgroundBrush;
            var brush2 = _dataGrid.Rows[1].Cells[0].Style.BackgroundBrush;
            if (_resetBanding)
            {
                _resetBanding = false;
                for (var ind = 0; ind < _dataGrid.Rows.Count; ind++)
                {
                    PdfBrush banding = null;

                    switch (ind % 6)
                    {
                        case 0:
                        case 1:
                        case 2:
                            banding = brush1;
                            break;

                        case 3:
                        case 4:
                        case 5:
                            banding = brush2;
                            break;
                    }

                    for (var cellInd = 0; cellInd < _dataGrid.Rows[ind].Cells.Count; cellInd++)
                    {
                        _dataGrid.Rows[ind].Cells[cellInd].Style.BackgroundBrush = banding;
                    }
                }
            }

            // Only the first of each three rows (RowIndex divisible by 3) carries the inventory
            // code, so only its Description cell gets a barcode.
            if (useInvBarcode is false || args.CellIndex != 1 || args.RowIndex % 3 != 0)
            {
                return;
            }

            DrawInventoryBarcode(args);
        }
    }

    /// <summary>
    /// Runs before each cell is drawn in two-row layouts. It makes the two rows of a PO line look
    /// like one block in the first two columns by hiding the border between them.
    /// </summary>
    private void TwoRowBandingBeginCellLayout(object sender, PdfGridBeginCellLayoutEventArgs args)
    {
        if (args.IsHeaderRow is false)
        {
            if (args.CellIndex == 0 || args.CellIndex == 1)
            {
                // The last grid row is the totals row added after the line rows, so it keeps all
                // its borders.
                if (args.RowIndex == _dataGrid.Rows.Count - 1)
                {
                    return;
                }

                // An odd row is the second row of a line, so its top border is hidden. An even row
                // is the first row, so its bottom border is hidden.
                if (args.RowIndex % 2 != 0)
                {
                    args.Style.Borders.Top = new PdfPen(Color.Transparent);
                    return;
                }

                args.Style.Borders.Bottom = new PdfPen(Color.Transparent);
            }
        }
    }

    /// <summary>
    /// Three-row version for layout 1, using the same first-two-columns rule. The first row of a
    /// line loses its bottom border, the middle row loses top and bottom, and the third row loses
    /// its top, so the three rows merge visually.
    /// </summary>
    private void ThreeRowBandingBeginCellLayout(object sender, PdfGridBeginCellLayoutEventArgs args)
    {
        if (args.IsHeaderRow is false)
        {
            if (args.CellIndex == 0 || args.CellIndex == 1)
            {
                if (args.RowIndex == _dataGrid.Rows.Count - 1)
                {
                    return;
                }

                if (args.RowIndex % 3 == 0)
                {
                    args.Style.Borders.Bottom = new PdfPen(Color.Transparent);
                    return;
                }

                if (args.RowIndex % 3 == 1)
                {
                    args.Style.Borders.Top    = new PdfPen(Color.Transparent);
                    args.Style.Borders.Bottom = new PdfPen(Color.Transparent);
                    return;
                }

                args.Style.Borders.Top = new PdfPen(Color.Transparent);
            }
        }
    }

    /// <summary>
    /// Runs on a thread-pool task and overwrites filePath. It returns true only if at least one
    /// header produced a document; headers with no lines add no pages.
    /// </summary>
    public async Task<bool> BuildPurchaseOrderPdf(string filePath, List<POHeader> poHeaderList)
    {
        var pagesAdded = false;

        await Task.Run(async () =>
                       {
                           // Load organization logo
                           await _graphicsTable.PrepareWahooQueryAndReadResults("select * from Graphics where ImageCategory = 8");
                           // The Graphic of the first matching record, or null when the query
                           // returns no rows; the header templates then skip the logo.
                           var orgLogoBytes = _graphicsTable.Rows.FirstOrDefault()?.Graphic;

                           // Create new PDF file
                           using (PdfDocument blankDocument = new())
                           {
                               // Saving a new empty document gives a file that PdfLoadedDocument
                               // can open, so pages can be imported into it.
                               blankDocument.Save(filePath);
                           }

                           // Create new loaded PDF file
                           using var pdfPackage = new PdfLoadedDocument(filePath);

                           // If the reopened empty file holds a page, it is removed so the output
                           // contains only imported purchase-order pages.
                           if (pdfPackage.Pages.Count > 0)
                           {
                               pdfPackage.Pages.RemoveAt(0);
                           }

                           foreach (var poHeader in poHeaderList)
                           {
                               // Null for a header with no PO lines; such headers are skipped.
                               var templatePdf = GeneratePurchaseOrderPdf(poHeader, orgLogoBytes);

                               if (templatePdf != null)
                               {
                                   pagesAdded = true;

                                   using MemoryStream memoryStream = new();

                                   // The generated document is saved to memory and closed, then
                                   // reloaded as a PdfLoadedDocument, because ImportPageRange
                                   // takes a loaded document as its source.
                                   templatePdf.Save(memoryStream);
                                   templatePdf.Close(true);
                                   templatePdf.Dispose();

                                   using var pdfPackage2 = new PdfLoadedDocument(memoryStream);

                                   // Start and end indexes are both included, so 0 to Count - 1
                                   // copies every page; for a 3-page order that is pages 0, 1 and
                                   // 2.
                                   pdfPackage.ImportPageRange(pdfPackage2, 0, pdfPackage2.Pages.Count - 1);
                                   memoryStream.Position = 0;
                               }
                           }

                           // The merged document is written back over the same path it was loaded
                           // from.
                           pdfPackage.Save(filePath);
                           pdfPackage.Close(true);
                       });

        return pagesAdded;
    }


    /// <summary>
    /// Draws a Code 39 barcode of the inventory code found in column 0 of the same row. Rows whose
    /// code is null or blank, such as the totals row, get nothing.
    /// </summary>
    private void DrawInventoryBarcode(PdfGridEndCellLayoutEventArgs args)
    {
        var barcodeContents = _dataGrid.Rows[args.RowIndex].Cells[0].Value?.ToString();
        if (string.IsNullOrWhiteSpace(barcodeContents))
        {
            return;
        }

        var contents = $"I{barcodeContents}C".ToUpperInvariant();

        PdfCode39Barcode barcode = new()
        {
            BarHeight       = 18,
            NarrowBarWidth  = 0.6f,
            Text            = contents,
            TextDisplayLocation = TextLocation.None
        };

        // maxHeight holds the cell width less 3 points inset on each side, and caps the drawn
        // barcode width. For example, a 110-wide cell allows 104, so a barcode naturally 130 wide
        // is squeezed to 104. The 18 height matches BarHeight and fits the 22-point row set for
        // barcode rows.
        float maxHeight = args.Bounds.Width - 6;
        var   position  = new PointF(args.Bounds.X + 3, args.Bounds.Y + 2);
        var   finalSize = Math.Min(barcode.Size.Width, maxHeight);

        barcode.Draw(args.Graphics, new RectangleF(position.X, position.Y, finalSize, 18));
    }

    /// <summary>
    /// Builds one order's document: page header and footer templates, address blocks, then the line
    /// grid, a totals row, and in layout 1 the comments text. It returns null when the header has
    /// no lines.
    /// </summary>
    private PdfDocument GeneratePurchaseOrderPdf(POHeader poHeader, byte[] orgLogoBytes)
    {
        if (poHeader.POLine?.Rows == null || poHeader.POLine.Rows.Count == 0)
        {
            return null;
        }

        PdfSolidBrush brush = new(new PdfColor(Color.Black));

        PdfDocument template = new();
        template.PageSettings.Size = PdfPageSize.Letter;
        template.PageSettings.SetMargins(30, 20, 20, 20);
        var page = template.Pages.Add();

        // Shared by the address blocks, the header template's address and date text, and the
        // comments section.
        PdfTrueTypeFont addressFont = new(new Font("Arial", 10));

        // Page template elements repeat on every page of this document, so the header and footer
        // also appear on pages the grid spills onto.
        template.Template.Top = GetHeaderTemplate(poHeader, orgLogoBytes, brush, addressFont);

        // Nonzero layouts draw three address columns on the page: vendor, bill-to and ship-to.
        // Layout 0 draws only bill-to and ship-to here, because its header template already holds
        // the vendor.
        if (AppSettings.SysPoLayout != 0)
        {
            if (AppSettings.SysPoLayout == 1)
            {
                // Page width 612 is Letter width in points. Layout 1 shades a 140-tall band behind
                // the address blocks; any other nonzero layout shades only a 20-tall strip behind
                // the labels.
                RectangleF band1 = new(0, 0, 612, 140);
                page.Graphics.DrawRectangle(new PdfSolidBrush(new PdfColor(169, 169, 134)), band1);
            }
            else
            {
                RectangleF band1 = new(0, 0, 612, 20);
                page.Graphics.DrawRectangle(new PdfSolidBrush(new PdfColor(190, 183, 102)), band1);
            }

            // Three columns 190 points apart. Labels sit at y = 5 and each address box is 165 wide
            // and 120 tall starting at y = 20, so the boxes end at y = 140.
            PointF point1    = new(5,   5);
            PointF point2    = new(195, 5);
            PointF point3    = new(385, 5);
            RectangleF rect1 = new(15,  20, 165, 120);
            RectangleF rect2 = new(205, 20, 165, 120);
            RectangleF rect3 = new(395, 20, 165, 120);

            if (poHeader.VendorRecord != null)
            {
                var text = string.Empty;
                if (string.IsNullOrEmpty(poHeader.VendorRecord.VndName) == false)
                {
                    text += poHeader.VendorRecord.VndName + Environment.NewLine;
                }

                // Name, then the combined address, then a line break. Phone and fax each get their
                // own line in this three-column layout.
                text += StringExtensions.BuildAddressForDisplay(poHeader.VendorRecord.VndAddr1, poHeader.VendorRecord.VndAddr2,
                                                   poHeader.VendorRecord.VndCity, poHeader.VendorRecord.VndState, poHeader.VendorRecord.VndZip);

                text += Environment.NewLine;

                if (string.IsNullOrEmpty(poHeader.VendorRecord.VndPhone) == false)
                {
                    text += "Ph: " + GetFormattedPhoneNbr(poHeader.VendorRecord.VndPhone) + " ";
                    text += Environment.NewLine;
                }

                if (string.IsNullOrEmpty(poHeader.VendorRecord.VndFax) == false)
                {
                    text += "Fax: " + GetFormattedPhoneNbr(poHeader.VendorRecord.VndFax);
                }

                page.Graphics.DrawString("Purchase From:", addressFont, brush, point1);
                page.Graphics.DrawString(text, addressFont, brush, rect1);
            }

            if (poHeader.BillTo != null)
            {
                var text = string.Empty;
                if (string.IsNullOrEmpty(poHeader.BillTo.Name) == false)
                {
                    text += poHeader.BillTo.Name + Environment.NewLine;
                }

                text += StringExtensions.BuildAddressForDisplay(poHeader.BillTo.Address1, poHeader.BillTo.Address2,
                                                   poHeader.BillTo.City, poHeader.BillTo.State, poHeader.BillTo.ZipCode);

                text += Environment.NewLine;

                if (string.IsNullOrEmpty(poHeader.BillTo.PhoneNbr) == false)
                {
                    text += "Ph: " + GetFormattedPhoneNbr(poHeader.BillTo.PhoneNbr) + " ";
                    text += Environment.NewLine;
                }

                if (string.IsNullOrEmpty(poHeader.BillTo.FaxNbr) == false)
                {
                    text += "Fax: " + GetFormattedPhoneNbr(poHeader.BillTo.FaxNbr) + " ";
                }

                page.Graphics.DrawString("Bill To:", addressFont, brush, point2);
                page.Graphics.DrawString(text, addressFont, brush, rect2);
            }

            if (poHeader.ShipTo != null)
            {
                var text = string.Empty;
                if (string.IsNullOrEmpty(poHeader.ShipTo.Name) == false)
                {
                    text += poHeader.ShipTo.Name + Environment.NewLine;
                }

                text += StringExtensions.BuildAddressForDisplay(poHeader.ShipTo.Address1, poHeader.ShipTo.Address2,
                                                   poHeader.ShipTo.City, poHeader.ShipTo.State, poHeader.ShipTo.ZipCode);

                text += Environment.NewLine;

                if (string.IsNullOrEmpty(poHeader.ShipTo.PhoneNbr) == false)
                {
                    text += "Ph: " + GetFormattedPhoneNbr(poHeader.ShipTo.PhoneNbr) + " ";
                    text += Environment.NewLine;
                }

                if (string.IsNullOrEmpty(poHeader.ShipTo.FaxNbr) == false)
                {
                    text += "Fax: " + GetFormattedPhoneNbr(poHeader.ShipTo.FaxNbr) + " ";
                }

                page.Graphics.DrawString("Ship To:", addressFont, brush, point3);
                page.Graphics.DrawString(text, addressFont, brush, rect3);
            }
        }
        else
        {
            // Layout 0 has two wider columns (250 each) and shorter boxes that end at y = 105.
            // Phone and fax share one line, separated by spaces.
            PointF point1    = new(0,   0);
            PointF point2    = new(265, 0);
            RectangleF rect1 = new(15,  15, 250, 90);
            RectangleF rect2 = new(280, 15, 250, 90);

            if (poHeader.BillTo != null)
            {
                var text = string.Empty;
                if (string.IsNullOrEmpty(poHeader.BillTo.Name) == false)
                {
                    text += poHeader.BillTo.Name + Environment.NewLine;
                }

                text += StringExtensions.BuildAddressForDisplay(poHeader.BillTo.Address1, poHeader.BillTo.Address2,
                                                   poHeader.BillTo.City, poHeader.BillTo.State, poHeader.BillTo.ZipCode);

                text += Environment.NewLine;

                if (string.IsNullOrEmpty(poHeader.BillTo.PhoneNbr) == false)
                {
                    text += "Ph: " + GetFormattedPhoneNbr(poHeader.BillTo.PhoneNbr) + "     ";
                }

                if (string.IsNullOrEmpty(poHeader.BillTo.FaxNbr) == false)
                {
                    text += "Fax: " + GetFormattedPhoneNbr(poHeader.BillTo.FaxNbr) + " ";
                }

                page.Graphics.DrawString("Bill To:", addressFont, brush, point1);
                page.Graphics.DrawString(text, addressFont, brush, rect1);
            }

            if (poHeader.ShipTo != null)
            {
                var text = string.Empty;
                if (string.IsNullOrEmpty(poHeader.ShipTo.Name) == false)
                {
                    text += poHeader.ShipTo.Name + Environment.NewLine;
                }

                text += StringExtensions.BuildAddressForDisplay(poHeader.ShipTo.Address1, poHeader.ShipTo.Address2,
                                                   poHeader.ShipTo.City, poHeader.ShipTo.State, poHeader.ShipTo.ZipCode);

                text += Environment.NewLine;

                if (string.IsNullOrEmpty(poHeader.ShipTo.PhoneNbr) == false)
                {
                    text += "Ph: " + GetFormattedPhoneNbr(poHeader.ShipTo.PhoneNbr) + "     ";
                }

                if (string.IsNullOrEmpty(poHeader.ShipTo.FaxNbr) == false)
                {
                    text += "Fax: " + GetFormattedPhoneNbr(poHeader.ShipTo.FaxNbr) + " ";
                }

                page.Graphics.DrawString("Ship To:", addressFont, brush, point2);
                page.Graphics.DrawString(text, addressFont, brush, rect2);
            }
        }

        // The footer's height depends on how many approval lines AppSettings.SysPOApprove asks
        // for.
        template.Template.Bottom = GetFooterTemplate(poHeader, brush);

        // The grid starts below the address boxes: at y = 110 in layout 0, and at 150 in other
        // layouts, whose boxes end at 140.
        PointF position = new(0, 110);

        if (AppSettings.SysPoLayout != 0)
        {
            position.Y += 40;
        }

        // The five columns become the grid columns in this order. The row-grouping code and the
        // handlers refer to them by index: 0 part, 1 description, 2 quantity, 3 price, 4 amount.
        DataTable poDataTable = new();

        poDataTable.Columns.Add("Part Nbr");
        poDataTable.Columns.Add("Description");
        poDataTable.Columns.Add("Qty");
        poDataTable.Columns.Add("Price Each");
        poDataTable.Columns.Add("Amount");

        // The total adds the unrounded amounts and is rounded once at the end. Lines of 0.005,
        // 0.005 and 0.005 each show 0.01, but the total shows 0.02.
        decimal runtotal = 0;

        // sort by PO line number
        poHeader.POLine.Rows.Sort(rw => rw.POLineNumber);

        foreach (var line in poHeader.POLine.Rows)
        {
            // With barcodes enabled and an inventory code present, the description is moved to the
            // second row so the first row's Description cell is empty for the barcode.
            var blankDesc = useInvBarcode && string.IsNullOrWhiteSpace(line.InventoryCode) is false;

            // First row of a line: inventory code, description, and quantity, price and amount
            // rounded half away from zero to 2 places (2.005 becomes 2.01).
            poDataTable.Rows.Add(
                                 (line.InventoryCode ?? ""),
                                 (blankDesc ? string.Empty : line.Description),
                                 Math.Round(line.Quantity ?? 0, 2, MidpointRounding.AwayFromZero),
                                 Math.Round(line.PriceEach ?? 0, 2, MidpointRounding.AwayFromZero),
                                 Math.Round(line.Amount ?? 0, 2, MidpointRounding.AwayFromZero));

            runtotal += line.Amount ?? 0;

            // Second row: manufacturer number under the inventory code, plus the description when
            // it was moved. Every line adds this row, so each first row always has a following
            // row.
            poDataTable.Rows.Add(line.ManufactureNbr, (blankDesc ? line.Description : null));

            // Layout 1 adds a third row for the memo. The row-index checks modulo 3 below, and in
            // the handlers, depend on this fixed count of rows per line.
            if (AppSettings.SysPoLayout == 1)
            {
                poDataTable.Rows.Add(null, line.MemoText);
            }
        }

        PdfStringFormat allowWordWrapFormat = new(PdfTextAlignment.Left, PdfVerticalAlignment.Middle)
        {
            LineLimit = true,
            WordWrap  = PdfWordWrapType.Word
        };

        PdfStringFormat combineWithoutWrapFormat = new(PdfTextAlignment.Left, PdfVerticalAlignment.Bottom);

        // 3 points of left and right padding and 2 of top and bottom for every cell.
        PdfPaddings pad = new(3, 3, 2, 2);

        // Rows are never split across pages, and the header row repeats on each page. The grid is
        // stored in _dataGrid right after creation, so the layout handlers read this grid.
        PdfGrid grid = new()
        {
            AllowRowBreakAcrossPages = false,
            DataSource               = poDataTable,
            RepeatHeader             = true,
            Style =
            {
                CellPadding = pad
            }
        };

        // Set the format of grid.
        _dataGrid = grid;

        // The default column widths are added up, then the fixed columns are set and the
        // description column gets what is left. The amounts subtracted (300 in all) differ from
        // the widths assigned (315), so with a 552 default sum the description gets 252 and the
        // columns total 567.
        var totalcolwidth = 0f;

        for (var i = 0; i < grid.Columns.Count; i++)
        {
            grid.Columns[i].Format = allowWordWrapFormat;
            totalcolwidth         += grid.Columns[i].Width;
        }

        grid.Columns[0].Width =  120;
        totalcolwidth         -= 100;

        grid.Columns[2].Width =  60;
        totalcolwidth         -= 50;

        grid.Columns[3].Width =  60;
        totalcolwidth         -= 75;

        grid.Columns[4].Width =  75;
        totalcolwidth         -= 75;

        grid.Columns[1].Width =  totalcolwidth;

        PdfStringFormat leftFormat = new(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);
        PdfStringFormat centerFormat = new(PdfTextAlignment.Center, PdfVerticalAlignment.Middle);
        PdfStringFormat rightFormat = new(PdfTextAlignment.Right, PdfVerticalAlignment.Middle);

        grid.Columns[0].Format = leftFormat;
        grid.Columns[1].Format = allowWordWrapFormat;
        grid.Columns[2].Format = centerFormat;
        grid.Columns[3].Format = rightFormat;
        grid.Columns[4].Format = rightFormat;

        // The inventory-code cell of each first row uses 6-point text.
        var itemCodeFont = new PdfTrueTypeFont(new Font("Arial", 6));

        // Layout 1 works through rows in groups of three per PO line: index mod 3 gives 0 for the
        // item row, 1 for the manufacturer row and 2 for the memo row.
        if (AppSettings.SysPoLayout == 1)
        {
            for (var i = 0; i < grid.Rows.Count; i++)
            {
                if (i % 3 == 0)
                {
                    var cell     = grid.Rows[i].Cells[0];
                    cell.Style.Font = itemCodeFont;

                    var hasItemCode      = string.IsNullOrWhiteSpace(cell.Value?.ToString()) is false;
                    // The row after a first row always exists, because every line adds at least
                    // two rows and the totals row is added only after this loop.
                    var nextRowHasItemNo = string.IsNullOrEmpty(grid.Rows[i + 1].Cells[0].Value?.ToString()) is false;

                    var showBarcode = useInvBarcode && hasItemCode;

                    // Quantity, price and amount (and description, unless a barcode takes that
                    // cell) span down into the second row, so their values cover both rows.
                    for (var cellInd = showBarcode ? 2 : 1; cellInd < grid.Rows[i].Cells.Count; cellInd++)
                    {
                        grid.Rows[i].Cells[cellInd].RowSpan = 2;
                    }

                    // Barcode rows get a fixed 22-point height for the 18-point barcode. If the
                    // manufacturer number exists, the code is bottom-aligned so it sits just above
                    // that number. Otherwise the code cell spans both rows.
                    if (showBarcode)
                    {
                        grid.Rows[i].Height    = 22;
                        cell.StringFormat = leftFormat;
                    }
                    else if (nextRowHasItemNo)
                    {
                        cell.StringFormat = combineWithoutWrapFormat;
                    }
                    else
                    {
                        cell.RowSpan = 2;
                    }
                }
                else if (i % 3 == 1)
                {
                    // The second row is collapsed to zero height when no barcode is in use, it has
                    // no manufacturer number, and the row above has an item code. In that case the
                    // spans from the row above already cover every one of its cells.
                    var hasPrevItemCode = string.IsNullOrWhiteSpace(grid.Rows[i - 1].Cells[0].Value?.ToString()) is false;
                    if ((useInvBarcode && hasPrevItemCode) is false && string.IsNullOrEmpty(grid.Rows[i].Cells[0].Value?.ToString()) && hasPrevItemCode)
                    {
                        grid.Rows[i].Height = 0;
                    }
                }
                else
                {
                    // A memo row with no memo text is collapsed. Otherwise its text spans the
                    // Description, Qty and Price Each columns.
                    if (string.IsNullOrEmpty(grid.Rows[i].Cells[1].Value?.ToString()))
                    {
                        grid.Rows[i].Height = 0;
                    }

                    grid.Rows[i].Cells[1].ColumnSpan = 3;
                }
            }
        }
        else
        {
            // Same rules for layouts other than 1, with two rows per PO line and no memo row.
            for (var i = 0; i < grid.Rows.Count; i++)
            {
                if (i % 2 == 0)
                {
                    var cell     = grid.Rows[i].Cells[0];
                    cell.Style.Font = itemCodeFont;

                    var hasItemCode      = string.IsNullOrWhiteSpace(cell.Value?.ToString()) is false;
                    var nextRowHasItemNo = string.IsNullOrEmpty(grid.Rows[i + 1].Cells[0].Value?.ToString()) is false;

                    var showBarcode = useInvBarcode && hasItemCode;

                    for (var cellInd = showBarcode ? 2 : 1; cellInd < grid.Rows[i].Cells.Count; cellInd++)
                    {
                        grid.Rows[i].Cells[cellInd].RowSpan = 2;
                    }

                    if (showBarcode)
                    {
                        grid.Rows[i].Height = 22;
                        cell.StringFormat   = leftFormat;
                    }
                    else if (nextRowHasItemNo)
                    {
                        cell.StringFormat = combineWithoutWrapFormat;
                    }
                    else
                    {
                        cell.RowSpan = 2;
                    }
                }
                else
                {
                    var hasPrevItemCode = string.IsNullOrWhiteSpace(grid.Rows[i - 1].Cells[0].Value?.ToString()) is false;
                    if ((useInvBarcode && hasPrevItemCode) is false && string.IsNullOrEmpty(grid.Rows[i].Cells[0].Value?.ToString()) && hasPrevItemCode)
                    {
                        grid.Rows[i].Height = 0;
                    }
                }
            }
        }

        // The totals row gets the header's height. As the last row, it is skipped by the
        // begin-cell handlers and gets no barcode because its column 0 is empty.
        var rowHeight = grid.Headers[0].Height;

        var bottomRow = grid.Rows.Add();
        bottomRow.Height = rowHeight;

        PdfTrueTypeFont totalFont = new(new Font("Arial", 11, FontStyle.Bold));
        bottomRow.Style.Font  = totalFont;
        bottomRow.Cells[3].Value = "Total: ";
        // Total rounded half away from zero, so 10.125 shows as "$ 10.13".
        bottomRow.Cells[4].Value = $"$ {Math.Round(runtotal, 2, MidpointRounding.AwayFromZero)}";

        // The grid breaks onto new pages as it fills each one, instead of being cut off at the
        // first page.
        PdfGridLayoutFormat layoutFormat = new PdfGridLayoutFormat
        {
            Break  = PdfLayoutBreakType.FitPage,
            Layout = PdfLayoutType.Paginate
        };

        // The setting's number is cast straight to the Syncfusion built-in grid style enum.
        var tblStyle = AppSettings.SysPoGridStyle;

        if (AppSettings.SysPoLayout == 1)
        {
            // Handlers are attached just for this draw and removed after it, so one order's
            // handlers are not kept on the grid.
            grid.BeginCellLayout += ThreeRowBandingBeginCellLayout;
            grid.EndCellLayout   += ThreeRowBandingEndCellLayout;
        }
        else
        {
            grid.BeginCellLayout += TwoRowBandingBeginCellLayout;
            grid.EndCellLayout   += TwoRowBandingEndCellLayout;
        }

        // The style is applied before drawing, because the end-cell handlers take their two band
        // colours from the brushes of rows 0 and 1 as they are when the first data cell is laid
        // out.
        grid.ApplyBuiltinStyle((PdfGridBuiltinStyle) tblStyle);

        // The bounds use the full client size from the grid's starting point. Pagination carries
        // any overflow to new pages.
        RectangleF tableRect = new(position, new SizeF(page.GetClientSize().Width, page.GetClientSize().Height));

        PdfLayoutResult result = grid.Draw(page, tableRect, layoutFormat);

        if (AppSettings.SysPoLayout == 1)
        {
            grid.BeginCellLayout -= ThreeRowBandingBeginCellLayout;
            grid.EndCellLayout   -= ThreeRowBandingEndCellLayout;
        }
        else
        {
            grid.BeginCellLayout -= TwoRowBandingBeginCellLayout;
            grid.EndCellLayout   -= TwoRowBandingEndCellLayout;
        }

        // Set back so the next order's grid is repainted on its first data cell.
        _resetBanding = true;

        // Comments are printed only in layout 1. The notes are measured against the full client
        // area for word wrap.
        if (AppSettings.SysPoLayout == 1 && string.IsNullOrEmpty(poHeader.Notes) is false)
        {
            PdfStringFormat textFormat = new PdfStringFormat
            {
                WordWrap = PdfWordWrapType.Word
            };

            SizeF clientSize = new(page.GetClientSize().Width, page.GetClientSize().Height);

            var size = addressFont.MeasureString(poHeader.Notes, clientSize, textFormat);

            // result.Page is the page where the grid ended, which can be a later page than the
            // first.
            page = result.Page;

            // The "Comments:" label goes 15 points below the grid and the text another 15 below
            // that.
            PointF location = new(result.Bounds.Left, result.Bounds.Bottom + 15);

            RectangleF textBounds = new(location.X, location.Y + 15, size.Width, size.Height);

            // If the text would come within 10 points of the client-area bottom, a new page is
            // added and the label and text restart at y = 0 and y = 15.
            if (textBounds.Bottom + 10 >= page.GetClientSize().Height)
            {
                page = template.Pages.Add();

                location.Y   = 0;
                textBounds.Y = 15;
            }

            page.Graphics.DrawString("Comments:", addressFont, brush, location);
            page.Graphics.DrawString(poHeader.Notes, addressFont, brush, textBounds, textFormat);
        }

        return template;
    }


    /// <summary>
    /// Scales an image uniformly to fit inside the bounds. For example, a 400 x 200 image in 100 x
    /// 100 bounds gives factors 0.5 (height) and 0.25 (width); the smaller, 0.25, yields 100 x 50.
    /// </summary>
    private static SizeF GetScaledImageSize(float boundsWidth, float boundsHeight, float actualWidth, float actualHeight)
    {
        var resizeHeight = boundsHeight / actualHeight;
        var resizeWidth  = boundsWidth  / actualWidth;

        var resizeFactor = Math.Min(resizeHeight, resizeWidth);

        var finalWidth  = actualWidth  * resizeFactor;
        var finalHeight = actualHeight * resizeFactor;

        return new SizeF(finalWidth, finalHeight);
    }

    /// <summary>
    /// Removes dashes, parentheses and spaces, parses the rest as a number, and formats it with a
    /// leading space. "123-456-7890" becomes " (123) 456-7890", and a seven-digit number gives " ()
    /// 456-7890". Any failure, such as letters or a null input, returns the input unchanged.
    /// </summary>
    private static string GetFormattedPhoneNbr(string phoneNbr)
    {
        try
        {
            var nbr = phoneNbr.Replace("-", string.Empty);
            nbr = nbr.Replace("(", string.Empty);
            nbr = nbr.Replace(")", string.Empty);
            nbr = nbr.Replace(" ", "");

            return $"{long.Parse(nbr): (###) ###-####}";
        }
        catch
        {
            return phoneNbr;
        }
    }

    /// <summary>
    /// Builds the repeating page header for layouts 0, 1 and 2. Any other layout value gets an
    /// empty 0 x 0 element. Each layout shows the logo (if any), the organisation name, the PO
    /// number, a Code 39 barcode of the PO number between P and O, and the date and reference
    /// numbers.
    /// </summary>
    private static PdfPageTemplateElement GetHeaderTemplate(POHeader poHeader, byte[] orgLogoBytes, PdfSolidBrush brush, PdfTrueTypeFont addressFont)
    {
        var sysPoLayout = AppSettings.SysPoLayout;

        switch (sysPoLayout)
        {
            case 0:
            {
                PdfTrueTypeFont sysFont = new(new Font("Arial", 20, FontStyle.Bold));

                PdfTrueTypeFont helvetica = new(new Font("Arial", 15, FontStyle.Bold));

                // Layout 0 uses a 140-tall header. The logo fits 100 x 100 at the left, the name
                // sits beside it, the PO number and barcode are at x = 345, and the vendor block
                // is below them.
                RectangleF rect1 = new(0, 0, 612, 140);

                PointF point1  = new(0,   0);
                RectangleF rect4 = new(110, 0, 215, 120);

                PointF point4  = new(345, 0);

                PointF point5    = new(345, 20);

                PointF point6    = new(345, 50);
                RectangleF rect6 = new(360, 65, 250, 115);

                var template = new PdfPageTemplateElement(rect1);

                var orgLogoString = orgLogoBytes != null ? new MemoryStream(orgLogoBytes) : null;
                var orgLogo       = orgLogoString != null ? new PdfBitmap(orgLogoString) : null;

                if (orgLogo != null)
                {
                    var imageSize = GetScaledImageSize(100, 100, orgLogo.Width, orgLogo.Height);
                    template.Graphics.DrawImage(orgLogo, point1, imageSize);
                }

                var orgName = AppSettings.OrgName;

                template.Graphics.DrawString(orgName, sysFont, brush, rect4);

                var text = $"Purchase Order: {poHeader.PONumber}";

                template.Graphics.DrawString(text, helvetica, brush, point4);

                PdfCode39Barcode barcode = new()
                {
                    BarHeight           = 25,
                    Text                = $"P{poHeader.PONumber}O",
                    TextDisplayLocation = TextLocation.None
                };

                barcode.Draw(template.Graphics, point5);

                if (poHeader.VendorRecord != null)
                {
                    var lineText = string.Empty;
                    if (string.IsNullOrEmpty(poHeader.VendorRecord.VndName) == false)
                    {
                        lineText += poHeader.VendorRecord.VndName + Environment.NewLine;
                    }

                    lineText += StringExtensions.BuildAddressForDisplay(poHeader.VendorRecord.VndAddr1, poHeader.VendorRecord.VndAddr2,
                                                       poHeader.VendorRecord.VndCity, poHeader.VendorRecord.VndState,
                                                       poHeader.VendorRecord.VndZip);

                    lineText += Environment.NewLine;

                    if (string.IsNullOrEmpty(poHeader.VendorRecord.VndPhone) == false)
                    {
                        lineText += "Ph: " + GetFormattedPhoneNbr(poHeader.VendorRecord.VndPhone) + "     ";
                    }

                    if (string.IsNullOrEmpty(poHeader.VendorRecord.VndFax) == false)
                    {
                        lineText += "Fax: " + GetFormattedPhoneNbr(poHeader.VendorRecord.VndFax) + " ";
                    }

                    template.Graphics.DrawString("Purchase From:", addressFont, brush, point6);
                    template.Graphics.DrawString(lineText, addressFont, brush, rect6);
                }

                // Date, reference PO and requisition number share one line at y = 120, separated
                // by spaces.
                var poDate = $"PO Date: {poHeader.PODate.Date:d}     ";
                PointF point7    = new(0, 120);

                if (string.IsNullOrEmpty(poHeader.ReferencePONbr) == false)
                {
                    poDate += "Ref PO #: " + poHeader.ReferencePONbr + "     ";
                }

                if (string.IsNullOrEmpty(poHeader.RequisitionNbr) == false)
                {
                    poDate += "Req #: " + poHeader.RequisitionNbr + " ";
                }

                if (string.IsNullOrEmpty(poDate) == false)
                {
                    template.Graphics.DrawString(poDate, addressFont, brush, point7);
                }

                return template;
            }
            case 1:
            {
                PdfTrueTypeFont sysFont = new(new Font("Arial", 15, FontStyle.Bold));
                PdfTrueTypeFont helvetica = new(new Font("Arial", 10, FontStyle.Bold));

                // Layout 1 uses a 70-tall header. The logo fits 50 x 50, a rule runs from x = 60
                // to 395 at y = 30, and the PO title is centred above the rule with the
                // organisation name centred below it.
                RectangleF rect1 = new(0, 0, 612, 70);

                PointF point1    = new(0,   0);
                PointF point2    = new(60,  30);
                PointF point3    = new(395, 30);
                RectangleF rect2 = new(60,  32.5f, 335, 25);
                RectangleF rect3 = new(60,  2.5f,  335, 25);
                PointF point5  = new(410, 0);

                var template = new PdfPageTemplateElement(rect1);

                var orgLogoString = orgLogoBytes != null ? new MemoryStream(orgLogoBytes) : null;
                var orgLogo       = orgLogoString != null ? new PdfBitmap(orgLogoString) : null;

                if (orgLogo != null)
                {
                    var imageSize = GetScaledImageSize(50, 50, orgLogo.Width, orgLogo.Height);
                    template.Graphics.DrawImage(orgLogo, point1, imageSize);
                }

                template.Graphics.DrawLine(new PdfPen(Color.Black), point2, point3);

                PdfStringFormat topFormat = new(PdfTextAlignment.Center, PdfVerticalAlignment.Top);
                var orgName = AppSettings.OrgName;
                template.Graphics.DrawString(orgName, helvetica, brush, rect2, topFormat);

                PdfStringFormat botFormat = new(PdfTextAlignment.Center, PdfVerticalAlignment.Bottom);
                var text = $"Purchase Order: {poHeader.PONumber}";
                template.Graphics.DrawString(text, sysFont, brush, rect3, botFormat);

                PdfCode39Barcode barcode = new()
                {
                    BarHeight           = 25,
                    Text                = $"P{poHeader.PONumber}O",
                    TextDisplayLocation = TextLocation.None
                };

                barcode.Draw(template.Graphics, point5);

                // Date, reference PO and requisition number are stacked on separate lines in a box
                // at x = 410 under the barcode.
                var poDate = $"PO Date: {poHeader.PODate.Date:d} ";
                poDate           += Environment.NewLine;
                RectangleF rect1c = new(410, 30, 200, 50);

                if (string.IsNullOrEmpty(poHeader.ReferencePONbr) == false)
                {
                    poDate += "Ref PO #: " + poHeader.ReferencePONbr + " ";
                    poDate += Environment.NewLine;
                }

                if (string.IsNullOrEmpty(poHeader.RequisitionNbr) == false)
                {
                    poDate += "Req #: " + poHeader.RequisitionNbr + " ";
                }

                if (string.IsNullOrEmpty(poDate) == false)
                {
                    template.Graphics.DrawString(poDate, addressFont, brush, rect1c);
                }

                return template;
            }

            case 2:
            {
                PdfTrueTypeFont helvetica1 = new(new Font("Arial", 10, FontStyle.Bold));
                PdfTrueTypeFont helvetica2 = new(new Font("Arial", 15, FontStyle.Bold));

                // Layout 2 uses a 130-tall header on a shaded 120-tall band. The organisation name
                // is in a box at the left, the logo is at x = 115, and a white box at the right
                // sits behind the PO number and barcode.
                RectangleF rect1 = new(0, 0, 612, 130);

                PointF point1    = new(115, 10);
                RectangleF rect2 = new(5,   10, 100, 120);

                PointF point2    = new(400, 0);

                PointF point3  = new(400, 20);

                var template = new PdfPageTemplateElement(rect1);

                PdfSolidBrush rectBrush1 = new(new PdfColor(233, 231, 206));
                RectangleF rect4 = new(0, 0, 612, 120);

                template.Graphics.DrawRectangle(rectBrush1, rect4);

                var orgLogoString = orgLogoBytes != null ? new MemoryStream(orgLogoBytes) : null;
                var orgLogo       = orgLogoString != null ? new PdfBitmap(orgLogoString) : null;

                if (orgLogo != null)
                {
                    var imageSize = GetScaledImageSize(100, 100, orgLogo.Width, orgLogo.Height);
                    template.Graphics.DrawImage(orgLogo, point1, imageSize);
                }

                var orgName = AppSettings.OrgName;

                template.Graphics.DrawString(orgName, helvetica1, brush, rect2);

                PdfSolidBrush rectBrush2 = new(new PdfColor(255, 255, 255));
                RectangleF rect5 = new(390, 0, 230, 50);

                template.Graphics.DrawRectangle(rectBrush2, rect5);

                var text = $"Purchase Order: {poHeader.PONumber}";

                template.Graphics.DrawString(text, helvetica2, brush, point2);

                PdfCode39Barcode barcode = new()
                {
                    BarHeight           = 25,
                    Text                = $"P{poHeader.PONumber}O",
                    TextDisplayLocation = TextLocation.None
                };

                barcode.Draw(template.Graphics, point3);

                var poDate = $"PO Date: {poHeader.PODate.Date:d} ";
                poDate           += Environment.NewLine;
                RectangleF rect6 = new(390, 60, 230, 60);

                if (string.IsNullOrEmpty(poHeader.ReferencePONbr) == false)
                {
                    poDate += "Ref PO #: " + poHeader.ReferencePONbr + " ";
                    poDate += Environment.NewLine;
                }

                if (string.IsNullOrEmpty(poHeader.RequisitionNbr) == false)
                {
                    poDate += "Req #: " + poHeader.RequisitionNbr + " ";
                }

                if (string.IsNullOrEmpty(poDate) == false)
                {
                    template.Graphics.DrawString(poDate, addressFont, brush, rect6);
                }

                return template;
            }

            default:

                return new PdfPageTemplateElement(0, 0);
        }
    }

    /// <summary>
    /// Builds the repeating footer with 0, 1 or 2 approval lines, set by AppSettings.SysPOApprove,
    /// followed by a "Page n of m" field.
    /// </summary>
    private static PdfPageTemplateElement GetFooterTemplate(POHeader poHeader, PdfSolidBrush brush)
    {
        PdfTrueTypeFont helvetica = new(new Font("Arial", 8, FontStyle.Bold));
        PdfTrueTypeFont italic    = new(new Font("Arial", 8, FontStyle.Bold | FontStyle.Italic));

        // The height grows 22 points per approval line, and the footer is placed at the bottom of
        // the 792-point Letter page. With 2 approval lines it is 64 tall and starts at y = 728.
        var height = (20 + (22 * AppSettings.SysPOApprove));

        var height1 = 792 - height;

        RectangleF rect1 = new(0, height1, 612, height);

        PointF point1   = new(75,  14);
        RectangleF rect2 = new(160, 14, 100, 20);

        PointF point2    = new(300, 14);
        RectangleF rect3 = new(360, 14, 75,  20);

        PointF point3 = new(75,  12);
        PointF point4 = new(435, 12);

        PointF point5 = new(0, 10);

        PdfPageTemplateElement footer = new(rect1);

        // An approved line shows the approver's name and date. An unapproved line draws a
        // signature rule with blank labels.
        if (AppSettings.SysPOApprove != 0)
        {
            if (poHeader != null && poHeader.ApprovedBy != null && poHeader.ApprovedDate.HasValue)
            {
                footer.Graphics.DrawString("Authorized Signature:", helvetica, brush, point1);
                footer.Graphics.DrawString(poHeader.ApprovedBy ?? "", italic, brush, rect2);
                footer.Graphics.DrawString("Approval Date:", helvetica, brush, point2);
                footer.Graphics.DrawString($"{poHeader.ApprovedDate:MM/dd/yyyy}", helvetica, brush, rect3);
            }
            else
            {
                footer.Graphics.DrawLine(PdfPens.Black, point3, point4);
                footer.Graphics.DrawString("Authorized Signature", helvetica, brush, point1);
                footer.Graphics.DrawString("Approval Date:", helvetica, brush, point2);
            }
        }

        // The second approval line uses the second approver fields and is placed 30 points below
        // the first.
        if (AppSettings.SysPOApprove == 2)
        {
            point1.Y   += 30;
            rect2.Y    += 30;
            point2.Y   += 30;
            rect3.Y    += 30;
            point3.Y   += 30;
            point4.Y   += 30;

            if (poHeader != null && poHeader.ApprovedBy2 != null && poHeader.ApprovedDate2.HasValue)
            {
                footer.Graphics.DrawString("Authorized Signature:", helvetica, brush, point1);
                footer.Graphics.DrawString(poHeader.ApprovedBy2 ?? "", italic, brush, rect2);
                footer.Graphics.DrawString("Approval Date:", helvetica, brush, point2);
                footer.Graphics.DrawString($"{poHeader.ApprovedDate2:MM/dd/yyyy}", helvetica, brush, rect3);
            }
            else
            {
                footer.Graphics.DrawLine(PdfPens.Black, point3, point4);
                footer.Graphics.DrawString("Authorized Signature", helvetica, brush, point1);
                footer.Graphics.DrawString("Approval Date:", helvetica, brush, point2);
            }
        }

        // The page-count line moves down 15 points per approval line: y = 10 for none, 25 for one,
        // 40 for two.
        point5.Y += (15 * AppSettings.SysPOApprove);

        //Create a page number field
        PdfPageNumberField pageNumber = new(helvetica, brush);
        //Create a page count field
        PdfPageCountField countField = new(helvetica, brush);
        //Create a composite field with the combination of page number and page count
        PdfCompositeField compositeField = new(helvetica, brush, "Page {0} of {1}", pageNumber, countField)
        {
            Bounds = footer.Bounds
        };
        //Draw the composite field in footer
        compositeField.Draw(footer.Graphics, point5);


        // The page number and count in the composite field are filled in for each page when the
        // document is rendered.
        return footer;
    }
}
