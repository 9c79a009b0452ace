/*
 * Provides a report parameter that holds several start-to-end ranges for one value and turns them
 * into a report filter. The wrapped StringRangeMulti control owns the list of ranges. This class
 * fills that list from saved values, from a comma-separated default, or from a passed
 * "name=start,end" argument, and reads it back when the report runs. UpdateReportParameter
 * validates every range and then writes one parenthesized condition group per listed field into
 * ReportParameter.ParamWhereList, keyed by table, plus a readable summary into the report variable
 * named after the parameter. SaveParameter, GetValueStrings and ClearParameterData persist,
 * describe and reset the same list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase.WpfMessageBox;
using IntelliReports.Controls.Parameters;
using IntelliReports.Helpers;
using IntelliReports.Model;

namespace IntelliReports.Modules
{
    /// <summary>
    /// Adapts the StringRangeMulti user control to the ReportViewerParameter contract. Each entered
    /// range is a RangeParameterItem whose NoStartCheck and NoEndCheck flags mark a side that has
    /// no bound.
    /// </summary>
    public class RvStringRangeMultiParam : ReportViewerParameter
    {
        #region Variables, Constructors and Properties

        /// <summary>
        /// Created once in the constructor and handed out by Show, so the same control instance and
        /// its ParameterItemList persist across load, clear and update calls.
        /// </summary>
        private readonly StringRangeMulti _stringRangeMultiControl;

        public override string ParameterName { get; set; }

        /// <summary>
        /// Proxies the control's SaveParameter flag. LoadParameter sets it to true when it restores
        /// saved values, and ClearParameterData resets it to false.
        /// </summary>
        public override bool SaveCheck
        {
            get => _stringRangeMultiControl.SaveParameter;
            set => _stringRangeMultiControl.SaveParameter = value;
        }

        /// <summary>
        /// True only while ClearParameterData is resetting the control. The finally block there
        /// restores false even if a reset step throws.
        /// </summary>
        public bool ClearingParameter { get; set; }

        /// <summary>
        /// Gives the control a back-reference to this parameter object as soon as the control is
        /// created.
        /// </summary>
        public RvStringRangeMultiParam()
        {
            _stringRangeMultiControl = new StringRangeMulti
            {
                StringRangeMultiParam = this,
            };
        }

        #endregion Variables, Constructors and Properties

        #region IReportViewerParameter Implementation and Overrides

        public override void SetFocus()
        {
            _stringRangeMultiControl.Focus();
        }

        /// <summary>
        /// Returns a fresh, empty item rather than any entered range. The other members get the
        /// ranges by walking the control's ParameterItemList.
        /// </summary>
        public override RangeParameterItem GetParameterData()
        {
            return new RangeParameterItem();
        }

        /// <summary>
        /// Rebuilds the range list from saved values when there are any, and otherwise from
        /// ReportParameter.DefaultValue. The list is cleared first, so repeated calls do not pile
        /// up ranges.
        /// </summary>
        public override void LoadParameter(List<RangeParameterItem> parameterValues)
        {
            ClearParameterData();

            // A null or empty saved list falls through to the default value.
            if ((parameterValues != null) && (parameterValues.Count > 0))
            {
                // Only the saved-values path marks the parameter as saved. Ranges that come from
                // the default leave SaveParameter false, as ClearParameterData set it.
                _stringRangeMultiControl.SaveParameter = true;

                foreach (RangeParameterItem theRangeParameterItem in parameterValues)
                {
                    _stringRangeMultiControl.ItemAdd(theRangeParameterItem);
                }
            }
            else
            {
                // DefaultValue is read as alternating start and end entries. For example, "A, M,
                // X" yields [  A  Thru  M  ] followed by [  X  Thru  No End  ].
                if (!string.IsNullOrWhiteSpace(ReportParameter.DefaultValue))
                {
                    string defaultStart = string.Empty;
                    string defaultEnd = string.Empty;
                    // Starts as true so that the first toggle marks a start entry. After that it
                    // is false right after a start has been read and true right after its end.
                    bool pairProcessed = true;

                    // TrimEntries strips the spaces around each entry but keeps empty entries. So
                    // "A,,C" gives A with no end, followed by C as a lone start.
                    string[] defaultRanges = ReportParameter.DefaultValue.Split(',', StringSplitOptions.TrimEntries);
                    foreach (string defaultRange in defaultRanges)
                    {
                        // With "A, M", A flips the flag to false and is taken as the start, then M
                        // flips it back to true and completes the pair.
                        pairProcessed = !pairProcessed;

                        if (!pairProcessed)
                        {
                            defaultStart = defaultRange;
                            defaultEnd = string.Empty;
                        }
                        else
                        {
                            defaultEnd = defaultRange;

                            // An empty entry on either side becomes the matching NoStartCheck or
                            // NoEndCheck flag with "No Start" or "No End" display text, instead of
                            // an empty bound.
                            bool noStartCheck = (defaultStart == string.Empty);
                            bool noEndCheck = (defaultEnd == string.Empty);

                            string displayStart = noStartCheck ? "No Start" : defaultStart;
                            string displayEnd = noEndCheck ? "No End" : defaultEnd;
                            string displayText = $"[  {displayStart}  Thru  {displayEnd}  ]";

                            RangeParameterItem theRangeParameterItem = new RangeParameterItem
                            {
                                StartText = defaultStart,
                                NoStartCheck = noStartCheck,
                                EndText = defaultEnd,
                                NoEndCheck = noEndCheck,
                                DisplayText = displayText,
                            };

                            // Default items are appended directly to the control's list rather
                            // than through ItemAdd, carrying the display text built here.
                            _stringRangeMultiControl.ParameterItemList.Add(theRangeParameterItem);
                        }
                    }

                    // An odd number of entries leaves a start with no end. It is added as a range
                    // with NoEndCheck set, and its EndText is empty because defaultEnd was reset
                    // when that start was read.
                    if (!pairProcessed)
                    {
                        bool noStartCheck = (defaultStart == string.Empty);
                        string displayStart = noStartCheck ? "No Start" : defaultStart;
                        string displayText = "[  " + displayStart + "  Thru  No End  ]";

                        RangeParameterItem theRangeParameterItem = new RangeParameterItem
                        {
                            StartText = defaultStart,
                            NoStartCheck = noStartCheck,
                            EndText = defaultEnd,
                            NoEndCheck = true,
                            DisplayText = displayText,
                        };

                        _stringRangeMultiControl.ParameterItemList.Add(theRangeParameterItem);
                    }
                }
            }
        }

        public override void LoadReportParameter()
        {
            // Falls back from PromptText to ParamName to an empty title, so the control never
            // receives null.
            _stringRangeMultiControl.ParameterTitle = ReportParameter.PromptText ?? ReportParameter.ParamName ?? string.Empty;
            _stringRangeMultiControl.IsRequired = ReportParameter.Required;
            // Without a list query the user types values freely. With a query, the combo lists are
            // filled later by StartDropDown.
            _stringRangeMultiControl.IsFreeEntry = (string.IsNullOrEmpty(ReportParameter.ListSqlStatement));
            _stringRangeMultiControl.CbIsEditable = ReportParameter.IsComboEditable;
        }

        /// <summary>
        /// Validates every range, then builds the WHERE fragments and the report variable text.
        /// Returns false after warning about the first invalid range. Returns true otherwise,
        /// including when the parameter name does not qualify.
        /// </summary>
        public override bool UpdateReportParameter(Stimulsoft.Report.StiReport theRptDocument, Window windowOwner)
        {
            // Only parameters named with the p_ prefix are processed. Any other name returns true
            // without touching the report or the filter lists. This StartsWith overload is
            // case-sensitive and uses the current culture.
            if (!string.IsNullOrEmpty(ReportParameter.ParamName) && ReportParameter.ParamName.StartsWith("p_"))
            {
                // Both lists are cleared before validation, so a range that fails leaves them
                // empty for this parameter. This method never adds anything back to SpParamList.
                ReportParameter.SpParamList.Clear();
                ReportParameter.ParamWhereList.Clear();

                // One-based position of the range being checked, shown in the warnings as
                // PromptText[n].
                int countParamInstances = 0;
                foreach (RangeParameterItem theParameterItem in _stringRangeMultiControl.ParameterItemList)
                {
                    countParamInstances++;

                    // A range with both sides flagged has no bound at all, so it is rejected
                    // before any type check.
                    if ((theParameterItem.NoStartCheck) && (theParameterItem.NoEndCheck))
                    {
                        WpfMessageBox.Show(windowOwner,
                            $"Both starting and ending 'No Value' check cannot{Environment.NewLine}be selected for {ReportParameter.PromptText}[{countParamInstances.ToString()}].{Environment.NewLine}" +
                            "Please fix and try again", "Parameter Validation", icon: MessageBoxImage.Warning);
                        return false;
                    }

                    // Type checks look at the text of each non-blank side whether or not its No
                    // flag is set. decimal.TryParse uses the current culture, so "12.50" passes
                    // where that culture's decimal separator is a period.
                    if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.CurrencyParameter)
                    {
                        if (!string.IsNullOrEmpty(theParameterItem.StartText?.Trim()))
                        {
                            if (!decimal.TryParse(theParameterItem.StartText?.Trim(), out decimal aValue))
                            {
                                WpfMessageBox.Show(windowOwner,
                                    $"A starting value for {ReportParameter.PromptText}[{countParamInstances.ToString()}] is not a valid Currency. Please fix and try again", "Parameter Validation", icon: MessageBoxImage.Warning);
                                return false;
                            }
                        }

                        if (!string.IsNullOrEmpty(theParameterItem.EndText?.Trim()))
                        {
                            if (!decimal.TryParse(theParameterItem.EndText?.Trim(), out decimal aValue))
                            {
                                WpfMessageBox.Show(windowOwner,
                                    $"An ending value for {ReportParameter.PromptText}[{countParamInstances.ToString()}] is not a valid Currency. Please fix and try again", "Parameter Validation", icon: MessageBoxImage.Warning);
                                return false;
                            }
                        }
                    }

                    if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.BoolParameter)
                    {
                        if (!string.IsNullOrEmpty(theParameterItem.StartText?.Trim()))
                        {
                            // A side passes if its trimmed text starts with 0 or 1, or if it
                            // parses as a bool. So "1", "0", "10" and "False" pass, while "yes"
                            // fails. ToLower has no effect on the digit test.
                            if (!((theParameterItem.StartText?.Trim().ToLower()[0] == '0') ||
                                (theParameterItem.StartText?.Trim().ToLower()[0] == '1')))
                            {
                                if (!bool.TryParse(theParameterItem.StartText?.Trim(), out bool aValue))
                                {
                                    WpfMessageBox.Show(windowOwner,
                                        $"A starting value for {ReportParameter.PromptText}[{countParamInstances.ToString()}] is not a valid Type. Please fix and try again", "Parameter Validation", icon: MessageBoxImage.Warning);
                                    return false;
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(theParameterItem.EndText?.Trim()))
                        {
                            if (!((theParameterItem.EndText?.Trim().ToLower()[0] == '0') ||
                                (theParameterItem.EndText?.Trim().ToLower()[0] == '1')))
                            {
                                if (!bool.TryParse(theParameterItem.EndText?.Trim(), out bool aValue))
                                {
                                    WpfMessageBox.Show(windowOwner,
                                        $"An ending value for {ReportParameter.PromptText}[{countParamInstances.ToString()}] is not a valid Type. Please fix and try again", "Parameter Validation", icon: MessageBoxImage.Warning);
                                    return false;
                                }
                            }
                        }
                    }

                    // Number sides must fit an int, so "2.5" or anything above 2147483647 is
                    // rejected here, even though the order check below parses with decimal.
                    if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.NumberParameter)
                    {
                        if (!string.IsNullOrEmpty(theParameterItem.StartText?.Trim()))
                        {
                            if (!int.TryParse(theParameterItem.StartText?.Trim(), out int aValue))
                            {
                                WpfMessageBox.Show(windowOwner,
                                    $"A starting value for {ReportParameter.PromptText}[{countParamInstances.ToString()}] is not a valid Number. Please fix and try again", "Parameter Validation", icon: MessageBoxImage.Warning);
                                return false;
                            }
                        }

                        if (!string.IsNullOrEmpty(theParameterItem.EndText?.Trim()))
                        {
                            if (!int.TryParse(theParameterItem.EndText?.Trim(), out int aValue))
                            {
                                WpfMessageBox.Show(windowOwner,
                                    $"An ending value for {ReportParameter.PromptText}[{countParamInstances.ToString()}] is not a valid Number. Please fix and try again", "Parameter Validation", icon: MessageBoxImage.Warning);
                                return false;
                            }
                        }
                    }

                    // Order is checked only when both sides are unflagged and non-blank, because a
                    // one-sided range has nothing to compare.
                    if ((!theParameterItem.NoStartCheck) && (!theParameterItem.NoEndCheck))
                    {
                        if (!string.IsNullOrEmpty(theParameterItem.StartText?.Trim()))
                        {
                            if (!string.IsNullOrEmpty(theParameterItem.EndText?.Trim()))
                            {
                                bool isNumericType = (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.NumberParameter) ||
                                    (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.CurrencyParameter);
                                // Number and currency sides are compared as decimals, which cannot
                                // throw here because both sides already passed TryParse. Every
                                // other type, bool included, is compared ordinally ignoring case.
                                // So start "b" with end "A" is rejected, and for text, start "9"
                                // with end "10" is rejected because '9' sorts after '1'.
                                if (isNumericType
                                    ? (decimal.Parse(theParameterItem.StartText.Trim()) > decimal.Parse(theParameterItem.EndText.Trim()))
                                    : (string.Compare(theParameterItem.StartText?.Trim(), theParameterItem.EndText?.Trim(), StringComparison.OrdinalIgnoreCase) > 0))
                                {
                                    WpfMessageBox.Show(windowOwner,
                                        $"A starting value is greater than an ending value for {ReportParameter.PromptText}[{countParamInstances.ToString()}]. Please fix and try again", "Parameter Validation", icon: MessageBoxImage.Warning);
                                    return false;
                                }
                            }
                        }
                    }
                }

                // fieldCount counts listed fields that have a usable name. Only the first such
                // field contributes to parameterValueText, so the summary lists each range once
                // even when several fields are filtered.
                int fieldCount = 0;
                string parameterValueText = string.Empty;

                // FieldName may list several comma-separated fields, and each one gets its own
                // parenthesized group built from all the ranges. A null FieldName skips clause
                // building and leaves the report variable empty.
                string[] fieldList = ReportParameter.FieldName?.Split(',', StringSplitOptions.None);
                if (fieldList != null)
                {
                    foreach (string fieldListItem in fieldList)
                    {
                        // Splits one entry into the table name used as the ParamWhereList key and
                        // the field name written into the condition.
                        var (tableName, fieldName) = ReportController.GetTableAndFieldValues(fieldListItem);

                        // Entries with an empty field part are skipped and not counted, so they
                        // never open a group.
                        if (!string.IsNullOrEmpty(fieldName))
                        {
                            fieldCount++;
                            // The counters restart for each field. parameterInstanceCount counts
                            // only the ranges that actually wrote a condition for this field.
                            countParamInstances = 0;
                            int parameterInstanceCount = 0;

                            foreach (RangeParameterItem theParameterItem in _stringRangeMultiControl.ParameterItemList)
                            {
                                countParamInstances++;

                                // Summary values for this range. A flagged or empty side falls
                                // back to a placeholder, and a non-empty side is trimmed.
                                string startText = string.Empty;
                                string endText = string.Empty;

                                // The untrimmed text is tested here, so a whitespace-only side is
                                // not empty and becomes an empty string after Trim.
                                if ((!theParameterItem.NoStartCheck) && (!string.IsNullOrEmpty(theParameterItem.StartText)))
                                {
                                    startText = theParameterItem.StartText.Trim();
                                }
                                else
                                {
                                    startText = "< No Start >";
                                }

                                if ((!theParameterItem.NoEndCheck) && (!string.IsNullOrEmpty(theParameterItem.EndText)))
                                {
                                    endText = theParameterItem.EndText.Trim();
                                }
                                else
                                {
                                    endText = "< No End >";
                                }

                                // Picks the condition shape. If both sides are unflagged, both
                                // texts present give a two-bound condition, one text gives a
                                // one-sided condition, and two blank sides add nothing. If one
                                // side is flagged, the other side gives a one-sided condition.
                                if ((!theParameterItem.NoStartCheck) && (!theParameterItem.NoEndCheck))
                                {
                                    if (!string.IsNullOrEmpty(theParameterItem.StartText?.Trim()))
                                    {
                                        if (!string.IsNullOrEmpty(theParameterItem.EndText?.Trim()))
                                        {
                                            // Counted only when a condition is written, so a
                                            // skipped range neither opens a group nor adds a
                                            // joiner.
                                            parameterInstanceCount++;

                                            // The first condition for this field opens its group.
                                            // A new table key starts with "(", an empty entry is
                                            // replaced by "(", and an entry already filled by an
                                            // earlier field on the same table continues with " and
                                            // (". Each later condition is preceded by the
                                            // multi-range joiner for the include or exclude
                                            // setting.
                                            if (parameterInstanceCount == 1)
                                            {
                                                if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                                {
                                                    ReportParameter.ParamWhereList.Add(tableName, "(");
                                                }
                                                else
                                                {
                                                    if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                                    {
                                                        ReportParameter.ParamWhereList[tableName] = "(";
                                                    }
                                                    else
                                                    {
                                                        ReportParameter.ParamWhereList[tableName] += " and (";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                ReportParameter.ParamWhereList[tableName] += " " + ReportController.ResolveParamIncludeOrExcludeForRangeMulti(ReportParameter.ParamIncludeOrExclude) + " ";
                                            }

                                            // Writes the two-bound condition: the field, the range
                                            // operator for the include or exclude setting, then
                                            // both bounds formatted by ResolveDataType and joined
                                            // with AND. With ranges [1 Thru 5] and [10 Thru No
                                            // End] on field F, the entry becomes "(" + F op 1 AND
                                            // 5 + " joiner " + F lower-op 10 + ")".
                                            ReportParameter.ParamWhereList[tableName] += $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeForRange(ReportParameter.ParamIncludeOrExclude)} " +
                                                $"{ReportController.ResolveDataType(ReportParameter.DataType, theParameterItem.StartText?.Trim() ?? string.Empty)} AND {ReportController.ResolveDataType(ReportParameter.DataType, theParameterItem.EndText?.Trim() ?? string.Empty)}";

                                            // The summary is built for the first field only. The
                                            // first range starts "Prompt: (1 - 5", later ranges
                                            // append ", 10 - <No End>", and the closing
                                            // parenthesis added after the loop gives "Prompt: (1 -
                                            // 5, 10 - <No End>)".
                                            if (fieldCount == 1)
                                            {
                                                if (parameterInstanceCount == 1)
                                                {
                                                    if (!string.IsNullOrEmpty(startText) && !string.IsNullOrEmpty(endText))
                                                    {
                                                        parameterValueText = $"{ReportParameter.PromptText}: ({startText} - {endText}";
                                                    }
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrEmpty(startText) && !string.IsNullOrEmpty(endText))
                                                    {
                                                        parameterValueText += $", {startText} - {endText}";
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The start is present and the end is blank although
                                            // its flag is unset. This is treated as an open end,
                                            // so the condition uses the "lower" one-sided operator
                                            // with the start value.
                                            parameterInstanceCount++;

                                            if (parameterInstanceCount == 1)
                                            {
                                                if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                                {
                                                    ReportParameter.ParamWhereList.Add(tableName, "(");
                                                }
                                                else
                                                {
                                                    if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                                    {
                                                        ReportParameter.ParamWhereList[tableName] = "(";
                                                    }
                                                    else
                                                    {
                                                        ReportParameter.ParamWhereList[tableName] += " and (";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                ReportParameter.ParamWhereList[tableName] += " " + ReportController.ResolveParamIncludeOrExcludeForRangeMulti(ReportParameter.ParamIncludeOrExclude) + " ";
                                            }

                                            ReportParameter.ParamWhereList[tableName] += $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "lower")} " +
                                                $"{ReportController.ResolveDataType(ReportParameter.DataType, theParameterItem.StartText?.Trim() ?? string.Empty)}";

                                            if (fieldCount == 1)
                                            {
                                                if (parameterInstanceCount == 1)
                                                {
                                                    if (!string.IsNullOrEmpty(startText))
                                                    {
                                                        parameterValueText = $"{ReportParameter.PromptText}: (" + startText + " - <No End>";
                                                    }
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrEmpty(startText))
                                                    {
                                                        parameterValueText += ", " + startText + " - <No End>";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(theParameterItem.EndText?.Trim()))
                                    {
                                        // The start is blank with its flag unset, but an end is
                                        // present. This is written as an "upper" one-sided
                                        // condition on the end value, the same as a flagged start.
                                        parameterInstanceCount++;

                                        if (parameterInstanceCount == 1)
                                        {
                                            if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                            {
                                                ReportParameter.ParamWhereList.Add(tableName, "(");
                                            }
                                            else
                                            {
                                                if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                                {
                                                    ReportParameter.ParamWhereList[tableName] = "(";
                                                }
                                                else
                                                {
                                                    ReportParameter.ParamWhereList[tableName] += " and (";
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ReportParameter.ParamWhereList[tableName] += " " + ReportController.ResolveParamIncludeOrExcludeForRangeMulti(ReportParameter.ParamIncludeOrExclude) + " ";
                                        }

                                        ReportParameter.ParamWhereList[tableName] += $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "upper")} " +
                                            $"{ReportController.ResolveDataType(ReportParameter.DataType, theParameterItem.EndText?.Trim() ?? string.Empty)}";

                                        if (fieldCount == 1)
                                        {
                                            if (parameterInstanceCount == 1)
                                            {
                                                if (!string.IsNullOrEmpty(endText))
                                                {
                                                    parameterValueText = $"{ReportParameter.PromptText}: (<No Start> - " + endText;
                                                }
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(endText))
                                                {
                                                    parameterValueText += ", <No Start> - " + endText;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (theParameterItem.NoStartCheck)
                                {
                                    // The start is flagged, and validation has already rejected a
                                    // flagged end, so only the end text matters here. An empty end
                                    // adds nothing. A whitespace-only end still writes a
                                    // condition, with an empty trimmed value.
                                    if (!string.IsNullOrEmpty(theParameterItem.EndText))
                                    {
                                        parameterInstanceCount++;

                                        if (parameterInstanceCount == 1)
                                        {
                                            if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                            {
                                                ReportParameter.ParamWhereList.Add(tableName, "(");
                                            }
                                            else
                                            {
                                                if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                                {
                                                    ReportParameter.ParamWhereList[tableName] = "(";
                                                }
                                                else
                                                {
                                                    ReportParameter.ParamWhereList[tableName] += " and (";
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ReportParameter.ParamWhereList[tableName] += " " + ReportController.ResolveParamIncludeOrExcludeForRangeMulti(ReportParameter.ParamIncludeOrExclude) + " ";
                                        }

                                        ReportParameter.ParamWhereList[tableName] += $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "upper")} " +
                                            $"{ReportController.ResolveDataType(ReportParameter.DataType, theParameterItem.EndText?.Trim() ?? string.Empty)}";

                                        if (fieldCount == 1)
                                        {
                                            if (parameterInstanceCount == 1)
                                            {
                                                if (!string.IsNullOrEmpty(endText))
                                                {
                                                    parameterValueText = $"{ReportParameter.PromptText}: (<No Start> - " + endText;
                                                }
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(endText))
                                                {
                                                    parameterValueText += ", <No Start> - " + endText;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (theParameterItem.NoEndCheck)
                                {
                                    // The end is flagged. This mirrors the flagged-start branch,
                                    // writing a "lower" condition on the start text.
                                    if (!string.IsNullOrEmpty(theParameterItem.StartText))
                                    {
                                        parameterInstanceCount++;

                                        if (parameterInstanceCount == 1)
                                        {
                                            if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                            {
                                                ReportParameter.ParamWhereList.Add(tableName, "(");
                                            }
                                            else
                                            {
                                                if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                                {
                                                    ReportParameter.ParamWhereList[tableName] = "(";
                                                }
                                                else
                                                {
                                                    ReportParameter.ParamWhereList[tableName] += " and (";
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ReportParameter.ParamWhereList[tableName] += " " + ReportController.ResolveParamIncludeOrExcludeForRangeMulti(ReportParameter.ParamIncludeOrExclude) + " ";
                                        }

                                        ReportParameter.ParamWhereList[tableName] += $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "lower")} " +
                                            $"{ReportController.ResolveDataType(ReportParameter.DataType, theParameterItem.StartText?.Trim() ?? string.Empty)}";

                                        if (fieldCount == 1)
                                        {
                                            if (parameterInstanceCount == 1)
                                            {
                                                if (!string.IsNullOrEmpty(startText))
                                                {
                                                    parameterValueText = $"{ReportParameter.PromptText}: (" + startText + " - <No End>";
                                                }
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(startText))
                                                {
                                                    parameterValueText += ", " + startText + " - <No End>";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Closes the group only if one was opened. A field whose ranges all
                            // produced nothing leaves its table entry unchanged.
                            if (parameterInstanceCount > 0)
                            {
                                ReportParameter.ParamWhereList[tableName] += ")";
                            }

                            // The summary's closing parenthesis goes only after the first field's
                            // ranges, matching the single opening written for that field.
                            if ((fieldCount == 1) && (parameterInstanceCount > 0))
                            {
                                parameterValueText += ")";
                            }
                        }
                    }
                }

                // The variable named by ParamName receives the summary, and
                // SetAllUserParamsVariable is called with it. With no ranges or no usable fields,
                // the variable is set to empty and SetAllUserParamsVariable is not called.
                if (!string.IsNullOrEmpty(parameterValueText))
                {
                    theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = $"{parameterValueText}";
                    SetAllUserParamsVariable(theRptDocument, $"{parameterValueText}", ReportParameter.ParamName);
                }
                else
                {
                    theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value = string.Empty;
                }
            }

            return true;
        }

        /// <summary>
        /// Resets the typed start and end values, the range list, the saved flag and both No flags.
        /// ClearingParameter stays true for the whole reset.
        /// </summary>
        public override void ClearParameterData()
        {
            try
            {
                ClearingParameter = true;

                _stringRangeMultiControl.StartValue = string.Empty;
                _stringRangeMultiControl.EndValue = string.Empty;

                _stringRangeMultiControl.ParameterItemList.Clear();

                // Clearing also drops the saved mark. LoadParameter sets it again only when it
                // restores saved values.
                _stringRangeMultiControl.SaveParameter = false;

                _stringRangeMultiControl.NoStartValue = false;
                _stringRangeMultiControl.NoEndValue = false;
            }
            finally
            {
                ClearingParameter = false;
            }
        }

        /// <summary>
        /// Writes one detail row per range, in list order, using rows from
        /// savedParamDetailTable.NewRow. Count holds the range's one-based position, and every row
        /// is tagged with parameterHeaderId.
        /// </summary>
        public override void SaveParameter(WahooORM.WahooTable<Galteza.Data.Tables.SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
        {
            int countParamInstances = 0;

            foreach (RangeParameterItem theParameterItem in _stringRangeMultiControl.ParameterItemList)
            {
                countParamInstances++;

                var savedParamDetailRow = savedParamDetailTable.NewRow(true);
                savedParamDetailRow.Count = countParamInstances;
                savedParamDetailRow.ParameterName = ReportParameter.ParamName ?? string.Empty;
                savedParamDetailRow.NoStartCheck = theParameterItem.NoStartCheck;
                savedParamDetailRow.NoEndCheck = theParameterItem.NoEndCheck;

                // The text of a flagged side is stored as empty, so leftover typed text is not
                // kept next to a set No flag.
                if (!theParameterItem.NoStartCheck)
                {
                    savedParamDetailRow.StartText = theParameterItem.StartText ?? string.Empty;
                }
                else
                {
                    savedParamDetailRow.StartText = string.Empty;
                }

                if (!theParameterItem.NoEndCheck)
                {
                    savedParamDetailRow.EndText = theParameterItem.EndText ?? string.Empty;
                }
                else
                {
                    savedParamDetailRow.EndText = string.Empty;
                }

                savedParamDetailRow.SavedParamHeaderId = parameterHeaderId;
            }
        }

        /// <summary>
        /// Fills the combo lists from ListSqlStatement only while the first list is null or empty.
        /// If the query returns no rows the list stays empty, so the next call runs the query
        /// again.
        /// </summary>
        public override void StartDropDown(string connectionString)
        {
            if ((_stringRangeMultiControl.ParameterComboItems == null) || (_stringRangeMultiControl.ParameterComboItems.Count <= 0))
            {
                var parameterItemList = new ObservableCollection<StringItem>();
                FillCombosFromSql2(connectionString, ReportParameter.ListSqlStatement, ReportParameter.ListSqlKey ?? string.Empty,
                    ReportParameter.ShowListSqlKey, ref parameterItemList);

                _stringRangeMultiControl.ParameterComboItems = parameterItemList;
                // The second combo gets its own collection holding the same items, so adding or
                // removing entries in one list does not change the other.
                _stringRangeMultiControl.ParameterComboItems2 = new ObservableCollection<StringItem>(parameterItemList);
            }
        }

        /// <summary>
        /// Adds the single control created in the constructor to the caller's list of parameter
        /// controls.
        /// </summary>
        public override void Show(ref ObservableCollection<UserControl> paramControlList)
        {
            paramControlList.Add(_stringRangeMultiControl);
        }

        /// <summary>
        /// Applies a value passed as "ParamName=value". The first entry with a matching prefix
        /// decides the result and ends the search. Returns true if a range was added; otherwise the
        /// parameter is cleared.
        /// </summary>
        public override bool CheckForPassedInParameters(IEnumerable<string> passedParams)
        {
            bool valuesPassedIn = false;
            string defaultStart = string.Empty;
            string defaultEnd = string.Empty;

            foreach (string passedParam in passedParams)
            {
                // A match needs the exact name followed by '='. The comparison ignores case under
                // the current culture, so "P_CODE=..." matches p_code.
                if (passedParam.StartsWith($"{ReportParameter.ParamName}=", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Everything after the first '=' is trimmed and upper-cased, so "p_code= a ,
                    // c" becomes "A , C".
                    string parameterTemp = (passedParam[(passedParam.IndexOf("=") + 1)..])?.Trim().ToUpper();
                    if (!string.IsNullOrEmpty(parameterTemp?.Trim()))
                    {
                        string[] parameterList = parameterTemp.Split(',', StringSplitOptions.None);

                        // When a comma is present, only the first two parts are used as start and
                        // end. For example, "A,C" gives [  A  Thru  C  ], ",Z" gives [  No Start
                        // Thru  Z  ], and "A,B,C" ignores C.
                        if (parameterList.GetLength(0) > 1)
                        {
                            var startText = parameterList[0]?.Trim().ToUpper();
                            var endText = parameterList[1]?.Trim().ToUpper();

                            // A value made only of commas, such as ",", has no bound on either
                            // side. Nothing is added, and the parameter ends up cleared.
                            if (string.IsNullOrEmpty(startText) && string.IsNullOrEmpty(endText))
                            {
                                valuesPassedIn = false;
                                break;
                            }
                            else
                            {
                                valuesPassedIn = true;

                                // A blank side becomes a set No flag with empty text, and the
                                // display text below is built from the same values.
                                RangeParameterItem theRangeParameterItem = new RangeParameterItem
                                {
                                    NoStartCheck = string.IsNullOrEmpty(startText),
                                    NoEndCheck = string.IsNullOrEmpty(endText),
                                };

                                if (!theRangeParameterItem.NoStartCheck)
                                {
                                    theRangeParameterItem.StartText = startText;
                                }
                                else
                                {
                                    theRangeParameterItem.StartText = string.Empty;
                                }

                                if (!theRangeParameterItem.NoEndCheck)
                                {
                                    theRangeParameterItem.EndText = endText;
                                }
                                else
                                {
                                    theRangeParameterItem.EndText = string.Empty;
                                }

                                if (!string.IsNullOrEmpty(theRangeParameterItem.StartText))
                                {
                                    defaultStart = theRangeParameterItem.StartText;
                                }
                                else
                                {
                                    defaultStart = "No Start";
                                }

                                if (!string.IsNullOrEmpty(theRangeParameterItem.EndText))
                                {
                                    defaultEnd = theRangeParameterItem.EndText;
                                }
                                else
                                {
                                    defaultEnd = "No End";
                                }

                                theRangeParameterItem.DisplayText = $"[  {defaultStart}  Thru  {defaultEnd}  ]";

                                _stringRangeMultiControl.ItemAdd(theRangeParameterItem);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(parameterTemp))
                            {
                                valuesPassedIn = false;
                                break;
                            }
                            else
                            {
                                valuesPassedIn = true;

                                // A single value becomes a range from that value to itself, so "x"
                                // gives [  X  Thru  X  ].
                                RangeParameterItem theRangeParameterItem = new RangeParameterItem
                                {
                                    NoStartCheck = false,
                                    NoEndCheck = false,
                                    StartText = parameterTemp,
                                    EndText = parameterTemp,
                                };

                                if (!string.IsNullOrEmpty(theRangeParameterItem.StartText))
                                {
                                    defaultStart = theRangeParameterItem.StartText;
                                }
                                else
                                {
                                    defaultStart = "No Start";
                                }

                                if (!string.IsNullOrEmpty(theRangeParameterItem.EndText))
                                {
                                    defaultEnd = theRangeParameterItem.EndText;
                                }
                                else
                                {
                                    defaultEnd = "No End";
                                }

                                theRangeParameterItem.DisplayText = $"[  {defaultStart}  Thru  {defaultEnd}  ]";

                                _stringRangeMultiControl.ItemAdd(theRangeParameterItem);
                            }
                        }

                        // Only the first matching entry is used. Later entries for the same name
                        // are ignored.
                        break;
                    }
                    else
                    {
                        valuesPassedIn = false;
                        break;
                    }
                }
            }

            // No usable value clears the parameter, and that includes the case where no entry
            // matched at all.
            if (!valuesPassedIn)
            {
                ClearParameterData();
            }

            return valuesPassedIn;
        }

        /// <summary>
        /// Describes each complete range as "start  Thru  end", using No Start or No End for
        /// flagged sides, e.g. "No Start  Thru  Z". Ranges with an unflagged empty side are left
        /// out.
        /// </summary>
        public override List<string> GetValueStrings()
        {
            List<string> parameterStringItems = new List<string>();
            string rangeText;

            foreach (RangeParameterItem theParameterItem in _stringRangeMultiControl.ParameterItemList)
            {
                // A side counts as filled when it is flagged or its text is non-empty. A side that
                // is neither makes the range incomplete, and the range is skipped.
                bool startOk = theParameterItem.NoStartCheck || !string.IsNullOrEmpty(theParameterItem.StartText);
                bool endOk = theParameterItem.NoEndCheck || !string.IsNullOrEmpty(theParameterItem.EndText);

                if (startOk && endOk)
                {
                    rangeText = string.Empty;
                    rangeText = theParameterItem.NoStartCheck ? "No Start" : theParameterItem.StartText?.Trim() ?? string.Empty;
                    rangeText += "  Thru  ";
                    rangeText = theParameterItem.NoEndCheck ? rangeText + "No End" : rangeText + theParameterItem.EndText?.Trim();

                    // Drops a range whose unflagged sides are both whitespace only, since trimming
                    // leaves just the separator.
                    if (rangeText != "  Thru  ")
                    {
                        parameterStringItems.Add(rangeText);
                    }
                }
            }

            return parameterStringItems;
        }

        #endregion IReportViewerParameter Implementation and Overrides
    }
}
