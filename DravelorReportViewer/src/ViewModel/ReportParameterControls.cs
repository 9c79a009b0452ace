/*
 * Holds the view-model side of report parameters and of saved page margins. ReportSavedMargins
 * keeps four margin strings and two flags. It writes them as a one-row DataSet to an XML file and
 * reads them back, resetting to zero defaults before copying the first row. ReportViewerParameter
 * is the abstract contract for a parameter kind: take the prompt from the Crystal parameter, take
 * values from saved rows or from passed-in name=value arguments, and push the final value into the
 * ReportDocument. It also supplies shared helpers that build a select statement from a table spec
 * and fill combo lists from SQL. RvDateSingleParam implements that contract over one date control
 * and maps a null date to placeholder values at each boundary.
 */
using System;
using System.Data;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace DravelorReportViewer.ViewModel
{
    using System.Collections.ObjectModel;
    using System.Security.Cryptography;
    using CrystalDecisions.CrystalReports.Engine;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using CrystalDecisions.Shared;
    using System.Globalization;
    using Microsoft.Data.SqlClient;
    using Helpers;
    using System.Windows.Documents;
    using System.IO;
    using WahooORM;

    // stores the items for a string start/end or range parameter
    public class CrystalRangeParameterItem
    {
        /// <summary>
        /// Values travel as text; the date parameter puts an invariant-culture DateTime string in
        /// StartText.
        /// </summary>
        public String StartText { get; set; }
        public String EndText { get; set; }
        public bool NoStartCheck { get; set; }
        public bool NoEndCheck { get; set; }
        public String DisplayText { get; set; }
    }

    public class ReportSavedMargins : BindableItem
    {
        #region Private Members

        /// <summary>
        /// _dsMargins owns _dtMargins; the private constructor builds the schema once so ReadXml
        /// loads into these typed columns and WriteXml emits them.
        /// </summary>
        private DataSet _dsMargins;
        private DataTable _dtMargins;

        #endregion // Private Members

        #region Public Properties

        private String _leftMargin;
        public String LeftMargin
        {
            get { return _leftMargin; }
            set { SetProperty(ref _leftMargin, value); }
        }


        private String _rightMargin;
        public String RightMargin
        {
            get { return _rightMargin; }
            set { SetProperty(ref _rightMargin, value); }
        }

        private String _bottomMargin;
        public String BottomMargin
        {
            get { return _bottomMargin; }
            set { SetProperty(ref _bottomMargin, value); }
        }

        private String _topMargin;
        public String TopMargin
        {
            get { return _topMargin; }
            set { SetProperty(ref _topMargin, value); }
        }

        // True if landscape, false for portrait
        private bool _isLandscape;
        public bool IsLandscape
        {
            get { return _isLandscape; }
            set { SetProperty(ref _isLandscape, value); }
        }

        private bool _useSpecialPrint;
        public bool UseSpecialPrint
        {
            get { return _useSpecialPrint; }
            set { SetProperty(ref _useSpecialPrint, value); }
        }

        #endregion // Public Properties

        #region Constructors

        /// <summary>
        /// Chained to the private constructor so the table schema exists before any save or read.
        /// </summary>
        public ReportSavedMargins(String leftMargin, String rightMargin, String bottomMargin, String topMargin)
            : this()
        {
            LeftMargin = leftMargin;
            RightMargin = rightMargin;
            BottomMargin = bottomMargin;
            TopMargin = topMargin;
        }

        private ReportSavedMargins()
        {
            _dsMargins = new DataSet("SavedMargins");

            _dtMargins = new DataTable("MarginData");
            _dtMargins.Columns.Add("Top", typeof(double));
            _dtMargins.Columns.Add("Left", typeof(double));
            _dtMargins.Columns.Add("Bottom", typeof(double));
            _dtMargins.Columns.Add("Right", typeof(double));
            _dtMargins.Columns.Add("PortraitOrientation", typeof(bool));
            _dtMargins.Columns.Add("SpecialPrint", typeof(bool));

            _dsMargins.Tables.Add(_dtMargins);
        }

        #endregion // Constructors

        #region Public Methods

        public void SaveMargins(String fileLocation)
        {
            var theDir = Path.GetDirectoryName(fileLocation);
            if (theDir != null)
                Directory.CreateDirectory(theDir);

            // Clearing first keeps exactly one row, the current values, in the written file.
            _dtMargins.Clear();
            var dr = _dtMargins.NewRow();
            // The margin strings are converted to the double columns on assignment, so text that
            // is not a number throws here and no file is written.
            dr["Top"] = TopMargin;
            dr["Left"] = LeftMargin;
            dr["Right"] = RightMargin;
            dr["Bottom"] = BottomMargin;
            // IsLandscape is stored in the PortraitOrientation column and SetupMargins reads that
            // same column back into IsLandscape, so the flag round-trips unchanged; existing files
            // rely on these column names.
            dr["PortraitOrientation"] = IsLandscape;
            dr["SpecialPrint"] = UseSpecialPrint;
            _dtMargins.Rows.Add(dr);
            _dsMargins.WriteXml(fileLocation);
        }

        public void ReadSavedMargins(String fileLocation)
        {
            // If the file doesn't exist, there's nothing to do.  Saved
            // settings will remain at the app default.
            if (!File.Exists(fileLocation))
                return;

            // Clearing out dataset so we don't keep adding to any new reads
            _dsMargins.Clear();

            // ReadXml fills the already-defined MarginData table, so a matching file yields double
            // and bool cells rather than plain strings.
            _dsMargins.ReadXml(fileLocation);
            SetupMargins();
        }

        #endregion // Public Methods

        #region Private Methods

        /// <summary>
        /// Every property is reset to zero margins and both flags off first, so a file with no rows
        /// leaves these defaults instead of earlier values. The doubles become strings in the
        /// current culture, so 0.5 reads back as "0.5" or "0,5" depending on the machine.
        /// </summary>
        private void SetupMargins()
        {
            TopMargin = "0.0";
            LeftMargin = "0.0";
            RightMargin = "0.0";
            BottomMargin = "0.0";
            IsLandscape = false;
            UseSpecialPrint = false;

            if (_dtMargins.Rows.Count <= 0)
                return;
            var dr = _dtMargins.Rows[0];
            TopMargin = dr["Top"].ToString();
            LeftMargin = dr["Left"].ToString();
            RightMargin = dr["Right"].ToString();
            BottomMargin = dr["Bottom"].ToString();

            try
            {
                // An empty cell comes back as DBNull, and casting that to bool throws
                // InvalidCastException, so a missing flag falls back to false; the same holds for
                // SpecialPrint below.
                IsLandscape = (bool)dr["PortraitOrientation"];
            }
            catch (InvalidCastException)
            {
                IsLandscape = false;
            }

            try
            {
                UseSpecialPrint = (bool)dr["SpecialPrint"];
            }
            catch (InvalidCastException)
            {
                UseSpecialPrint = false;
            }
        }

        #endregion // Private Methods
    }

    /// <summary>
    /// Each subclass pairs one view control with one Crystal ParameterField. In RvDateSingleParam,
    /// ParameterName, LoadCrystalParameter, SaveParameter and UpdateCrystalParameter read
    /// CrystalParameter directly, so it must be assigned before they run.
    /// </summary>
    public abstract class ReportViewerParameter
    {
        #region Public Properties

        public CrystalDecisions.Shared.ParameterField CrystalParameter { get; set; }
        public abstract string ParameterName { get; }

        #endregion // Public Properties

        public ParamDescription ParameterDescription { get; set; }

        protected String SqlStringText { get; set; }

        public abstract CrystalRangeParameterItem GetParameterData();

        /// <summary>
        /// The base does nothing; a kind that accepts a single stored value overrides it.
        /// </summary>
        public virtual void SetParameterData(CrystalRangeParameterItem paramData)
        {
        }

        public abstract void ClearParameterData();

        public abstract void LoadParameter(List<CrystalRangeParameterItem> parameterValues);

        public abstract void LoadCrystalParameter();

        public virtual void LoadDatabaseValues(String connectionString)
        {
        }

        public abstract void SetFocus();

        /// <summary>
        /// Returns whether the value was accepted into the report; the date implementation always
        /// returns true.
        /// </summary>
        public abstract bool UpdateCrystalParameter(ReportDocument theRptDocument, DravelorReportViewer.Interfaces.IMessageBoxService msgBoxService, object windowOwner, String connectionString);

        /// <summary>
        /// Null, empty or unparsable input gives "0". Otherwise the text is parsed in the current
        /// culture and rewritten in invariant form, e.g. "1,5" on a comma-decimal machine becomes
        /// "1.5".
        /// </summary>
        protected static String ValidateNbr(String aNbr)
        {
            if (string.IsNullOrEmpty(aNbr))
                return "0";
            try
            {
                aNbr = Convert.ToDecimal(aNbr).ToString(CultureInfo.InvariantCulture);
            }
            catch
            {
                return "0";
            }
            return aNbr;
        }

        /// <summary>
        /// The first comma entry must be table.column[:label], and later entries are
        /// column[:label]; labels after ':' are dropped. For example "Customers.Id:Key,Name:Label"
        /// splits into table Customers and first column Id, then adds Name, giving "select Id, Name
        /// from Customers order by Id". The first column is also the sort key.
        /// </summary>
        protected static String MakeSql(String tableString)
        {
            var columnList = tableString.Split(',');
            var subList = columnList[0].Split('.');
            var orderField = "";
            var columnString = "";
            if (subList.GetLength(0) > 1)
            {
                var orderLists = subList[1].Split(':');
                columnString = orderLists[0];
                orderField = columnString;
            }
            if (columnList.GetLength(0) > 1)
            {
                for (var i = 1; i < columnList.GetLength(0); i++)
                {
                    var fieldList = columnList[i].Split(':');
                    if (columnString != "")
                        columnString += ", ";
                    columnString += fieldList[0];

                }
            }
            return "select " + columnString + " from " + subList[0] + " order by " + orderField;
        }

        /// <summary>
        /// Each result row becomes one string: the first column, a space, then " | ", then each
        /// later column followed by a space. A row ("A1", "Alpha") becomes "A1  | Alpha ".
        /// StringSingle later cuts the text at " | " to recover the key.
        /// </summary>
        protected static void FillCombosFromSql(String connectionString, String theSql, ref ObservableCollection<String> cb1, ref ObservableCollection<String> cb2)
        {
            try
            {
                var conn = new SqlConnection(connectionString);
                conn.Open();
                var cmd = new SqlCommand(theSql, conn);

                var dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    var combinedColumnValues = "";
                    for (var i = 0; i < dr.FieldCount; i++)
                    {
                        combinedColumnValues = combinedColumnValues + dr[i].ToString().Trim() + " ";
                        if (i == 0)
                            combinedColumnValues += " | ";
                    }
                    cb1.Add(combinedColumnValues);
                    // cb2 may be null when only one list is being filled.
                    cb2?.Add(combinedColumnValues);
                }
                dr.Close();
                conn.Close();
            }
            catch
            {
                // Any failure in connecting, running or reading is caught here and reported with
                // the connection string and statement; rows added before the failure stay in the
                // lists.
                MessageBox.Show("Problem with SQL on a parameter. \nConnection String = " + connectionString + "\nSQL Statement = " + theSql, "Dravelor Report Viewer", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public abstract void SaveParameter(WahooTable<DravelorReportViewer.Model.SavedParameterDetail> savedParamDetailTable, int parameterHeaderId);

        /// <summary>
        /// Arguments are expected as name=value strings and are matched against the parameter name.
        /// </summary>
        public abstract void CheckForPassedInParameters(IEnumerable<string> passedParams);

        public abstract List<string> GetValueStrings();

        public abstract void Show(ref ObservableCollection<UserControl> paramControlList);

        #region SaveCheck Property
        public abstract bool SaveCheck { get; set; }
        #endregion
    }


    // holds the parameter descriptions
    public class ParamDescription
    {
        public List<String> ParamDescriptionList { get; set; }
    }

    /// <summary>
    /// The date control's ParameterValue is nullable. GetParameterData and GetValueStrings treat
    /// null as DateTime.MinValue, while UpdateCrystalParameter sends a fixed far-future date to the
    /// report instead.
    /// </summary>
    class RvDateSingleParam : ReportViewerParameter
    {
        DravelorReportViewer.Views.ParameterControls.DateSingle _dateSingleControl;

        public override String ParameterName
        {
            get { return CrystalParameter.Name; }
        }

        public override void SetFocus()
        {
            _dateSingleControl.Focus();

        }

        public override bool SaveCheck
        {
            get { return _dateSingleControl.SaveParameter; }
            set { _dateSingleControl.SaveParameter = value; }
        }

        public RvDateSingleParam()
        {
            _dateSingleControl = new DravelorReportViewer.Views.ParameterControls.DateSingle();
        }


        /// <summary>
        /// Formatted with the invariant culture so SetParameterData and LoadParameter can parse it
        /// back with the same culture.
        /// </summary>
        public override CrystalRangeParameterItem GetParameterData()
        {
            return new CrystalRangeParameterItem
            {
                StartText = _dateSingleControl.ParameterValue.GetValueOrDefault().ToString(CultureInfo.InvariantCulture)
            };
        }

        public override void SetParameterData(CrystalRangeParameterItem paramData)
        {
            DateTime dt;
            // If parsing fails, dt stays at DateTime.MinValue, and that value is assigned rather
            // than null.
            DateTime.TryParse(paramData.StartText, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
            _dateSingleControl.ParameterValue = dt;
        }


        public override void LoadParameter(List<CrystalRangeParameterItem> parameterValues)
        {
            if (parameterValues == null)
                return;

            // Each item overwrites the previous one, so the last entry wins. SaveParameter is set
            // to true only when the list has at least one item.
            foreach (var item in parameterValues)
            {
                DateTime dt;
                DateTime.TryParse(item.StartText, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
                _dateSingleControl.ParameterValue = dt;
                _dateSingleControl.SaveParameter = true;
            }
        }

        public override void LoadCrystalParameter()
        {
            _dateSingleControl.ParameterTitle = CrystalParameter.PromptText ?? CrystalParameter.Name;
        }

        public override bool UpdateCrystalParameter(ReportDocument theRptDocument, DravelorReportViewer.Interfaces.IMessageBoxService msgBoxService, object windowOwner, String connectionString)
        {
            CrystalParameter.CurrentValues.Clear();
            // A cleared date becomes the far-future placeholder so the report parameter still
            // receives a value.
            var dateValue = new ParameterDiscreteValue { Value = _dateSingleControl.ParameterValue ?? new DateTime(3000, 1, 1) };
            CrystalParameter.CurrentValues.Add(dateValue);

            // check to see if the date value entered needs to be added to date only parameters
            // these are parameters used to filter in the sql store procedure, not crystal reports
            foreach (ParameterField cp in theRptDocument.ParameterFields)
            {
                if (cp.ReportParameterType != ParameterType.StoreProcedureParameter)
                    continue;
                // Stored-procedure parameters are matched by the report parameter's Name prefixed
                // with "@", and only DateTime-typed ones are updated.
                if (cp.Name != "@" + CrystalParameter.Name)
                    continue;
                if (cp.ParameterValueType != ParameterValueKind.DateTimeParameter)
                    continue;
                cp.CurrentValues.Clear();
                // The raw nullable value is used here, not the far-future placeholder given to the
                // report parameter.
                var procedureValue = new ParameterDiscreteValue { Value = _dateSingleControl.ParameterValue };
                cp.CurrentValues.Add(procedureValue);
            }
            return true;
        }

        /// <summary>
        /// Resets the control so that nothing is marked for saving.
        /// </summary>
        public override void ClearParameterData()
        {
            _dateSingleControl.ParameterValue = null;
            _dateSingleControl.SaveParameter = false;
            _dateSingleControl.NoEndValue = false;
            _dateSingleControl.NoStartValue = false;
        }

        public override void SaveParameter(WahooTable<DravelorReportViewer.Model.SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
        {
            var item = GetParameterData();
            // Count is 0 for this single-value kind. EndText and the check flags keep
            // GetParameterData's defaults of null and false.
            var row = savedParamDetailTable.NewRow(generateTempPrimaryKeyValue: true);
            row.Count = 0;
            row.ParameterName = this.CrystalParameter.Name;
            row.NoEndCheck = item.NoEndCheck;
            row.NoStartCheck = item.NoStartCheck;
            row.StartText = item.StartText;
            row.EndText = item.EndText;
            row.SavedParamHeaderId = parameterHeaderId;
        }


        public override void Show(ref ObservableCollection<UserControl> paramControlList)
        {
            paramControlList.Add(_dateSingleControl);
        }

        public override void CheckForPassedInParameters(IEnumerable<String> passedParams)
        {
            // The prefix match ignores case. Only the first matching argument is used, and the
            // text after its first '=' is parsed by Convert.ToDateTime in the current culture,
            // which throws on text that is not a date.
            foreach (var param in passedParams.Where(param => param.StartsWith(CrystalParameter.Name + "=", StringComparison.CurrentCultureIgnoreCase)))
            {
                _dateSingleControl.ParameterValue = Convert.ToDateTime(param.Substring(param.IndexOf('=') + 1));
                break;
            }

        }

        public override List<string> GetValueStrings()
        {
            var valueList = new List<String>();
            var theValue = _dateSingleControl.ParameterValue.GetValueOrDefault();
            // DateTime.MinValue counts as empty, so a null or unparsed date yields an empty list.
            if (theValue.Equals(DateTime.MinValue))
                return valueList;

            valueList.Add(theValue.ToString(CultureInfo.InvariantCulture));
            return valueList;
        }
    }
}
