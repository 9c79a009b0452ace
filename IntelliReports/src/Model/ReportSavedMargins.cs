/*
 * Saves and restores a report's page margins, orientation, special-print and colour flags as XML
 * through a one-table DataSet. The private constructor builds the table's seven typed columns, and
 * the public one chains to it so the schema exists before any save or read. SaveMargins copies the
 * properties into a single row and writes the XML; ReadSavedMargins loads that file back into the
 * same schema, then SetupMargins copies the first row into the properties. Margins are strings in
 * the properties but doubles in the table, so values are converted on the way in and formatted on
 * the way out.
 */
using System;
using System.Data;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;

namespace IntelliReports.Model
{
    public partial class ReportSavedMargins : ObservableObject
    {
        private readonly DataSet _dsMargins = new("SavedMargins");
        private readonly DataTable _dtMargins = new("MarginData");
        [ObservableProperty]
        private string _topMargin = string.Empty;
        [ObservableProperty]
        private string _leftMargin = string.Empty;
        [ObservableProperty]
        private string _rightMargin = string.Empty;
        [ObservableProperty]
        private string _bottomMargin = string.Empty;
        [ObservableProperty]
        private bool? _isLandscape;
        [ObservableProperty]
        private bool? _useSpecialPrint;
        [ObservableProperty]
        private bool _printInColor;

        /// <summary>
        /// Column names must match those written by SaveMargins and read by SetupMargins, since
        /// ReadXml maps elements to columns by name.
        /// </summary>
        private ReportSavedMargins()
        {
            _dtMargins.Columns.Add("Top", typeof(double));
            _dtMargins.Columns.Add("Left", typeof(double));
            _dtMargins.Columns.Add("Bottom", typeof(double));
            _dtMargins.Columns.Add("Right", typeof(double));
            _dtMargins.Columns.Add("PortraitOrientation", typeof(bool));
            _dtMargins.Columns.Add("SpecialPrint", typeof(bool));
            _dtMargins.Columns.Add("PrintInColor", typeof(bool));
            _dsMargins.Tables.Add(_dtMargins);
        }

        public ReportSavedMargins(string leftMargin, string rightMargin, string bottomMargin, string topMargin)
            : this()
        {
            LeftMargin = leftMargin;
            RightMargin = rightMargin;
            BottomMargin = bottomMargin;
            TopMargin = topMargin;
        }

        public void SaveMargins(string fileLocation)
        {
            string? directory = Path.GetDirectoryName(fileLocation);
            if (directory != null)
            {
                // Creates any missing folders in the path so WriteXml can create the file.
                Directory.CreateDirectory(directory);
            }

            // Clearing first keeps the table to one row, so repeated saves replace the row rather
            // than add to it.
            _dtMargins.Clear();
            DataRow dr = _dtMargins.NewRow();

            // Blank margins leave the cell DBNull, so that element is left out of the XML;
            // otherwise the string is converted to double, e.g. "0.5" is stored as 0.5.
            if (!string.IsNullOrEmpty(TopMargin))
            {
                dr["Top"] = TopMargin;
            }

            if (!string.IsNullOrEmpty(LeftMargin))
            {
                dr["Left"] = LeftMargin;
            }

            if (!string.IsNullOrEmpty(RightMargin))
            {
                dr["Right"] = RightMargin;
            }

            if (!string.IsNullOrEmpty(BottomMargin))
            {
                dr["Bottom"] = BottomMargin;
            }

            if (IsLandscape.HasValue)
            {
                // IsLandscape is stored as-is in this column; reading copies it straight back, so
                // the value survives a round trip.
                dr["PortraitOrientation"] = IsLandscape;
            }

            if (UseSpecialPrint.HasValue)
            {
                dr["SpecialPrint"] = UseSpecialPrint;
            }

            // Non-nullable, so this column is written on every save.
            dr["PrintInColor"] = PrintInColor;

            _dtMargins.Rows.Add(dr);
            _dsMargins.WriteXml(fileLocation);
        }

        public void ReadSavedMargins(string fileLocation)
        {
            if (!File.Exists(fileLocation))
            {
                // A missing file returns early and leaves every property as it was.
                return;
            }
            // Clearing removes rows from an earlier read so Rows[0] is from this file.
            _dsMargins.Clear();
            _dsMargins.ReadXml(fileLocation);
            SetupMargins();
        }

        private void SetupMargins()
        {
            // setup defaults
            TopMargin = "0.0";
            LeftMargin = "0.0";
            RightMargin = "0.0";
            BottomMargin = "0.0";
            IsLandscape = false;
            UseSpecialPrint = false;
            PrintInColor = false;

            if (_dtMargins.Rows.Count <= 0)
                return;

            // Only the first row is used; a DBNull margin becomes an empty string through
            // ToString, not "0.0".
            DataRow dr = _dtMargins.Rows[0];
            TopMargin = dr["Top"].ToString()!;
            LeftMargin = dr["Left"].ToString()!;
            RightMargin = dr["Right"].ToString()!;
            BottomMargin = dr["Bottom"].ToString()!;

            try
            {
                // A missing element gives DBNull, whose cast throws InvalidCastException; the
                // catch turns that into false, e.g. a file without PortraitOrientation yields
                // IsLandscape false.
                IsLandscape = (bool)dr["PortraitOrientation"];
            }
            catch (InvalidCastException)
            {
                IsLandscape = false;
            }

            // next UseSpecialPrint Value
            try
            {
                UseSpecialPrint = (bool)dr["SpecialPrint"];
            }
            catch (InvalidCastException)
            {
                UseSpecialPrint = false;
            }

            // next PrintInColor Value
            try
            {
                PrintInColor = (bool)dr["PrintInColor"];
            }
            catch (InvalidCastException)
            {
                PrintInColor = false;
            }
        }
    }
}
