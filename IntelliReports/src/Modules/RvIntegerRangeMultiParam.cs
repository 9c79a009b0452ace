/*
 * Backs a report-viewer parameter holding a list of start/end ranges, wrapping one
 * IntegerRangeMulti control that owns the item list and exposing it through the
 * ReportViewerParameter overrides. Items enter the list in three ways: from saved values, from the
 * definition's comma-separated default in LoadParameter, or from "Name=value" launch arguments in
 * CheckForPassedInParameters. UpdateReportParameter checks each item against the parameter's data
 * type. It then turns the list into one parenthesised WHERE fragment per table in ParamWhereList
 * and writes a readable summary into the report variable named after the parameter. SaveParameter
 * and GetValueStrings read the same list back out; ClearParameterData empties it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using IntelliReports.Controls.Parameters;
using IntelliReports.Helpers;
using IntelliReports.Model;
using Galteza.Data.Tables;
using Stimulsoft.Report;
using WahooORM;

namespace IntelliReports.Modules
{
    /// <summary>
    /// Every override reads or writes the single wrapped control, so the control's
    /// ParameterItemList is the only state that survives between load, validation, save and display
    /// calls.
    /// </summary>
    public class RvIntegerRangeMultiParam : ReportViewerParameter
    {
        #region Fields and Properties
        /// <summary>
        /// Created once in the constructor and never replaced, so property values set on it persist
        /// across LoadParameter, UpdateReportParameter and SaveParameter calls for this parameter.
        /// </summary>
        private readonly IntegerRangeMulti _integerRangeMultiControl;
        public override string ParameterName { get; set; }

        /// <summary>
        /// Has no backing field of its own; reads and writes go straight to the control's
        /// SaveParameter flag, which LoadParameter turns on when saved values are loaded and
        /// ClearParameterData turns off.
        /// </summary>
        public override bool SaveCheck
        {
            get
            {
                return _integerRangeMultiControl.SaveParameter;
            }
            set
            {
                _integerRangeMultiControl.SaveParameter = value;
            }
        }

        /// <summary>
        /// Set only inside ClearParameterData, true while the control's values are being reset and
        /// restored to false in a finally block even if a setter throws.
        /// </summary>
        public bool ClearingParameter { get; set; }
        #endregion
        /// <summary>
        /// Gives the control a back-reference to this wrapper so the control can reach the
        /// parameter object that owns it.
        /// </summary>
        public RvIntegerRangeMultiParam()
        {
            _integerRangeMultiControl = new IntegerRangeMulti { IntegerRangeMultiParam = this };
        }

        public override void SetFocus()
        {
            _integerRangeMultiControl.Focus();
        }

        /// <summary>
        /// Returns a new empty item rather than reading the control; range data leaves this class
        /// through UpdateReportParameter, SaveParameter and GetValueStrings instead.
        /// </summary>
        public override RangeParameterItem GetParameterData()
        {
            return new RangeParameterItem();
        }

        /// <summary>
        /// Always clears the control first, so items are never merged with a previous load. Saved
        /// values take priority; the definition's default is used only when no saved values are
        /// passed in.
        /// </summary>
        public override void LoadParameter(List<RangeParameterItem> parameterValues)
        {
            ClearParameterData();

            if (parameterValues == null || !parameterValues.Any())
            {
                // The trim here only decides whether a default exists; the split below runs on the
                // untrimmed text, and each part is trimmed on its own.
                var defaultValue = ReportParameter.DefaultValue?.Trim();
                if (!string.IsNullOrEmpty(defaultValue))
                {
                    string paramStart = string.Empty;
                    string paramEnd = string.Empty;

                    // The flag flips on every comma-separated part, so parts pair up as start,
                    // end, start, end. For "1,5,10" the first two parts become "[  1  Thru  5  ]",
                    // and "10" is left over for the block after the loop.
                    var startSide = true;
                    foreach (var eachPart in ReportParameter.DefaultValue.Split(','))
                    {
                        startSide = !startSide;
                        // A new pair begins on every odd-numbered part, so both halves are blanked
                        // before the start half is stored, and no end value carries over from the
                        // previous pair.
                        if (!startSide)
                        {
                            paramStart = string.Empty;
                            paramEnd = string.Empty;
                        }
                        if (!startSide)
                        {
                            paramStart = eachPart?.Trim();
                        }
                        else
                        {
                            paramEnd = eachPart?.Trim();
                        }

                        // The flag is true again only after an end part, so an item is added once
                        // per complete pair. An empty half gets its no-value check set and shows
                        // "No Start" or "No End" in the display text.
                        if (startSide)
                        {
                            var defaultNoStartValue = string.IsNullOrEmpty(paramStart?.Trim()) ? "No Start" : paramStart?.Trim();
                            var defaultNoEndValue = string.IsNullOrEmpty(paramEnd?.Trim()) ? "No End" : paramEnd?.Trim();
                            var defaultDescriptionValue = "[  " + defaultNoStartValue.Trim() + "  Thru  " + defaultNoEndValue.Trim() + "  ]";

                            var parameterItem = new RangeParameterItem
                            {
                                StartText = paramStart?.Trim(),
                                NoStartCheck = string.IsNullOrEmpty(paramStart?.Trim()),
                                EndText = paramEnd?.Trim(),
                                NoEndCheck = string.IsNullOrEmpty(paramEnd?.Trim()),
                                DisplayText = defaultDescriptionValue
                            };
                            _integerRangeMultiControl.ParameterItemList.Add(parameterItem);
                        }
                    }
                    // An odd number of parts leaves the last start without an end. For "1,5,10"
                    // this adds "[  10  Thru  No End  ]" with NoEndCheck set, because paramEnd was
                    // blanked when that pair began.
                    if (!startSide)
                    {
                        var defaultNoStartValue = string.IsNullOrEmpty(paramStart?.Trim()) ? "No Start" : paramStart?.Trim();
                        var defaultNoEndValue = string.IsNullOrEmpty(paramEnd?.Trim()) ? "No End" : paramEnd?.Trim();
                        var defaultDescriptionValue = "[  " + defaultNoStartValue.Trim() + "  Thru  " + defaultNoEndValue.Trim() + "  ]";

                        var parameterItem = new RangeParameterItem
                        {
                            StartText = paramStart,
                            NoStartCheck = string.IsNullOrEmpty(paramStart),
                            EndText = paramEnd,
                            NoEndCheck = string.IsNullOrEmpty(paramEnd),
                            DisplayText = defaultDescriptionValue
                        };
                        _integerRangeMultiControl.ParameterItemList.Add(parameterItem);
                    }
                }
            }
            else
            {
                // Saved items go through the control's ItemAdd instead of straight into the list,
                // and SaveParameter is set so the save box starts checked when earlier values were
                // restored.
                if (parameterValues != null && parameterValues.Any())
                {
                    _integerRangeMultiControl.SaveParameter = true;
                    foreach (var parameterValue in parameterValues)
                    {
                        _integerRangeMultiControl.ItemAdd(parameterValue);
                    }
                }
            }
        }

        public override void LoadReportParameter()
        {
            // The title falls back from the prompt text to the parameter name and then to an empty
            // string.
            _integerRangeMultiControl.ParameterTitle = ReportParameter.PromptText ?? ReportParameter.ParamName ?? string.Empty;
            _integerRangeMultiControl.IsRequired = ReportParameter.Required;

            // Free entry is on only when the definition has no list query; with a query,
            // StartDropDown fills the combo items instead.
            _integerRangeMultiControl.IsFreeEntry = string.IsNullOrEmpty(ReportParameter.ListSqlStatement);
            _integerRangeMultiControl.CbIsEditable = ReportParameter.IsComboEditable;
        }
        /// <summary>
        /// Returns false at the first item that fails validation, after showing a warning, and true
        /// otherwise. It also returns true without doing anything when the parameter name does not
        /// start with "p_". Both lists are cleared first so that clauses from an earlier run never
        /// build up.
        /// </summary>
        public override bool UpdateReportParameter(StiReport theRptDocument, Window windowOwner)
        {
            if (!string.IsNullOrEmpty(ReportParameter.ParamName) && ReportParameter.ParamName.StartsWith("p_"))
            {
                ReportParameter.SpParamList.Clear();
                ReportParameter.ParamWhereList.Clear();
                var count = 0;
                // count is 1-based and only numbers the items in the warning text, for example
                // "Qty[2]" for the second item.
                foreach (var parameterItem in _integerRangeMultiControl.ParameterItemList)
                {
                    count++;
                    // An item with both sides marked as having no value has no bounds at all and
                    // is rejected before any type check.
                    if (parameterItem.NoStartCheck && parameterItem.NoEndCheck)
                    {
                        WpfMessageBox.Show(windowOwner,
                            "Both starting and ending 'No Value' check cannot" + System.Environment.NewLine +
                            "be selected for " + ReportParameter.PromptText + "[" + count.ToString() + "]." +
                            System.Environment.NewLine + "Please fix and try again",
                            "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);

                        return false;
                    }

                    // Currency sides must parse as decimal; an empty side is skipped because it
                    // means that side is open.
                    if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.CurrencyParameter)
                    {
                        if (!string.IsNullOrEmpty(parameterItem.StartText?.Trim()))
                        {
                            decimal parseMe;
                            if (!decimal.TryParse(parameterItem.StartText?.Trim(), out parseMe))
                            {
                                WpfMessageBox.Show(windowOwner, "A starting value for " + ReportParameter.PromptText + "[" + count.ToString() +
                                    "] is not a valid Currency. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return false;
                            }
                        }
                        if (!string.IsNullOrEmpty(parameterItem.EndText?.Trim()))
                        {
                            decimal parseMe;
                            if (!decimal.TryParse(parameterItem.EndText?.Trim(), out parseMe))
                            {
                                WpfMessageBox.Show(windowOwner, "An ending value for " + ReportParameter.PromptText + "[" + count.ToString() +
                                    "] is not a valid Currency. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return false;
                            }
                        }
                    }

                    if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.BooleanParameter)
                    {
                        if (!string.IsNullOrEmpty(parameterItem.StartText?.Trim()))
                        {
                            // A side whose first character is '0' or '1' is accepted without
                            // further parsing, for example "1" or "0". Any other text must parse
                            // as a bool ("true"/"false", case-insensitive) or the item is
                            // rejected.
                            if (parameterItem.StartText?.Trim().ToLower()[0] != '0' && parameterItem.StartText?.Trim().ToLower()[0] != '1')
                            {
                                bool parseMe;
                                if (!bool.TryParse(parameterItem.StartText?.Trim(), out parseMe))
                                {
                                    WpfMessageBox.Show(windowOwner, "A starting value for " + ReportParameter.PromptText + "[" + count.ToString() +
                                        "] is not a valid Type. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    return false;
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(parameterItem.EndText?.Trim()))
                        {
                            if (parameterItem.EndText?.Trim().ToLower()[0] != '0' && parameterItem.EndText?.Trim().ToLower()[0] != '1')
                            {
                                bool parseMe;
                                if (!bool.TryParse(parameterItem.EndText?.Trim(), out parseMe))
                                {
                                    WpfMessageBox.Show(windowOwner, "An ending value for " + ReportParameter.PromptText + "[" + count.ToString() +
                                        "] is not a valid Type. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    return false;
                                }
                            }
                        }
                    }

                    // Number sides must parse as int. Other data types, IntegerParameter among
                    // them, get no format check here; their sides are only compared by
                    // CompareRangeValues.
                    if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.NumberParameter)
                    {
                        if (!string.IsNullOrEmpty(parameterItem.StartText?.Trim()))
                        {
                            int parseMe;
                            if (!int.TryParse(parameterItem.StartText?.Trim(), out parseMe))
                            {
                                WpfMessageBox.Show(windowOwner, "A starting value for " + ReportParameter.PromptText + "[" + count.ToString() +
                                    "] is not a valid Number. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return false;
                            }
                        }
                        if (!string.IsNullOrEmpty(parameterItem.EndText?.Trim()))
                        {
                            int parseMe;
                            if (!int.TryParse(parameterItem.EndText?.Trim(), out parseMe))
                            {
                                WpfMessageBox.Show(windowOwner, "An ending value for " + ReportParameter.PromptText + "[" + count.ToString() +
                                    "] is not a valid Number. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return false;
                            }
                        }
                    }

                    // The order check runs only when both sides are present and neither is marked
                    // as having no value. CompareRangeValues decides whether to compare the sides
                    // as numbers or as text.
                    if (!parameterItem.NoStartCheck && !parameterItem.NoEndCheck)
                    {
                        if (!string.IsNullOrEmpty(parameterItem.StartText?.Trim()))
                        {
                            if (!string.IsNullOrEmpty(parameterItem.EndText?.Trim()))
                            {
                                if (CompareRangeValues(parameterItem.StartText?.Trim(), parameterItem.EndText?.Trim()) > 0)
                                {
                                    WpfMessageBox.Show(windowOwner, "A starting value is greater than an ending value for " + ReportParameter.PromptText +
                                        "[" + count.ToString() + "]. Please fix and try again", "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    return false;
                                }
                            }
                        }
                    }
                }

                // fieldCount counts only the field names that resolve to a non-empty column. The
                // summary text is built during the first such field only, so several fields
                // produce one description, not duplicates.
                var fieldCount = 0;
                var specialDescriptionForOneSideOnly = string.Empty;
                // The definition may list several comma-separated fields; each one adds its own
                // clause group to the WHERE text of the table it resolves to.
                var fieldNames = ReportParameter.FieldName?.Split(',');
                if (fieldNames != null)
                {
                    foreach (var fieldName in fieldNames)
                    {
                        var (tableName, columnName) = ReportController.GetTableAndFieldValues(fieldName);
                        if (!string.IsNullOrEmpty(columnName))
                        {
                            fieldCount++;
                            // count is reused here for a different purpose and restarts for every
                            // field. It counts the items that actually add a condition, which
                            // decides whether to open a group, join with the multi-range operator,
                            // or add a closing parenthesis.
                            count = 0;
                            foreach (var parameterItem in _integerRangeMultiControl.ParameterItemList)
                            {
                                // These display halves fall back to "< No Start >" and "< No End
                                // >" placeholders, but the branches below add their own "<No
                                // Start>"/"<No End>" text for open sides, so in practice only real
                                // values flow into the summary from here.
                                var noStartValue = string.Empty;
                                var noEndValue = string.Empty;
                                if (!parameterItem.NoStartCheck && !string.IsNullOrEmpty(parameterItem.StartText))
                                {
                                    noStartValue = parameterItem.StartText.Trim();
                                }
                                else
                                {
                                    noStartValue = "< No Start >";
                                }
                                if (!parameterItem.NoEndCheck && !string.IsNullOrEmpty(parameterItem.EndText))
                                {
                                    noEndValue = parameterItem.EndText.Trim();
                                }
                                else
                                {
                                    noEndValue = "< No End >";
                                }

                                // Neither side is marked as having no value: the item becomes a
                                // two-sided condition when both texts are present, or a one-sided
                                // one when only one is. An item with both texts empty adds nothing
                                // and does not advance count.
                                if (!parameterItem.NoStartCheck && !parameterItem.NoEndCheck)
                                {
                                    if (!string.IsNullOrEmpty(parameterItem.StartText?.Trim()))
                                    {
                                        if (!string.IsNullOrEmpty(parameterItem.EndText?.Trim()))
                                        {
                                            count++;
                                            if (count == 1)
                                            {
                                                // The first condition for this field opens a group.
                                                // If the table already has text, from another field
                                                // or parameter, the new group is joined with " and
                                                // ", so fields combine as "(...) and (...)".
                                                if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                                    ReportParameter.ParamWhereList.Add(tableName, "(");
                                                else
                                                {
                                                    if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                                        ReportParameter.ParamWhereList[tableName] = "(";
                                                    else
                                                        ReportParameter.ParamWhereList[tableName] += " and (";
                                                }
                                            }
                                            else
                                            {
                                                // Later items in the same group are joined by
                                                // whatever operator
                                                // ResolveParamIncludeOrExcludeForRangeMulti returns
                                                // for the include/exclude setting.
                                                ReportParameter.ParamWhereList[tableName] += " " + ReportController.ResolveParamIncludeOrExcludeForRangeMulti(ReportParameter.ParamIncludeOrExclude) + " ";
                                            }
                                            // The two-sided condition has the shape "column <range
                                            // operator> <start> AND <end>", with each value
                                            // formatted for the data type by ResolveDataType.
                                            ReportParameter.ParamWhereList[tableName] += columnName + " " +
                                                   ReportController.ResolveParamIncludeOrExcludeForRange(ReportParameter.ParamIncludeOrExclude) + " " +
                                                   ReportController.ResolveDataType(ReportParameter.DataType, parameterItem.StartText?.Trim() ?? string.Empty) +
                                                   " AND " +
                                                   ReportController.ResolveDataType(ReportParameter.DataType, parameterItem.EndText?.Trim() ?? string.Empty);

                                            // For the first field, items 1 and 2 of ranges 1–5 and
                                            // 10–20 build "Qty: (1 - 5, 10 - 20" here; the closing
                                            // parenthesis is added after the loop.
                                            if (fieldCount == 1)
                                            {
                                                if (count == 1)
                                                {
                                                    if (!string.IsNullOrEmpty(noStartValue) && !string.IsNullOrEmpty(noEndValue))
                                                        specialDescriptionForOneSideOnly = ReportParameter.PromptText + ": (" + noStartValue + " - " + noEndValue;
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrEmpty(noStartValue) && !string.IsNullOrEmpty(noEndValue))
                                                        specialDescriptionForOneSideOnly += ", " + noStartValue + " - " + noEndValue;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            count++;
                                            if (count == 1)
                                            {
                                                if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                                    ReportParameter.ParamWhereList.Add(tableName, "(");
                                                else
                                                {
                                                    if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                                        ReportParameter.ParamWhereList[tableName] = "(";
                                                    else
                                                        ReportParameter.ParamWhereList[tableName] += " and (";
                                                }
                                            }
                                            else
                                            {
                                                ReportParameter.ParamWhereList[tableName] += " " + ReportController.ResolveParamIncludeOrExcludeForRangeMulti(ReportParameter.ParamIncludeOrExclude) + " ";
                                            }
                                            // With only a start value the condition uses the
                                            // "lower" one-sided operator, so only the lower bound
                                            // is applied.
                                            ReportParameter.ParamWhereList[tableName] += columnName + " " +
                                                   ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "lower") + " " +
                                                   ReportController.ResolveDataType(ReportParameter.DataType, parameterItem.StartText?.Trim() ?? string.Empty);

                                            if (fieldCount == 1)
                                            {
                                                if (count == 1)
                                                {
                                                    if (!string.IsNullOrEmpty(noStartValue))
                                                        specialDescriptionForOneSideOnly = ReportParameter.PromptText + ": (" + noStartValue + " - <No End>";
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrEmpty(noStartValue))
                                                        specialDescriptionForOneSideOnly += ", " + noStartValue + " - <No End>";
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(parameterItem.EndText?.Trim()))
                                        {
                                            count++;
                                            if (count == 1)
                                            {
                                                if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                                    ReportParameter.ParamWhereList.Add(tableName, "(");
                                                else
                                                {
                                                    if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                                        ReportParameter.ParamWhereList[tableName] = "(";
                                                    else
                                                        ReportParameter.ParamWhereList[tableName] += " and (";
                                                }
                                            }
                                            else
                                            {
                                                ReportParameter.ParamWhereList[tableName] += " " + ReportController.ResolveParamIncludeOrExcludeForRangeMulti(ReportParameter.ParamIncludeOrExclude) + " ";
                                            }
                                            // With only an end value the condition uses the
                                            // "upper" one-sided operator, so only the upper bound
                                            // is applied.
                                            ReportParameter.ParamWhereList[tableName] += columnName + " " +
                                                   ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "upper") + " " +
                                                   ReportController.ResolveDataType(ReportParameter.DataType, parameterItem.EndText?.Trim() ?? string.Empty);

                                            if (fieldCount == 1)
                                            {
                                                if (count == 1)
                                                {
                                                    if (!string.IsNullOrEmpty(noEndValue))
                                                        specialDescriptionForOneSideOnly = ReportParameter.PromptText + ": (<No Start> - " + noEndValue;
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrEmpty(noEndValue))
                                                        specialDescriptionForOneSideOnly += ", <No Start> - " + noEndValue;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (parameterItem.NoStartCheck)
                                {
                                    // This test uses the untrimmed end text, unlike the trimmed
                                    // tests in the branch above.
                                    if (!string.IsNullOrEmpty(parameterItem.EndText))
                                    {
                                        count++;
                                        if (count == 1)
                                        {
                                            if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                                ReportParameter.ParamWhereList.Add(tableName, "(");
                                            else
                                            {
                                                if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                                    ReportParameter.ParamWhereList[tableName] = "(";
                                                else
                                                    ReportParameter.ParamWhereList[tableName] += " and (";
                                            }
                                        }
                                        else
                                        {
                                            ReportParameter.ParamWhereList[tableName] += " " + ReportController.ResolveParamIncludeOrExcludeForRangeMulti(ReportParameter.ParamIncludeOrExclude) + " ";
                                        }
                                        ReportParameter.ParamWhereList[tableName] += columnName + " " +
                                               ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "upper") + " " +
                                               ReportController.ResolveDataType(ReportParameter.DataType, parameterItem.EndText?.Trim() ?? string.Empty);

                                        if (fieldCount == 1)
                                        {
                                            if (count == 1)
                                            {
                                                if (!string.IsNullOrEmpty(noEndValue))
                                                    specialDescriptionForOneSideOnly = ReportParameter.PromptText + ": (<No Start> - " + noEndValue;
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(noEndValue))
                                                    specialDescriptionForOneSideOnly += ", <No Start> - " + noEndValue;
                                            }
                                        }
                                    }
                                }
                                else if (parameterItem.NoEndCheck)
                                {
                                    if (!string.IsNullOrEmpty(parameterItem.StartText))
                                    {
                                        count++;
                                        if (count == 1)
                                        {
                                            if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                                ReportParameter.ParamWhereList.Add(tableName, "(");
                                            else
                                            {
                                                if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                                    ReportParameter.ParamWhereList[tableName] = "(";
                                                else
                                                    ReportParameter.ParamWhereList[tableName] += " and (";
                                            }
                                        }
                                        else
                                        {
                                            ReportParameter.ParamWhereList[tableName] += " " + ReportController.ResolveParamIncludeOrExcludeForRangeMulti(ReportParameter.ParamIncludeOrExclude) + " ";
                                        }
                                        ReportParameter.ParamWhereList[tableName] += columnName + " " +
                                               ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "lower") + " " +
                                               ReportController.ResolveDataType(ReportParameter.DataType, parameterItem.StartText?.Trim() ?? string.Empty);

                                        if (fieldCount == 1)
                                        {
                                            if (count == 1)
                                            {
                                                if (!string.IsNullOrEmpty(noStartValue))
                                                    specialDescriptionForOneSideOnly = ReportParameter.PromptText + ": (" + noStartValue + " - <No End>";
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(noStartValue))
                                                    specialDescriptionForOneSideOnly += ", " + noStartValue + " - <No End>";
                                            }
                                        }
                                    }
                                }
                            }
                            // Closes the group opened for this field only when at least one item
                            // added a condition. This keeps the parentheses balanced and leaves
                            // the table's text alone when nothing was added.
                            if (count > 0)
                                ReportParameter.ParamWhereList[tableName] += ")";
                            // Closes the summary, which only the first resolved field writes. For
                            // example, "Qty: (1 - 5, 10 - <No End>" becomes "Qty: (1 - 5, 10 - <No
                            // End>)".
                            if (fieldCount == 1 && count > 0)
                                specialDescriptionForOneSideOnly += ")";
                        }
                    }
                }
                // The report variable named after the parameter gets the summary, or an empty
                // string when no item produced a condition, so no stale text from an earlier run
                // stays in the report.
                if (!string.IsNullOrEmpty(specialDescriptionForOneSideOnly))
                {
                    theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = specialDescriptionForOneSideOnly ?? "";
                    SetAllUserParamsVariable(theRptDocument, specialDescriptionForOneSideOnly ?? "", ReportParameter.ParamName);
                }
                else
                {
                    theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a negative, zero or positive result as start is below, equal to or above end.
        /// The numeric data types compare as decimals when both sides parse, so "9" versus "10"
        /// gives a negative result. Any other case uses ordinal case-insensitive text comparison,
        /// where "9" would sort after "10".
        /// </summary>
        private int CompareRangeValues(string start, string end)
        {
            decimal startNumber, endNumber;
            if ((ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.IntegerParameter ||
                 ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.NumberParameter ||
                 ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.CurrencyParameter) &&
                decimal.TryParse(start, out startNumber) && decimal.TryParse(end, out endNumber))
                return startNumber.CompareTo(endNumber);
            return string.Compare(start, end, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Resets the typed start/end values, the no-value checks, the save flag and the item list
        /// in one go. LoadParameter and a failed CheckForPassedInParameters both depend on this
        /// leaving the control empty.
        /// </summary>
        public override void ClearParameterData()
        {
            try
            {
                ClearingParameter = true;
                _integerRangeMultiControl.StartValue = null;
                _integerRangeMultiControl.EndValue = null;
                _integerRangeMultiControl.ParameterItemList.Clear();
                _integerRangeMultiControl.SaveParameter = false;
                _integerRangeMultiControl.NoStartValue = false;
                _integerRangeMultiControl.NoEndValue = false;
            }
            finally
            {
                ClearingParameter = false;
            }
        }

        /// <summary>
        /// Creates one detail row per range item, numbered from 1 in list order, under the given
        /// header id. Text for a side marked as having no value is stored as empty, so only the
        /// check flag records that the side is open.
        /// </summary>
        public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
        {
            var count = 0;

            foreach (var parameterItem in _integerRangeMultiControl.ParameterItemList)
            {
                count++;
                var savedParameterDetail = savedParamDetailTable.NewRow();
                savedParameterDetail.Count = count;
                savedParameterDetail.ParameterName = ReportParameter.ParamName ?? string.Empty;

                savedParameterDetail.NoStartCheck = parameterItem.NoStartCheck;
                savedParameterDetail.NoEndCheck = parameterItem.NoEndCheck;

                if (!parameterItem.NoStartCheck)
                    savedParameterDetail.StartText = parameterItem.StartText ?? string.Empty;
                else
                    savedParameterDetail.StartText = string.Empty;
                if (!parameterItem.NoEndCheck)
                    savedParameterDetail.EndText = parameterItem.EndText ?? string.Empty;
                else
                    savedParameterDetail.EndText = string.Empty;
                savedParameterDetail.SavedParamHeaderId = parameterHeaderId;
            }
        }

        /// <summary>
        /// Fills the drop-down lists only when they are missing or empty, so the list query runs
        /// once per control rather than every time the drop-down opens.
        /// </summary>
        public override void StartDropDown(string connectionString)
        {
            if (_integerRangeMultiControl.ParameterComboItems == null || _integerRangeMultiControl.ParameterComboItems.Count <= 0)
            {
                var stringItem = new ObservableCollection<StringItem>();
                // The list query fills stringItem by reference. The second combo then gets its own
                // ObservableCollection with the same items, so adding or removing in one list does
                // not change the other.
                IntelliReports.Model.ReportViewerParameter.FillCombosFromSql2(connectionString, ReportParameter.ListSqlStatement,
                    ReportParameter.ListSqlKey ?? string.Empty, ReportParameter.ShowListSqlKey, ref stringItem);
                _integerRangeMultiControl.ParameterComboItems = stringItem;
                _integerRangeMultiControl.ParameterComboItems2 = new ObservableCollection<StringItem>(stringItem);
            }
        }

        /// <summary>
        /// Adds the wrapped control to the caller's list of parameter controls for display.
        /// </summary>
        public override void Show(ref ObservableCollection<System.Windows.Controls.UserControl> paramControlList)
        {
            paramControlList.Add(_integerRangeMultiControl);
        }

        /// <summary>
        /// Only the first argument starting with "Name=" (any case) is used; every branch inside
        /// breaks out of the loop. Returns true only when that argument added an item; in every
        /// other case, including no matching argument, the control is cleared.
        /// </summary>
        public override bool CheckForPassedInParameters(IEnumerable<string> passedParams)
        {
            bool retValue = false;
            string startDisplay = string.Empty;
            string endDisplay = string.Empty;
            foreach (var eachPassedParam in passedParams)
            {
                if (eachPassedParam.StartsWith(ReportParameter.ParamName + "=", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Everything after the first '=' is trimmed and upper-cased, so "p_qty= 5 , 9"
                    // gives "5 , 9".
                    var valueString = eachPassedParam.Substring(eachPassedParam.IndexOf('=') + 1)?.Trim().ToUpper();
                    if (!(string.IsNullOrEmpty(valueString?.Trim())))
                    {
                        // With a comma, the first two parts become start and end, and any further
                        // parts are ignored. An empty part marks that side as having no value, so
                        // "5," adds "[  5  Thru  No End  ]".
                        if (valueString.Split(',').GetLength(0) > 1)
                        {
                            var startText = valueString.Split(',')[0]?.Trim().ToUpper();
                            var endText = valueString.Split(',')[1]?.Trim().ToUpper();
                            // Both parts empty, as in ",", means no range at all, so nothing is
                            // added and the control is cleared below.
                            if (string.IsNullOrEmpty(startText) && string.IsNullOrEmpty(endText))
                            {
                                retValue = false;
                                break;
                            }

                            retValue = true;

                            var parameterItem = new RangeParameterItem
                            {
                                NoStartCheck = string.IsNullOrEmpty(startText),
                                NoEndCheck = string.IsNullOrEmpty(endText)
                            };

                            if (!parameterItem.NoStartCheck)
                                parameterItem.StartText = startText;
                            else
                                parameterItem.StartText = string.Empty;
                            if (!parameterItem.NoEndCheck)
                                parameterItem.EndText = endText;
                            else
                                parameterItem.EndText = string.Empty;

                            if (!string.IsNullOrEmpty(parameterItem.StartText))
                                startDisplay = parameterItem.StartText;
                            else
                                startDisplay = "No Start";
                            if (!string.IsNullOrEmpty(parameterItem.EndText))
                                endDisplay = parameterItem.EndText;
                            else
                                endDisplay = "No End";
                            parameterItem.DisplayText = "[  " + startDisplay + "  Thru  " + endDisplay + "  ]";
                            _integerRangeMultiControl.ItemAdd(parameterItem);
                            break;
                        }
                        else
                        {
                            // Without a comma, the single value becomes both start and end, so
                            // "p_qty=7" adds the closed range "[  7  Thru  7  ]".
                            if (string.IsNullOrEmpty(valueString))
                            {
                                retValue = false;
                                break;
                            }

                            retValue = true;
                            var parameterItem = new RangeParameterItem
                            {
                                NoStartCheck = false,
                                NoEndCheck = false,
                                StartText = valueString,
                                EndText = valueString
                            };

                            if (!string.IsNullOrEmpty(parameterItem.StartText))
                                startDisplay = parameterItem.StartText;
                            else
                                startDisplay = "No Start";
                            if (!string.IsNullOrEmpty(parameterItem.EndText))
                                endDisplay = parameterItem.EndText;
                            else
                                endDisplay = "No End";
                            parameterItem.DisplayText = "[  " + startDisplay + "  Thru  " + endDisplay + "  ]";
                            _integerRangeMultiControl.ItemAdd(parameterItem);
                            break;
                        }
                    }
                    else
                    {
                        retValue = false;
                        break;
                    }
                }
            }

            if (!retValue)
            {
                ClearParameterData();
            }

            return retValue;
        }

        /// <summary>
        /// Returns one "start  Thru  end" string per item whose sides are each either marked as
        /// having no value or given text, for example "No Start  Thru  20". Items with a side that
        /// is blank but not marked are left out.
        /// </summary>
        public override List<string> GetValueStrings()
        {
            var retValue = new List<string>();
            foreach (var item in _integerRangeMultiControl.ParameterItemList)
            {
                var noStart = item.NoStartCheck || !string.IsNullOrEmpty(item.StartText);
                var noEnd = item.NoEndCheck || !string.IsNullOrEmpty(item.EndText);
                if (noStart && noEnd)
                {
                    var value = string.Empty;
                    // Despite their names, noStart and noEnd above mean "this side is usable", not
                    // "this side is open".
                    value += !item.NoStartCheck ? item.StartText?.Trim() ?? string.Empty : "No Start";
                    value += "  Thru  ";
                    value += item.NoEndCheck ? "No End" : item.EndText?.Trim();
                    // Skips an item whose start and end text both trim to empty, which would
                    // otherwise show only the bare separator.
                    if (value != "  Thru  ")
                        retValue.Add(value);
                }
            }

            return retValue;
        }
    }
}
