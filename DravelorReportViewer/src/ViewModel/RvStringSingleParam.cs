/*
 * Wraps one StringSingle control as a free-text report parameter. It fills the control's drop-down
 * from the Crystal parameter's default values or from a database query, and shows the control. It
 * then writes the typed or chosen text back into the Crystal parameter and into matching report
 * fields. LoadCrystalParameter sets the title, and LoadParameter fills the defaults and applies
 * any saved values. LoadDatabaseValues can replace the list with query results, and
 * UpdateCrystalParameter pushes the text into the report. State is shared through the single
 * control instance and the base class's CrystalParameter, ParameterDescription and SqlStringText.
 */
using DravelorReportViewer.Interfaces;
using DravelorReportViewer.Model;
using DravelorReportViewer.Views.ParameterControls;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using WahooORM;

namespace DravelorReportViewer.ViewModel
{
    /// <summary>
    /// Reportviewer class for handling a single free typed string.
    /// </summary>
    class RvStringSingleParam : ReportViewerParameter
    {
        /// <summary>
        /// The only control instance; the parameter's value lives solely in its ParameterValue, so
        /// every member reads or writes through it.
        /// </summary>
        private readonly StringSingle _stringSingleControl;

        /// <summary>
        /// The crystal parameter name.
        /// </summary>
        public override string ParameterName => CrystalParameter.Name;

        ///<summary>
        /// Creates the parameter control.
        /// </summary>
        public RvStringSingleParam()
        {
            _stringSingleControl = new StringSingle();
        }

        /// <summary>
        /// Sets the focus on the parameter.
        /// </summary>
        public override void SetFocus()
        {
            _stringSingleControl.Focus();
        }

        /// <summary>
        /// Returns the current parameter setting.
        /// </summary>
        public override CrystalRangeParameterItem GetParameterData()
        {
            // Only StartText is filled, so the other fields of the returned item keep their
            // default values.
            return new CrystalRangeParameterItem
            {
                StartText = _stringSingleControl.ParameterValue
            };
        }

        /// <summary>
        /// Passes straight through to the control's save flag; LoadParameter switches it on when
        /// saved values are applied and ClearParameterData switches it off.
        /// </summary>
        public override bool SaveCheck
        {
            get => _stringSingleControl.SaveParameter;
            set => _stringSingleControl.SaveParameter = value;
        }

        /// <summary>
        /// Loads the parameter defaults (and clears the current set).
        /// </summary>
        public override void LoadParameter(List<CrystalRangeParameterItem> parameterValues)
        {
            for (int i = 0; i < CrystalParameter.DefaultValues.Count; i++)
            {
                ParameterDiscreteValue dv = (ParameterDiscreteValue)CrystalParameter.DefaultValues[i];
                // Default values "sql!" or "table!" (any case) mark database lookups and are
                // skipped here; LoadDatabaseValues acts on them instead.
                if (dv.Value.ToString().ToLower() == "sql!" || dv.Value.ToString().ToLower() == "table!")
                { }
                else
                {
                    // The description list is read at the same index as DefaultValues, so the two
                    // lists have to line up entry for entry.
                    if (ParameterDescription.ParamDescriptionList[i] != string.Empty)
                    {
                        // With a description the item text is "value | description", e.g. default
                        // 5 with description "Week" gives "5 | Week". The chained assignment also
                        // makes it the current value, and it is added only when not already
                        // listed.
                        string itemValue = _stringSingleControl.ParameterValue = dv.Value?.ToString() + " | " + ParameterDescription.ParamDescriptionList[i];
                        string itemExisting = _stringSingleControl.ParameterComboItems.FirstOrDefault(prms => prms.Equals(itemValue));
                        if (itemExisting == null)
                            _stringSingleControl.ParameterComboItems.Add(dv.Value?.ToString() + " | " + ParameterDescription.ParamDescriptionList[i]);
                    }
                    else
                    {
                        // Without a description the raw value is added with no duplicate check.
                        _stringSingleControl.ParameterComboItems.Add(dv.Value.ToString());
                        _stringSingleControl.ParameterValue = dv.Value.ToString();
                    }
                }
            }

            // After the loop the first list item becomes the selection, replacing whatever the
            // loop last set.
            if (_stringSingleControl.ParameterComboItems.Count > 0)
            {
                _stringSingleControl.ParameterValue = _stringSingleControl.ParameterComboItems[0];
            }

            // Saved values override the defaults; with several items the last one wins. An empty
            // StartText falls back to the first list item, if any.
            if (parameterValues != null)
            {
                foreach (CrystalRangeParameterItem pi in parameterValues)
                {
                    if (string.IsNullOrEmpty(pi.StartText))
                    {
                        if (_stringSingleControl.ParameterComboItems.Any())
                            _stringSingleControl.ParameterValue = _stringSingleControl.ParameterComboItems[0];
                    }
                    else
                        _stringSingleControl.ParameterValue = pi.StartText;

                    _stringSingleControl.SaveParameter = true;
                }
            }
        }

        public override void LoadCrystalParameter()
        {
            // Falls back to the parameter name only when PromptText is null, not when it is empty.
            _stringSingleControl.ParameterTitle = CrystalParameter.PromptText ?? CrystalParameter.Name;
        }

        /// <summary>
        /// Update the Crystal parameter values from the control.
        /// </summary>
        public override bool UpdateCrystalParameter(ReportDocument theRptDocument, IMessageBoxService msgBoxService, object windowOwner, string connectionString)
        {
            // Cleared first so exactly one discrete value is sent for this parameter.
            CrystalParameter.CurrentValues.Clear();
            ParameterDiscreteValue pDiscreteValue = new ParameterDiscreteValue();

            // The text for number or currency parameters goes through ValidateNbr and is written
            // back to the control, so the shown text matches what is sent.
            if (CrystalParameter.ParameterValueType == ParameterValueKind.NumberParameter
                || CrystalParameter.ParameterValueType == ParameterValueKind.CurrencyParameter)
                _stringSingleControl.ParameterValue = ValidateNbr(_stringSingleControl.ParameterValue);

            pDiscreteValue.Value = _stringSingleControl.ParameterValue;
            CrystalParameter.CurrentValues.Add(pDiscreteValue);

            foreach (ParameterField field in theRptDocument.ParameterFields)
            {
                // A date field named "@!" plus this parameter's name gets a date looked up from
                // payrollinfo, using this parameter's text as the payroll id. For example,
                // parameter "Payroll" feeds field "@!Payroll".
                if (field.Name == "@!" + CrystalParameter.Name)
                {
                    if (field.ParameterValueType == ParameterValueKind.DateParameter)
                    {
                        ParameterDiscreteValue pDV = new ParameterDiscreteValue();
                        string sql = "";
                        try
                        {
                            sql = "select paydate from payrollinfo where payrollid=@payrollid";
                            string payDate = "";
                            using (SqlConnection conn = new SqlConnection(connectionString))
                            {
                                conn.Open();

                                using (SqlCommand Cmd = new SqlCommand(sql, conn))
                                {
                                    // When the value is null, DBNull is sent as the SQL parameter
                                    // instead.
                                    Cmd.Parameters.AddWithValue("@payrollid", (object)pDiscreteValue.Value?.ToString() ?? DBNull.Value);
                                    using (SqlDataReader SDR = Cmd.ExecuteReader())
                                    {
                                        // If several rows match, the pay date of the last row read
                                        // is kept.
                                        while (SDR.Read())
                                        {
                                            payDate = SDR[0].ToString().Trim();
                                        }
                                    }
                                }
                            }

                            // When no row or an empty date comes back, pDV is left without an
                            // assigned value but is still added to the field below.
                            if (payDate != "") pDV.Value = payDate;
                        }
                        catch
                        {
                            // Any exception is reported in a message box and the method carries
                            // on; the field still receives pDV.
                            msgBoxService.ShowWithResult(windowOwner, "Problem with SQL on a parameter. Connection String = " + connectionString + "\nSQL Statement = " + sql,
                                "Dravelor Report Viewer", MsgBoxButton.OK, MsgBoxImage.Hand);
                        }

                        field.CurrentValues.Clear();
                        field.CurrentValues.Add(pDV);
                    }
                }

                // Besides the date case, only stored procedure fields named "@" plus this name
                // with a string type get the same value; all other fields are left untouched.
                if (field.ReportParameterType != ParameterType.StoreProcedureParameter)
                { }
                else
                {
                    if (field.Name != "@" + CrystalParameter.Name)
                    {
                        continue;
                    }

                    if (field.ParameterValueType != ParameterValueKind.StringParameter)
                    {
                        continue;
                    }

                    field.CurrentValues.Clear();
                    field.CurrentValues.Add(pDiscreteValue);
                }
            }

            // Returns true on every path, including a failed date lookup.
            return true;
        }

        /// <summary>
        /// Clears the current parameter data.
        /// </summary>
        public override void ClearParameterData()
        {
            _stringSingleControl.ParameterValue = string.Empty;
            _stringSingleControl.SaveParameter = false;
            // The range flags are reset too, even though this control carries a single value.
            _stringSingleControl.NoEndValue = false;
            _stringSingleControl.NoStartValue = false;
        }

        /// <summary>
        /// Adds this parameter to the parameter table for save.
        /// </summary>
        /// <param name="savedParamDetailTable">The save parameter table.</param>
        /// <param name="parameterHeaderId">The parameter header id.</param>
        public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
        {
            // Get the parameter data
            CrystalRangeParameterItem param = GetParameterData();

            // Create a new save parameter detail
            SavedParameterDetail savedParamDetail = savedParamDetailTable.NewRow(true);

            // Set the SavedParameterDetail properties
            savedParamDetail.Count = 0;
            // The NoStart/NoEnd flags and EndText come from GetParameterData, which sets only
            // StartText, so they hold the item's defaults. Null texts are stored as empty strings.
            savedParamDetail.ParameterName = CrystalParameter.Name;
            savedParamDetail.NoEndCheck = param.NoEndCheck;
            savedParamDetail.NoStartCheck = param.NoStartCheck;
            savedParamDetail.StartText = param.StartText ?? string.Empty;
            savedParamDetail.EndText = param.EndText ?? string.Empty;
            savedParamDetail.SavedParamHeaderId = parameterHeaderId;
        }

        /// <summary>
        /// Loads the contents of the parameter drop down with a recordset from the database.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public override void LoadDatabaseValues(string connectionString)
        {
            // Scans the default values for the first "table!" or "sql!" marker and returns after
            // using it, so later markers are ignored. With no marker the drop-down is left as it
            // is.
            int i = 0;
            while (i < CrystalParameter.DefaultValues.Count)
            {
                ParameterDiscreteValue dv = (ParameterDiscreteValue)CrystalParameter.DefaultValues[i];
                if (dv.Value.ToString().ToLower() == "table!")
                {
                    // For "table!" the lowercased description at the same index is turned into a
                    // query by MakeSql.
                    SqlStringText = MakeSql(ParameterDescription.ParamDescriptionList[i].ToLower());
                    StartDropDown(connectionString);
                    return;
                }

                if (dv.Value.ToString().ToLower() != "sql!")
                {
                    i++;
                    continue;
                }

                // For "sql!" the query that ends up in SqlStringText is the lowercased description
                // text itself.
                SqlStringText = MakeSql(ParameterDescription.ParamDescriptionList[i].ToLower());
                SqlStringText = SqlStringText = ParameterDescription.ParamDescriptionList[i].ToLower();
                StartDropDown(connectionString);
                return;
            }
        }

        private void StartDropDown(string connectionString)
        {
            ObservableCollection<string> comboList = new ObservableCollection<string>();
            ObservableCollection<string> valueList = new ObservableCollection<string>();
            // The query fills both a display list and a value list; only the display list is used
            // below.
            ReportViewerParameter.FillCombosFromSql(connectionString, SqlStringText, ref comboList, ref valueList);

            // Load the combo drop down
            _stringSingleControl.ParameterComboItems.Clear();
            foreach (string s in comboList)
                _stringSingleControl.ParameterComboItems.Add(s);
        }

        /// <summary>
        /// Add the current control to the list of visible controls for display.
        /// </summary>
        /// <param name="paramControlList">The list of controls to pass in.(by ref).</param>
        public override void Show(ref ObservableCollection<UserControl> paramControlList)
        {
            // Adds the same control instance on each call.
            paramControlList.Add(_stringSingleControl);
        }

        /// <summary>
        /// Checks to see if the input parameter array had a setting for this parameter.
        /// If it did then it updates the default for this parameter object.
        /// </summary>
        /// <param name="passedParams">The parameter list.</param>
        public override void CheckForPassedInParameters(IEnumerable<string> passedParams)
        {
            foreach (string s in passedParams)
            {
                // Passed arguments take the form "Name=value" and are matched by a
                // case-insensitive prefix.
                if (!s.StartsWith(CrystalParameter.Name + "=", StringComparison.CurrentCultureIgnoreCase)) continue;

                // Everything after the first '=' is taken, e.g. "Region=North=2" for parameter
                // Region gives "North=2". If the name appears more than once, the last one wins.
                _stringSingleControl.ParameterValue = s.Substring(s.IndexOf('=') + 1);
            }
        }

        /// <summary>
        /// Get a string list of the current values.
        /// </summary>
        /// <returns>The parameter values.</returns>
        public override List<string> GetValueStrings()
        {
            List<string> stringList = new List<string>();
            // Always a one-element list holding the current text, even when that text is empty.
            stringList.Add(_stringSingleControl.ParameterValue);
            return stringList;
        }
    }
}
