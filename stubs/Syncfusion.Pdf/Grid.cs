// Part of the stand-in for Syncfusion.Pdf (namespace Syncfusion.Pdf.Grid): a table drawn row by
// row with cell padding, borders, backgrounds, column and row spans, header rows repeated on new
// pages, and the begin/end cell layout events the callers use for banding and barcodes.
using System.Collections;
using System.Data;
using System.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Grid;

public class PdfPaddings
{
    public PdfPaddings()
    {
    }

    public PdfPaddings(float left, float right, float top, float bottom)
    {
        Left = left;
        Right = right;
        Top = top;
        Bottom = bottom;
    }

    public float Left { get; set; }
    public float Right { get; set; }
    public float Top { get; set; }
    public float Bottom { get; set; }

    public float All
    {
        set => Left = Right = Top = Bottom = value;
    }
}

public class PdfBorders
{
    public PdfPen Left { get; set; }
    public PdfPen Right { get; set; }
    public PdfPen Top { get; set; }
    public PdfPen Bottom { get; set; }

    public PdfPen All
    {
        set => Left = Right = Top = Bottom = value;
    }

    internal PdfBorders Clone() => new() { Left = Left, Right = Right, Top = Top, Bottom = Bottom };
}

public class PdfGridCellStyle
{
    public PdfFont Font { get; set; }
    public PdfBrush BackgroundBrush { get; set; }
    public PdfBrush TextBrush { get; set; }
    public PdfPen TextPen { get; set; }
    public PdfStringFormat StringFormat { get; set; }
    public PdfPaddings CellPadding { get; set; }
    /// <summary>
    /// Borders start with no pens, so a cell gets no lines unless a style or ApplyBuiltinStyle sets
    /// them, whereas Syncfusion's grid draws cell borders by default.
    /// </summary>
    public PdfBorders Borders { get; set; } = new();

    internal PdfGridCellStyle Clone() => new()
    {
        Font = Font,
        BackgroundBrush = BackgroundBrush,
        TextBrush = TextBrush,
        TextPen = TextPen,
        StringFormat = StringFormat,
        CellPadding = CellPadding,
        Borders = Borders?.Clone() ?? new PdfBorders()
    };
}

public class PdfGridRowStyle
{
    public PdfFont Font { get; set; }
    public PdfBrush BackgroundBrush { get; set; }
    public PdfBrush TextBrush { get; set; }
    public PdfPen TextPen { get; set; }
}

public class PdfGridStyle
{
    public PdfPaddings CellPadding { get; set; } = new(2, 2, 1, 1);
    public PdfFont Font { get; set; }
    public PdfBrush BackgroundBrush { get; set; }
    public PdfBrush TextBrush { get; set; }
    public PdfPen TextPen { get; set; }
}

public class PdfGridCell
{
    internal PdfGridCell(PdfGridRow row)
    {
        Row = row;
    }

    internal PdfGridRow Row { get; }

    public object Value { get; set; }
    public int RowSpan { get; set; } = 1;
    public int ColumnSpan { get; set; } = 1;
    public PdfGridCellStyle Style { get; set; } = new();
    public PdfStringFormat StringFormat { get; set; }
}

public class PdfGridCellCollection : IEnumerable<PdfGridCell>
{
    private readonly List<PdfGridCell> _cells = new();

    internal void Add(PdfGridCell cell) => _cells.Add(cell);

    public int Count => _cells.Count;

    public PdfGridCell this[int index] => _cells[index];

    public IEnumerator<PdfGridCell> GetEnumerator() => _cells.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class PdfGridRow
{
    private float _height = -1;

    internal PdfGridRow(PdfGrid grid)
    {
        Grid = grid;
        Cells = new PdfGridCellCollection();
        for (var i = 0; i < grid.Columns.Count; i++)
            Cells.Add(new PdfGridCell(this));
    }

    internal PdfGrid Grid { get; }

    public PdfGridCellCollection Cells { get; }

    public PdfGridRowStyle Style { get; set; } = new();

    /// <summary>The row's height: set, or measured from its cells' text.</summary>
    public float Height
    {
        get => _height >= 0 ? _height : Grid.MeasureRow(this);
        set => _height = value;
    }

    /// <summary>Adds cells up to the column count.</summary>
    internal void Fill()
    {
        while (Cells.Count < Grid.Columns.Count)
            Cells.Add(new PdfGridCell(this));
    }
}

public class PdfGridRowCollection : IEnumerable<PdfGridRow>
{
    private readonly PdfGrid _grid;
    private readonly List<PdfGridRow> _rows = new();

    internal PdfGridRowCollection(PdfGrid grid)
    {
        _grid = grid;
    }

    public int Count => _rows.Count;

    public PdfGridRow this[int index] => _rows[index];

    public PdfGridRow Add()
    {
        var row = new PdfGridRow(_grid);
        _rows.Add(row);
        return row;
    }

    public void Add(PdfGridRow row) => _rows.Add(row);

    internal void Clear() => _rows.Clear();

    public IEnumerator<PdfGridRow> GetEnumerator() => _rows.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class PdfGridHeaderCollection : IEnumerable<PdfGridRow>
{
    private readonly PdfGrid _grid;
    private readonly List<PdfGridRow> _rows = new();

    internal PdfGridHeaderCollection(PdfGrid grid)
    {
        _grid = grid;
    }

    public int Count => _rows.Count;

    public PdfGridRow this[int index] => _rows[index];

    /// <summary>Adds count header rows.</summary>
    public PdfGridRow[] Add(int count)
    {
        var added = new PdfGridRow[count];
        for (var i = 0; i < count; i++)
        {
            added[i] = new PdfGridRow(_grid);
            _rows.Add(added[i]);
        }
        return added;
    }

    internal void Clear() => _rows.Clear();

    public IEnumerator<PdfGridRow> GetEnumerator() => _rows.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class PdfGridColumn
{
    private float _width = -1;

    internal PdfGridColumn(PdfGrid grid)
    {
        Grid = grid;
    }

    internal PdfGrid Grid { get; }

    /// <summary>The column's width: set, or an equal share of the drawing width.</summary>
    public float Width
    {
        get => _width >= 0 ? _width : Grid.DefaultColumnWidth;
        set => _width = value;
    }

    internal bool WidthSet => _width >= 0;

    public PdfStringFormat Format { get; set; }
}

public class PdfGridColumnCollection : IEnumerable<PdfGridColumn>
{
    private readonly PdfGrid _grid;
    private readonly List<PdfGridColumn> _columns = new();

    internal PdfGridColumnCollection(PdfGrid grid)
    {
        _grid = grid;
    }

    public int Count => _columns.Count;

    public PdfGridColumn this[int index] => _columns[index];

    public PdfGridColumn Add()
    {
        var column = new PdfGridColumn(_grid);
        _columns.Add(column);
        foreach (var row in _grid.Headers.Concat(_grid.Rows))
            row.Fill();
        return column;
    }

    public void Add(int count)
    {
        for (var i = 0; i < count; i++)
            Add();
    }

    internal void Clear() => _columns.Clear();

    public IEnumerator<PdfGridColumn> GetEnumerator() => _columns.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public enum PdfGridBuiltinStyle
{
    TableGrid,
    TableGridLight,
    PlainTable1,
    PlainTable3,
    PlainTable4,
    PlainTable5,
}

public class PdfGridLayoutFormat : PdfLayoutFormat
{
    public PdfGridLayoutFormat()
    {
    }

    public PdfGridLayoutFormat(PdfLayoutFormat baseFormat) : base(baseFormat)
    {
    }
}

public class PdfGridLayoutResult : PdfLayoutResult
{
    public PdfGridLayoutResult(PdfPage page, RectangleF bounds) : base(page, bounds)
    {
    }
}

public class PdfGridBeginCellLayoutEventArgs : EventArgs
{
    internal PdfGridBeginCellLayoutEventArgs(PdfGraphics graphics, int rowIndex, int cellIndex, RectangleF bounds, string value, PdfGridCellStyle style, bool isHeaderRow)
    {
        Graphics = graphics;
        RowIndex = rowIndex;
        CellIndex = cellIndex;
        Bounds = bounds;
        Value = value;
        Style = style;
        IsHeaderRow = isHeaderRow;
    }

    public PdfGraphics Graphics { get; }
    public int RowIndex { get; }
    public int CellIndex { get; }
    public RectangleF Bounds { get; }
    public string Value { get; }
    public PdfGridCellStyle Style { get; set; }
    public bool IsHeaderRow { get; }
    public bool Skip { get; set; }
}

public class PdfGridEndCellLayoutEventArgs : EventArgs
{
    internal PdfGridEndCellLayoutEventArgs(PdfGraphics graphics, int rowIndex, int cellIndex, RectangleF bounds, string value, PdfGridCellStyle style, bool isHeaderRow)
    {
        Graphics = graphics;
        RowIndex = rowIndex;
        CellIndex = cellIndex;
        Bounds = bounds;
        Value = value;
        Style = style;
        IsHeaderRow = isHeaderRow;
    }

    public PdfGraphics Graphics { get; }
    public int RowIndex { get; }
    public int CellIndex { get; }
    public RectangleF Bounds { get; }
    public string Value { get; }
    public PdfGridCellStyle Style { get; }
    public bool IsHeaderRow { get; }
}

public delegate void PdfGridBeginCellLayoutEventHandler(object sender, PdfGridBeginCellLayoutEventArgs args);

public delegate void PdfGridEndCellLayoutEventHandler(object sender, PdfGridEndCellLayoutEventArgs args);

public class PdfGrid : PdfLayoutElement
{
    private object _dataSource;
    private float _drawWidth = 500;

    public PdfGrid()
    {
        Columns = new PdfGridColumnCollection(this);
        Rows = new PdfGridRowCollection(this);
        Headers = new PdfGridHeaderCollection(this);
    }

    public PdfGridColumnCollection Columns { get; }
    public PdfGridRowCollection Rows { get; }
    public PdfGridHeaderCollection Headers { get; }
    public PdfGridStyle Style { get; set; } = new();
    public bool RepeatHeader { get; set; }
    /// <summary>
    /// This flag is stored but not read here. A row that does not fit moves whole to the next page,
    /// whereas Syncfusion splits such a row across pages when this is true.
    /// </summary>
    public bool AllowRowBreakAcrossPages { get; set; } = true;

    /// <summary>
    /// A DataTable (its column names make the header) or a sequence of objects (their public
    /// properties); setting it replaces columns, header and rows.
    /// </summary>
    public object DataSource
    {
        get => _dataSource;
        set
        {
            _dataSource = value;
            Columns.Clear();
            Headers.Clear();
            Rows.Clear();
            switch (value)
            {
                case DataTable table:
                    Columns.Add(table.Columns.Count);
                    var header = Headers.Add(1)[0];
                    for (var c = 0; c < table.Columns.Count; c++)
                        header.Cells[c].Value = table.Columns[c].ColumnName;
                    foreach (DataRow dataRow in table.Rows)
                    {
                        var row = Rows.Add();
                        for (var c = 0; c < table.Columns.Count; c++)
                            row.Cells[c].Value = dataRow[c] == DBNull.Value ? null : dataRow[c];
                    }
                    break;
                case IEnumerable items when value is not string:
                    var list = items.Cast<object>().ToList();
                    var properties = list.FirstOrDefault()?.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToArray() ?? Array.Empty<System.Reflection.PropertyInfo>();
                    Columns.Add(properties.Length);
                    var head = Headers.Add(1)[0];
                    for (var c = 0; c < properties.Length; c++)
                        head.Cells[c].Value = properties[c].Name;
                    foreach (var item in list)
                    {
                        var row = Rows.Add();
                        for (var c = 0; c < properties.Length; c++)
                            row.Cells[c].Value = properties[c].GetValue(item);
                    }
                    break;
            }
        }
    }

    public event PdfGridBeginCellLayoutEventHandler BeginCellLayout;
    public event PdfGridEndCellLayoutEventHandler EndCellLayout;

    internal float DefaultColumnWidth
    {
        get
        {
            var fixedWidth = Columns.Where(c => c.WidthSet).Sum(c => c.Width);
            var free = Columns.Count(c => !c.WidthSet);
            return free == 0 ? 0 : Math.Max(10, (_drawWidth - fixedWidth) / free);
        }
    }

    /// <summary>Sets fonts, borders and (for the banded styles) row backgrounds of a named look.</summary>
    public void ApplyBuiltinStyle(PdfGridBuiltinStyle style)
    {
        var thin = new PdfPen(Color.FromArgb(191, 191, 191), 0.5f);
        var band = new PdfSolidBrush(Color.FromArgb(242, 242, 242));
        var bold = new PdfStandardFont(PdfFontFamily.Helvetica, (Style.Font?.Size ?? 8), PdfFontStyle.Bold);
        var banded = style is PdfGridBuiltinStyle.PlainTable1 or PdfGridBuiltinStyle.PlainTable3 or PdfGridBuiltinStyle.PlainTable4 or PdfGridBuiltinStyle.PlainTable5;
        var grid = style is PdfGridBuiltinStyle.TableGrid or PdfGridBuiltinStyle.TableGridLight or PdfGridBuiltinStyle.PlainTable1;
        foreach (var header in Headers)
        {
            foreach (var cell in header.Cells)
            {
                cell.Style.Font ??= bold;
                if (grid)
                    cell.Style.Borders.All = thin;
                else
                    cell.Style.Borders.Bottom = thin;
            }
        }
        for (var r = 0; r < Rows.Count; r++)
        {
            foreach (var cell in Rows[r].Cells)
            {
                if (grid)
                    cell.Style.Borders.All = thin;
                if (banded && r % 2 == 0)
                    cell.Style.BackgroundBrush = band;
            }
        }
    }

    internal override void DrawOn(PdfGraphics graphics, RectangleF bounds)
    {
        _drawWidth = bounds.Width > 0 ? bounds.Width : graphics.ClientSize.Width - bounds.X;
        var y = bounds.Y;
        foreach (var (row, index, header) in AllRows())
        {
            DrawRow(graphics, row, index, header, bounds.X, y);
            y += row.Height;
        }
    }

    private IEnumerable<(PdfGridRow Row, int Index, bool Header)> AllRows()
    {
        for (var i = 0; i < Headers.Count; i++)
            yield return (Headers[i], i, true);
        for (var i = 0; i < Rows.Count; i++)
            yield return (Rows[i], i, false);
    }

    internal override PdfLayoutResult Layout(PdfPage page, RectangleF bounds, PdfLayoutFormat format)
    {
        var client = page.GetClientSize();
        _drawWidth = bounds.Width > 0 ? bounds.Width : client.Width - bounds.X;
        var bottom = bounds.Height > 0 ? bounds.Bottom : client.Height;
        var current = page;
        var top = bounds.Y;
        var x = bounds.X;
        var y = top;
        for (var h = 0; h < Headers.Count; h++)
        {
            DrawRow(current.Graphics, Headers[h], h, true, x, y);
            y += Headers[h].Height;
        }
        for (var r = 0; r < Rows.Count; r++)
        {
            var row = Rows[r];
            var height = row.Height;
            if (height <= 0)
                continue;
            if (y + height > bottom + 0.01f && y > top && format.Layout == PdfLayoutType.Paginate)
            {
                current = PdfTextElement.NextPage(current);
                var next = format.PaginateBounds;
                var nextClient = current.GetClientSize();
                top = next.IsEmpty ? 0 : next.Y;
                x = next.IsEmpty ? bounds.X : next.X;
                bottom = next.IsEmpty || next.Height <= 0 ? nextClient.Height : next.Bottom;
                y = top;
                if (RepeatHeader)
                {
                    for (var h = 0; h < Headers.Count; h++)
                    {
                        DrawRow(current.Graphics, Headers[h], h, true, x, y);
                        y += Headers[h].Height;
                    }
                }
            }
            else if (y + height > bottom + 0.01f && format.Layout == PdfLayoutType.OnePage)
            {
                break;
            }
            DrawRow(current.Graphics, row, r, false, x, y);
            y += height;
        }
        return new PdfGridLayoutResult(current, new RectangleF(x, top, _drawWidth, y - top));
    }

    internal float MeasureRow(PdfGridRow row)
    {
        var height = 0f;
        for (var c = 0; c < row.Cells.Count && c < Columns.Count; c++)
        {
            var cell = row.Cells[c];
            if (cell.RowSpan > 1)
                continue;
            var padding = cell.Style.CellPadding ?? Style.CellPadding ?? new PdfPaddings();
            var font = FontOf(row, cell);
            var width = CellWidth(row, c) - padding.Left - padding.Right;
            var text = Convert.ToString(cell.Value) ?? string.Empty;
            var lines = string.IsNullOrEmpty(text) ? 1 : Math.Max(1, TextLayout.Wrap(text, font, Math.Max(1, width), cell.StringFormat ?? Columns[c].Format).Count);
            height = Math.Max(height, lines * font.Height + padding.Top + padding.Bottom);
        }
        return height;
    }

    private float CellWidth(PdfGridRow row, int column)
    {
        var span = Math.Max(1, row.Cells[column].ColumnSpan);
        var width = 0f;
        for (var c = column; c < Math.Min(Columns.Count, column + span); c++)
            width += Columns[c].Width;
        return width;
    }

    private PdfFont FontOf(PdfGridRow row, PdfGridCell cell)
        => cell.Style.Font ?? row.Style.Font ?? Style.Font ?? new PdfStandardFont(PdfFontFamily.Helvetica, 8);

    /// <summary>The height a cell spanning rows covers, from its row down.</summary>
    private float SpannedHeight(PdfGridRow row, int rowIndex, bool header, PdfGridCell cell)
    {
        if (cell.RowSpan <= 1 || header)
            return row.Height;
        var height = 0f;
        for (var r = rowIndex; r < Math.Min(Rows.Count, rowIndex + cell.RowSpan); r++)
            height += Rows[r].Height;
        return height;
    }

    /// <summary>Cells covered by a span from a cell before them are not drawn.</summary>
    private bool IsCovered(int rowIndex, int column, bool header)
    {
        var rows = header ? Headers.ToList() : Rows.ToList();
        for (var r = 0; r <= rowIndex; r++)
        {
            for (var c = 0; c <= column && c < rows[r].Cells.Count; c++)
            {
                if (r == rowIndex && c == column)
                    continue;
                var cell = rows[r].Cells[c];
                if (r + Math.Max(1, cell.RowSpan) > rowIndex && c + Math.Max(1, cell.ColumnSpan) > column && (r < rowIndex || c < column))
                    return true;
            }
        }
        return false;
    }

    private void DrawRow(PdfGraphics graphics, PdfGridRow row, int rowIndex, bool header, float x, float y)
    {
        if (row.Height <= 0)
            return;
        var cx = x;
        for (var c = 0; c < row.Cells.Count && c < Columns.Count; c++)
        {
            var cell = row.Cells[c];
            var columnWidth = Columns[c].Width;
            if (IsCovered(rowIndex, c, header))
            {
                cx += columnWidth;
                continue;
            }
            var bounds = new RectangleF(cx, y, CellWidth(row, c), SpannedHeight(row, rowIndex, header, cell));
            var style = cell.Style.Clone();
            style.Font ??= FontOf(row, cell);
            style.BackgroundBrush ??= row.Style.BackgroundBrush ?? Style.BackgroundBrush;
            style.TextBrush ??= row.Style.TextBrush ?? Style.TextBrush;
            var text = Convert.ToString(cell.Value) ?? string.Empty;
            var begin = new PdfGridBeginCellLayoutEventArgs(graphics, rowIndex, c, bounds, text, style, header);
            BeginCellLayout?.Invoke(this, begin);
            style = begin.Style ?? style;
            if (!begin.Skip)
            {
                if (style.BackgroundBrush != null)
                    graphics.DrawRectangle(style.BackgroundBrush, bounds);
                var padding = style.CellPadding ?? Style.CellPadding ?? new PdfPaddings();
                var inner = new RectangleF(bounds.X + padding.Left, bounds.Y + padding.Top,
                    Math.Max(1, bounds.Width - padding.Left - padding.Right), Math.Max(1, bounds.Height - padding.Top - padding.Bottom));
                graphics.DrawString(text, style.Font, style.TextPen, style.TextBrush ?? PdfBrushes.Black, inner, cell.StringFormat ?? style.StringFormat ?? Columns[c].Format);
                var borders = style.Borders ?? new PdfBorders();
                if (borders.Top != null)
                    graphics.DrawLine(borders.Top, bounds.Left, bounds.Top, bounds.Right, bounds.Top);
                if (borders.Bottom != null)
                    graphics.DrawLine(borders.Bottom, bounds.Left, bounds.Bottom, bounds.Right, bounds.Bottom);
                if (borders.Left != null)
                    graphics.DrawLine(borders.Left, bounds.Left, bounds.Top, bounds.Left, bounds.Bottom);
                if (borders.Right != null)
                    graphics.DrawLine(borders.Right, bounds.Right, bounds.Top, bounds.Right, bounds.Bottom);
            }
            EndCellLayout?.Invoke(this, new PdfGridEndCellLayoutEventArgs(graphics, rowIndex, c, bounds, text, style, header));
            cx += columnWidth;
        }
    }
}
