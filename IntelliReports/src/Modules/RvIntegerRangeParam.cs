/*
 * Connects an IntegerRange control to a report parameter definition and moves range values between
 * saved rows, defaults, passed-in strings, the screen and the report. LoadReportParameter copies
 * the title, required flag and entry mode into the control. LoadParameter or
 * CheckForPassedInParameters then fill the start and end values, and UpdateReportParameter checks
 * the entered range and writes it into the report. The control's NoStartValue, NoEndValue,
 * StartValue and EndValue hold the live state. GetParameterData, GetValueStrings and SaveParameter
 * copy that state into the control's Range item before reading it. Names starting "p_" produce
 * stored procedure arguments, WHERE fragments and header text, while names starting "v_" set a
 * report variable to "start,end".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IntelliReports.Controls.Parameters;
using IntelliReports.Helpers;
using IntelliReports.Model;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using static IntelliReports.Model.ReportParameterDefinition;
using static IntelliReports.Model.ReportViewerParameter;
using Galteza.Data.Common;
using WahooORM;
using Galteza.Data.Tables;
using static CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox;

namespace IntelliReports.Modules
{
    /// <summary>
    /// This class represents an Integer Range based Report Parameter.
    /// It is meant to be used in a Report Viewer interface to take input
    /// from the user to use in filtering the report and as a display
    /// parameter in the report header.
    /// </summary>
    public class RvIntegerRangeParam : ReportViewerParameter
    {
        #region *** Properties ***

        /// <summary>
        /// The name of the Parameter used in the Report Viewer
        /// </summary>
        public override string? ParameterName { get; set; }

        /// <summary>
        /// The flag indicating that the content of this parameter
        /// should be save for future report runs.
        /// </summary>
        public override bool SaveCheck
        {
            // No backing field: the flag lives on the control, so LoadParameter (which sets it to
            // true for an applied row) and ClearParameterData (which sets it to false) both change
            // what this property returns.
            get => _integerRangeControl.SaveParameter;

            set => _integerRangeControl.SaveParameter = value;
        }

        /// <summary>
        /// Check whether ClearingParameter is flagged
        /// </summary>
        public bool ClearingParameter { get; set; }
        #endregion

        #region *** Instance Variables ***

        /// <summary>
        /// The constructor assigns the control instance that is actually used. Every value of the
        /// range, including the open-side flags, lives on this control rather than on the parameter
        /// object.
        /// </summary>
        private readonly IntegerRange _integerRangeControl = new();

        #endregion

        #region *** Constructor/Destructor ***

        /// <summary>
        /// Builds the control with an empty Range item and a reference back to this parameter, so
        /// the control can reach this object, for example its ClearingParameter flag.
        /// </summary>
        public RvIntegerRangeParam()
        {
            // Range must be set here because almost every method below reads or writes Range
            // members without checking it for null.
            this._integerRangeControl = new IntegerRange
            {
                Range = new(),
                IntegerRangeParam = this
            };
        }
        #endregion

        #region *** Overrides ***

        /// <summary>
        /// Passes focus straight to the wrapped control; no value or state is changed.
        /// </summary>
        public override void SetFocus() => this._integerRangeControl.Focus();

        /// <summary>
        /// This method creates and returns an instance of a RangeParameterItem.
        /// It is used to save or transfer the content of parameter for future use.
        /// </summary>
        /// <returns>An instance of a RangeParameterItem</returns>

        public override RangeParameterItem GetParameterData()
        {
            // Copies the live check flags into the Range item so that a saved or transferred item
            // matches what the user sees, even if the checkboxes changed after the item was last
            // filled.
            this._integerRangeControl.Range.NoStartCheck = this._integerRangeControl.NoStartValue;
            this._integerRangeControl.Range.NoEndCheck = this._integerRangeControl.NoEndValue;

            // Numbers become text here: StartValue 5 with EndValue unset gives StartText "5" and
            // EndText null. The method returns the control's own Range instance after updating it.
            this._integerRangeControl.Range.StartText = this._integerRangeControl.StartValue?.ToString()?.Trim();
            this._integerRangeControl.Range.EndText = this._integerRangeControl.EndValue?.ToString()?.Trim();

            return this._integerRangeControl.Range;
        }

        /// <summary>
        /// This method takes a list of RangeParameterItems and
        /// loads them into the parameter for use in this run.
        /// </summary>
        /// <param name="parameterValues">The list of RangeParameterItems</param>

        public override void LoadParameter(List<RangeParameterItem> parameterValues)
        {
            // Clearing first means a side that is not set below stays empty, with its No-value
            // flag false and SaveParameter false, instead of keeping values from an earlier run.
            this.ClearParameterData();

            // A null or empty list falls back to the definition's DefaultValue. If that default is
            // blank too, the parameter is simply left cleared.
            if (parameterValues == null || !parameterValues.Any())
            {
                // If no user parameter data is passed in, load from Report Parameter
                if (!string.IsNullOrEmpty(this.ReportParameter.DefaultValue?.Trim()))
                {
                    // Combo items are loaded before the default is matched against them. Without
                    // this step the non-editable branches below would find no ParameterComboItems
                    // and would set nothing.
                    if (!string.IsNullOrEmpty(this.ReportParameter.ListSqlStatement))
                        this.StartDropDown(StaticData.SqlConnectionString);

                    // The default is read as "start,end". For example, "10,20" gives start 10 and
                    // end 20, and ",20" gives an open start and end 20. A plain "10" has one
                    // element, so only the start is processed and the end stays cleared. Elements
                    // after the second are ignored.
                    string[]? dValues = this.ReportParameter.DefaultValue?.Split(',');

                    // Pass 0 handles the start side and pass 1 the end side, each with the same
                    // three entry modes: free entry, editable combo and fixed combo.
                    for (int i = 0; i < 2; i++)
                    {
                        if (i == 0)
                        {
                            if (dValues is { Length: > 0 })
                            {
                                // An empty first element marks the start as open on both the Range
                                // item and the control, so the screen and later GetParameterData
                                // agree.
                                this._integerRangeControl.Range.NoStartCheck = string.IsNullOrEmpty(dValues[i]?.Trim());
                                this._integerRangeControl.NoStartValue = string.IsNullOrEmpty(dValues[i]?.Trim());

                                // With no list SQL the parameter is free entry, and the default
                                // text is taken as given.
                                if (string.IsNullOrEmpty(this.ReportParameter.ListSqlStatement))
                                {
                                    this._integerRangeControl.Range.StartText = dValues[i]?.Trim();
                                    // An empty value leaves the start open; other text that does not
                                    // parse as an int leaves 0 as the start, while the start text
                                    // keeps the original input.
                                    int.TryParse(dValues[i]?.Trim(), out int iValue);
                                    this._integerRangeControl.StartValue = this._integerRangeControl.NoStartValue ? null : iValue;
                                }
                                else if (this.ReportParameter.IsComboEditable)
                                {
                                    // An editable combo accepts any typed value, so the default is
                                    // applied the same way as free entry, without checking it
                                    // against the list.
                                    this._integerRangeControl.Range.StartText = dValues[i]?.Trim();
                                    int.TryParse(dValues[i]?.Trim(), out int iValue);
                                    this._integerRangeControl.StartValue = this._integerRangeControl.NoStartValue ? null : iValue;
                                }
                                else if (this._integerRangeControl.ParameterComboItems != null)
                                {
                                    // A fixed combo takes the default only if some item's KeyValue
                                    // equals it after trimming. Otherwise the start text and value
                                    // stay cleared, although NoStartCheck has already been set
                                    // from the element.
                                    if (this._integerRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim() == dValues[i]?.Trim() ))
                                    {
                                        this._integerRangeControl.Range.StartText = dValues[i]?.Trim();
                                        int.TryParse(dValues[i]?.Trim(), out int iValue);
                                        // Unlike the other two modes, the value is set without the
                                        // open-side test; the match against a KeyValue decides
                                        // whether anything is set at all.
                                        this._integerRangeControl.StartValue = iValue;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The end side needs a second element. A default such as "5" leaves
                            // the end unset with its flags false.
                            if (dValues is { Length: > 1 })
                            {
                                // Same rule as the start: an empty second element, as in "10,",
                                // marks the end as open.
                                this._integerRangeControl.Range.NoEndCheck = string.IsNullOrEmpty(dValues[i]?.Trim());
                                this._integerRangeControl.NoEndValue = string.IsNullOrEmpty(dValues[i]?.Trim());

                                if (string.IsNullOrEmpty(this.ReportParameter.ListSqlStatement))
                                {
                                    // With free entry the end text keeps the trimmed default, and
                                    // text that does not parse as an int leaves 0 as the value.
                                    this._integerRangeControl.Range.EndText = dValues[i]?.Trim();
                                    int.TryParse(dValues[i]?.Trim(), out int iValue);
                                    this._integerRangeControl.EndValue = this._integerRangeControl.NoEndValue ? null : iValue;
                                }
                                else if (this.ReportParameter.IsComboEditable)
                                {
                                    // Editable combo: any typed end is accepted, just as for the
                                    // start.
                                    this._integerRangeControl.Range.EndText = dValues[i]?.Trim();
                                    int.TryParse(dValues[i]?.Trim(), out int iValue);
                                    this._integerRangeControl.EndValue = this._integerRangeControl.NoEndValue ? null : iValue;
                                }
                                else if (this._integerRangeControl.ParameterComboItems != null)
                                {
                                    // Fixed combo: the end is applied only when its trimmed text
                                    // matches an item's KeyValue.
                                    if (this._integerRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim() == dValues[i].Trim() ))
                                    {
                                        this._integerRangeControl.Range.EndText = dValues[i]?.Trim();
                                        int.TryParse(dValues[i]?.Trim(), out int iValue);
                                        this._integerRangeControl.EndValue = iValue;
                                    }
                                }
                            }
                        }
                    }
                }

                // Returning here keeps the default path apart from the passed-in rows handled
                // below.
                return;
            }

            // If any user paramter data is passed in, load that instead of Report Parameter
            if (parameterValues != null && parameterValues.Any())
            {
                // Loads the list before any row is checked against ParameterComboItems in the
                // fixed-combo branch.
                if (!string.IsNullOrEmpty(this.ReportParameter.ListSqlStatement))
                    this.StartDropDown(StaticData.SqlConnectionString);

                // Rows are applied in order and each one overwrites the control, so with several
                // rows the last applied row decides the final state.
                foreach (RangeParameterItem row in parameterValues)
                {
                    if (string.IsNullOrEmpty(this.ReportParameter.ListSqlStatement))
                    {
                        // Free entry takes the row as is. The row's flags and text become the
                        // control state without being checked against anything.
                        this._integerRangeControl.SaveParameter = true;
                        this._integerRangeControl.Range = row;
                        this._integerRangeControl.NoStartValue = row.NoStartCheck;
                        this._integerRangeControl.NoEndValue = row.NoEndCheck;

                        // Blank text gives a null value, and text that does not parse gives 0. For
                        // example, " 7 " becomes 7, "abc" becomes 0 and "" becomes null. The
                        // No-value flags come from the row, whatever its text.
                        int.TryParse(row.StartText?.Trim(), out int iStart);
                        this._integerRangeControl.StartValue = string.IsNullOrEmpty(row.StartText?.Trim()) ? null : iStart;

                        int.TryParse(row.EndText?.Trim(), out int iEnd);
                        this._integerRangeControl.EndValue = string.IsNullOrEmpty(row.EndText?.Trim()) ? null : iEnd;
                    }
                    else if (this.ReportParameter.IsComboEditable)
                    {
                        // An editable combo takes the row just like free entry, because any typed
                        // value is allowed.
                        this._integerRangeControl.SaveParameter = true;
                        this._integerRangeControl.Range = row;
                        this._integerRangeControl.NoStartValue = row.NoStartCheck;
                        this._integerRangeControl.NoEndValue = row.NoEndCheck;

                        int.TryParse(row.StartText?.Trim(), out int iStart);
                        this._integerRangeControl.StartValue = string.IsNullOrEmpty(row.StartText?.Trim()) ? null : iStart;

                        int.TryParse(row.EndText?.Trim(), out int iEnd);
                        this._integerRangeControl.EndValue = string.IsNullOrEmpty(row.EndText?.Trim()) ? null : iEnd;
                    }
                    else
                    {
                        // Fixed combo: a row is applied only if every non-empty side matches a
                        // combo KeyValue. If there are no combo items, any non-empty text rejects
                        // the row. A row with both texts empty is always applied.
                        bool startAccepted = true;
                        bool endAccepted = true;

                        // Check if data being loaded conforms to the current data in the parameter combo
                        if (!string.IsNullOrEmpty(row.StartText?.Trim()) || !string.IsNullOrEmpty(row.EndText?.Trim()))
                        {
                            if (this._integerRangeControl.ParameterComboItems != null)
                            {
                                // The repeated startAccepted && endAccepted guards skip the end
                                // check once the start has already failed; the result is the same
                                // either way.
                                if (startAccepted && endAccepted)
                                {
                                    if (!string.IsNullOrEmpty(row.StartText?.Trim()))
                                    {
                                        if (!this._integerRangeControl.ParameterComboItems.Any(ll =>
                                                           ll.KeyValue?.Trim() == row.StartText?.Trim()))
                                            startAccepted = false;
                                    }
                                }

                                if (startAccepted && endAccepted)
                                {
                                    if (!string.IsNullOrEmpty(row.EndText?.Trim()))
                                    {
                                        if (!this._integerRangeControl.ParameterComboItems.Any(ll =>
                                                ll.KeyValue?.Trim() == row.EndText?.Trim()))
                                        endAccepted = false;
                                    }
                                }
                            }
                            else
                            {
                                // With no combo items, no text can be confirmed, so a non-empty
                                // start or end rejects the row.
                                if (startAccepted && endAccepted)
                                {
                                    if (!string.IsNullOrEmpty(row.StartText?.Trim()))
                                        startAccepted = false;
                                }

                                if (startAccepted && endAccepted)
                                {
                                    if (!string.IsNullOrEmpty(row.EndText?.Trim()))
                                        endAccepted = false;
                                }
                            }
                        }

                        // A rejected row changes nothing, so the control keeps the cleared state
                        // or the values of an earlier applied row.
                        if (startAccepted && endAccepted)
                        {
                            this._integerRangeControl.SaveParameter = true;
                            // Here the fields are copied one by one into the control's existing
                            // Range instead of assigning the row object, which is what the other
                            // two modes do.
                            this._integerRangeControl.Range.NoStartCheck = row.NoStartCheck;
                            this._integerRangeControl.Range.NoEndCheck = row.NoEndCheck;
                            this._integerRangeControl.NoStartValue = row.NoStartCheck;
                            this._integerRangeControl.NoEndValue = row.NoEndCheck;
                            this._integerRangeControl.Range.StartText = row.StartText?.Trim();
                            this._integerRangeControl.Range.EndText = row.EndText?.Trim();
                            int.TryParse(row.StartText?.Trim(), out int iStart);
                            this._integerRangeControl.StartValue = string.IsNullOrEmpty(row.StartText?.Trim()) ? null : iStart;
                            int.TryParse(row.EndText?.Trim(), out int iEnd);
                            this._integerRangeControl.EndValue = string.IsNullOrEmpty(row.EndText?.Trim()) ? null : iEnd;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method loads properties from the report parameter.
        /// </summary>
        public override void LoadReportParameter()
        {
            // The title falls back from PromptText to ParamName to an empty string, so the control
            // never receives null.
            this._integerRangeControl.ParameterTitle = this.ReportParameter.PromptText ??
                                                       this.ReportParameter.ParamName ??
                                                       string.Empty;

            this._integerRangeControl.IsRequired     = this.ReportParameter.Required;
            // Free entry is true exactly when there is no list SQL. UpdateReportParameter reads
            // this flag to decide where the header text comes from.
            this._integerRangeControl.IsFreeEntry    = string.IsNullOrEmpty(this.ReportParameter.ListSqlStatement);
            // The editable flag is passed on as is. LoadParameter and UpdateReportParameter read
            // the same definition flag directly to choose between the typed text and a list
            // lookup.
            this._integerRangeControl.CbIsEditable   = this.ReportParameter.IsComboEditable;
        }

        /// <summary>
        /// This method takes a report document, the report viewer and a window handle and updates
        /// the report as needed with the current data from the parameter.
        /// </summary>
        /// <param name="theRptDocument">The name of the StiReport document</param>
        /// <param name="windowOwner">The report viewer window handle</param>
        public override bool UpdateReportParameter(StiReport theRptDocument, Window? windowOwner)
        {
            // A parameter whose name is empty or does not start with "p_" or "v_" skips all work,
            // and the method returns true without touching the report. False is returned only
            // after a warning has been shown.
            if (!string.IsNullOrEmpty(this.ReportParameter.ParamName))
            {
                if (this.ReportParameter.ParamName.StartsWith("p_") || this.ReportParameter.ParamName.StartsWith("v_"))
                {
                    // Both lists are emptied at the start of each update, so they hold only what
                    // this call adds. This happens for "v_" names too, even though only "p_" names
                    // fill them.
                    this.ReportParameter.SpParamList.Clear();
                    this.ReportParameter.ParamWhereList.Clear();

                    string strStartValue, strEndValue;

                    // Validate: Have both starting and ending No Value check been selected?
                    if (this._integerRangeControl is { NoStartValue: true, NoEndValue: true })
                    {
                        // A range open at both ends is refused. The user sees a warning, and false
                        // tells the caller to stop the run.
                        WpfMessageBox.Show(windowOwner,
                            $"Both starting and ending \'No Value\' check cannot{Environment.NewLine}" +
                            $"be selected for {this.ReportParameter.PromptText}.{Environment.NewLine}" +
                            $"Please fix and try again",
                            "Parameter Validation",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);

                        return false;
                    }

                    // Validate input if data type is currency
                    if (this.ReportParameter.DataType == DataTypeKind.CurrencyParameter)
                    {
                        // For currency parameters, each non-blank side must parse as a decimal
                        // using the current culture. A failing side shows a warning and returns
                        // false before the report is touched.
                        if (!string.IsNullOrEmpty(this._integerRangeControl.StartValue?.ToString()?.Trim()))
                        {
                            if (!decimal.TryParse(this._integerRangeControl.StartValue?.ToString()?.Trim(),
                                                  out _))
                            {
                                WpfMessageBox.Show(windowOwner,
                                    $"The starting value for {this.ReportParameter.PromptText} is not a valid Currency. Please fix and try again",
                                    "Parameter Validation",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);

                                return false;
                            }
                        }

                        if (!string.IsNullOrEmpty(this._integerRangeControl.EndValue?.ToString()?.Trim()))
                        {
                            if (!decimal.TryParse(this._integerRangeControl.EndValue?.ToString()?.Trim(), out _))
                            {
                                WpfMessageBox.Show(windowOwner,
                                    $"The ending value for {this.ReportParameter.PromptText} is not a valid Currency. Please fix and try again",
                                    "Parameter Validation",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);

                                return false;
                            }
                        }
                    }

                    // Validate input if data type is boolean
                    if (this.ReportParameter.DataType == DataTypeKind.BooleanParameter)
                    {
                        if (!string.IsNullOrEmpty(this._integerRangeControl.StartValue?.ToString()?.Trim()))
                        {
                            // For boolean parameters, text whose first character is '0' or '1'
                            // passes without more checks, so "15" is accepted. Any other text must
                            // parse as "true" or "false", ignoring case.
                            if (this._integerRangeControl.StartValue?.ToString()?.Trim().ToLower()[0] != '0' &&
                                this._integerRangeControl.StartValue?.ToString()?.Trim().ToLower()[0] != '1')
                            {
                                if (!bool.TryParse(this._integerRangeControl.StartValue?.ToString()?.Trim(),
                                                   out _))
                                {
                                    WpfMessageBox.Show(windowOwner,
                                        $"The starting value for {this.ReportParameter.PromptText} is not a valid Type. Please fix and try again",
                                        "Parameter Validation",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning);

                                    return false;
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(this._integerRangeControl.EndValue?.ToString()?.Trim()))
                        {
                            // The same boolean rule applies to the end: a leading '0' or '1'
                            // passes, and other text must parse with bool.TryParse.
                            if (this._integerRangeControl.EndValue?.ToString()?.Trim().ToLower()[0] != '0' &&
                                this._integerRangeControl.EndValue?.ToString()?.Trim().ToLower()[0] != '1')
                            {
                                if (!bool.TryParse(this._integerRangeControl.EndValue?.ToString()?.Trim(),
                                                   out _))
                                {
                                    WpfMessageBox.Show(windowOwner,
                                        $"The ending value for {this.ReportParameter.PromptText} is not a valid Type. Please fix and try again",
                                        "Parameter Validation",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning);

                                    return false;
                                }
                            }
                        }
                    }

                    // Validate input if data type is number
                    if (this.ReportParameter.DataType == DataTypeKind.NumberParameter)
                    {
                        // For number parameters, each non-blank side must parse as an int. A value
                        // beyond int range fails here and produces the warning.
                        if (!string.IsNullOrEmpty(this._integerRangeControl.StartValue?.ToString()?.Trim()))
                        {
                            if (!int.TryParse(this._integerRangeControl.StartValue?.ToString()?.Trim(),
                                              out _))
                            {
                                WpfMessageBox.Show(windowOwner,
                                    $"The starting value for {this.ReportParameter.PromptText} is not a valid Number. Please fix and try again",
                                    "Parameter Validation",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);

                                return false;
                            }
                        }

                        if (!string.IsNullOrEmpty(this._integerRangeControl.EndValue?.ToString()?.Trim()))
                        {
                            if (!int.TryParse(this._integerRangeControl.EndValue?.ToString()?.Trim(), out _))
                            {
                                WpfMessageBox.Show(windowOwner,
                                    $"The ending value for {this.ReportParameter.PromptText} is not a valid Number. Please fix and try again",
                                    "Parameter Validation",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);

                                return false;
                            }
                        }
                    }

                    // Only continue if neither no start or no end is selected
                    if (this._integerRangeControl is { NoStartValue: false, NoEndValue: false })
                    {
                        // Validate Start and End are valid
                        if (!string.IsNullOrEmpty(this._integerRangeControl.StartValue?.ToString()?.Trim()) &&
                            !string.IsNullOrEmpty(this._integerRangeControl.EndValue?.ToString()?.Trim()))
                        {
                            // The order check compares the two values as numbers; values that are
                            // not whole numbers are compared as text, ordinal and case-insensitive.
                            if (int.TryParse(this._integerRangeControl.StartValue?.ToString()?.Trim(), out int iStartCmp) &&
                                int.TryParse(this._integerRangeControl.EndValue?.ToString()?.Trim(), out int iEndCmp)
                                    ? iStartCmp > iEndCmp
                                    : string.Compare(this._integerRangeControl.StartValue?.ToString()?.Trim(),
                                               this._integerRangeControl.EndValue?.ToString()?.Trim(),
                                               StringComparison.OrdinalIgnoreCase) > 0)
                            {
                                // Reached, for example, with start 20 and end 5: both parse and 20
                                // > 5. Equal values such as 5 and 5 pass. This order check runs
                                // only when neither side is marked open and both have text.
                                WpfMessageBox.Show(windowOwner,
                                    $"The starting value is greater than the ending value for {this.ReportParameter.PromptText}. Please fix and try again",
                                    "Parameter Validation",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);

                                return false;
                            }
                        }
                    }

                    // Both strings start empty and take the trimmed text of each side that has a
                    // value. The blocks below use these strings for procedure and WHERE values,
                    // and use the control values for display.
                    strStartValue = string.Empty;
                    strEndValue   = string.Empty;

                    if (!string.IsNullOrEmpty(this._integerRangeControl.StartValue?.ToString()?.Trim()))
                        strStartValue = this._integerRangeControl.StartValue?.ToString().Trim();

                    if (!string.IsNullOrEmpty(this._integerRangeControl.EndValue?.ToString()?.Trim()))
                        strEndValue = this._integerRangeControl.EndValue?.ToString().Trim();

                    // Procedure arguments are built only for "p_" names. SpParameter is a
                    // comma-separated list of entries, and each entry gives a procedure name and
                    // an argument position through GetSpAndParamOrderValues.
                    if (this.ReportParameter.ParamName.StartsWith("p_"))
                    {
                        if (!string.IsNullOrEmpty(this.ReportParameter.SpParameter?.Trim()))
                        {
                            string[] sps = this.ReportParameter.SpParameter.Split(',');
                            foreach (string sp in sps)
                            {
                                var (spName, spOrder) = ReportController.GetSpAndParamOrderValues(sp);

                                if (!this.ReportParameter.SpParamList.ContainsKey(spName))
                                {
                                    // A new procedure gets a map with one position holding "start,
                                    // end", each value formatted by ResolveDataType for this data
                                    // type. An open side contributes its formatted empty value.
                                    this.ReportParameter.SpParamList.Add(spName, new Dictionary<int, string>
                                    {
                                        { spOrder, $"{ReportController.ResolveDataType(this.ReportParameter.DataType, strStartValue ?? string.Empty)}, {ReportController.ResolveDataType(this.ReportParameter.DataType, strEndValue ?? string.Empty)}" }
                                    });
                                }
                                else
                                {
                                    // A position that is missing or empty is set. A position that
                                    // already has text gets ", start, end" appended, so a position
                                    // filled twice holds four values in order.
                                    if (!this.ReportParameter.SpParamList[spName].TryGetValue(spOrder, out var existingSpValue) || string.IsNullOrEmpty(existingSpValue))
                                    {
                                        this.ReportParameter.SpParamList[spName][spOrder]
                                            = $"{ReportController.ResolveDataType(this.ReportParameter.DataType, strStartValue ?? string.Empty)}, {ReportController.ResolveDataType(this.ReportParameter.DataType, strEndValue ?? string.Empty)}";
                                    }
                                    else
                                    {
                                        this.ReportParameter.SpParamList[spName][spOrder]
                                            += $", {ReportController.ResolveDataType(this.ReportParameter.DataType, strStartValue)}, {ReportController.ResolveDataType(this.ReportParameter.DataType, strEndValue ?? string.Empty)}";
                                    }
                                }
                            }
                        }
                    }

                    // Both sides
                    if (!string.IsNullOrEmpty(this._integerRangeControl.StartValue?.ToString()?.ToString()?.Trim())
                        && !string.IsNullOrEmpty(this._integerRangeControl.EndValue?.ToString()?.Trim()))
                    {
                        // Reached only when both sides have text. The header text for each side
                        // depends on the entry mode: free entry uses the number, an editable combo
                        // uses the combo's typed text, and a fixed combo uses the matching item's
                        // DisplayValue.
                        string strStartDisplayData = string.Empty;
                        string strEndDisplayData   = string.Empty;

                        if (this._integerRangeControl.IsFreeEntry)
                            strStartDisplayData = this._integerRangeControl.StartValue?.ToString()?.Trim();
                        else
                        {
                            if (this.ReportParameter.IsComboEditable)
                                strStartDisplayData = this._integerRangeControl.comboBoxStart.Text;
                            else if (this._integerRangeControl.ParameterComboItems.Any())
                            {
                                // The item whose trimmed KeyValue equals the start value supplies
                                // the label, so the header shows the list's display text rather
                                // than the key.
                                strStartDisplayData = this._integerRangeControl.ParameterComboItems.First(ll => ll.KeyValue?.Trim() == this._integerRangeControl.StartValue?.ToString()?.Trim()).DisplayValue;
                            }
                        }

                        if (this._integerRangeControl.IsFreeEntry)
                            strEndDisplayData = this._integerRangeControl.EndValue?.ToString()?.Trim();
                        else
                        {
                            if (this.ReportParameter.IsComboEditable)
                                strEndDisplayData = this._integerRangeControl.comboBoxEnd.Text;
                            else if (this._integerRangeControl.ParameterComboItems != null && this._integerRangeControl.ParameterComboItems.Any())
                            {
                                // The end label is looked up the same way, by comparing the
                                // trimmed KeyValue with the end value.
                                strEndDisplayData = this._integerRangeControl.ParameterComboItems.First(ll => ll.KeyValue?.Trim() == this._integerRangeControl.EndValue?.ToString()?.Trim()).DisplayValue;
                            }
                        }

                        // For "p_" names, a WHERE fragment is added for each entry in FieldName.
                        // Header text is written only when both display strings are non-empty.
                        if (this.ReportParameter.ParamName.StartsWith("p_"))
                        {
                            if (!string.IsNullOrEmpty(strStartValue?.Trim()))
                            {
                                if (!string.IsNullOrEmpty(strEndValue?.Trim())
                                    && !string.IsNullOrEmpty(this.ReportParameter.FieldName))
                                {
                                    // Add where statement parameter to ParamWhereList
                                    var filters = this.ReportParameter.FieldName?.Split(',');

                                    if (filters != null)
                                    {
                                        foreach (var filter in filters)
                                        {
                                            // GetTableAndFieldValues splits each FieldName entry
                                            // into a table key and a field. Fragments for the same
                                            // table are joined with " and ", so two range
                                            // parameters on one table give a single combined
                                            // condition.
                                            var (tableName, fieldName) = ReportController.GetTableAndFieldValues(filter);
                                            // Check for key already exists
                                            if (!this.ReportParameter.ParamWhereList.ContainsKey(tableName))
                                            {
                                                // The two-sided fragment is "field op start AND
                                                // end". The operator comes from
                                                // ResolveParamIncludeOrExcludeForRange, using the
                                                // definition's include or exclude setting.
                                                this.ReportParameter.ParamWhereList
                                                    .Add(tableName,
                                                        $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeForRange(this.ReportParameter.ParamIncludeOrExclude)} {ReportController.ResolveDataType(this.ReportParameter.DataType, strStartValue)} AND {ReportController.ResolveDataType(this.ReportParameter.DataType, strEndValue)}");
                                            }
                                            else
                                            {
                                                if (string.IsNullOrEmpty(this.ReportParameter.ParamWhereList[tableName]))
                                                    this.ReportParameter.ParamWhereList[tableName]
                                                        = $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeForRange(this.ReportParameter.ParamIncludeOrExclude)} {ReportController.ResolveDataType(this.ReportParameter.DataType, strStartValue)} AND {ReportController.ResolveDataType(this.ReportParameter.DataType, strEndValue)}";
                                                else
                                                    this.ReportParameter.ParamWhereList[tableName] +=
                                                            $" and {fieldName} {ReportController.ResolveParamIncludeOrExcludeForRange(this.ReportParameter.ParamIncludeOrExclude)} {ReportController.ResolveDataType(this.ReportParameter.DataType, strStartValue)} AND {ReportController.ResolveDataType(this.ReportParameter.DataType, strEndValue)}";
                                            }
                                        }
                                    }
                                }
                            }

                            // Note: use the combo edit value instead of the ID number!
                            if (!string.IsNullOrEmpty(strStartDisplayData) && !string.IsNullOrEmpty(strEndDisplayData))
                            {
                                // The report variable named after the parameter receives "Prompt:
                                // start - end", for example "Quantity: 10 - 20" when the prompt is
                                // "Quantity".
                                theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value
                                    = $"{this.ReportParameter.PromptText}: {strStartDisplayData} - {strEndDisplayData}";

                                // The same text is passed to SetAllUserParamsVariable together
                                // with the parameter name.
                                SetAllUserParamsVariable(theRptDocument,
                                    $"{this.ReportParameter.PromptText}: {strStartDisplayData} - {strEndDisplayData}",
                                    this.ReportParameter.ParamName);
                            }
                            else
                            {
                                // If either display string is empty, the variable is emptied and
                                // SetAllUserParamsVariable is not called for this parameter.
                                theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value = string.Empty;
                            }
                        }
                        else if (this.ReportParameter.ParamName.StartsWith("v_"))
                        {
                            // Set the report variable
                            if (!string.IsNullOrEmpty(strStartValue) && !string.IsNullOrEmpty(strEndValue))
                                theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value = strStartValue + "," + strEndValue;
                            else
                                theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value = string.Empty;

                            // Note: use the combo edit value instead of the ID number!
                            if (!string.IsNullOrEmpty(strStartDisplayData) && !string.IsNullOrEmpty(strEndDisplayData))
                                SetAllUserParamsVariable(theRptDocument, $"{this.ReportParameter.PromptText}: {strStartDisplayData} - {strEndDisplayData}", this.ReportParameter.ParamName);
                        }
                    }
                    else
                    {
                        // One Side
                        if (!string.IsNullOrEmpty(this._integerRangeControl.StartValue?.ToString()?.Trim()))
                        {
                            // Start-only branch: the end has no text, either because its No-value
                            // box is checked or because it was left empty. Only the start's
                            // display text is resolved.
                            string strStartDisplayData = string.Empty;

                            if (this._integerRangeControl.IsFreeEntry)
                                strStartDisplayData = this._integerRangeControl.StartValue?.ToString()?.Trim();
                            else
                            {
                                if (this.ReportParameter.IsComboEditable)
                                    strStartDisplayData = this._integerRangeControl.comboBoxStart.Text;
                                else if (this._integerRangeControl.ParameterComboItems != null && this._integerRangeControl.ParameterComboItems.Any())
                                {
                                    strStartDisplayData = this._integerRangeControl.ParameterComboItems.First(ll => ll.KeyValue?.Trim() == this._integerRangeControl.StartValue?.ToString()?.Trim()).DisplayValue;
                                }
                            }

                            // For "p_" names, a one-sided WHERE fragment is built for each
                            // FieldName entry, using the same table grouping as the two-sided
                            // case.
                            if (this.ReportParameter.ParamName.StartsWith("p_"))
                            {
                                if (!string.IsNullOrEmpty(strStartValue?.Trim()))
                                {
                                    if (!string.IsNullOrEmpty(this.ReportParameter.FieldName))
                                    {
                                        // Add where statement parameter to ParamWhereList
                                        var filters = this.ReportParameter.FieldName?.Split(',');

                                        if (filters != null)
                                        {
                                            foreach (var filter in filters)
                                            {
                                                var (tableName, fieldName) = ReportController.GetTableAndFieldValues(filter);

                                                // Check for key already exists
                                                if (!this.ReportParameter.ParamWhereList.ContainsKey(tableName))
                                                {
                                                    // "lower" asks
                                                    // ResolveParamIncludeOrExcludeForRangeOneSide for
                                                    // the operator that bounds the field from below. The
                                                    // fragment has one value, "field op start", with no
                                                    // AND part.
                                                    this.ReportParameter.ParamWhereList
                                                        .Add(tableName,
                                                            $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(this.ReportParameter.ParamIncludeOrExclude, "lower")} {ReportController.ResolveDataType(this.ReportParameter.DataType, strStartValue)}");
                                                }
                                                else
                                                {
                                                    if (string.IsNullOrEmpty(this.ReportParameter.ParamWhereList[tableName]))
                                                        ReportParameter.ParamWhereList[tableName]
                                                            = $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(this.ReportParameter.ParamIncludeOrExclude, "lower")} {ReportController.ResolveDataType(this.ReportParameter.DataType, strStartValue)}";
                                                    else
                                                        this.ReportParameter.ParamWhereList[tableName]
                                                            += $" and {fieldName} {ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(this.ReportParameter.ParamIncludeOrExclude, "lower")} {ReportController.ResolveDataType(this.ReportParameter.DataType, strStartValue)}";
                                                }
                                            }
                                        }
                                    }
                                }

                                if (!string.IsNullOrEmpty(strStartDisplayData))
                                {
                                    // The header marks the open end, as in "Quantity: 10 - <No
                                    // End>".
                                    theRptDocument.Dictionary.Variables[ReportParameter.ParamName].Value
                                        = $"{this.ReportParameter.PromptText}: {strStartDisplayData} - <No End>";

                                    SetAllUserParamsVariable(theRptDocument,
                                        $"{this.ReportParameter.PromptText}: {strStartDisplayData} - <No End>",
                                        this.ReportParameter.ParamName);
                                }
                                else
                                {
                                    // With no start display text, the variable is emptied and
                                    // SetAllUserParamsVariable is not called.
                                    theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value = string.Empty;
                                }
                            }
                            else if (this.ReportParameter.ParamName.StartsWith("v_"))
                            {
                                // Set the report variable
                                if (!string.IsNullOrEmpty(strStartValue))
                                    theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value
                                        = $"{strStartValue},";
                                else
                                    theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value
                                        = string.Empty;

                                // The "v_" variable was set to "10," above. The trailing comma
                                // keeps the start in the first position, so the report can still
                                // split the value into start and end.
                                if (!string.IsNullOrEmpty(strStartDisplayData))
                                    SetAllUserParamsVariable(
                                        theRptDocument,
                                        $"{this.ReportParameter.PromptText}: {strStartDisplayData} - <No End>",
                                        this.ReportParameter.ParamName);
                            }
                        }
                        else
                        {
                            // Other Side
                            if (!string.IsNullOrEmpty(this._integerRangeControl.EndValue?.ToString()?.Trim()))
                            {
                                // End-only branch: the start has no text, so only the end's
                                // display text is resolved.
                                string strEndDisplayData = string.Empty;

                                if (this._integerRangeControl.IsFreeEntry)
                                    strEndDisplayData = this._integerRangeControl.EndValue?.ToString()?.Trim();
                                else
                                {
                                    if (this.ReportParameter.IsComboEditable)
                                        strEndDisplayData = this._integerRangeControl.comboBoxEnd.Text;
                                    else if (this._integerRangeControl.ParameterComboItems != null && this._integerRangeControl.ParameterComboItems.Any())
                                    {
                                        strEndDisplayData = this._integerRangeControl.ParameterComboItems.First(ll => ll.KeyValue?.Trim() == this._integerRangeControl.EndValue?.ToString()?.Trim()).DisplayValue;
                                    }
                                }

                                // For "p_" names, one-sided WHERE fragments are built for the
                                // upper bound, joined per table the same way as the other
                                // branches.
                                if (this.ReportParameter.ParamName.StartsWith("p_"))
                                {
                                    if (!string.IsNullOrEmpty(strEndValue?.Trim())
                                        && !string.IsNullOrEmpty(this.ReportParameter.FieldName))
                                    {
                                        // Add where statement parameter to ParamWhereList
                                        var filters = this.ReportParameter.FieldName?.Split(',');

                                        if (filters != null)
                                        {
                                            foreach (var filter in filters)
                                            {
                                                var (tableName, fieldName) = ReportController.GetTableAndFieldValues(filter);

                                                // Check for key already exists
                                                if (!this.ReportParameter.ParamWhereList.ContainsKey(tableName))
                                                {
                                                    // "upper" selects the operator that bounds the field
                                                    // from above, giving "field op end".
                                                    this.ReportParameter.ParamWhereList
                                                        .Add(tableName,
                                                            $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(this.ReportParameter.ParamIncludeOrExclude, "upper")} {ReportController.ResolveDataType(this.ReportParameter.DataType, strEndValue)}");
                                                }
                                                else
                                                {
                                                    if (string.IsNullOrEmpty(this.ReportParameter.ParamWhereList[tableName]))
                                                        this.ReportParameter.ParamWhereList[tableName]
                                                            =
                                                            $"{fieldName} {ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(this.ReportParameter.ParamIncludeOrExclude, "upper")} {ReportController.ResolveDataType(this.ReportParameter.DataType, strEndValue)}";
                                                    else
                                                        this.ReportParameter.ParamWhereList[tableName]
                                                            += $" and {fieldName} {ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(this.ReportParameter.ParamIncludeOrExclude, "upper")} {ReportController.ResolveDataType(this.ReportParameter.DataType, strEndValue)}";
                                                }
                                            }
                                        }
                                    }

                                    // Note: use the combo edit value instead of the ID number!
                                    if (!string.IsNullOrEmpty(strEndDisplayData))
                                    {
                                        // The header marks the open start, as in "Quantity: <No
                                        // Start> - 20".
                                        theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value
                                            = $"{this.ReportParameter.PromptText}: <No Start> - {strEndDisplayData}";

                                        SetAllUserParamsVariable(theRptDocument, $"{this.ReportParameter.PromptText}: <No Start> - {strEndDisplayData}", this.ReportParameter.ParamName);
                                    }
                                    else
                                    {
                                        theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value = string.Empty;
                                    }
                                }
                                else if (this.ReportParameter.ParamName.StartsWith("v_"))
                                {
                                    // Set the report variable
                                    if (!string.IsNullOrEmpty(strEndValue))
                                        theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value
                                            = $",{strEndValue}";
                                    else
                                        theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value
                                            = string.Empty;

                                    // The "v_" variable was set to ",20", with a leading comma so
                                    // the end stays in the second position.
                                    if (!string.IsNullOrEmpty(strEndDisplayData))
                                    {
                                        SetAllUserParamsVariable(
                                            theRptDocument,
                                            $"{this.ReportParameter.PromptText}: <No Start> - {strEndDisplayData}",
                                            this.ReportParameter.ParamName);
                                    }
                                }
                            }
                            else
                            {
                                // Neither side has text: the report variable is emptied for either
                                // prefix, and the lists stay as they were cleared at the start.
                                if (this.ReportParameter.ParamName.StartsWith("p_"))
                                    theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value = string.Empty;
                                else if (this.ReportParameter.ParamName.StartsWith("v_"))
                                    theRptDocument.Dictionary.Variables[this.ReportParameter.ParamName].Value = string.Empty;
                            }
                        }
                    }
                }
            }

            // True means the checks passed, or that the parameter did not take part because of its
            // name.
            return true;
        }

        /// <summary>
        /// This method clears the last run data from the parameter but keeps the parameter structure.
        /// </summary>
        public override void ClearParameterData()
        {
            try
            {
                // ClearingParameter is raised while the values are reset, so the control, which
                // holds a reference to this object, can tell a reset from user input. The finally
                // block lowers it even if a setter throws.
                this.ClearingParameter = true;
                this._integerRangeControl.StartValue = null;
                this._integerRangeControl.EndValue = null;
                this._integerRangeControl.Range.StartText = string.Empty;
                this._integerRangeControl.Range.EndText = string.Empty;
                this._integerRangeControl.Range.DisplayText = string.Empty;
                // Clearing also drops the save flag, so SaveCheck reads false until an applied row
                // or a user action sets it again.
                this._integerRangeControl.SaveParameter = false;
                this._integerRangeControl.NoStartValue = false;
                this._integerRangeControl.NoEndValue = false;
                // The Range flags are reset along with the control flags, so GetParameterData on a
                // cleared parameter returns an item with no open sides and empty texts.
                this._integerRangeControl.Range.NoStartCheck = false;
                this._integerRangeControl.Range.NoEndCheck = false;
            }
            finally 
            { 
                this.ClearingParameter = false;
            }
        }

        /// <summary>
        /// This method is used to save the parameter data associated with this parameter
        /// into a database table.
        /// </summary>
        /// <param name="savedParamDetailTable">The WahooTable to save to</param>
        /// <param name="parameterHeaderId">The SavedParameterHeader table ID</param>
        public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
        {
            // Get the data to save

            RangeParameterItem rpi = this.GetParameterData();

            // Save the data in the SavedParameterDetail table

            SavedParameterDetail spd = savedParamDetailTable.NewRow(true);

            spd.Count = 0;

            // Note: the count field is not used although it is part of the table.

            spd.ParameterName = this.ReportParameter.ParamName ?? string.Empty;

            // GetParameterData has just copied the control state into rpi, so these flags reflect
            // the screen at the time of saving.
            spd.NoStartCheck = rpi.NoStartCheck;
            spd.NoEndCheck = rpi.NoEndCheck;

            // An open side is saved with empty text even if text is present. For example,
            // NoStartCheck true with StartText "5" stores "". When the row is loaded again, this
            // gives a null start.
            if (!rpi.NoStartCheck)
            {
                spd.StartText = rpi.StartText ?? string.Empty;
            }
            else
            {
                spd.StartText = string.Empty;
            }

            if (!rpi.NoEndCheck)
            {
                spd.EndText = rpi.EndText ?? string.Empty;
            }
            else
            {
                spd.EndText = string.Empty;
            }

            // Links the detail row to its header row through the given id. Nothing else in this
            // method depends on that value.
            spd.SavedParamHeaderId = parameterHeaderId;
        }

        /// <summary>
        /// This method is used to populate the drop down lists with data.
        /// </summary>
        public override void StartDropDown(string connectionString)
        {
            // The list is queried only when there are no items yet. After a fill that returns
            // items, later calls reuse them, while an empty result leads to a new query on the
            // next call.
            if (this._integerRangeControl.ParameterComboItems is not { Count: > 0 })
            {
                ObservableCollection<StringItem> items = [];

                // The query uses the definition's list statement, key column and ShowListSqlKey
                // flag, and the results arrive through the ref collection.
                FillCombosFromSql2
                (
                    connectionString,
                    this.ReportParameter.ListSqlStatement,
                    this.ReportParameter.ListSqlKey ?? string.Empty,
                    this.ReportParameter.ShowListSqlKey,
                    ref items
                );

                this._integerRangeControl.ParameterComboItems = items;
                // The second property gets its own collection filled with the same items, so
                // adding or removing items in one leaves the other unchanged.
                this._integerRangeControl.ParameterComboItems2 = new ObservableCollection<StringItem>(items);
            }
        }

        /// <summary>
        /// This method returns the visual content of the parameter for display.
        /// </summary>
        public override void Show(ref ObservableCollection<UserControl> paramControlList) => paramControlList.Add(this._integerRangeControl);

        /// <summary>
        /// Looks for the first string of the form "ParamName=value", matching the name regardless
        /// of case. "=10,20" sets a range, and "=15" sets start and end both to 15. Any failure
        /// clears the parameter and returns false.
        /// </summary>
        public override bool CheckForPassedInParameters(IEnumerable<string> passedParams)
        {
            bool isValid = false;

            foreach (string str in passedParams)
            {
                if (str.StartsWith(this.ReportParameter.ParamName + "=", StringComparison.CurrentCultureIgnoreCase))
                {
                    // The value after the first '=' is trimmed and uppercased. For example,
                    // "p_qty=10,20" gives "10,20".
                    string? strParm = str.Substring(str.IndexOf('=') + 1)?.Trim().ToUpper();

                    // Leaving the loop with isValid still false sends control to the clearing step
                    // at the end.
                    if (string.IsNullOrEmpty(strParm?.Trim()))
                        break;

                    // The combo list must be loaded before the passed values are checked against
                    // it below.
                    if (!string.IsNullOrEmpty(this.ReportParameter.ListSqlStatement))
                        this.StartDropDown(StaticData.SqlConnectionString);

                    string[] strVal = strParm.Split(',');

                    // Is this a range (ie. more than one Parameter value)
                    if (strVal.GetLength(0) > 1)
                    {
                        // Only the first two parts are used, so "10,20,30" is read as 10 through
                        // 20.
                        string? strVal1 = strVal[0]?.Trim().ToUpper();
                        string? strVal2 = strVal[1]?.Trim().ToUpper();

                        // If we do not have strVal1 nor strVal2, exit loop
                        if (string.IsNullOrEmpty(strVal1) && string.IsNullOrEmpty(strVal2))
                            break;

                        // Check if value(s) from command line argument pass to Parameter in combo
                        if (!string.IsNullOrEmpty(this.ReportParameter.ListSqlStatement?.Trim()) && !this.ReportParameter.IsComboEditable)
                        {
                            // A fixed combo needs items, and each non-empty value must match a
                            // KeyValue, ignoring case. Any mismatch leaves the loop without
                            // applying anything.
                            if
                            (
                                this._integerRangeControl.ParameterComboItems == null
                                || !this._integerRangeControl.ParameterComboItems.Any()
                            )
                                break;

                            if (!string.IsNullOrEmpty(strVal1) && !this._integerRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim().ToUpper() == strVal1?.Trim().ToUpper()))
                                break;

                            if (!string.IsNullOrEmpty(strVal2) && !this._integerRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim().ToUpper() == strVal2?.Trim().ToUpper()))
                                break;
                        }

                        isValid = true;

                        // An empty part opens that side. For example, ",20" gives no start and end
                        // 20.
                        this._integerRangeControl.NoStartValue = string.IsNullOrEmpty(strVal1);
                        this._integerRangeControl.NoEndValue = string.IsNullOrEmpty(strVal2);

                        if (!this._integerRangeControl.NoStartValue)
                        {
                            // A non-empty part that does not parse as an int sets the value to 0.
                            int.TryParse(strVal1, out int iVal1);
                            this._integerRangeControl.StartValue = iVal1;
                        }
                        else
                            this._integerRangeControl.StartValue = default;

                        if (!this._integerRangeControl.NoEndValue)
                        {
                            int.TryParse(strVal2, out int iVal2);
                            this._integerRangeControl.EndValue = iVal2;
                        }
                        else
                            this._integerRangeControl.EndValue = default;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(strParm))
                            break;

                        // Check if value(s) from command line argument pass to Parameter in combo
                        if (!string.IsNullOrEmpty(this.ReportParameter.ListSqlStatement?.Trim()) && !this.ReportParameter.IsComboEditable)
                        {
                            if
                            (
                                this._integerRangeControl.ParameterComboItems == null
                                || !this._integerRangeControl.ParameterComboItems.Any()
                            )
                                break;

                            if (!this._integerRangeControl.ParameterComboItems.Any(ll => ll.KeyValue?.Trim().ToUpper() == strParm?.Trim().ToUpper()))
                                break;
                        }

                        isValid = true;

                        // A single value closes both sides and uses the same number for each, so
                        // "15" filters exactly 15 and "abc" becomes 0 through 0.
                        this._integerRangeControl.NoStartValue = false;
                        this._integerRangeControl.NoEndValue = false;
                        int.TryParse(strParm, out int iVal);
                        this._integerRangeControl.StartValue = iVal;
                        this._integerRangeControl.EndValue = iVal;
                    }

                    // Only the first string naming this parameter is considered, even if it was
                    // rejected and later strings also name it.
                    break;
                }
            }

            // On failure the cleared state replaces anything set earlier, including default values
            // loaded before this call.
            if (!isValid)
                this.ClearParameterData();

            return isValid;
        }

        /// <summary>
        /// Refreshes the Range item from the control, without trimming, and returns at most one
        /// line such as "10  Thru  20" or "No Start  Thru  20". The list is empty when a side is
        /// neither open nor filled.
        /// </summary>
        public override List<string> GetValueStrings()
        {
            List<string> strngList = [];

            this._integerRangeControl.Range.NoStartCheck = this._integerRangeControl.NoStartValue;
            this._integerRangeControl.Range.NoEndCheck = this._integerRangeControl.NoEndValue;
            this._integerRangeControl.Range.StartText = this._integerRangeControl.StartValue?.ToString();
            this._integerRangeControl.Range.EndText = this._integerRangeControl.EndValue?.ToString();

            RangeParameterItem range = this._integerRangeControl.Range;

            // Both sides must be described, either open or with text. For example, start 10 with
            // an empty, unchecked end returns an empty list.
            if ((range.NoStartCheck || !string.IsNullOrEmpty(range.StartText)) &&
                (range.NoEndCheck || !string.IsNullOrEmpty(range.EndText)))
            {
                string strings = string.Empty;

                strings  = range.NoStartCheck ? "No Start" : range.StartText?.Trim();
                strings += "  Thru  ";
                strings  = range.NoEndCheck ? strings + "No End" : strings + range.EndText?.Trim();

                // A string made up only of the separator, with nothing on either side, is not
                // added.
                if (strings != "  Thru  ")
                    strngList.Add(strings);
            }

            return strngList;
        }

        #endregion
    }
}
