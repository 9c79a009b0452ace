// Stand-in for Syncfusion.XlsIO (ExcelEngine, workbooks, worksheets, ranges and styles): the
// spreadsheet work is handed on to ClosedXML. Ranges are addressed as in Excel ("A1", "B2:D4") or
// by 1-based row and column; a range's CellStyle writes straight into the cells, a named style
// (Styles.Add) holds settings that SetDefaultColumnStyle applies to whole columns.
using System.Collections;
using System.Data;
using System.Globalization;
using ClosedXML.Excel;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.XlsIO
{
    public class ExcelEngine : IDisposable
    {
        public IApplication Excel { get; } = new ExcelApplication();

        public void Dispose()
        {
            ((ExcelApplication)Excel).CloseAll();
            GC.SuppressFinalize(this);
        }
    }

    public interface IApplication
    {
        ExcelVersion DefaultVersion { get; set; }
        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        int Count { get; }
        IWorkbook this[int index] { get; }
        IWorkbook Create();
        IWorkbook Create(int worksheetsQuantity);
        IWorkbook Create(string[] names);
        IWorkbook Open(string fileName);
        IWorkbook Open(Stream stream);
    }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        IStyles Styles { get; }
        ExcelVersion Version { get; set; }
        void SaveAs(string fileName);
        void SaveAs(Stream stream);
        void Close();
        void Protect(bool isProtectWindow, bool isProtectContent);
    }

    public interface IWorksheets : IEnumerable<IWorksheet>
    {
        int Count { get; }
        IWorksheet this[int index] { get; }
        IWorksheet this[string sheetName] { get; }
        IWorksheet Create(string sheetName);
        IWorksheet Create();
    }

    public interface IWorksheet
    {
        string Name { get; set; }
        IRange this[string name] { get; }
        IRange this[int row, int column] { get; }
        IRange this[int row, int column, int lastRow, int lastColumn] { get; }
        IRange Range { get; }
        IRange UsedRange { get; }
        IRange[] Rows { get; }
        IRange[] Columns { get; }
        void Clear();
        void EnableSheetCalculations();
        int ImportData(IEnumerable arrObject, int firstRow, int firstColumn, bool includeHeader);
        int ImportDataTable(DataTable dataTable, bool isFieldNameShown, int firstRow, int firstColumn, bool preserveTypes);
        void SetDefaultColumnStyle(int iColumnIndex, IStyle defaultStyle);
        void SetDefaultColumnStyle(int iStartColumnIndex, int iEndColumnIndex, IStyle defaultStyle);
    }

    public interface IRange : IEnumerable<IRange>
    {
        IRange this[string name] { get; }
        IRange this[int row, int column] { get; }
        string Text { get; set; }
        string Value { get; set; }
        object Value2 { get; set; }
        double Number { get; set; }
        DateTime DateTime { get; set; }
        string Formula { get; set; }
        string NumberFormat { get; set; }
        IStyle CellStyle { get; set; }
        IBorders Borders { get; }
        int Row { get; }
        int Column { get; }
        int LastRow { get; }
        int LastColumn { get; }
        void Merge();
        void Group(ExcelGroupBy groupBy);
        void CollapseGroup(ExcelGroupBy groupBy);
        void AutofitColumns();
        void Clear();
    }

    public interface IFont
    {
        bool Bold { get; set; }
        bool Italic { get; set; }
        double Size { get; set; }
    }

    public interface IBorder
    {
        ExcelLineStyle LineStyle { get; set; }
    }

    public interface IBorders
    {
        IBorder this[ExcelBordersIndex index] { get; }
        ExcelLineStyle LineStyle { get; set; }
    }

    public interface IExtendedFormat
    {
        IFont Font { get; }
        IBorders Borders { get; }
        ExcelHAlign HorizontalAlignment { get; set; }
        ExcelVAlign VerticalAlignment { get; set; }
        string NumberFormat { get; set; }
    }

    public interface IStyle : IExtendedFormat
    {
        string Name { get; }
    }

    public interface IStyles
    {
        int Count { get; }
        IStyle this[string name] { get; }
        IStyle Add(string name);
        bool Contains(string name);
    }
}

namespace Syncfusion.XlsIO.Implementation
{
    using Syncfusion.XlsIO;

    internal sealed class ExcelApplication : IApplication
    {
        private readonly WorkbookCollection _workbooks;

        public ExcelApplication()
        {
            _workbooks = new WorkbookCollection(this);
        }

        public ExcelVersion DefaultVersion { get; set; } = ExcelVersion.Excel2007;
        public IWorkbooks Workbooks => _workbooks;

        public void CloseAll() => _workbooks.CloseAll();
    }

    internal sealed class WorkbookCollection : IWorkbooks
    {
        private readonly ExcelApplication _application;
        private readonly List<WorkbookImpl> _books = new();

        public WorkbookCollection(ExcelApplication application)
        {
            _application = application;
        }

        public int Count => _books.Count;
        public IWorkbook this[int index] => _books[index];

        public IWorkbook Create() => Create(3);

        public IWorkbook Create(int worksheetsQuantity)
            => Create(Enumerable.Range(1, Math.Max(1, worksheetsQuantity)).Select(i => "Sheet" + i).ToArray());

        public IWorkbook Create(string[] names)
        {
            var book = new XLWorkbook();
            foreach (var name in names)
                book.AddWorksheet(name);
            return Track(new WorkbookImpl(book, _application.DefaultVersion));
        }

        /// <summary>Opens an Open XML workbook, whatever its file name's extension.</summary>
        public IWorkbook Open(string fileName)
        {
            // Only Open XML workbooks can be read here, because ClosedXML reads the file.
            // Syncfusion XlsIO also opens binary .xls files, and it takes the workbook's Version
            // from the file rather than from DefaultVersion.
            using var file = File.OpenRead(fileName);
            return Track(new WorkbookImpl(new XLWorkbook(file), _application.DefaultVersion));
        }

        public IWorkbook Open(Stream stream) => Track(new WorkbookImpl(new XLWorkbook(stream), _application.DefaultVersion));

        private WorkbookImpl Track(WorkbookImpl book)
        {
            _books.Add(book);
            book.Closed += () => _books.Remove(book);
            return book;
        }

        public void CloseAll()
        {
            foreach (var book in _books.ToList())
                book.Close();
        }
    }

    internal sealed class WorkbookImpl : IWorkbook
    {
        public WorkbookImpl(XLWorkbook book, ExcelVersion version)
        {
            Book = book;
            Version = version;
            Worksheets = new WorksheetCollection(this);
            // Each workbook here starts with an empty style collection, so Count is 0 and
            // Contains("Normal") is false. Syncfusion XlsIO workbooks come with their built-in
            // styles, such as Normal.
            Styles = new StyleCollection();
        }

        public XLWorkbook Book { get; }
        public IWorksheets Worksheets { get; }
        public IStyles Styles { get; }
        /// <summary>
        /// Version is kept but changes nothing in this stub, because SaveAs never reads it.
        /// Syncfusion XlsIO writes the binary .xls format when Version is Excel97to2003.
        /// </summary>
        public ExcelVersion Version { get; set; }

        public event Action Closed;

        /// <summary>
        /// Saves in the Open XML workbook format; a name with another extension (such as .xls)
        /// gets that content under the name given.
        /// </summary>
        public void SaveAs(string fileName)
        {
            var extension = Path.GetExtension(fileName).ToLowerInvariant();
            if (extension is ".xlsx" or ".xlsm" or ".xltx" or ".xltm")
            {
                Book.SaveAs(fileName);
                return;
            }
            using var file = File.Create(fileName);
            Book.SaveAs(file);
        }

        public void SaveAs(Stream stream) => Book.SaveAs(stream);

        public void Close()
        {
            Book.Dispose();
            Closed?.Invoke();
        }

        /// <summary>
        /// Protects the workbook: the first flag locks the window layout, the second the structure
        /// (sheets cannot be added, removed or renamed).
        /// </summary>
        public void Protect(bool isProtectWindow, bool isProtectContent)
        {
            var allowed = XLWorkbookProtectionElements.Everything;
            if (isProtectWindow)
                allowed &= ~XLWorkbookProtectionElements.Windows;
            if (isProtectContent)
                allowed &= ~XLWorkbookProtectionElements.Structure;
            Book.Protect(null, XLProtectionAlgorithm.DefaultProtectionAlgorithm, allowed);
        }
    }

    internal sealed class WorksheetCollection : IWorksheets
    {
        private readonly WorkbookImpl _book;

        public WorksheetCollection(WorkbookImpl book)
        {
            _book = book;
        }

        public int Count => _book.Book.Worksheets.Count;
        public IWorksheet this[int index] => new WorksheetImpl(_book.Book.Worksheet(index + 1));
        public IWorksheet this[string sheetName] => _book.Book.TryGetWorksheet(sheetName, out var sheet) ? new WorksheetImpl(sheet) : null;
        public IWorksheet Create(string sheetName) => new WorksheetImpl(_book.Book.AddWorksheet(sheetName));
        public IWorksheet Create() => new WorksheetImpl(_book.Book.AddWorksheet());

        public IEnumerator<IWorksheet> GetEnumerator() => _book.Book.Worksheets.Select(s => (IWorksheet)new WorksheetImpl(s)).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal sealed class WorksheetImpl : IWorksheet
    {
        public WorksheetImpl(IXLWorksheet sheet)
        {
            Sheet = sheet;
        }

        public IXLWorksheet Sheet { get; }

        public string Name
        {
            get => Sheet.Name;
            set => Sheet.Name = value;
        }

        public IRange this[string name] => new RangeImpl(Sheet.Range(name));
        public IRange this[int row, int column] => new RangeImpl(Sheet.Range(row, column, row, column));
        public IRange this[int row, int column, int lastRow, int lastColumn] => new RangeImpl(Sheet.Range(row, column, lastRow, lastColumn));

        /// <summary>The whole sheet, indexed by address.</summary>
        public IRange Range => new RangeImpl(Sheet.Range(1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber));

        /// <summary>From A1 to the last used cell; A1 alone for an empty sheet.</summary>
        public IRange UsedRange
        {
            get
            {
                // In this stub the range always starts at A1. Syncfusion XlsIO's UsedRange begins
                // at the first used row and column, so its Row and Column can be above 1.
                var lastRow = Sheet.LastRowUsed()?.RowNumber() ?? 1;
                var lastColumn = Sheet.LastColumnUsed()?.ColumnNumber() ?? 1;
                return new RangeImpl(Sheet.Range(1, 1, lastRow, lastColumn));
            }
        }

        /// <summary>The used rows (from row 1), each as a range across the used columns.</summary>
        public IRange[] Rows
        {
            get
            {
                var lastRow = Sheet.LastRowUsed()?.RowNumber() ?? 0;
                var lastColumn = Math.Max(1, Sheet.LastColumnUsed()?.ColumnNumber() ?? 1);
                return Enumerable.Range(1, lastRow).Select(r => (IRange)new RangeImpl(Sheet.Range(r, 1, r, lastColumn))).ToArray();
            }
        }

        /// <summary>The used columns (from column 1), each as a range down the used rows.</summary>
        public IRange[] Columns
        {
            get
            {
                var lastColumn = Sheet.LastColumnUsed()?.ColumnNumber() ?? 0;
                var lastRow = Math.Max(1, Sheet.LastRowUsed()?.RowNumber() ?? 1);
                return Enumerable.Range(1, lastColumn).Select(c => (IRange)new RangeImpl(Sheet.Range(1, c, lastRow, c))).ToArray();
            }
        }

        public void Clear() => Sheet.Clear();

        // ClosedXML evaluates formulas when they are read or saved; there is nothing to switch.
        public void EnableSheetCalculations()
        {
        }

        /// <summary>
        /// Writes one row per object, one column per public property (in declaration order), with
        /// the property names as a header row when includeHeader. Returns the rows written.
        /// </summary>
        public int ImportData(IEnumerable arrObject, int firstRow, int firstColumn, bool includeHeader)
        {
            var items = arrObject?.Cast<object>().ToList() ?? new List<object>();
            var first = items.FirstOrDefault(i => i != null);
            if (first == null)
                return 0;
            var row = firstRow;
            if (first is IDictionary<string, object> dynamicRow)
            {
                var keys = dynamicRow.Keys.ToList();
                if (includeHeader)
                {
                    for (var c = 0; c < keys.Count; c++)
                        Sheet.Cell(row, firstColumn + c).SetValue(keys[c]);
                    row++;
                }
                foreach (var item in items.OfType<IDictionary<string, object>>())
                {
                    for (var c = 0; c < keys.Count; c++)
                        Sheet.Cell(row, firstColumn + c).Value = CellValue.From(item.TryGetValue(keys[c], out var v) ? v : null);
                    row++;
                }
                return row - firstRow;
            }
            var properties = first.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
            if (includeHeader)
            {
                for (var c = 0; c < properties.Length; c++)
                    Sheet.Cell(row, firstColumn + c).SetValue(properties[c].Name);
                row++;
            }
            foreach (var item in items)
            {
                for (var c = 0; c < properties.Length && item != null; c++)
                    Sheet.Cell(row, firstColumn + c).Value = CellValue.From(properties[c].GetValue(item));
                row++;
            }
            return row - firstRow;
        }

        /// <summary>Writes the table's rows (and its column names first when isFieldNameShown).</summary>
        public int ImportDataTable(DataTable dataTable, bool isFieldNameShown, int firstRow, int firstColumn, bool preserveTypes)
        {
            var row = firstRow;
            if (isFieldNameShown)
            {
                for (var c = 0; c < dataTable.Columns.Count; c++)
                    Sheet.Cell(row, firstColumn + c).SetValue(dataTable.Columns[c].ColumnName);
                row++;
            }
            foreach (DataRow dataRow in dataTable.Rows)
            {
                for (var c = 0; c < dataTable.Columns.Count; c++)
                {
                    var value = dataRow[c] == DBNull.Value ? null : dataRow[c];
                    Sheet.Cell(row, firstColumn + c).Value = preserveTypes ? CellValue.From(value) : CellValue.From(value is string ? value : value?.ToString());
                }
                row++;
            }
            return row - firstRow;
        }

        public void SetDefaultColumnStyle(int iColumnIndex, IStyle defaultStyle) => SetDefaultColumnStyle(iColumnIndex, iColumnIndex, defaultStyle);

        public void SetDefaultColumnStyle(int iStartColumnIndex, int iEndColumnIndex, IStyle defaultStyle)
        {
            // Only styles made by Styles.Add take effect here. A range's CellStyle passed in is
            // ignored without error, whereas Syncfusion XlsIO applies any style it is given.
            if (defaultStyle is not NamedStyle named)
                return;
            for (var c = iStartColumnIndex; c <= iEndColumnIndex; c++)
                named.ApplyTo(Sheet.Column(c).Style);
        }
    }

    /// <summary>Turns .NET values into cell values (numbers, dates, booleans, text).</summary>
    internal static class CellValue
    {
        public static XLCellValue From(object value) => value switch
        {
            null => Blank.Value,
            string s => s,
            bool b => b,
            DateTime d => d,
            DateTimeOffset o => o.DateTime,
            TimeSpan t => t,
            byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal => Convert.ToDouble(value, CultureInfo.InvariantCulture),
            Enum e => e.ToString(),
            _ => value.ToString()
        };
    }

    internal sealed class RangeImpl : IRange
    {
        public RangeImpl(IXLRange range)
        {
            XRange = range;
        }

        public IXLRange XRange { get; }
        private IXLCell First => XRange.FirstCell();

        private void ForEachCell(Action<IXLCell> action)
        {
            foreach (var cell in XRange.Cells(false))
                action(cell);
        }

        public IRange this[string name] => new RangeImpl(XRange.Worksheet.Range(name));
        public IRange this[int row, int column] => new RangeImpl(XRange.Worksheet.Range(row, column, row, column));

        /// <summary>The shown text of the first cell; setting writes text to every cell.</summary>
        public string Text
        {
            get => First.GetFormattedString();
            set => ForEachCell(c => c.SetValue(value ?? string.Empty));
        }

        /// <summary>
        /// The first cell's value as text; setting stores numbers, dates and booleans as such and
        /// "=..." as a formula, as typing into a cell does.
        /// </summary>
        public string Value
        {
            get => First.Value.ToString(CultureInfo.CurrentCulture);
            set
            {
                foreach (var cell in XRange.Cells())
                {
                    if (value != null && value.StartsWith('=') && value.Length > 1)
                        cell.FormulaA1 = value[1..];
                    else if (double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var number))
                        cell.Value = number;
                    else if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out var date))
                        cell.Value = date;
                    else if (bool.TryParse(value, out var flag))
                        cell.Value = flag;
                    else
                        cell.Value = value ?? string.Empty;
                }
            }
        }

        public object Value2
        {
            get => First.Value.IsBlank ? null : First.Value.IsNumber ? First.Value.GetNumber() : First.Value.IsBoolean ? First.Value.GetBoolean() : First.Value.IsDateTime ? First.Value.GetDateTime() : First.Value.ToString(CultureInfo.CurrentCulture);
            set => ForEachCell(c => c.Value = CellValue.From(value));
        }

        public double Number
        {
            get => First.Value.IsNumber ? First.Value.GetNumber() : double.TryParse(First.Value.ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out var n) ? n : double.NaN;
            set => ForEachCell(c => c.Value = value);
        }

        public DateTime DateTime
        {
            get => First.Value.IsDateTime ? First.Value.GetDateTime() : DateTime.MinValue;
            set => ForEachCell(c => c.Value = value);
        }

        /// <summary>The formula with its leading "=".</summary>
        public string Formula
        {
            get => First.HasFormula ? "=" + First.FormulaA1 : null;
            set => ForEachCell(c => c.FormulaA1 = value != null && value.StartsWith('=') ? value[1..] : value);
        }

        public string NumberFormat
        {
            get => XRange.Style.NumberFormat.Format;
            set => XRange.Style.NumberFormat.Format = value;
        }

        public IStyle CellStyle
        {
            get => new RangeStyle(XRange);
            set
            {
                // As in SetDefaultColumnStyle, only a named style from Styles.Add is applied. Any
                // other style, such as another range's CellStyle, is dropped without error, unlike
                // in Syncfusion XlsIO.
                if (value is NamedStyle named)
                    named.ApplyTo(XRange.Style);
            }
        }

        public IBorders Borders => new RangeBorders(XRange);

        public int Row => XRange.RangeAddress.FirstAddress.RowNumber;
        public int Column => XRange.RangeAddress.FirstAddress.ColumnNumber;
        public int LastRow => XRange.RangeAddress.LastAddress.RowNumber;
        public int LastColumn => XRange.RangeAddress.LastAddress.ColumnNumber;

        public void Merge() => XRange.Merge();

        /// <summary>Groups (outlines) the range's rows or columns.</summary>
        public void Group(ExcelGroupBy groupBy)
        {
            if (groupBy == ExcelGroupBy.ByRows)
                XRange.Worksheet.Rows(Row, LastRow).Group();
            else
                XRange.Worksheet.Columns(Column, LastColumn).Group();
        }

        public void CollapseGroup(ExcelGroupBy groupBy)
        {
            if (groupBy == ExcelGroupBy.ByRows)
                XRange.Worksheet.Rows(Row, LastRow).Collapse();
            else
                XRange.Worksheet.Columns(Column, LastColumn).Collapse();
        }

        public void AutofitColumns() => XRange.Worksheet.Columns(Column, LastColumn).AdjustToContents(Row, LastRow);

        public void Clear() => XRange.Clear();

        public IEnumerator<IRange> GetEnumerator() => XRange.Cells().Select(c => (IRange)new RangeImpl(c.AsRange())).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal static class Mapping
    {
        public static XLAlignmentHorizontalValues ToX(ExcelHAlign value) => value switch
        {
            ExcelHAlign.HAlignLeft => XLAlignmentHorizontalValues.Left,
            ExcelHAlign.HAlignRight => XLAlignmentHorizontalValues.Right,
            ExcelHAlign.HAlignCenterAcrossSelection => XLAlignmentHorizontalValues.CenterContinuous,
            _ => XLAlignmentHorizontalValues.General
        };

        public static ExcelHAlign FromX(XLAlignmentHorizontalValues value) => value switch
        {
            XLAlignmentHorizontalValues.Left => ExcelHAlign.HAlignLeft,
            XLAlignmentHorizontalValues.Right => ExcelHAlign.HAlignRight,
            XLAlignmentHorizontalValues.CenterContinuous => ExcelHAlign.HAlignCenterAcrossSelection,
            _ => ExcelHAlign.HAlignGeneral
        };

        public static XLAlignmentVerticalValues ToX(ExcelVAlign value) => value switch
        {
            ExcelVAlign.VAlignTop => XLAlignmentVerticalValues.Top,
            ExcelVAlign.VAlignCenter => XLAlignmentVerticalValues.Center,
            _ => XLAlignmentVerticalValues.Bottom
        };

        public static ExcelVAlign FromX(XLAlignmentVerticalValues value) => value switch
        {
            XLAlignmentVerticalValues.Top => ExcelVAlign.VAlignTop,
            XLAlignmentVerticalValues.Center => ExcelVAlign.VAlignCenter,
            _ => ExcelVAlign.VAlignBottom
        };

        public static XLBorderStyleValues ToX(ExcelLineStyle value) => value switch
        {
            ExcelLineStyle.Medium => XLBorderStyleValues.Medium,
            ExcelLineStyle.Dotted => XLBorderStyleValues.Dotted,
            ExcelLineStyle.Double => XLBorderStyleValues.Double,
            _ => XLBorderStyleValues.None
        };
    }

    /// <summary>The style of a range: reading gives its first cell's, writing sets every cell's.</summary>
    internal sealed class RangeStyle : IStyle
    {
        private readonly IXLRange _range;

        public RangeStyle(IXLRange range)
        {
            _range = range;
        }

        /// <summary>
        /// This is a fixed value: every range reports "Normal", whatever named style was applied to
        /// it. Syncfusion XlsIO gives the name of the cell's style.
        /// </summary>
        public string Name => "Normal";
        public IFont Font => new RangeFont(_range);
        public IBorders Borders => new RangeBorders(_range);

        public ExcelHAlign HorizontalAlignment
        {
            get => Mapping.FromX(_range.FirstCell().Style.Alignment.Horizontal);
            set => _range.Style.Alignment.Horizontal = Mapping.ToX(value);
        }

        public ExcelVAlign VerticalAlignment
        {
            get => Mapping.FromX(_range.FirstCell().Style.Alignment.Vertical);
            set => _range.Style.Alignment.Vertical = Mapping.ToX(value);
        }

        public string NumberFormat
        {
            get => _range.FirstCell().Style.NumberFormat.Format;
            set => _range.Style.NumberFormat.Format = value;
        }
    }

    internal sealed class RangeFont : IFont
    {
        private readonly IXLRange _range;

        public RangeFont(IXLRange range)
        {
            _range = range;
        }

        private IXLFont FirstFont => _range.FirstCell().Style.Font;

        public bool Bold { get => FirstFont.Bold; set => _range.Style.Font.Bold = value; }
        public bool Italic { get => FirstFont.Italic; set => _range.Style.Font.Italic = value; }
        public double Size { get => FirstFont.FontSize; set => _range.Style.Font.FontSize = value; }
    }

    /// <summary>Borders of a range: the edges are the range's outer edges, the insides its inner lines.</summary>
    internal sealed class RangeBorders : IBorders
    {
        private readonly IXLRange _range;

        public RangeBorders(IXLRange range)
        {
            _range = range;
        }

        public IBorder this[ExcelBordersIndex index] => new RangeBorder(_range, index);

        public ExcelLineStyle LineStyle
        {
            // The getter always gives None in this stub, even after a set. The setter still writes
            // the outside and inside borders of the range.
            get => ExcelLineStyle.None;
            set
            {
                var style = Mapping.ToX(value);
                _range.Style.Border.OutsideBorder = style;
                _range.Style.Border.InsideBorder = style;
            }
        }
    }

    internal sealed class RangeBorder : IBorder
    {
        private readonly IXLRange _range;
        private readonly ExcelBordersIndex _index;

        public RangeBorder(IXLRange range, ExcelBordersIndex index)
        {
            _range = range;
            _index = index;
        }

        private ExcelLineStyle _style;

        public ExcelLineStyle LineStyle
        {
            // The getter gives only what was set through this same object. The Borders indexer
            // makes a new object on each access, so reading a border back yields None. Syncfusion
            // XlsIO reads the cell's border.
            get => _style;
            set
            {
                _style = value;
                var style = Mapping.ToX(value);
                var border = _range.Style.Border;
                switch (_index)
                {
                    case ExcelBordersIndex.EdgeRight:
                        _range.LastColumn().Style.Border.RightBorder = style;
                        break;
                    case ExcelBordersIndex.EdgeTop:
                        _range.FirstRow().Style.Border.TopBorder = style;
                        break;
                    case ExcelBordersIndex.EdgeBottom:
                        _range.LastRow().Style.Border.BottomBorder = style;
                        break;
                    case ExcelBordersIndex.DiagonalDown:
                        border.DiagonalDown = true;
                        border.DiagonalBorder = style;
                        break;
                }
            }
        }
    }

    /// <summary>A named style: settings kept until applied to cells or columns.</summary>
    internal sealed class NamedStyle : IStyle
    {
        private readonly NamedFont _font = new();

        public NamedStyle(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public IFont Font => _font;
        public IBorders Borders { get; } = new NamedBorders();
        public ExcelHAlign? Horizontal { get; private set; }
        public ExcelVAlign? Vertical { get; private set; }

        public ExcelHAlign HorizontalAlignment { get => Horizontal ?? ExcelHAlign.HAlignGeneral; set => Horizontal = value; }
        public ExcelVAlign VerticalAlignment { get => Vertical ?? ExcelVAlign.VAlignBottom; set => Vertical = value; }
        public string NumberFormat { get; set; }

        public void ApplyTo(IXLStyle style)
        {
            if (!string.IsNullOrEmpty(NumberFormat))
                style.NumberFormat.Format = NumberFormat;
            if (Horizontal.HasValue)
                style.Alignment.Horizontal = Mapping.ToX(Horizontal.Value);
            if (Vertical.HasValue)
                style.Alignment.Vertical = Mapping.ToX(Vertical.Value);
            _font.ApplyTo(style.Font);
            if (((NamedBorders)Borders).Style is { } line)
                style.Border.OutsideBorder = Mapping.ToX(line);
        }

        private sealed class NamedFont : IFont
        {
            public bool Bold { get; set; }
            public bool Italic { get; set; }
            public double Size { get; set; }

            public void ApplyTo(IXLFont font)
            {
                if (Bold)
                    font.Bold = true;
                if (Italic)
                    font.Italic = true;
                if (Size > 0)
                    font.FontSize = Size;
            }
        }

        private sealed class NamedBorders : IBorders
        {
            public ExcelLineStyle? Style { get; private set; }
            /// <summary>
            /// Every index gives a border backed by one shared style, which ApplyTo writes as the
            /// outside border of the cells. Syncfusion XlsIO keeps a separate line style for each
            /// edge of a named style.
            /// </summary>
            public IBorder this[ExcelBordersIndex index] => new NamedBorder(this);
            public ExcelLineStyle LineStyle { get => Style ?? ExcelLineStyle.None; set => Style = value; }

            private sealed class NamedBorder : IBorder
            {
                private readonly NamedBorders _owner;

                public NamedBorder(NamedBorders owner) => _owner = owner;

                public ExcelLineStyle LineStyle { get => _owner.LineStyle; set => _owner.LineStyle = value; }
            }
        }
    }

    internal sealed class StyleCollection : IStyles
    {
        private readonly Dictionary<string, NamedStyle> _styles = new(StringComparer.OrdinalIgnoreCase);

        public int Count => _styles.Count;

        public IStyle this[string name] => _styles.TryGetValue(name, out var style) ? style : null;

        public IStyle Add(string name)
        {
            if (_styles.ContainsKey(name))
                throw new ArgumentException($"A style named {name} already exists.", nameof(name));
            return _styles[name] = new NamedStyle(name);
        }

        public bool Contains(string name) => _styles.ContainsKey(name);
    }
}
