/*
 * Wraps a single date-picker control as a report parameter and moves its value between saved
 * parameter rows, passed-in "name=value" strings and a Stimulsoft report. The selected date lives
 * only in the private control, and every outgoing path turns it into "MM/dd/yyyy" text.
 * UpdateReportParameter is the main consumer: it validates that text and then, depending on
 * whether ReportParameter.ParamName starts with "p_" or "v_", fills stored-procedure argument
 * slots, table-keyed WHERE fragments and report variables. LoadParameter and
 * CheckForPassedInParameters both call ClearParameterData first or on a miss, so the control never
 * keeps an earlier value. The inherited ReportParameter definition must be set before any method
 * other than the constructor, SetFocus or Show runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase.WpfMessageBox;
using IntelliReports.Controls.Parameters;
using IntelliReports.Helpers;
using IntelliReports.Model;
using Galteza.Data.Tables;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using WahooORM;

namespace IntelliReports.Modules
{
    /// <summary>
    /// Single-date variant of ReportViewerParameter. It uses only the start side of
    /// RangeParameterItem and always sets the control's NoStartValue and NoEndValue flags to false.
    /// </summary>
    public class RvDateSingleParam : ReportViewerParameter
    {

        #region "Properties"
        /// <summary>
        /// The methods in this class key everything on ReportParameter.ParamName and never read
        /// this property.
        /// </summary>
        public override string ParameterName { get; set; }

        /// <summary>
        /// Created once in the constructor and handed to the UI by Show. It holds the nullable date
        /// and the SaveParameter, NoStartValue and NoEndValue flags that the other members read and
        /// reset.
        /// </summary>
        private readonly DateSingle _dateSingleControl;

        /// <summary>
        /// Forwards straight to the control's SaveParameter flag. LoadParameter sets that flag to
        /// true for saved values and ClearParameterData resets it to false, so this property
        /// reflects both.
        /// </summary>
        public override bool SaveCheck
        {
            get => _dateSingleControl.SaveParameter;
            set => _dateSingleControl.SaveParameter = value;
        }

        /// <summary>
        /// True only while ClearParameterData is resetting the control. The finally block lowers it
        /// again even if a reset throws.
        /// </summary>
        public bool ClearingParameter { get; set; } = false;

        #endregion

        #region "Methods / Functions"

        /// <summary>
        /// Only the control is built here. The ReportParameter definition comes from the base class
        /// and is not touched.
        /// </summary>
        public RvDateSingleParam()
        {
            _dateSingleControl = new DateSingle();
        }

        public override void SetFocus()
        {
            _dateSingleControl.Focus();
        }

        /// <summary>
        /// Fills only StartText. EndText is left as RangeParameterItem initialises it, and
        /// SaveParameter maps a null EndText to an empty string.
        /// </summary>
        public override RangeParameterItem GetParameterData()
        {
            RangeParameterItem rangeParameterItem =
                new RangeParameterItem();

            // A null ParameterValue yields an empty string. The "/" in the custom
            // format is replaced by the current culture's date separator.
            rangeParameterItem.StartText = _dateSingleControl.ParameterValue.HasValue ? _dateSingleControl.ParameterValue.GetValueOrDefault().ToString("MM/dd/yyyy").Trim() : string.Empty;

            return rangeParameterItem;
        }

        /// <summary>
        /// The clear comes first so that a previous date and a previous SaveParameter flag cannot
        /// leak into a freshly loaded parameter.
        /// </summary>
        public override void LoadParameter(List<RangeParameterItem> parameterValues)
        {
            ClearParameterData();
            /*If first time...load default value if there is one*/
            if (parameterValues == null || !parameterValues.Any())
            {
                // IsNullOrEmpty does not catch a whitespace-only default. Such a default passes
                // the pattern, because the pattern only rejects null, and is converted as empty
                // text.
                if (!string.IsNullOrEmpty(ReportParameter.DefaultValue))
                {
                    _dateSingleControl.ParameterValue = ReportParameter.DefaultValue?.Trim() is { } _dvDs1 ? ConvertDatetime.ToDateTime(_dvDs1.Trim()) : null;
                }
            }
            else
            {
                /*Attempt to load Saved Values*/
                if (parameterValues.Any())
                {
                    // Each saved item overwrites the control, so with several items the last one
                    // wins. A blank or whitespace StartText leaves the date null but still marks
                    // the parameter as saved.
                    foreach (RangeParameterItem rangeParameterItem in parameterValues)
                    {
                        _dateSingleControl.SaveParameter = true;
                        _dateSingleControl.ParameterValue = rangeParameterItem.StartText?.Trim() is { Length: > 0 } _svDs1 ? ConvertDatetime.ToDateTime(_svDs1.Trim()) : null;
                    }
                }
            }
        }

        /// <summary>
        /// The ?? chain falls back only on null. An empty PromptText is used as the title as it is
        /// and does not fall back to ParamName.
        /// </summary>
        public override void LoadReportParameter()
        {
            _dateSingleControl.ParameterTitle = ReportParameter.PromptText ??
                                                ReportParameter.ParamName ?? string.Empty;

            _dateSingleControl.IsRequired = ReportParameter.Required;
        }

        /// <summary>
        /// Returns false only when date validation fails and a warning has been shown. It returns
        /// true when ParamName is empty, when the prefix is neither "p_" nor "v_" (nothing is
        /// changed then), and after a successful update.
        /// </summary>
        public override bool UpdateReportParameter(StiReport theRptDocument, Window windowOwner)
        {
            if (string.IsNullOrEmpty(ReportParameter.ParamName))
                return true;

            if (ReportParameter.ParamName.StartsWith("p_") || ReportParameter.ParamName.StartsWith("v_"))
            {
                // Both collections are emptied on every call, so the argument slots and WHERE
                // fragments are rebuilt from this parameter's current value and never accumulate
                // across runs.
                ReportParameter.SpParamList.Clear();
                ReportParameter.ParamWhereList.Clear();

                // Stays empty when no date is picked. That empty value steers the later branches
                // toward clearing variables instead of filling them.
                string startDate = string.Empty;

                if (_dateSingleControl.ParameterValue != null &&
                    _dateSingleControl.ParameterValue.HasValue)
                {
                    startDate = _dateSingleControl?.ParameterValue.GetValueOrDefault().ToString("MM/dd/yyyy").Trim();
                }


                // Only the three date-like data kinds are validated. Any other DataType skips
                // straight to building arguments with the formatted text.
                if (ReportParameter.DataType ==
                    ReportParameterDefinition.DataTypeKind.DateParameter ||
                    ReportParameter.DataType ==
                    ReportParameterDefinition.DataTypeKind.TimeParameter ||
                    ReportParameter.DataType ==
                    ReportParameterDefinition.DataTypeKind.DateTimeParameter)
                {
                    if (!string.IsNullOrEmpty(startDate?.Trim()))
                    {
                        // The date was just formatted from a DateTime, so this parse re-reads that
                        // text with the same format under the current culture. When the prompt is blank, validation is
                        // skipped entirely.
                        if (!DateTime.TryParseExact(startDate?.Trim(), "MM/dd/yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out var dt))
                        {
                            WpfMessageBox.Show(windowOwner,
                                $"The value for {ReportParameter.PromptText} is not a valid Date/Time/DateTime. Please fix and try again",
                                "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);

                            return false;
                        }
                    }
                }

                // Stored-procedure arguments are built only for "p_" parameters, and only when
                // both a date and an SpParameter list exist. "v_" parameters go straight to report
                // variables.
                if (ReportParameter.ParamName.StartsWith("p_"))
                {
                    if (!string.IsNullOrEmpty(ReportParameter.SpParameter) &&
                        !string.IsNullOrEmpty(startDate))
                    {
                        // SpParameter is a comma-separated list. Each entry is passed to
                        // GetSpAndParamOrderValues untrimmed, which yields a procedure name and an
                        // argument position.
                        string[] spParamList = ReportParameter
                            .SpParameter?.Split(',');


                        if (spParamList != null)
                            foreach (string sp in spParamList)
                            {
                                var spAndOrder
                                    = ReportController.GetSpAndParamOrderValues(sp);

                                string spName = spAndOrder.spp;
                                var paramOrder = spAndOrder.orderNbr;


                                // A procedure seen for the first time gets a new position-to-value
                                // map holding just this argument.
                                if (!ReportParameter.SpParamList.ContainsKey(spName))
                                {
                                    ReportParameter.SpParamList
                                        .Add(spName, new Dictionary<int, string>()
                                        {
                                            {
                                                paramOrder,
                                                ReportController.ResolveDataType(ReportParameter.DataType,
                                                        startDate ?? string.Empty) ??
                                                    ""
                                            }
                                        });
                                }
                                else
                                {
                                    // For a known procedure, a missing or empty slot is filled. An
                                    // occupied slot has ", " plus the new value appended. For
                                    // example, if the same procedure and position appear twice in
                                    // SpParameter, the slot ends up as the value, a comma and a
                                    // space, and the value again.
                                    if (!ReportParameter.SpParamList[spName].TryGetValue(paramOrder, out var existingSpValue) || string.IsNullOrEmpty(existingSpValue))
                                    {
                                        ReportParameter.SpParamList[spName][paramOrder] =
                                            ReportController.ResolveDataType(ReportParameter.DataType,
                                                    startDate ?? string.Empty) ??
                                                "";
                                    }
                                    else
                                    {
                                        ReportParameter.SpParamList[spName][paramOrder] +=
                                            ", " + ReportController.ResolveDataType(ReportParameter.DataType,
                                                startDate ?? string.Empty);
                                    }
                                }
                            }
                    }
                }


                // This branch runs only when a date is picked, so startDate is non-empty inside
                // it. The else branch below clears the variables instead.
                if (_dateSingleControl != null &&
                    _dateSingleControl.ParameterValue != null &&
                    _dateSingleControl.ParameterValue.HasValue)
                {
                    if (ReportParameter.ParamName.StartsWith("p_"))
                    {
                        if (!string.IsNullOrEmpty(startDate) &&
                            !string.IsNullOrEmpty(ReportParameter.FieldName))
                        {
                            // FieldName is a comma-separated list. GetTableAndFieldValues splits
                            // each entry into a table name and a field name, and the fragments are
                            // grouped per table.
                            string[] fieldNameList =
                                ReportParameter.FieldName
                                    ?.Split(',');

                            if (fieldNameList != null)
                                foreach (string fn in fieldNameList)
                                {
                                    var tableFields = ReportController.GetTableAndFieldValues(fn);
                                    string tableName = tableFields.tbl;
                                    string fieldName = tableFields.fld;


                                    // A table's first field starts its fragment as "field operator
                                    // value", with the operator built from the include/exclude
                                    // setting and ParamCompareOperator. Further fields for the
                                    // same table are appended with " and ", so two fields give "f1
                                    // op v and f2 op v".
                                    if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                    {
                                        ReportParameter.ParamWhereList
                                            .Add(tableName,
                                                $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeWithCompareOperators(ReportParameter.ParamIncludeOrExclude,
                                                    ReportParameter.ParamCompareOperator)} {ReportController.ResolveDataType(ReportParameter.DataType, startDate)}");
                                    }
                                    else if (
                                        string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                    {
                                        ReportParameter.ParamWhereList[tableName] =
                                            $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeWithCompareOperators(ReportParameter.ParamIncludeOrExclude,
                                                ReportParameter.ParamCompareOperator)} {ReportController.ResolveDataType(ReportParameter.DataType, startDate)}";
                                    }
                                    else
                                    {
                                        ReportParameter.ParamWhereList[tableName] +=
                                            $" and {fieldName} {ReportController.ResolveParamIncludeOrExcludeWithCompareOperators(ReportParameter.ParamIncludeOrExclude, ReportParameter.ParamCompareOperator)} {ReportController.ResolveDataType(ReportParameter.DataType, startDate)}";
                                    }
                                }
                        }

                        // A "p_" variable receives the prompt text, ": " and the date, while a
                        // "v_" variable (below) receives the bare date. Both pass the "prompt:
                        // date" form to SetAllUserParamsVariable.
                        if (!string.IsNullOrEmpty(startDate))
                        {
                            theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value =
                                ReportParameter.PromptText + @": " + startDate;

                            SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + @": " + startDate,
                                ReportParameter.ParamName);
                        }
                        else
                        {
                            theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value =
                                string.Empty;
                        }


                        // The sibling name swaps the two-character prefix for "l_", so
                        // "p_ShipDate" looks up "l_ShipDate". The lookup is skipped in design
                        // mode, and nothing happens when no variable has that name.
                        if (!ReportController.IsDesignMode)
                        {
                            var siblingVariable = theRptDocument
                                .Dictionary.Variables
                                .ToList()
                                .Where(c => c.Name.Equals("l_" +
                                                          ReportParameter.ParamName.Substring(2,
                                                              ReportParameter.ParamName.Length - 2)))
                                .FirstOrDefault();

                            if (siblingVariable != null)
                            {
                                if (!string.IsNullOrEmpty(startDate))
                                {
                                    siblingVariable.Value = startDate;
                                }
                                else
                                {
                                    siblingVariable.Value = string.Empty;
                                }
                            }
                        }
                    }
                    else if (ReportParameter.ParamName.StartsWith("v_"))
                    {
                        // Same flow as the "p_" branch, minus the WHERE fragments and with the
                        // bare date stored in the variable itself.
                        if (!string.IsNullOrEmpty(startDate?.Trim()))
                        {
                            theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = startDate;

                            SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + @": " + startDate,
                                ReportParameter.ParamName);
                        }
                        else
                        {
                            theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
                        }


                        if (!ReportController.IsDesignMode)
                        {
                            var siblingVariable = theRptDocument
                                .Dictionary.Variables.ToList()
                                .Where(c => c.Name.Equals("l_" +
                                                          ReportParameter.ParamName.Substring(2,
                                                              ReportParameter.ParamName.Length - 2)))
                                .FirstOrDefault();

                            if (siblingVariable != null)
                            {
                                if (!string.IsNullOrEmpty(startDate))
                                {
                                    siblingVariable.Value = startDate;
                                }
                                else
                                {
                                    siblingVariable.Value = string.Empty;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no date, the main variable and its "l_" sibling are blanked, and
                    // SetAllUserParamsVariable is not called.
                    if (ReportParameter.ParamName.StartsWith("p_"))
                    {
                        theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;

                        if (!ReportController.IsDesignMode)
                        {
                            var siblingVariable = theRptDocument
                                .Dictionary.Variables.ToList()
                                .Where(c => c.Name.Equals("l_" +
                                                          ReportParameter.ParamName.Substring(2,
                                                              ReportParameter.ParamName.Length - 2)))
                                .FirstOrDefault();

                            if (siblingVariable != null)
                            {
                                siblingVariable.Value = string.Empty;
                            }
                        }
                    }
                    else if (ReportParameter.ParamName.StartsWith("v_"))
                    {
                        theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value =
                            string.Empty;

                        if (!ReportController.IsDesignMode)
                        {
                            var siblingVariable = theRptDocument
                                .Dictionary.Variables.ToList()
                                .Where(c => c.Name.Equals("l_" +
                                                          ReportParameter.ParamName.Substring(2,
                                                              ReportParameter.ParamName.Length - 2)))
                                .FirstOrDefault();

                            if (siblingVariable != null)
                            {
                                siblingVariable.Value = string.Empty;
                            }
                        }
                    }
                }
            }


            return true;
        }

        /// <summary>
        /// Resets the date and all three control flags together, so the parameter looks as if it
        /// had never been loaded or passed in.
        /// </summary>
        public override void ClearParameterData()
        {
            try
            {
                ClearingParameter = true;

                _dateSingleControl.ParameterValue = null;
                _dateSingleControl.SaveParameter = false;
                _dateSingleControl.NoStartValue = false;
                _dateSingleControl.NoEndValue = false;
            }
            finally
            {
                ClearingParameter = false;
            }
        }

        /// <summary>
        /// The row is created with NewRow(true) and filled in, and this method makes no further
        /// save call on the table. StartText comes from GetParameterData, so it is stored in the
        /// same "MM/dd/yyyy" text that LoadParameter converts back later.
        /// </summary>
        public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
        {
            var paramValues = GetParameterData();

            var newSavedParamRow = savedParamDetailTable.NewRow(true);

            newSavedParamRow.Count = 0;
            newSavedParamRow.ParameterName = ReportParameter.ParamName ?? string.Empty;
            // A single date never uses the no-start or no-end options, so both flags are stored as
            // false.
            newSavedParamRow.NoStartCheck = false;
            newSavedParamRow.NoEndCheck = false;
            newSavedParamRow.StartText = paramValues.StartText ?? string.Empty;
            newSavedParamRow.EndText = paramValues.EndText ?? string.Empty;
            newSavedParamRow.SavedParamHeaderId = parameterHeaderId;
        }

        /// <summary>
        /// A date picker has no list to fill, so the connection string is ignored.
        /// </summary>
        public override void StartDropDown(string connectionString)
        {
            // Not Available
        }

        /// <summary>
        /// Adds the same control instance on every call. It is never recreated here.
        /// </summary>
        public override void Show(ref ObservableCollection<UserControl> paramControlList)
        {
            paramControlList.Add(_dateSingleControl);
        }

        /// <summary>
        /// Scans for "ParamName=value" with a case-insensitive prefix match. The first matching
        /// item ends the loop in both outcomes, so any later duplicates are ignored.
        /// </summary>
        public override bool CheckForPassedInParameters(IEnumerable<string> passedParams)
        {
            bool found = false;

            foreach (string item in passedParams)
            {
                if (item.StartsWith($@"{ReportParameter.ParamName}=", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    // Everything after the first "=" is taken, trimmed and upper-cased before
                    // conversion. A match like "p_ShipDate=" with nothing after it counts as not
                    // found.
                    string parameterValue = item.Substring(item.IndexOf('=') + 1)?.Trim().ToUpper(); 

                    if (string.IsNullOrEmpty(parameterValue?.Trim()))
                    {
                        break;
                    }
                    else
                    {
                        found = true;

                        /*We specified a passed in value*/
                        _dateSingleControl.NoStartValue = false;
                        _dateSingleControl.NoEndValue = false;
                        _dateSingleControl.ParameterValue = ConvertDatetime.ToDateTime(parameterValue);

                        break;
                    }
                }
            }

            // On a miss, including a blank match, the control is cleared so that a date from an
            // earlier load does not stay selected.
            if (!found)
            {
                /*Clear params so we can take a clean value*/
                ClearParameterData();
            }

            return found;
        }

        /// <summary>
        /// Returns an empty list when no date is picked, otherwise a single "MM/dd/yyyy" string.
        /// </summary>
        public override List<string> GetValueStrings()
        {
            List<string> theResultList = new List<string>();
            string startDate = string.Empty;

            if (_dateSingleControl.ParameterValue != null &&
                _dateSingleControl.ParameterValue.HasValue)
            {
                startDate = _dateSingleControl.ParameterValue.GetValueOrDefault().ToString("MM/dd/yyyy")?.Trim();
            }


            if (!string.IsNullOrEmpty(startDate))
            {
                theResultList.Add(startDate);
            }

            return theResultList;
        }

        #endregion
    }
}
