/*
 * Drives a StringRange control for a report parameter made of a start and an end value, either of
 * which can be ticked as having no value. LoadParameter fills the control from saved rows or from
 * the comma-separated default, and CheckForPassedInParameters fills it from a "name=value" string.
 * When a list SQL statement exists, StartDropDown loads the combo items first so values can be
 * matched against them. UpdateReportParameter validates the entered values, then for names
 * starting "p_" or "v_" fills stored-procedure values, where fragments and report variables. The
 * control and its Range item are the shared state: GetParameterData copies the control's values
 * into Range before SaveParameter writes them out, and ClearParameterData resets both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase.WpfMessageBox;
using IntelliReports.Controls.Parameters;
using IntelliReports.Helpers;
using IntelliReports.Model;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using WahooORM;

namespace IntelliReports.Modules;

/// <summary>
/// A parameter holding one text range. All of its live state sits in the single StringRange
/// control, while ReportParameter supplies the definition: list SQL, data type, prompt, and field
/// and procedure mappings. That definition decides how values are checked and where they are
/// written.
/// </summary>
public class RvStringRangeParam : ReportViewerParameter
{
    /// <summary>
    /// The control whose properties hold the live values: StartValue and EndValue for the text,
    /// NoStartValue and NoEndValue for the no-value ticks, and Range for the item that is saved.
    /// The constructor sets its Range and its StringRangeParam.
    /// </summary>
    private readonly StringRange _stringRangeControl = new();

    public override string ParameterName { get; set; } = null!;

    /// <summary>
    /// Reads and writes the control's SaveParameter flag directly, so this property and the control
    /// agree. LoadParameter sets the flag to true when a saved row is applied, and
    /// ClearParameterData sets it to false.
    /// </summary>
    public override bool SaveCheck
    {
        get => _stringRangeControl.SaveParameter;
        set => _stringRangeControl.SaveParameter = value;
    }
    /// <summary>
    /// True only while ClearParameterData runs. The finally block there puts it back to false even
    /// if one of the property setters throws, so it cannot stay set after a failed clear.
    /// </summary>
    public bool ClearingParameter { get; set; }

    /// <summary>
    /// Gives the control an empty RangeParameterItem, so GetParameterData and ClearParameterData
    /// have a Range to write into from the start. It also hands the control this object through
    /// StringRangeParam.
    /// </summary>
    public RvStringRangeParam()
    {
        _stringRangeControl = new StringRange
        {
            Range = new RangeParameterItem(),
            StringRangeParam = this
        };
    }

    public override void SetFocus()
    {
        _stringRangeControl.Focus();
    }

    /// <summary>
    /// Copies the four values shown in the control into its Range item and returns that Range.
    /// SaveParameter calls this first, so a saved row reflects what is on screen rather than
    /// whatever Range held from an earlier load.
    /// </summary>
    public override RangeParameterItem GetParameterData()
    {
        _stringRangeControl.Range.NoStartCheck = _stringRangeControl.NoStartValue;
        _stringRangeControl.Range.NoEndCheck = _stringRangeControl.NoEndValue;
        _stringRangeControl.Range.StartText = _stringRangeControl.StartValue;
        _stringRangeControl.Range.EndText = _stringRangeControl.EndValue;
        return _stringRangeControl.Range;
    }

    /// <summary>
    /// Fills the control for a new display of the report. With no saved rows it falls back to the
    /// definition's DefaultValue; with saved rows it applies them. In both paths, a value for a
    /// restricted list (list SQL set, combo not editable) is taken only when it matches a combo
    /// key.
    /// </summary>
    public override void LoadParameter(List<RangeParameterItem>? parameterValues)
    {
        // Starts from an empty control. Any side that the default or the saved rows do not fill,
        // or whose value is rejected, ends up blank with its no-value box unticked.
        ClearParameterData();

        if (parameterValues == null || !parameterValues.Any())
        {
            // A default made only of spaces counts as none, leaving the control as cleared.
            if (!string.IsNullOrEmpty(ReportParameter.DefaultValue?.Trim()))
            {
                // The combo items must exist before the restricted-list branches below look up
                // values in them.
                if (!string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                    StartDropDown(StaticData.SqlConnectionString);

                // The default is split on commas into start and end. For "A, M" the parts are "A"
                // and " M", which are trimmed, so the start becomes A and the end M. For ",M" the
                // first part is empty, which ticks no-start and sets the end to M.
                var dValues = ReportParameter.DefaultValue?.Split(',');
                // Two passes: i = 0 handles the start from dValues[0], and i = 1 handles the end
                // from dValues[1]. Parts after the second are ignored, so a default of "A,B,C"
                // gives the range A to B.
                for (int i = 0; i < 2; i++)
                {
                    if (i == 0)
                    {
                        if (dValues?.Length > 0)
                        {
                            // An empty first part ticks no-start on both the Range item and the
                            // control, so the two agree. A non-empty first part unticks it on
                            // both.
                            _stringRangeControl.Range.NoStartCheck = string.IsNullOrEmpty(dValues![i]?.Trim());
                            _stringRangeControl.NoStartValue = string.IsNullOrEmpty(dValues![i]?.Trim());

                            // Free entry, with no list SQL: the trimmed text is used as it is.
                            if (string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                            {
                                _stringRangeControl.Range.StartText = dValues![i]?.Trim();
                                _stringRangeControl.StartValue = dValues![i]?.Trim() ?? string.Empty;
                            }
                            else if (ReportParameter.IsComboEditable)
                            {
                                // An editable combo accepts any text, listed or not, so the part
                                // is taken the same way as free entry.
                                _stringRangeControl.Range.StartText = dValues![i]?.Trim();
                                _stringRangeControl.StartValue = dValues![i]?.Trim() ?? string.Empty;
                            }
                            else
                            {
                                // Restricted list: the start is set only when some combo key
                                // equals the part after both are trimmed, and this comparison is
                                // case-sensitive. When nothing matches, or no items were loaded,
                                // the start stays empty while no-start stays unticked.
                                if (_stringRangeControl.ParameterComboItems != null)
                                {
                                    if (_stringRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim() == dValues![i]?.Trim()))
                                    {
                                        _stringRangeControl.Range.StartText = dValues![i]?.Trim();
                                        _stringRangeControl.StartValue = dValues![i]?.Trim() ?? string.Empty;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The end is only considered when the default has a second part. So "A"
                        // alone sets the start and leaves the end as cleared.
                        if (dValues?.Count() > 1)
                        {
                            // Same rules as the start side: an empty second part, as in "A,",
                            // ticks no-end on both the Range and the control.
                            _stringRangeControl.Range.NoEndCheck = string.IsNullOrEmpty(dValues![i]?.Trim());
                            _stringRangeControl.NoEndValue = string.IsNullOrEmpty(dValues![i]?.Trim());

                            if (string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                            {
                                _stringRangeControl.Range.EndText = dValues![i]?.Trim();
                                _stringRangeControl.EndValue = dValues![i]?.Trim() ?? string.Empty;
                            }
                            else if (ReportParameter.IsComboEditable)
                            {
                                _stringRangeControl.Range.EndText = dValues![i]?.Trim();
                                _stringRangeControl.EndValue = dValues![i]?.Trim() ?? string.Empty;
                            }
                            else
                            {
                                // Restricted list for the end side, matched against the trimmed
                                // combo keys the same way as the start.
                                if (_stringRangeControl.ParameterComboItems != null)
                                {
                                    if (_stringRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim() == dValues![i].Trim()))
                                    {
                                        _stringRangeControl.Range.EndText = dValues![i]?.Trim();
                                        _stringRangeControl.EndValue = dValues![i]?.Trim() ?? string.Empty;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The default path ends here; the saved-row handling below runs only for a non-empty
            // list.
            return;
        }

        if (parameterValues != null && parameterValues.Any())
        {
            // Loads the list before any saved row is checked against it.
            if (!string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                StartDropDown(StaticData.SqlConnectionString);

            // Each row overwrites what the previous one set. When several rows are given, the last
            // one that is accepted decides the control's values.
            foreach (var row in parameterValues)
            {
                if (string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                {
                    _stringRangeControl.SaveParameter = true;
                    // In free-entry mode the saved item itself becomes the control's Range, so
                    // later calls to GetParameterData write into that item.
                    _stringRangeControl.Range = row;
                    _stringRangeControl.NoStartValue = row.NoStartCheck;
                    _stringRangeControl.NoEndValue = row.NoEndCheck;
                    // The text is trimmed into the control, while the Range keeps the row's text
                    // as saved until GetParameterData copies the control's values back.
                    _stringRangeControl.StartValue = row.StartText?.Trim() ?? string.Empty;
                    _stringRangeControl.EndValue = row.EndText?.Trim() ?? string.Empty;
                }
                else if (ReportParameter.IsComboEditable)
                {
                    // An editable combo takes the saved row as it is, the same way as free entry,
                    // because any text is allowed there.
                    _stringRangeControl.SaveParameter = true;
                    _stringRangeControl.Range = row;
                    _stringRangeControl.NoStartValue = row.NoStartCheck;
                    _stringRangeControl.NoEndValue = row.NoEndCheck;
                    _stringRangeControl.StartValue = row.StartText?.Trim() ?? string.Empty;
                    _stringRangeControl.EndValue = row.EndText?.Trim() ?? string.Empty;
                }
                else
                {
                    // startAccepted and endAccepted stay true while the row is acceptable. Each one is
                    // cleared when its side names a value that is not in the list, and then the
                    // whole row is dropped.
                    bool startAccepted = true;
                    bool endAccepted = true;

                    // A row with both sides blank skips every check and is applied as it is. This
                    // keeps saved rows that only carry no-value ticks.
                    if (!string.IsNullOrEmpty(row.StartText?.Trim()) || !string.IsNullOrEmpty(row.EndText?.Trim()))
                    {
                        // With items loaded, each non-blank side must equal a combo key after
                        // trimming. Example: with keys A and B, a saved start of A and end of Z
                        // gives a start that passes and an end that does not, so the row is not
                        // applied.
                        if (_stringRangeControl.ParameterComboItems != null)
                        {
                            if (startAccepted && endAccepted)
                            {
                                if (!string.IsNullOrEmpty(row.StartText?.Trim()) &&
                                    !_stringRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim() == row.StartText?.Trim()))
                                {
                                    startAccepted = false;
                                }
                            }

                            // The end is only checked while the start has passed; once one side
                            // fails, the outcome is already decided.
                            if (startAccepted && endAccepted)
                            {
                                if (!string.IsNullOrEmpty(row.EndText?.Trim()) &&
                                    !_stringRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim() == row.EndText?.Trim()))
                                {
                                    endAccepted = false;
                                }
                            }
                        }
                        else
                        {
                            // No items were loaded, so nothing can be matched: any row with a
                            // non-blank side is rejected.
                            if (startAccepted && endAccepted)
                            {
                                if (!string.IsNullOrEmpty(row.StartText?.Trim()))
                                {
                                    startAccepted = false;
                                }
                            }

                            if (startAccepted && endAccepted)
                            {
                                if (!string.IsNullOrEmpty(row.EndText?.Trim()))
                                {
                                    endAccepted = false;
                                }
                            }
                        }
                    }

                    // Unlike the branches above, the accepted values are copied field by field
                    // into the existing Range instead of replacing it. The trimmed texts are
                    // stored in both the Range and the control.
                    if (startAccepted && endAccepted)
                    {
                        _stringRangeControl.SaveParameter = true;
                        _stringRangeControl.Range.NoStartCheck = row.NoStartCheck;
                        _stringRangeControl.Range.NoEndCheck = row.NoEndCheck;
                        _stringRangeControl.NoStartValue = row.NoStartCheck;
                        _stringRangeControl.NoEndValue = row.NoEndCheck;
                        _stringRangeControl.Range.StartText = row.StartText?.Trim();
                        _stringRangeControl.Range.EndText = row.EndText?.Trim();
                        _stringRangeControl.StartValue = row.StartText?.Trim() ?? string.Empty;
                        _stringRangeControl.EndValue = row.EndText?.Trim() ?? string.Empty;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pushes the definition into the control before values are loaded. The title falls back from
    /// PromptText to ParamName to an empty string. IsFreeEntry is true when no list SQL is set, and
    /// UpdateReportParameter later reads it to choose how display text is found.
    /// </summary>
    public override void LoadReportParameter()
    {
        _stringRangeControl.ParameterTitle = ReportParameter.PromptText ?? ReportParameter.ParamName ?? string.Empty;
        _stringRangeControl.IsRequired = ReportParameter.Required;
        _stringRangeControl.IsFreeEntry = string.IsNullOrEmpty(ReportParameter.ListSqlStatement);
        _stringRangeControl.CbIsEditable = ReportParameter.IsComboEditable;
    }

    /// <summary>
    /// Validates the control's values and writes them into the report. On the first failed check it
    /// shows one message box and returns false, with the report's variables untouched. Otherwise it
    /// returns true, including when ParamName is empty or has neither prefix, in which case nothing
    /// is written.
    /// </summary>
    public override bool UpdateReportParameter(StiReport theRptDocument, Window windowOwner)
    {
        if (!string.IsNullOrEmpty(ReportParameter.ParamName))
        {
            if (ReportParameter.ParamName.StartsWith("p_") || ReportParameter.ParamName.StartsWith("v_"))
            {
                // Both lists are rebuilt on every call, so values from an earlier run do not carry
                // over. They are emptied before validation, so a failed check leaves them empty.
                ReportParameter.SpParamList.Clear();
                ReportParameter.ParamWhereList.Clear();

                // Ticking both no-value boxes leaves no range at all, so it is refused before any
                // type check runs.
                if (_stringRangeControl?.NoStartValue == true && _stringRangeControl?.NoEndValue == true)
                {
                    WpfMessageBox.Show(windowOwner, $"Both starting and ending 'No Value' check cannot{Environment.NewLine}" +
                                                    $"be selected for {ReportParameter.PromptText}.{Environment.NewLine}" +
                                                    "Please fix and try again",
                        "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
                    return false;
                }

                // Currency: each non-blank side must parse as a decimal in the current culture,
                // for example "12.50". A blank side is skipped, so a one-sided range is checked
                // only on the side that has text.
                if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.CurrencyParameter)
                {
                    if (!string.IsNullOrEmpty(_stringRangeControl.StartValue?.Trim()))
                    {
                        if (!decimal.TryParse(_stringRangeControl.StartValue?.Trim(), out _))
                        {
                            WpfMessageBox.Show(windowOwner, "The starting value for " + ReportParameter.PromptText +
                                                            " is not a valid Currency. Please fix and try again",
                                "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
                            return false;
                        }
                    }

                    if (!string.IsNullOrEmpty(_stringRangeControl.EndValue?.Trim()))
                    {
                        if (!decimal.TryParse(_stringRangeControl.EndValue?.Trim(), out _))
                        {
                            WpfMessageBox.Show(windowOwner, "The ending value for " + ReportParameter.PromptText +
                                                            " is not a valid Currency. Please fix and try again",
                                "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
                            return false;
                        }
                    }
                }

                // Boolean: the first character of the lower-cased text is compared against two
                // character codes. Text starting with either is accepted without further checks.
                // Anything else must parse with bool.TryParse, which accepts "true" or "false" in
                // any letter case, so "yes" is refused.
                if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.BooleanParameter)
                {
                    if (!string.IsNullOrEmpty(_stringRangeControl.StartValue?.Trim()))
                    {
                        if (_stringRangeControl.StartValue?.Trim().ToLower()[0] != 48 &&
                            _stringRangeControl.StartValue?.Trim().ToLower()[0] != 49)
                        {
                            if (!bool.TryParse(_stringRangeControl.StartValue?.Trim(), out _))
                            {
                                WpfMessageBox.Show(windowOwner, "The starting value for " + ReportParameter.PromptText +
                                                                " is not a valid Type. Please fix and try again",
                                    "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
                                return false;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(_stringRangeControl.EndValue?.Trim()))
                    {
                        if (_stringRangeControl.EndValue?.Trim().ToLower()[0] != 48 &&
                            _stringRangeControl.EndValue?.Trim().ToLower()[0] != 49)
                        {
                            if (!bool.TryParse(_stringRangeControl.EndValue?.Trim(), out _))
                            {
                                WpfMessageBox.Show(windowOwner, "The ending value for " + ReportParameter.PromptText +
                                                                " is not a valid Type. Please fix and try again",
                                    "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
                                return false;
                            }
                        }
                    }
                }

                // Number: int.TryParse is used, so decimals such as "1.5" and values beyond the
                // int range such as "3000000000" are refused. This happens even though the order
                // check below parses with decimal.
                if (ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.NumberParameter)
                {
                    if (!string.IsNullOrEmpty(_stringRangeControl.StartValue?.Trim()))
                    {
                        if (!int.TryParse(_stringRangeControl.StartValue?.Trim(), out _))
                        {
                            WpfMessageBox.Show(windowOwner, "The starting value for " + ReportParameter.PromptText +
                                                            " is not a valid Number. Please fix and try again",
                                "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
                            return false;
                        }
                    }

                    if (!string.IsNullOrEmpty(_stringRangeControl.EndValue?.Trim()))
                    {
                        if (!int.TryParse(_stringRangeControl.EndValue?.Trim(), out _))
                        {
                            WpfMessageBox.Show(windowOwner, "The ending value for " + ReportParameter.PromptText +
                                                            " is not a valid Number. Please fix and try again",
                                "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
                            return false;
                        }
                    }
                }

                // The order check is only done when both sides are filled in. The comparison is
                // ordinal and ignores case, so "apple" and "APPLE" count as equal. Number and
                // currency values are compared by their numeric value instead.
                if (_stringRangeControl?.NoStartValue == false && _stringRangeControl?.NoEndValue == false)
                {
                    if (!string.IsNullOrEmpty(_stringRangeControl.StartValue?.Trim()))
                    {
                        if (!string.IsNullOrEmpty(_stringRangeControl.EndValue?.Trim()))
                        {
                            // decimal.Parse cannot fail here, because the type checks above
                            // already accepted both sides as int or decimal. For text, the ordinal
                            // comparison goes character by character: a start of "10" and an end
                            // of "9" pass, since '1' sorts before '9', while numerically they
                            // would be refused.
                            if ((ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.NumberParameter ||
                                 ReportParameter.DataType == ReportParameterDefinition.DataTypeKind.CurrencyParameter)
                                    ? decimal.Parse(_stringRangeControl.StartValue!.Trim()) > decimal.Parse(_stringRangeControl.EndValue!.Trim())
                                    : string.Compare(_stringRangeControl.StartValue?.Trim(), _stringRangeControl.EndValue?.Trim(),
                                    StringComparison.OrdinalIgnoreCase) > 0)
                            {
                                WpfMessageBox.Show(windowOwner, "The starting value is greater than the ending value for " +
                                                                ReportParameter.PromptText + ". Please fix and try again",
                                    "Parameter Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
                                return false;
                            }
                        }
                    }
                }

                // Trimmed copies of both sides, left as empty strings when a side is blank. These
                // raw values go to the procedure list, the where fragments and the v_ variables,
                // while the display texts below are for the readable summary.
                var strStartValue = string.Empty;
                var strEndValue = string.Empty;

                if (!string.IsNullOrEmpty(_stringRangeControl.StartValue?.Trim()))
                {
                    strStartValue = _stringRangeControl.StartValue.Trim();
                }

                if (!string.IsNullOrEmpty(_stringRangeControl.EndValue?.Trim()))
                {
                    strEndValue = _stringRangeControl.EndValue.Trim();
                }

                // p_ names feed the stored-procedure list. SpParameter is a comma list, and
                // GetSpAndParamOrderValues splits each item into a key and an order number. The
                // stored value is the start and end, each passed through ResolveDataType and
                // joined by ", ". Blank sides are passed as empty strings, so an entry is written
                // even for a one-sided or empty range.
                if (ReportParameter.ParamName.StartsWith("p_"))
                {
                    if (!string.IsNullOrEmpty(ReportParameter.SpParameter?.Trim()))
                    {
                        foreach (var param in ReportParameter.SpParameter!.Split(','))
                        {
                            var (spParam, paramOrder) = ReportController.GetSpAndParamOrderValues(param);
                            // After the Clear above, a key can already be present only when an
                            // earlier item of the same SpParameter list resolved to it.
                            if (!ReportParameter.SpParamList.ContainsKey(spParam))
                            {
                                ReportParameter.SpParamList.Add(spParam, new Dictionary<int, string> { { paramOrder, ReportController.ResolveDataType(ReportParameter.DataType, strStartValue ?? string.Empty) + ", " + ReportController.ResolveDataType(ReportParameter.DataType, strEndValue ?? string.Empty) } });
                            }
                            else if (!ReportParameter.SpParamList[spParam].TryGetValue(paramOrder, out var existingSpValue) || string.IsNullOrEmpty(existingSpValue))
                            {
                                // The key exists but this order number has no value, or only an
                                // empty one, so the pair is stored in that slot.
                                ReportParameter.SpParamList[spParam][paramOrder] = ReportController.ResolveDataType(ReportParameter.DataType, strStartValue ?? string.Empty) + ", " + ReportController.ResolveDataType(ReportParameter.DataType, strEndValue ?? string.Empty);
                            }
                            else
                            {
                                // The slot already holds values, so this pair is appended after a
                                // comma, giving a flat list such as start1, end1, start2, end2.
                                ReportParameter.SpParamList[spParam][paramOrder] += $", {ReportController.ResolveDataType(ReportParameter.DataType, strStartValue ?? string.Empty)}, " + ReportController.ResolveDataType(ReportParameter.DataType, strEndValue ?? string.Empty);
                            }
                        }
                    }
                }

                // The block below runs when the start has text, and its inner part runs only when
                // the end has text too.
                if (!string.IsNullOrEmpty(_stringRangeControl.StartValue?.Trim()))
                {
                    if (!string.IsNullOrEmpty(_stringRangeControl.EndValue?.Trim()))
                    {
                        // The summary shows text rather than keys. Free entry uses the typed
                        // start, an editable combo uses the text in its box, and a restricted list
                        // uses the DisplayValue of the item whose key equals the start.
                        var startDisplay = string.Empty;
                        if (_stringRangeControl.IsFreeEntry)
                        {
                            startDisplay = _stringRangeControl.StartValue?.Trim();
                        }
                        else if (ReportParameter.IsComboEditable)
                        {
                            // For an editable combo, the text shown in comboBoxStart is used,
                            // which can differ from the trimmed StartValue.
                            startDisplay = _stringRangeControl.comboBoxStart.Text;
                        }
                        else
                        {
                            if (_stringRangeControl.ParameterComboItems!.Any())
                            {
                                startDisplay = _stringRangeControl.ParameterComboItems!.First(ll => ll.KeyValue?.Trim() == _stringRangeControl.StartValue?.Trim()).DisplayValue;
                            }
                        }

                        var endDisplay = string.Empty;
                        if (_stringRangeControl.IsFreeEntry)
                        {
                            endDisplay = _stringRangeControl.EndValue?.Trim();
                        }
                        else if (ReportParameter.IsComboEditable)
                        {
                            endDisplay = _stringRangeControl.comboBoxEnd.Text;
                        }
                        else
                        {
                            if (_stringRangeControl.ParameterComboItems != null && _stringRangeControl.ParameterComboItems.Any())
                            {
                                endDisplay = _stringRangeControl.ParameterComboItems!.First(ll => ll.KeyValue?.Trim() == _stringRangeControl.EndValue?.Trim()).DisplayValue;
                            }
                        }

                        // p_ names add where fragments, then set the variable to a readable
                        // summary.
                        if (ReportParameter.ParamName.StartsWith("p_"))
                        {
                            // Add the where clauses.
                            if (!string.IsNullOrEmpty(strStartValue?.Trim()))
                            {
                                if (!string.IsNullOrEmpty(strEndValue?.Trim()))
                                {
                                    if (!string.IsNullOrEmpty(ReportParameter.FieldName))
                                    {
                                        // FieldName is a comma list. Each item is split into a
                                        // table and a field, and fragments are collected per
                                        // table. Example: two items on the same table give "f1 OP
                                        // s AND e and f2 OP s AND e", where OP comes from
                                        // ResolveParamIncludeOrExcludeForRange and s and e come
                                        // from ResolveDataType.
                                        var fieldNameList = ReportParameter.FieldName?.Split(',');
                                        if (fieldNameList != null)
                                        {
                                            foreach (var fieldDetail in fieldNameList)
                                            {
                                                var (tableName, fieldName) = ReportController.GetTableAndFieldValues(fieldDetail);
                                                if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                                {
                                                    // First fragment for this table, in the form "field
                                                    // OP start AND end".
                                                    ReportParameter.ParamWhereList.Add(tableName, $"{fieldName} " +
                                                        $"{ReportController.ResolveParamIncludeOrExcludeForRange(ReportParameter.ParamIncludeOrExclude)} " +
                                                        $"{ReportController.ResolveDataType(ReportParameter.DataType, strStartValue)} " +
                                                        $"AND {ReportController.ResolveDataType(ReportParameter.DataType, strEndValue)}");
                                                }
                                                else if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                                {
                                                    // The table is present with an empty entry, so the
                                                    // fragment replaces that entry instead of being
                                                    // appended after " and ".
                                                    ReportParameter.ParamWhereList[tableName] = $"{fieldName} " +
                                                        $"{ReportController.ResolveParamIncludeOrExcludeForRange(ReportParameter.ParamIncludeOrExclude)} " +
                                                        $"{ReportController.ResolveDataType(ReportParameter.DataType, strStartValue)} " +
                                                        $"AND {ReportController.ResolveDataType(ReportParameter.DataType, strEndValue)}";
                                                }
                                                else
                                                {
                                                    // Further fragments for the same table are joined
                                                    // with " and ".
                                                    ReportParameter.ParamWhereList[tableName] +=
                                                    $" and {fieldName} " +
                                                    $"{ReportController.ResolveParamIncludeOrExcludeForRange(ReportParameter.ParamIncludeOrExclude)} " +
                                                    $"{ReportController.ResolveDataType(ReportParameter.DataType, strStartValue)} " +
                                                    $"AND {ReportController.ResolveDataType(ReportParameter.DataType, strEndValue)}";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Update the various report variable to the new values
                            if (!string.IsNullOrEmpty(startDisplay) && !string.IsNullOrEmpty(endDisplay))
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value =
                                    $"{ReportParameter.PromptText}: {startDisplay} - {endDisplay}";

                                // The summary, for example "Prompt: A - M" for prompt text Prompt
                                // and display values A and M, is also passed with the parameter
                                // name to SetAllUserParamsVariable. When either display text is
                                // empty, the variable is blanked and this call is skipped.
                                SetAllUserParamsVariable(theRptDocument, $"{ReportParameter.PromptText}: {startDisplay} - {endDisplay}",
                                    ReportParameter.ParamName);

                            }
                            else
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;
                            }
                        }
                        else if (ReportParameter.ParamName.StartsWith("v_"))
                        {
                            // Update the various report variable to the new values
                            if (!string.IsNullOrEmpty(strStartValue) && !string.IsNullOrEmpty(strEndValue))
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = strStartValue + "," + strEndValue;
                            }
                            else
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;
                            }

                            // v_ names set no where fragments. The variable above holds the raw
                            // trimmed values joined by a comma, for example "A,M", and only this
                            // call receives the readable summary.
                            if (!string.IsNullOrEmpty(startDisplay) && !string.IsNullOrEmpty(endDisplay))
                            {
                                SetAllUserParamsVariable(theRptDocument, $"{ReportParameter.PromptText}: {startDisplay} - {endDisplay}",
                                                ReportParameter.ParamName);
                            }
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(_stringRangeControl.StartValue?.Trim()))
                    {
                        var startDisplay = string.Empty;
                        if (_stringRangeControl.IsFreeEntry)
                        {
                            startDisplay = _stringRangeControl.StartValue?.Trim();
                        }
                        else if (ReportParameter.IsComboEditable)
                        {
                            startDisplay = _stringRangeControl.comboBoxStart.Text;
                        }
                        else
                        {
                            if (_stringRangeControl.ParameterComboItems != null && _stringRangeControl.ParameterComboItems.Any())
                            {
                                startDisplay = _stringRangeControl.ParameterComboItems.First(ll => ll.KeyValue?.Trim() == _stringRangeControl.StartValue?.Trim()).DisplayValue;
                            }
                        }

                        if (ReportParameter.ParamName.StartsWith("p_"))
                        {
                            // Add the where clauses.
                            if (!string.IsNullOrEmpty(strStartValue?.Trim()))
                            {
                                if (!string.IsNullOrEmpty(ReportParameter.FieldName))
                                {
                                    var fieldNameList = ReportParameter.FieldName?.Split(',');
                                    if (fieldNameList != null)
                                    {
                                        foreach (var fieldDetail in fieldNameList)
                                        {
                                            var (tableName, fieldName) = ReportController.GetTableAndFieldValues(fieldDetail);
                                            if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                            {
                                                ReportParameter.ParamWhereList.Add(tableName, $"{fieldName} " +
                                                    $"{ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "lower")} " +
                                                    $"{ReportController.ResolveDataType(ReportParameter.DataType, strStartValue)}");
                                            }
                                            else if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                            {
                                                ReportParameter.ParamWhereList[tableName] = $"{fieldName} " +
                                                    $"{ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "lower")} " +
                                                    $"{ReportController.ResolveDataType(ReportParameter.DataType, strStartValue)}";
                                            }
                                            else
                                            {
                                                ReportParameter.ParamWhereList[tableName] += (" and " + fieldName + " " +
                                                $"{ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "lower")} " +
                                                $"{ReportController.ResolveDataType(ReportParameter.DataType, strStartValue)}");
                                            }
                                        }
                                    }
                                }
                            }

                            // Update the various report variable to the new values
                            if (!string.IsNullOrEmpty(startDisplay))
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value =
                                    ReportParameter.PromptText + ": " + startDisplay + " - <No End>";

                                SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": " + startDisplay + " - <No End>",
                                    ReportParameter.ParamName);
                            }
                            else
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;
                            }
                        }
                        else if (ReportParameter.ParamName.StartsWith("v_"))
                        {
                            // Update the various report variable to the new values
                            if (!string.IsNullOrEmpty(strStartValue))
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = strStartValue + ",";
                            }
                            else
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;
                            }

                            if (!string.IsNullOrEmpty(startDisplay))
                            {
                                SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": " + startDisplay + " - <No End>",
                                    ReportParameter.ParamName);
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(_stringRangeControl.EndValue?.Trim()))
                    {
                        // Only the end has text here; its display text is chosen the same way as
                        // for a full range.
                        var endDisplay = string.Empty;
                        if (_stringRangeControl.IsFreeEntry)
                        {
                            endDisplay = _stringRangeControl.EndValue?.Trim();
                        }
                        else if (ReportParameter.IsComboEditable)
                        {
                            endDisplay = _stringRangeControl.comboBoxEnd.Text;
                        }
                        else
                        {
                            if (_stringRangeControl.ParameterComboItems != null && _stringRangeControl.ParameterComboItems.Any())
                            {
                                endDisplay = _stringRangeControl.ParameterComboItems.First(ll => ll.KeyValue?.Trim() == _stringRangeControl.EndValue?.Trim()).DisplayValue;
                            }
                        }

                        // p_ names get one-sided fragments of the form "field OP end", with OP
                        // from ResolveParamIncludeOrExcludeForRangeOneSide given "upper". These
                        // are grouped per table and joined with " and " as in the two-sided case.
                        if (ReportParameter.ParamName.StartsWith("p_"))
                        {
                            // Add the where clauses.
                            if (!string.IsNullOrEmpty(strEndValue?.Trim()))
                            {
                                if (!string.IsNullOrEmpty(ReportParameter.FieldName))
                                {
                                    var fieldNameList = ReportParameter.FieldName?.Split(',');
                                    if (fieldNameList != null)
                                    {
                                        foreach (var fieldDetail in fieldNameList)
                                        {
                                            var (tableName, fieldName) = ReportController.GetTableAndFieldValues(fieldDetail);
                                            if (!ReportParameter.ParamWhereList.ContainsKey(tableName))
                                            {
                                                ReportParameter.ParamWhereList.Add(tableName, $"{fieldName} " +
                                                    $"{ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "upper")} " +
                                                    $"{ReportController.ResolveDataType(ReportParameter.DataType, strEndValue)}");
                                            }
                                            else if (string.IsNullOrEmpty(ReportParameter.ParamWhereList[tableName]))
                                            {
                                                ReportParameter.ParamWhereList[tableName] = $"{fieldName} " +
                                                    $"{ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "upper")} " +
                                                    $"{ReportController.ResolveDataType(ReportParameter.DataType, strEndValue)}";
                                            }
                                            else
                                            {
                                                ReportParameter.ParamWhereList[tableName] += " and " + fieldName + " " +
                                                $"{ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(ReportParameter.ParamIncludeOrExclude, "upper")} " +
                                                $"{ReportController.ResolveDataType(ReportParameter.DataType, strEndValue)}";
                                            }
                                        }
                                    }
                                }
                            }

                            // Update the various report variable to the new values
                            if (!string.IsNullOrEmpty(endDisplay))
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value =
                                    ReportParameter.PromptText + ": <No Start> - " + endDisplay;

                                // The summary marks the open start, for example "Prompt: <No
                                // Start> - M", and the variable above carries the same text.
                                SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": <No Start> - " + endDisplay,
                                    ReportParameter.ParamName);
                            }
                            else
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;
                            }
                        }
                        else if (ReportParameter.ParamName.StartsWith("v_"))
                        {
                            // Update the various report variable to the new values
                            if (!string.IsNullOrEmpty(strEndValue))
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = "," + strEndValue;
                            }
                            else
                            {
                                ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;
                            }

                            // For v_ names, the variable holds the end after a leading comma, for
                            // example ",M", so the start position stays empty. The summary goes
                            // only to SetAllUserParamsVariable.
                            if (!string.IsNullOrEmpty(endDisplay))
                            {
                                SetAllUserParamsVariable(theRptDocument, ReportParameter.PromptText + ": <No Start> - " + endDisplay,
                                                ReportParameter.ParamName);
                            }
                        }
                    }
                    else
                    {
                        // Neither side has text, so the variable is emptied for both prefixes. For
                        // a p_ name with SpParameter set, SpParamList above still received an
                        // entry built from empty strings.
                        if (ReportParameter.ParamName.StartsWith("p_"))
                        {
                            ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;
                        }
                        else if (ReportParameter.ParamName.StartsWith("v_"))
                        {
                            ((StiExpression)theRptDocument.Dictionary.Variables[ReportParameter.ParamName]).Value = string.Empty;
                        }
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Resets the control and its Range to an empty range, with both no-value boxes unticked and
    /// SaveParameter false. LoadParameter calls it before loading, and CheckForPassedInParameters
    /// calls it when nothing was applied.
    /// </summary>
    public override void ClearParameterData()
    {
        try
        {
            ClearingParameter = true;

            _stringRangeControl.StartValue = string.Empty;
            _stringRangeControl.EndValue = string.Empty;

            _stringRangeControl.Range.StartText = string.Empty;
            _stringRangeControl.Range.EndText = string.Empty;
            _stringRangeControl.Range.DisplayText = string.Empty;

            // SaveParameter is the flag behind SaveCheck, so this also unticks SaveCheck.
            _stringRangeControl.SaveParameter = false;
            _stringRangeControl.NoStartValue = false;
            _stringRangeControl.NoEndValue = false;

            _stringRangeControl.Range.NoStartCheck = false;
            _stringRangeControl.Range.NoEndCheck = false;
        }
        finally
        {
            ClearingParameter = false;
        }
    }

    /// <summary>
    /// Writes the current range to a SavedParameterDetail row obtained from the table's NewRow and
    /// tied to its header by parameterHeaderId. Count is set to 0, and the row is filled in place
    /// with nothing returned.
    /// </summary>
    public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
    {
        // Syncs Range from the control first, so the row holds what is shown on screen.
        var paramData = GetParameterData();

        // Write the rows
        SavedParameterDetail detailRow = savedParamDetailTable.NewRow(true);
        detailRow.Count = 0;
        detailRow.ParameterName = ReportParameter.ParamName ?? string.Empty;
        detailRow.NoStartCheck = paramData.NoStartCheck;
        detailRow.NoEndCheck = paramData.NoEndCheck;

        // A ticked no-value side is stored with empty text, whatever the box held. For example,
        // NoStartCheck true with a start of A saves the start as "", so a later load does not
        // bring A back.
        if (!paramData.NoStartCheck)
        {
            detailRow.StartText = paramData.StartText ?? string.Empty;
        }
        else
        {
            detailRow.StartText = string.Empty;
        }

        if (!paramData.NoEndCheck)
        {
            detailRow.EndText = paramData.EndText ?? string.Empty;
        }
        else
        {
            detailRow.EndText = string.Empty;
        }

        detailRow.SavedParamHeaderId = parameterHeaderId;
    }

    /// <summary>
    /// Loads the combo items from the list SQL only when none are held yet, so repeated loads reuse
    /// the first list. An empty result leaves the count at zero, and the query runs again on the
    /// next call.
    /// </summary>
    public override void StartDropDown(string connectionString)
    {
        if (_stringRangeControl.ParameterComboItems == null || _stringRangeControl.ParameterComboItems.Count <= 0)
        {
            ObservableCollection<StringItem> listComboItems = [];
            // FillCombosFromSql2 fills listComboItems through the ref argument, using the
            // definition's key column and its ShowListSqlKey setting.
            FillCombosFromSql2(
                connectionString,
                ReportParameter.ListSqlStatement,
                ReportParameter.ListSqlKey ?? string.Empty,
                ReportParameter.ShowListSqlKey,
                ref listComboItems);

            _stringRangeControl.ParameterComboItems = listComboItems;
            // ParameterComboItems2 is a separate collection built from the same items, so adding
            // to or removing from one does not change the other.
            _stringRangeControl.ParameterComboItems2 = new ObservableCollection<StringItem>(listComboItems);
        }
    }

    /// <summary>
    /// Adds the control to the list of parameter controls the caller shows.
    /// </summary>
    public override void Show(ref ObservableCollection<UserControl> paramControlList)
    {
        paramControlList.Add(_stringRangeControl);
    }

    /// <summary>
    /// Applies a value passed as "name=value", matching the name without regard to case. Returns
    /// true when a value was applied. When a value is rejected or blank, or no entry matches, the
    /// control is cleared and false is returned.
    /// </summary>
    public override bool CheckForPassedInParameters(IEnumerable<string> passedParams)
    {
        bool applied = false;

        foreach (string param in passedParams)
        {
            // The "=" in the prefix stops a name from matching a longer one: for a name p_A,
            // "p_AB=1" does not start with "p_A=".
            if (param.StartsWith(ReportParameter.ParamName + "=", StringComparison.CurrentCultureIgnoreCase))
            {
                // Everything after the first "=" is the value. It is upper-cased before use, so it
                // reaches the control in capitals unless a restricted list supplies its own key.
                var paramValue = param.Substring(param.IndexOf("=", StringComparison.Ordinal) + 1)?.Trim().ToUpper();
                if (!string.IsNullOrEmpty(paramValue?.Trim()))
                {
                    if (!string.IsNullOrEmpty(ReportParameter.ListSqlStatement))
                        StartDropDown(StaticData.SqlConnectionString);

                    // Examples: "north,south" gives the upper-cased start NORTH and end SOUTH, and
                    // "north" alone sets both sides to NORTH. ",south" ticks no-start and sets the
                    // end to SOUTH. Parts after the second are ignored.
                    var valuesList = paramValue.Split(',');
                    if (valuesList.GetLength(0) > 1)
                    {
                        // Two values passed
                        var firstValue = valuesList[0]?.Trim().ToUpper();
                        var secondValue = valuesList[1]?.Trim().ToUpper();

                        // For instance "," splits into two empty parts. Because applied is still
                        // false when the loop ends, the control is then cleared.
                        if (string.IsNullOrEmpty(firstValue) && string.IsNullOrEmpty(secondValue))
                        {
                            // no values passed so exit.
                            break;
                        }

                        // if the param has an Sql statement AND is not IsComboEditable then it must be on the list
                        if (!string.IsNullOrEmpty(ReportParameter.ListSqlStatement?.Trim()) && !ReportParameter.IsComboEditable)
                        {
                            // the param is Sql driven and has a 'restricted list' of values.
                            // Check each passed value exists.  If not, reject and get out.
                            if (_stringRangeControl.ParameterComboItems == null || !_stringRangeControl.ParameterComboItems.Any())
                            {
                                // can't match up 'no value' so exit
                                break;
                            }
                            else
                            {
                                // Keys are compared upper-cased on both sides, so "north" matches
                                // a key of "North".
                                if (!string.IsNullOrEmpty(firstValue) && !_stringRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim().ToUpper() == firstValue?.Trim().ToUpper()))
                                {
                                    // value is not on the list so exit
                                    break;
                                }

                                if (!string.IsNullOrEmpty(secondValue) &&
                                    !_stringRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim().ToUpper() == secondValue?.Trim().ToUpper()))
                                {
                                    // value is not on the list so exit
                                    break;
                                }

                                // A matched value is replaced by the list's own key, so with a key
                                // of "North" the start becomes North rather than NORTH.
                                if (!string.IsNullOrEmpty(firstValue))
                                    firstValue = _stringRangeControl.ParameterComboItems.First(ll => ll.KeyValue?.Trim().ToUpper() == firstValue?.Trim().ToUpper()).KeyValue?.Trim();
                                if (!string.IsNullOrEmpty(secondValue))
                                    secondValue = _stringRangeControl.ParameterComboItems.First(ll => ll.KeyValue?.Trim().ToUpper() == secondValue?.Trim().ToUpper()).KeyValue?.Trim();
                            }
                        }

                        // It passed, so flag it.
                        applied = true;

                        // A blank side ticks its no-value box and empties its text, so ",south"
                        // gives an open start.
                        _stringRangeControl.NoStartValue = string.IsNullOrEmpty(firstValue);
                        _stringRangeControl.NoEndValue = string.IsNullOrEmpty(secondValue);

                        if (!_stringRangeControl.NoStartValue)
                        {
                            _stringRangeControl.StartValue = firstValue ?? string.Empty;
                        }
                        else
                        {
                            _stringRangeControl.StartValue = string.Empty;
                        }

                        if (!_stringRangeControl.NoEndValue)
                        {
                            _stringRangeControl.EndValue = secondValue ?? string.Empty;
                        }
                        else
                        {
                            _stringRangeControl.EndValue = string.Empty;
                        }
                    }
                    else
                    {
                        // One value passed, so set to both
                        if (string.IsNullOrEmpty(paramValue))
                        {
                            // no values passed so exit.
                            break;
                        }

                        // if the param has an Sql statement AND is not IsComboEditable then it must be on the list
                        if (!string.IsNullOrEmpty(ReportParameter.ListSqlStatement?.Trim()) && !ReportParameter.IsComboEditable)
                        {
                            // the param is Sql driven and has a 'restricted list' of values.
                            // Check the passed value exists.  If not, reject and get out.
                            if (_stringRangeControl.ParameterComboItems == null || !_stringRangeControl.ParameterComboItems.Any())
                            {
                                // can't match up 'no value' so exit
                                break;
                            }
                            else
                            {
                                if (!_stringRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim().ToUpper() == paramValue?.Trim().ToUpper()))
                                {
                                    // value is not on the list so exit
                                    break;
                                }

                                // As with two values, the list's own key replaces the upper-cased
                                // input before it is set on both sides.
                                paramValue = _stringRangeControl.ParameterComboItems.First(ll => ll.KeyValue?.Trim().ToUpper() == paramValue?.Trim().ToUpper()).KeyValue?.Trim() ?? paramValue;
                            }
                        }

                        // It passed, so flag it.
                        applied = true;

                        // One value means a range from that value to itself, with both no-value
                        // boxes unticked.
                        _stringRangeControl.NoStartValue = false;
                        _stringRangeControl.NoEndValue = false;
                        _stringRangeControl.StartValue = paramValue;
                        _stringRangeControl.EndValue = paramValue;
                    }
                }

                // Only the first entry whose name matches is handled; later entries for the same
                // name are ignored.
                break;
            }
        }

        // Nothing was applied, either because no entry matched or because a value was rejected or
        // blank, so the control is reset to an empty range.
        if (!applied)
        {
            ClearParameterData();
        }

        return applied;
    }

    /// <summary>
    /// Builds the text shown for this parameter's current value, after syncing Range from the
    /// control as GetParameterData does. The list holds one string when both sides have text or a
    /// no-value tick, and is empty otherwise.
    /// </summary>
    public override List<string> GetValueStrings()
    {
        var retList = new List<string>();

        _stringRangeControl.Range.NoStartCheck = _stringRangeControl.NoStartValue;
        _stringRangeControl.Range.NoEndCheck = _stringRangeControl.NoEndValue;
        _stringRangeControl.Range.StartText = _stringRangeControl.StartValue;
        _stringRangeControl.Range.EndText = _stringRangeControl.EndValue;
        var rowItem = _stringRangeControl.Range;

        // A side counts as filled when its no-value box is ticked or it has text. A start of A
        // with a blank, unticked end gives no entry.
        var startValueHasText = (rowItem.NoStartCheck || !string.IsNullOrEmpty(rowItem.StartText));
        var endValueHasText = (rowItem.NoEndCheck || !string.IsNullOrEmpty(rowItem.EndText));
        if (startValueHasText && endValueHasText)
        {
            var displayString = string.Empty;
            // Example: with no-start ticked and an end of M the result is "No Start  Thru  M";
            // with a start of A and an end of M it is "A  Thru  M".
            displayString = rowItem.NoStartCheck ? "No Start" : rowItem.StartText?.Trim();
            displayString += "  Thru  ";
            displayString += rowItem.NoEndCheck ? "No End" : rowItem.EndText?.Trim();

            // When both sides hold only spaces, they pass the check above but trim to nothing,
            // leaving just "  Thru  ", which is not added.
            if (displayString != "  Thru  ")
            {
                retList.Add(displayString);
            }
        }

        return retList;
    }
}
