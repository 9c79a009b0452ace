// Stand-in for Syncfusion.UI.Xaml.Spreadsheet.SfSpreadsheet and SfSpreadsheetRibbon
// (Syncfusion.SfSpreadsheet.WPF). The workbook is an XlsIO workbook (kept by the XlsIO stand-in in
// ClosedXML); the control shows each worksheet's used cells, as text, in a read-only grid on its
// own tab (a spreadsheet renderer is not rebuilt). The ribbon is a Ribbon with the usual tabs and
// a backstage.
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Syncfusion.Windows.Tools.Controls;
using Syncfusion.XlsIO;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Spreadsheet")]

namespace Syncfusion.UI.Xaml.Spreadsheet
{
    /// <summary>The grid of the active sheet; invalidating it redraws the sheets from the workbook.</summary>
    public class SpreadsheetGrid
    {
        private readonly SfSpreadsheet _owner;

        internal SpreadsheetGrid(SfSpreadsheet owner)
        {
            _owner = owner;
        }

        public void InvalidateCells(bool refreshAll = true) => _owner.Refresh();

        public void InvalidateVisual() => _owner.Refresh();
    }

    public class SfSpreadsheet : Grid, IDisposable
    {
        private readonly ExcelEngine _engine = new();
        private readonly TabControl _sheets = new() { TabStripPlacement = Dock.Bottom };

        public SfSpreadsheet()
        {
            Children.Add(_sheets);
            ActiveGrid = new SpreadsheetGrid(this);
        }

        public IWorkbook Workbook { get; private set; }

        public SpreadsheetGrid ActiveGrid { get; }

        /// <summary>Rows and columns a new sheet shows.</summary>
        public int DefaultRowCount { get; set; } = 100;
        public int DefaultColumnCount { get; set; } = 26;

        /// <summary>Starts a new workbook with count empty sheets.</summary>
        public void Create(int count)
        {
            Workbook?.Close();
            Workbook = _engine.Excel.Workbooks.Create(Math.Max(1, count));
            Refresh();
        }

        public void Open(Stream stream)
        {
            Workbook?.Close();
            if (stream.CanSeek)
                stream.Position = 0;
            Workbook = _engine.Excel.Workbooks.Open(stream);
            Refresh();
        }

        public void Open(string fileName)
        {
            Workbook?.Close();
            Workbook = _engine.Excel.Workbooks.Open(fileName);
            Refresh();
        }

        public void SaveAs(string fileName) => Workbook?.SaveAs(fileName);

        public void SaveAs(Stream stream) => Workbook?.SaveAs(stream);

        /// <summary>Rebuilds the tabs from the workbook's sheets.</summary>
        internal void Refresh()
        {
            var selected = _sheets.SelectedIndex;
            _sheets.Items.Clear();
            if (Workbook == null)
                return;
            foreach (var sheet in Workbook.Worksheets)
            {
                var grid = new DataGrid { IsReadOnly = true, AutoGenerateColumns = true, ItemsSource = ToTable(sheet).DefaultView, HeadersVisibility = DataGridHeadersVisibility.All };
                grid.LoadingRow += (_, e) => e.Row.Header = (e.Row.GetIndex() + 1).ToString();
                _sheets.Items.Add(new TabItem { Header = sheet.Name, Content = grid });
            }
            _sheets.SelectedIndex = selected >= 0 && selected < _sheets.Items.Count ? selected : 0;
        }

        /// <summary>The sheet's cells as text, in columns named A, B, C...</summary>
        private DataTable ToTable(IWorksheet sheet)
        {
            var rows = Math.Max(sheet.Rows.Length, DefaultRowCount);
            var columns = Math.Max(sheet.Columns.Length, DefaultColumnCount);
            var table = new DataTable(sheet.Name);
            for (var c = 1; c <= columns; c++)
                table.Columns.Add(ColumnName(c), typeof(string));
            var usedRows = sheet.Rows.Length;
            var usedColumns = sheet.Columns.Length;
            for (var r = 1; r <= rows; r++)
            {
                var values = new object[columns];
                for (var c = 1; c <= columns; c++)
                    values[c - 1] = r <= usedRows && c <= usedColumns ? sheet[r, c].Text : null;
                table.Rows.Add(values);
            }
            return table;
        }

        private static string ColumnName(int column)
        {
            var name = string.Empty;
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        public void Dispose()
        {
            _sheets.Items.Clear();
            _engine.Dispose();
            Workbook = null;
        }
    }

    /// <summary>The spreadsheet's ribbon: Home, Data and View tabs (the order the export window's RibbonTabs counts on) and a backstage.</summary>
    public class SfSpreadsheetRibbon : ContentControl
    {
        public SfSpreadsheetRibbon()
        {
            var ribbon = new Ribbon();
            foreach (var caption in new[] { "HOME", "DATA", "VIEW" })
                ribbon.Items.Add(new RibbonTab { Caption = caption });
            foreach (var item in new[] { "New", "Open", "Save As" })
                ribbon.BackStage.Items.Add(new Button { Content = item });
            Content = ribbon;
        }
    }
}

namespace Syncfusion.UI.Xaml.Spreadsheet.Parsers.Excel
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.SfSpreadsheet
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Syncfusion.SfSpreadsheet.Parser.Literals
{
    internal static class NamespacePlaceholder
    {
    }
}
